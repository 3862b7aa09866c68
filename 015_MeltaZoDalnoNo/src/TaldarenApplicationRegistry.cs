/*
 * Keeps an in-memory table of registered applications that mirrors the subkeys of one machine-wide
 * registry key. Each entry is keyed "Name.Major" with case ignored. The first use of Instance
 * loads the table from the registry. Register, update and unregister calls change the table and
 * the registry together, writing through each TaldarenRegisteredApplication. Lookups read only the
 * table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Security;
using MeltaZo.DalnoNo.General;
using Microsoft.Win32;

namespace MeltaZo.DalnoNo
{
	public class TaldarenApplicationRegistry
	{
		private static TaldarenApplicationRegistry _instance;
		private Dictionary<string, TaldarenRegisteredApplication> _applicationTable;

		public static TaldarenApplicationRegistry Instance
		{
			get
			{
				// The first access creates the instance and loads it from the registry. Every
				// later access returns that same object.
				if (_instance == null)
				{
					_instance = new TaldarenApplicationRegistry();
					_instance.ReadFromRegistry();
				}
				return _instance;
			}
		}
		/// <summary>
		/// Private ctor for Singleton
		/// </summary>
		private TaldarenApplicationRegistry()
		{
			// Ignoring case makes "Editor.3" and "editor.3" the same entry, matching the
			// registry's case-insensitive key names.
			_applicationTable = new Dictionary<string, TaldarenRegisteredApplication>(StringComparer.OrdinalIgnoreCase);
		}

		public void ReadFromRegistry()
		{
			using (RegistryKey key = GetHKeyApplicationUpdater())
			{
				string[] subkeynames = key.GetSubKeyNames();

				foreach (string subkey in subkeynames)
				{
					try
					{
						TaldarenRegisteredApplication app =
							TaldarenRegisteredApplication.ReadFromRegistry(subkey);
						// Subkey names become table keys directly, so they must follow the same
						// "Name.Major" form that GetApplication builds.
						_applicationTable[subkey] = app;
					}
					catch (TaldarenRegistryException ex)
					{
						Logger.Error(ex);
						// A subkey that fails to read is logged and its whole tree deleted, so it
						// is neither kept nor read again.
						key.DeleteSubKeyTree(subkey);
					}
				}
			}
		}

		/// <summary>
		/// CreateSubKey opens each level or creates it if missing, under HKLM\SOFTWARE. The two
		/// parent keys are disposed, but the returned subkey is not, so the caller must dispose it,
		/// as the using blocks here do.
		/// </summary>
		public static RegistryKey GetHKeyApplicationUpdater()
		{
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(
				@"SOFTWARE",
				RegistryKeyPermissionCheck.ReadWriteSubTree))
			{

				using (RegistryKey vendor = key.CreateSubKey(
					"MeltaZo",
					RegistryKeyPermissionCheck.ReadWriteSubTree))
				{
					RegistryKey subkey = vendor.CreateSubKey(
						"Application Updater",
						RegistryKeyPermissionCheck.ReadWriteSubTree);
					return subkey;
				}
			}
		}

		public void UnregisterApplication(string applicationName,
			int majorVersion)
		{
			if (applicationName == null)
			{
				throw new ArgumentNullException("applicationName");
			}
			if (applicationName.Length == 0)
			{
				throw new ArgumentException("", "applicationName");
			}
			if (majorVersion < 0)
			{
				throw new ArgumentOutOfRangeException("majorVersion");
			}


			// get app Info
			string key = string.Format(
				CultureInfo.InvariantCulture,
				"{0}.{1}",
				applicationName,
				majorVersion);
			// Removal from the table is skipped when the entry is absent, but the registry removal
			// below is still attempted.
			if (_applicationTable.ContainsKey(key))
			{
				_applicationTable.Remove(key);
			}
			TaldarenRegisteredApplication.
				RemoveApplicationFromRegistry(key);
		}

		public void UpdateApplication(
			TaldarenRegisteredApplication application)
		{
			// Re-registers under the application's current Name and Version. Because the key uses
			// Major, an application whose major version has changed lands under a different key.
			RegisterApplication(
				application.Name,
				application.Version,
				application.InstallPath);
		}

		public TaldarenRegisteredApplication RegisterApplication(
			string applicationName,
			Version version,
			string installationPath)
		{
			if (version == null)
			{
				throw new ArgumentNullException("version");
			}
			return RegisterApplication(applicationName,
				version.Major, version.Minor, version.Build, version.Revision, installationPath);
		}

		public TaldarenRegisteredApplication RegisterApplication(
			string applicationName,
			int majorVersion,
			int minorVersion,
			int buildNumber,
			int revision,
			string installationPath)
		{
			// A null name and an empty name both raise ArgumentNullException.
			if (string.IsNullOrEmpty(applicationName))
			{
				throw new ArgumentNullException("applicationName");
			}
			if (string.IsNullOrEmpty(installationPath))
			{
				throw new ArgumentNullException("installationPath");
			}
			TaldarenRegisteredApplication current;
			// For example, "Editor" with versions 3, 2, 0, 5 gives the key "Editor.3", so every
			// minor, build and revision of major 3 shares one entry.
			string key = string.Format(
				CultureInfo.InvariantCulture,
				"{0}.{1}",
				applicationName,
				majorVersion);
			if (_applicationTable.ContainsKey(key))
			{
				// An existing entry is changed in place, so any caller already holding this object
				// sees the new version and path.
				current = _applicationTable[key];
				current.Name = applicationName;
				current.Version = new Version(majorVersion, minorVersion, buildNumber, revision);
				current.InstallPath = installationPath;
			}
			else
			{
				current = new TaldarenRegisteredApplication(applicationName,
					majorVersion, minorVersion, buildNumber, revision, installationPath);
				_applicationTable[key] = current;
			}
			// Both paths persist the entry, so the registry matches the table after each
			// registration.
			current.WriteApplicationToRegistry();
			return current;
		}

		public TaldarenRegisteredApplication GetUpdaterApplication()
		{
			return GetApplication(
				TaldarenUpdateEngine.ApplicationName, FileUtilities.GetCurrentVersion().Major);
		}

		public TaldarenRegisteredApplication GetApplication(string productName, int majorVersion)
		{
			string key = string.Format(
				CultureInfo.InvariantCulture,
				"{0}.{1}",
				productName,
				majorVersion);
			if (_applicationTable.ContainsKey(key))
			{
				return _applicationTable[key];
			}
			// A missing name and major pair returns null, not an exception.
			return null;
		}

		public List<TaldarenRegisteredApplication> Applications
		{
			get
			{
				// Returns a new list, so changes to the list leave the table alone, though its
				// items are the same objects held in the table.
				return new List<TaldarenRegisteredApplication>(_applicationTable.Values);
			}
		}

		public void ClearApplicationRegistry()
		{
			// The cache is emptied first. Access failures on each subkey are traced and skipped,
			// so some subkeys can remain in the registry while the table is empty.
			_applicationTable.Clear();
			using (RegistryKey updaterKey = GetHKeyApplicationUpdater())
			{
				string[] subkeys = updaterKey.GetSubKeyNames();
				foreach (string subkey in subkeys)
				{
					try
					{
						updaterKey.DeleteSubKeyTree(subkey);
					}
					catch (SecurityException ex)
					{
						Trace.WriteLine(ex.Message);
					}
					catch (UnauthorizedAccessException ex)
					{
						Trace.WriteLine(ex.Message);
					}
				}
			}
		}
	}
}
