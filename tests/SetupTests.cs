using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Taldaren.BounceBack;
using Xunit;

namespace Taldaren.Tests
{
	/// <summary>
	/// The setup disc's splash (BBSetup) over the disc beside it, and BBUpgrade.exe's export and
	/// import of an installed BounceBack's settings through regedit's stand-in (bin/Windows on the
	/// PATH, as Windows has its folder there).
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

		[Fact]
		public void UpgradeExportFailsWhenRegeditWritesNoFile()
		{
			SetValue(OldKey, "LangID", 1031);
			string folder = NewFolder(), log = Path.Combine(folder, "bb.log");
			Assert.Equal(1, RunProgram(Path.Combine(Bin, "BBUpgrade.exe"), $"/exp:{Path.Combine(folder, "gone", "bb.reg")} /ini:{Path.Combine(folder, "bb.ini")} /log:{log}"));
			Assert.Contains("Exporting process FAILED.", File.ReadAllText(log));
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

		// ---------------------------------------------------------------- BBSetup, the disc's splash

		const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{95632566-071E-4A02-92C1-4BD907065736}";

		static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		/// <summary>The splash's exit code (its buttons end the process); what it showed is in splash.txt.</summary>
		int RunSplash(string method)
		{
			int exitCode = RunProgram(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tests.exe"), GetType().FullName + "." + method, out string errors);
			Console.Error.Write(errors);
			return exitCode;
		}

		/// <summary>
		/// Starts the splash as its Main does; once it shows, writes its captions, the logos shown,
		/// whether its region holds its middle and its corner, and whether it found the product
		/// installed, then runs the step. A step that does not end the process fails it.
		/// </summary>
		static void WithSplash(Action<Form> step)
		{
			new Thread(() => { Thread.Sleep(60000); Environment.Exit(3); }) { IsBackground = true }.Start();
			Application.ThreadException += (sender, e) => { Console.Error.WriteLine(e.Exception); Environment.Exit(4); };
			System.Windows.Forms.Timer start = new System.Windows.Forms.Timer { Interval = 500 };
			start.Tick += (sender, e) =>
			{
				start.Stop();
				Form splash = Application.OpenForms[0];
				File.WriteAllLines(Path.Combine(Scratch, "splash.txt"), new[] {
					string.Join("|", new[] { "btnInstall", "btnUpdate", "btnHelp", "btnExit" }.Select(b => Field<Button>(splash, b).Text)),
					string.Join("|", splash.Controls.OfType<PictureBox>().Where(p => p.Visible).Select(p => p.Name)),
					splash.Region.IsVisible(336, 162) + "|" + splash.Region.IsVisible(2, 2),
					Field<bool>(splash, "m_bInstalled").ToString() });
				step(splash);
				Environment.Exit(2);
			};
			start.Start();
			Splash.EntryPoint.Invoke(null, null);
		}

		public static void InstallFromTheSplash() => WithSplash(splash => Field<Button>(splash, "btnInstall").PerformClick());
		public static void ExitTheSplash() => WithSplash(splash => Field<Button>(splash, "btnExit").PerformClick());
		public static void LoadASecondSplash() => WithSplash(splash => ((Form)Activator.CreateInstance(splash.GetType())).Show());

		// Loaded from bin/ (it holds its own copy of MelroTix's CRegistryAccess); it reads the disc
		// beside Tests.exe, which the build copies there.
		static Assembly Splash => Assembly.LoadFrom(Path.Combine(Bin, "BBSetup.exe"));

		static string[] Shown => File.ReadAllLines(Path.Combine(Scratch, "splash.txt"));

		[Fact]
		public void SplashShowsTheDiscsEditionAndInstallRunsTheInstaller()
		{
			Registry.LocalMachine.DeleteSubKeyTree(UninstallKey, false);
			Registry.LocalMachine.DeleteSubKeyTree(@"Software\Microsoft\Windows\CurrentVersion\App Paths\BounceBack", false);

			// Install starts Software\Setup.exe (the installer's stand-in) and ends the splash with 1.
			Assert.Equal(1, RunSplash(nameof(InstallFromTheSplash)));
			Assert.Equal(new[] { "Install|Contoso Web|Help|Exit", "pbLogoBBBolt|pbLogoPro", "True|False", "False" }, Shown);
			Assert.Equal("4.0", Value(UninstallKey, "Version"));
			Assert.Equal(@"HKEY_LOCAL_MACHINE\SOFTWARE\TALDAREN Products\v4.0\BounceBack", Value(@"Software\Microsoft\Windows\CurrentVersion\App Paths\BounceBack", "RegPath"));
		}

		[Fact]
		public void SplashFindsTheProductInstalledAndExitEndsIt()
		{
			Install();
			Assert.Equal(0, RunSplash(nameof(ExitTheSplash)));
			Assert.Equal("True", Shown[3]);
		}

		// Mono's named mutexes do not reach other processes: a second splash of the same process
		// stands in for a second start.
		[Fact]
		public void ASecondSplashFindsTheFirstAndEnds()
		{
			Assert.Equal(0, RunSplash(nameof(LoadASecondSplash)));
		}
	}
}
