using System;
using System.IO;
using MeltaZo.DalnoNo.General;
using MeltaZo.DalnoNo.XML;

namespace MeltaZo.DalnoNo
{
	/// <summary>
	/// TaldarenApplication allows for easy reference to a given taldaren application,
    /// it stores the registered application instance, and when available,
    /// the application instance from the update catalog corresponding to
    /// the installed application.
	/// </summary>
	public class TaldarenApplication
	{
		/// <summary>
		/// The installed application.
		/// </summary>
		private TaldarenRegisteredApplication _registeredApp;
		/// <summary>
		/// The application from the catalog.
		/// </summary>
		private TaldarenProductUpdate _productUpdate;
		private string _workingPackageFolder;
		/// <summary>
		/// Default ctor needed to allow class to be serialized.
		/// </summary>
		public TaldarenApplication()
		{
		}
		/// <summary>
		/// Constructs a <see cref="TaldarenApplication"/> instance
		/// </summary>
		/// <param name="registeredApp">The application pulled 
		/// from the registry.</param>
		public TaldarenApplication(TaldarenRegisteredApplication registeredApp)
		{
			_registeredApp = registeredApp;
			_productUpdate = null;
			_workingPackageFolder = string.Empty;
		}

		/// <summary>
		/// Constructs a TaldarenApplication instance with both
		/// the installed application from the registry, and
		/// the corresponding application from the update 
		/// catalog.
		/// </summary>
		/// <param name="registeredApp"></param>
		/// <param name="serverVersion"></param>
		public TaldarenApplication(TaldarenRegisteredApplication registeredApp,
			TaldarenProductUpdate serverVersion)
		{
			if (!registeredApp.Name.Equals(serverVersion.Name))
			{
				throw new ArgumentException("Registered Application Name does not match Product Update from catalog");
			}
			if (registeredApp.Version.Major != serverVersion.MajorVersion)
			{
				throw new ArgumentException("Registered Application Major Version does not match Product Update Major Version from catalog");
			}
			_registeredApp = registeredApp;
			_productUpdate = serverVersion;
			_workingPackageFolder = string.Empty;
		}
		/// <summary>
		/// Returns the name of the application 
		/// </summary>
		public string Name
		{
			get
			{
				return _registeredApp.Name;
			}
		}
		/// <summary>
		/// Returns the version of the installed application
		/// </summary>
		public Version InstalledVersion
		{
			get
			{
				return _registeredApp.Version;
			}
		}

		/// <summary>
		/// Returns the version of the application that is
		/// available in the update catalog. If none was
		/// provided, the return value is version instance
		/// coresponding to a zero valued version number.
		/// </summary>
		public Version ServerVersion
		{
			get
			{
				Version version;
				if (_productUpdate == null)
				{
					version = new Version(0, 0, 0, 0);
				}
				else
				{
					version = new Version(_productUpdate.MajorVersion,
						_productUpdate.MinorVersion,
						_productUpdate.Build,
						_productUpdate.Revision);
				}
				return version;
			}
		}

		/// <summary>
		/// Returns whether or not this instance holds the
		/// corresponding application from the update catalog.
		/// </summary>
		public bool HasServerVersion
		{
			get
			{
				return (!(_productUpdate == null));
			}
		}
		/// <summary>
		/// Gets the <see cref="TaldarenRegisteredApplication"/>
		/// associated with this instance.
		/// </summary>
		public TaldarenRegisteredApplication RegisteredApplication
		{
			get
			{
				return _registeredApp;
			}
		}

		public bool UpdateApplication(TaldarenCatalog catalog, DownloadProgressUpdate progressUpdate)
		{
			string workingDirectory = null;
			try
			{
				Logger.Info("Requesting update for {0} from version({1}) to version({2})", RegisteredApplication.ToString(), InstalledVersion.ToString(4), ServerVersion.ToString(4));
				if (
					TaldarenApplicationRegistry.Instance.GetApplication(RegisteredApplication.Name,
					InstalledVersion.Major) == null)
				{
					Logger.Info("Application " + RegisteredApplication.ToString() +
						" has not been registered into the update system");
					return false;
				}
				TaldarenProductUpdate productUpdate = catalog.FindProductUpdate(RegisteredApplication.Name,
					InstalledVersion.Major);
				if (productUpdate == null)
				{
					Logger.Info("Application " + RegisteredApplication.ToString() +
						" does not exist in the catalog");
					return false;
				}
				if (!productUpdate.Name.Equals(RegisteredApplication.Name) ||
					productUpdate.MajorVersion != InstalledVersion.Major)
				{
					Logger.Info("Incorrect Application (" + InstalledVersion.ToString() + ") for update");
					return false;
				}

				Version serverVersion = new Version(productUpdate.MajorVersion,
					productUpdate.MinorVersion,
					productUpdate.Build,
					productUpdate.Revision);

				if (serverVersion <= InstalledVersion)
				{
					Logger.Info("Application " + RegisteredApplication.ToString() + " is up to date.");
					return false;
				}

				Logger.Info("Creating Random Working Folder");
				workingDirectory = FileUtilities.CreateRandomTemporaryFolder(
					RegisteredApplication.ToString(), true).FullName;
				string packageFileName = Path.Combine(workingDirectory, RegisteredApplication.ToString());
				Uri uri = new Uri(productUpdate.PackageLocation);
				Logger.Info("Downloading {0} from {1}", productUpdate.Name, productUpdate.PackageLocation);
				StreamUtilities.DownloadFile(uri, packageFileName);
				Logger.Info("Extracting Package from {0}", packageFileName);
				UpdatePackageSpec.ProcessPackage(packageFileName, true);
				Logger.Info("Package from extracted");
				RegisteredApplication.Version = new Version(productUpdate.MajorVersion,
					productUpdate.MinorVersion,
					productUpdate.Build,
					productUpdate.Revision);
				TaldarenApplicationRegistry.Instance.UpdateApplication(RegisteredApplication);
				return true;
			}
			catch (Exception ex)
			{
				Logger.Info("Unable to update application " + RegisteredApplication.ToString());
				Logger.Error(ex);
				return false;
			}
			finally
			{
				if (workingDirectory != null)
				{
					// attempt to delete working directory in finally block
					Logger.Info("Package file deleted");
					FileUtilities.SafeDeleteDirectory(workingDirectory);
				}
			}
		}
	}
}
