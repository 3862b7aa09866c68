/*
 * BBUpgrade.exe, which the product's setup runs around an upgrade: "/exp:<file>" saves the settings
 * of the BounceBack that is installed (its key, as .reg text, and its edition in [Upgrade] Version
 * of the /ini: file), "/imp:<file> /reg:<key>" brings them back under the new product's key. The
 * steps go to the /log: file. Exit code 0 when the command succeeded, 1 when it failed or the
 * arguments were refused.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Taldaren.BounceBack
{
	public static class BBUpgrade
	{
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		private static extern int WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

		[STAThread]
		static int Main(string[] args)
		{
			UpgradeManager manager = new UpgradeManager();

			if (!manager.ParseCommands(args))
			{
				Console.Error.WriteLine("Usage: BBUpgrade /exp:<reg file> [/ini:<ini file>] [/log:<log file>]");
				Console.Error.WriteLine("       BBUpgrade /imp:<reg file> /reg:<registry key> [/log:<log file>]");
				return 1;
			}
			BBUpgradeLog.LogFile = manager.LogFile;

			return manager.Execute() ? 0 : 1;
		}

		// Sets key in section of the INI file, making the file or section when missing.
		public static bool WriteToIni(string section, string key, string value, string file)
		{
			return WritePrivateProfileString(section, key, value, file) != 0;
		}
	}

	// The steps of a run, one dated line each, appended to the log file.
	public static class BBUpgradeLog
	{
		public static string LogFile = Path.Combine(Path.GetTempPath(), "BBUpgrade.log");

		public static void WriteLine(string text)
		{
			File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + text + Environment.NewLine);
		}
	}
}
