/*
 * The member that MelroTix's own CRegistryAccess (006 RegistryAccess.cs, the one with the
 * BBResources constructor that the splash uses, built here with it) calls and does not hold.
 */
using Microsoft.Win32;

namespace MelroTix
{
	public partial class CRegistryAccess
	{
		// The product key, RegPath of the App Paths key named by BAPP0003, with szAppPath below it;
		// null while the product is not installed (GetAppValue then asks the INI file).
		public string GetAppRegistryPath(string szAppPath)
		{
			RegistryKey appPaths = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + m_Res.rmNon.GetString("BAPP0003"));
			if (appPaths == null)
			{
				return null;
			}
			object regPath = appPaths.GetValue("RegPath");
			appPaths.Close();
			if (regPath == null || szAppPath == null)
			{
				return (string)regPath;
			}
			return regPath + @"\" + szAppPath;
		}
	}
}
