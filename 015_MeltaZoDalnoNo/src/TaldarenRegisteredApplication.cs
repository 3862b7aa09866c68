/*
 * Stores one application's record as named values under its own subkey of the root key from
 * TaldarenApplicationRegistry.GetHKeyApplicationUpdater: name, four-part version, install path and
 * last-update date. ReadFromRegistry opens a subkey, checks that each value is present and of the
 * right registry kind, then builds an instance from the values. WriteApplicationToRegistry writes
 * the same values under the subkey named by ToString, and RemoveApplicationFromRegistry deletes a
 * matching subkey tree. The reader and the writer share the KEYNAME constants, so renaming one
 * breaks round-tripping of entries already stored.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.Win32;

namespace MeltaZo.DalnoNo
{
	public enum CatalogCheckCode
	{
		NoUpdates	= 0,
		UpdateAppsAvailable = 1,
		SelfUpdateAvailable = 2,
		InvalidCatalog = 3,
		FailedCatalogUpdate = 4
	}

   public class TaldarenRegisteredApplication
   {
		#region Constants
		// Registry key names
		internal const string KEYNAME_NAME = "name";
		internal const string KEYNAME_MAJORVERSION = "major";
		internal const string KEYNAME_MINORVERSION = "minor";
		internal const string KEYNAME_BUILDNUMBER	= "build";
		internal const string KEYNAME_REVISION = "revision";
		internal const string KEYNAME_INSTALL_PATH = "path";
		internal const string KEYNAME_LASTUPDATE = "lastupdate";
		#endregion

		#region Member vars
		private string _name;
		private Version _version;
		private string _installPath;
		private DateTime _lastUpdate;
		#endregion

		#region Constructors
		public TaldarenRegisteredApplication()
		{
		}

		public TaldarenRegisteredApplication(
			string name,
			int majorVersion,
			int minorVersion,
			int buildNumber,
			int revision,
			string installPath)
		{
			_name = name;
			// System.Version throws ArgumentOutOfRangeException if any of the four parts is
			// negative.
			_version = new Version(majorVersion, minorVersion, buildNumber, revision);
			_installPath = installPath;
			_lastUpdate = DateTime.Now;
		}

		#endregion

		#region Static Methods
		/// <summary>
		/// Name, major, minor and path are required. Build and revision fall back to 0 when absent,
		/// and a missing lastupdate falls back to today's date. Each failed check throws
		/// TaldarenRegistryException carrying the offending key or value name.
		/// </summary>
		public static TaldarenRegisteredApplication ReadFromRegistry(string appNameKey)
		{
			using (RegistryKey rootKey = TaldarenApplicationRegistry.GetHKeyApplicationUpdater()) 
			{

				using (RegistryKey appKey = rootKey.OpenSubKey(appNameKey)) 
				{
					if(appKey == null) 
					{
						// failed to open the application sub key
						throw new TaldarenRegistryException(appNameKey);
					}

					// confirm the key types.
					if(appKey.GetValue(KEYNAME_NAME) == null || appKey.GetValueKind(KEYNAME_NAME) != RegistryValueKind.String) 
					{
						// invalid name key type
						throw new TaldarenRegistryException(KEYNAME_NAME);
					}

					if(appKey.GetValue(KEYNAME_MAJORVERSION) == null || appKey.GetValueKind(KEYNAME_MAJORVERSION) != RegistryValueKind.DWord) 
					{
						// invalid major version key type
						throw new TaldarenRegistryException(KEYNAME_MAJORVERSION);
					}

					if(appKey.GetValue(KEYNAME_MINORVERSION) == null || appKey.GetValueKind(KEYNAME_MINORVERSION) != RegistryValueKind.DWord) 
					{
						// invalid minor version key type
						throw new TaldarenRegistryException(KEYNAME_MINORVERSION);
					}

					// Build is optional, so unlike the checks above, only a value that is present
					// but of the wrong kind is rejected.
					if(appKey.GetValue(KEYNAME_BUILDNUMBER) != null && appKey.GetValueKind(KEYNAME_BUILDNUMBER) != RegistryValueKind.DWord)
					{
						// invalid build number key type
						throw new TaldarenRegistryException(KEYNAME_BUILDNUMBER);
					}

					if(appKey.GetValue(KEYNAME_INSTALL_PATH) == null || appKey.GetValueKind(TaldarenRegisteredApplication.KEYNAME_INSTALL_PATH) != RegistryValueKind.String)
					{
						// invalid install path key type
						throw new TaldarenRegistryException(KEYNAME_INSTALL_PATH);
					}

					string name = (string)appKey.GetValue(KEYNAME_NAME);
					if(string.IsNullOrEmpty(name))
					{
						throw new TaldarenRegistryException(KEYNAME_NAME);
					}

					// Int32.MinValue is the default returned for a missing value, so it serves as
					// a missing marker; a stored DWord equal to it is rejected the same way.
					int majorVersion = (int) appKey.GetValue(KEYNAME_MAJORVERSION, Int32.MinValue);
					if(majorVersion == Int32.MinValue)
					{
						throw new TaldarenRegistryException(KEYNAME_MAJORVERSION);
					}
					
					int minorVersion = (int) appKey.GetValue(KEYNAME_MINORVERSION, Int32.MinValue);
					if(minorVersion == Int32.MinValue)
					{
						throw new TaldarenRegistryException(KEYNAME_MINORVERSION);
					}

					int buildNumber = (int) appKey.GetValue(KEYNAME_BUILDNUMBER, Int32.MinValue);
					if(buildNumber == Int32.MinValue)
					{
						// optional, default to 0
						buildNumber = 0;
					}

					int revision = (int) appKey.GetValue(KEYNAME_REVISION, Int32.MinValue);
					if(revision == Int32.MinValue)
					{
						// optional, default to 0
						revision = 0;
					}

					string installPath = (string) appKey.GetValue(KEYNAME_INSTALL_PATH);
					if(string.IsNullOrEmpty(installPath))
					{
						throw new TaldarenRegistryException(KEYNAME_INSTALL_PATH);
					}

					// Parsing uses the current culture, as ToShortDateString does in
					// WriteApplicationToRegistry.
					string lastUpdate = (string) appKey.GetValue(KEYNAME_LASTUPDATE, DateTime.Now.ToShortDateString());
					DateTime lastUpdateDate;
					if(!DateTime.TryParse(lastUpdate, out lastUpdateDate))
					{
						throw new TaldarenRegistryException(KEYNAME_LASTUPDATE);
					}
				
					TaldarenRegisteredApplication application = 
						new TaldarenRegisteredApplication(name, majorVersion, minorVersion, buildNumber, revision, installPath);
					// This is set after construction because the constructor stamps DateTime.Now,
					// which would otherwise replace the stored date.
					application._lastUpdate = lastUpdateDate;

					return application;
				}
			}
		}

		public override string ToString()
		{
			string key = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", 
				this._name, this._version.Major);
			return key;
		}

		/// <summary>
		/// Compares names ignoring case and stops at the first match; when nothing matches, nothing
		/// is deleted.
		/// </summary>
		public static void RemoveApplicationFromRegistry(string applicationKey)
		{
			using (RegistryKey rootKey = TaldarenApplicationRegistry.GetHKeyApplicationUpdater()) 
			{
				string[] names = rootKey.GetSubKeyNames();

				foreach(string name in names) 
				{
					int comparison = string.Compare(applicationKey, name, true, CultureInfo.InvariantCulture);
					if(comparison == 0)
					{
						rootKey.DeleteSubKeyTree(applicationKey);
						break;
					}
				}
			}
		}

		public void WriteApplicationToRegistry()
		{
			using (RegistryKey rootKey = TaldarenApplicationRegistry.GetHKeyApplicationUpdater()) 
			{
				string appKeyName = this.ToString();

				// CreateSubKey opens the subkey if it already exists, so a second write overwrites
				// the values in place.
				using(RegistryKey appKey = rootKey.CreateSubKey(appKeyName, 
					RegistryKeyPermissionCheck.ReadWriteSubTree)) 
				{
					appKey.SetValue(KEYNAME_NAME, _name, RegistryValueKind.String);
					appKey.SetValue(KEYNAME_MAJORVERSION, this._version.Major, RegistryValueKind.DWord);
					appKey.SetValue(KEYNAME_MINORVERSION, this._version.Minor, RegistryValueKind.DWord);
					appKey.SetValue(KEYNAME_BUILDNUMBER, this._version.Build, RegistryValueKind.DWord);
					appKey.SetValue(KEYNAME_REVISION, this._version.Revision, RegistryValueKind.DWord);
					appKey.SetValue(KEYNAME_INSTALL_PATH, _installPath, RegistryValueKind.String);

					// Only the date is stored, so the time of day is dropped and reading it back
					// yields midnight.
					string shortDateString = _lastUpdate.ToShortDateString();
					appKey.SetValue(KEYNAME_LASTUPDATE, shortDateString, RegistryValueKind.String);
				}
			}
		}

		#endregion

		#region Public Properties

		public string InstallPath
		{
			get
			{
				return _installPath;
			}
			set
			{
				// Empty strings are rejected too, even though the exception type names only null.
				if(string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("value");
				}
				
				_installPath = value;
			}
		}
		
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				if(string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("value");
				}
				
				_name = value;
			}
		}


		public Version Version
		{
			get
			{
				return _version;
			}
			set
			{
				if(value == null) 
				{
					throw new ArgumentNullException("value");
				}
				if(value != _version)
				{
					_lastUpdate = DateTime.Now;
				}
				_version = value;
			}
		}

		#endregion
		
	}
}
