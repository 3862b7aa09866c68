using System;
using System.IO;
using System.Text;
using Microsoft.Win32;
using Taldaren.BounceBack;
using Xunit;

namespace Taldaren.Tests
{
	/// <summary>
	/// BBUpgrade.exe's export and import of an installed BounceBack's settings, through regedit's
	/// stand-in (bin/Windows on the PATH, as Windows has its folder there).
	/// </summary>
	public class SetupTests : ScratchTest
	{
		const string OldKey = @"Software\TALDAREN Products\BounceBack Professional\v3.0";

		public SetupTests()
		{
			Environment.SetEnvironmentVariable("PATH", Path.Combine(Bin, "Windows") + ":" + Environment.GetEnvironmentVariable("PATH"));
			Registry.LocalMachine.DeleteSubKeyTree(@"Software\TALDAREN Products", false);
		}

		static object Value(string key, string name)
		{
			using (RegistryKey opened = Registry.LocalMachine.OpenSubKey(key))
				return opened == null ? null : opened.GetValue(name);
		}

		static void SetValue(string key, string name, object value)
		{
			using (RegistryKey opened = Registry.LocalMachine.CreateSubKey(key))
				opened.SetValue(name, value);
		}

		[Fact]
		public void UpgradeExportsTheInstalledSettingsAndImportBringsThemBack()
		{
			SetValue(OldKey, "LangID", 1031);
			SetValue(OldKey + @"\Settings", "BackupPath", @"D:\Backups\");
			string folder = NewFolder();
			string reg = Path.Combine(folder, "bb.reg"), ini = Path.Combine(folder, "bb.ini"), log = Path.Combine(folder, "bb.log");

			Assert.Equal(0, RunProgram(Path.Combine(Bin, "BBUpgrade.exe"), $"/exp:{reg} /ini:{ini} /log:{log}"));
			string exported = File.ReadAllText(reg);
			Assert.Contains("[HKEY_LOCAL_MACHINE\\" + OldKey + "]\r\n\"LangID\"=dword:00000407\r\n", exported);
			Assert.Contains("\"BackupPath\"=\"D:\\\\Backups\\\\\"", exported);
			Assert.Contains("[Upgrade]\nVersion=Professional", File.ReadAllText(ini));
			Assert.Contains("Exporting process SUCCEEDED.", File.ReadAllText(log));

			SetValue(OldKey + @"\Settings", "BackupPath", @"E:\");
			Assert.Equal(0, RunProgram(Path.Combine(Bin, "BBUpgrade.exe"), $"/imp:{reg} \"/reg:HKEY_LOCAL_MACHINE\\{OldKey}\" /log:{log}"));
			Assert.Equal(@"D:\Backups\", Value(OldKey + @"\Settings", "BackupPath"));
			Assert.Equal(1031, Value(OldKey, "LangID"));

			// Nothing to export when no BounceBack is installed; a command it cannot take is refused.
			Registry.LocalMachine.DeleteSubKeyTree(@"Software\TALDAREN Products");
			Assert.Equal(1, RunProgram(Path.Combine(Bin, "BBUpgrade.exe"), $"/exp:{reg} /ini:{ini} /log:{log}"));
			Assert.Contains("Could not find BounceBack in the registry.", File.ReadAllText(log));
			Assert.Equal(1, RunProgram(Path.Combine(Bin, "BBUpgrade.exe"), $"/imp:{reg} /log:{log}"));
		}

		[Theory]
		[InlineData(true, "/exp:a.reg")]
		[InlineData(true, "/EXP:", "/ini:a.ini")]
		[InlineData(true, "/imp:a.reg", "/reg:HKEY_LOCAL_MACHINE\\Software\\x")]
		[InlineData(false, "/imp:a.reg")]
		[InlineData(false, "/imp:", "/reg:HKEY_LOCAL_MACHINE\\Software\\x")]
		[InlineData(false, "/reg:HKEY_LOCAL_MACHINE\\Software\\x", "/ini:a.ini", "/log:a.log")]
		[InlineData(false)]
		public void ParseCommandsTakesAnExportOrAnImportWithItsKey(bool taken, params string[] args)
		{
			Assert.Equal(taken, new UpgradeManager().ParseCommands(args));
		}

		[Fact]
		public void ImportPutsTheExportedKeyAndItsSubkeysUnderTheNewKey()
		{
			const string NewKey = @"SOFTWARE\TALDAREN Products\v4.0\BounceBack";
			string folder = NewFolder();
			string reg = Path.Combine(folder, "old.reg");
			File.WriteAllText(reg, "Windows Registry Editor Version 5.00\r\n\r\n[HKEY_LOCAL_MACHINE\\" + OldKey + "]\r\n\"LangID\"=dword:00000409\r\n\r\n" +
				"[HKEY_LOCAL_MACHINE\\" + OldKey + "\\Set 1]\r\n\"SetName\"=\"Work\"\r\n", Encoding.Unicode);
			UpgradeManager manager = new UpgradeManager();
			Assert.True(manager.ParseCommands(new[] { "/imp:" + reg, "/reg:HKEY_LOCAL_MACHINE\\" + NewKey, "/log:" + Path.Combine(folder, "log") }));
			BBUpgradeLog.LogFile = manager.LogFile;

			Assert.True(manager.Execute());
			Assert.Equal(1033, Value(NewKey, "LangID"));
			Assert.Equal("Work", Value(NewKey + @"\Set 1", "SetName"));
			Assert.Null(Registry.LocalMachine.OpenSubKey(OldKey));
			Assert.Contains("[HKEY_LOCAL_MACHINE\\" + NewKey + "\\Set 1]", File.ReadAllText(reg));
		}
	}
}
