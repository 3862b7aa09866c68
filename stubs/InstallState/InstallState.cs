/*
 * Stand-in for the product's installer, which is not in this repo. It writes into Mono's registry
 * the installed state that the programs read: the App Paths key with Path (the folder of this
 * program, bin/) and RegPath (the product key), the App Paths key ITConsole with Path (bin/, where
 * ELVOFEN's XML schemas are) and RegPath (the parent of the product key, with no IT status), and
 * under the product key the machine's make and model (this machine's DMI data where present), the
 * edition, the setup status, the Settings and TechRepair values the programs read, and one backup
 * set whose item is the user's Documents folder. Values that are there already are kept, as a
 * second run of an installer keeps the user's settings. It writes no licence or trial data.
 * The App Paths key also gets VersionNumber and, as Windows' own setup would, this user is the
 * machine's RegisteredOwner: what the About dialog shows. The product's uninstall entry gets its
 * Version, by which the setup disc's splash (BBSetup) knows the product is installed.
 */
using System;
using System.IO;
using Microsoft.Win32;

static class InstallState
{
    const string AppPathsKey = @"Software\Microsoft\Windows\CurrentVersion\App Paths\BounceBack";
    const string ProductKey = @"SOFTWARE\TALDAREN Products\v4.0\BounceBack";
    // Read by ELVOFEN (ITConstant.kITRegPath): Path is where its XML schemas are.
    const string ITConsoleKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\ITConsole";
    const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{95632566-071E-4A02-92C1-4BD907065736}";

    static void Main()
    {
        using (RegistryKey appPaths = Registry.LocalMachine.CreateSubKey(AppPathsKey))
        {
            appPaths.SetValue("Path", AppDomain.CurrentDomain.BaseDirectory);
            appPaths.SetValue("RegPath", @"HKEY_LOCAL_MACHINE\" + ProductKey);
            // The version the About dialog shows (CUtil.GetVersionNumber).
            Default(appPaths, "VersionNumber", "4.0");
        }
        using (RegistryKey itConsole = Registry.LocalMachine.CreateSubKey(ITConsoleKey))
        {
            itConsole.SetValue("Path", AppDomain.CurrentDomain.BaseDirectory);
            // Where MelroTix's CUtil looks for "IT Status" (none here: the IT console is off) and,
            // under its BounceBack subkey (the product key), the client-log flags.
            Default(itConsole, "RegPath", @"HKEY_LOCAL_MACHINE\SOFTWARE\TALDAREN Products\v4.0");
        }
        // What Windows' own setup records and the About dialog shows as the licensed owner: this user.
        using (RegistryKey windows = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows NT\CurrentVersion"))
            Default(windows, "RegisteredOwner", Environment.UserName);
        using (RegistryKey uninstall = Registry.LocalMachine.CreateSubKey(UninstallKey))
            uninstall.SetValue("Version", "4.0");
        using (RegistryKey product = Registry.LocalMachine.CreateSubKey(ProductKey))
        {
            product.SetValue("MachineMake", Dmi("sys_vendor"));
            product.SetValue("MachineModel", Dmi("product_name"));
            product.CreateSubKey(@"Settings\Setup").Close();
            // Edition bits as MelroTix's AppType names them: 0x04 professional.
            Default(product, "AppLevel", 0x04);
            Default(product, "LangID", 1033);
            Default(product, "CDP", 1);
            Default(product, "SetCount", 1);
            // Setup state that MelroTix's CMainClass reads at start: an installation that
            // completed (the value its own code writes once a setup reboot is done).
            Default(product, "Status", "Success");
            using (RegistryKey settings = product.CreateSubKey("Settings"))
            {
                Default(settings, "BackgroundMinutes", 15);
                Default(settings, "RegistryScheduledHour", 12);
                Default(settings, "ScreenResolution", 1);
                Default(settings, "Reminder", "NO");
                Default(settings, "ReminderDays", 7);
                Default(settings, "RedundantBackups", "NO");
                Default(settings, "RestoreFiles", "NO");
                Default(settings, "Throttle", 0);
            }
            using (RegistryKey techRepair = product.CreateSubKey("TechRepair"))
            {
                Default(techRepair, "CDPAuto", "YES");
                Default(techRepair, "BackupSleep", 0);
                Default(techRepair, "CPULimit", 25);
                Default(techRepair, "IdleLimit", 30);
                Default(techRepair, "ChangingLimit", 1000000);
                Default(techRepair, "AppFading", "YES");
            }
            string profile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string documents = Path.Combine(profile, "Documents");
            string backups = Path.Combine(profile, "BounceBack Backups");
            Directory.CreateDirectory(documents);
            Directory.CreateDirectory(backups);
            using (RegistryKey set = product.CreateSubKey("Set 1"))
            using (RegistryKey item = set.CreateSubKey("Item 1"))
            {
                Default(set, "SetName", "My Documents");
                Default(set, "SetID", "1");
                Default(set, "ItemCount", 1);
                Default(set, "SystemBackup", "NO");
                Default(set, "BackgroundBackup", "YES");
                // Written as the set editor writes paths: the top folder, then the folders joined
                // with backslashes, which MONO_IOMAP=all lets the programs follow.
                Default(item, "PathName", EditorPath(documents) + "\\*.*");
                Default(item, "BackupPath", EditorPath(backups) + "\\");
            }
        }
    }

    static string EditorPath(string path)
    {
        return "/" + path.Substring(1).Replace('/', '\\');
    }

    static void Default(RegistryKey key, string name, object value)
    {
        if (key.GetValue(name) == null)
            key.SetValue(name, value);
    }

    static string Dmi(string name)
    {
        string file = "/sys/class/dmi/id/" + name;
        return File.Exists(file) ? File.ReadAllText(file).Trim() : "Unknown";
    }
}
