/*
 * Stand-in for the product's installer, which is not in this repo. It writes into Mono's registry
 * the installed state that the programs read: the App Paths key with Path (the folder of this
 * program, bin/) and RegPath (the product key), the App Paths key ITConsole with Path (bin/, where
 * ELVOFEN's XML schemas are), and under the product key the machine's make and
 * model (this machine's DMI data where present). It writes no licence or trial data.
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

    static void Main()
    {
        using (RegistryKey appPaths = Registry.LocalMachine.CreateSubKey(AppPathsKey))
        {
            appPaths.SetValue("Path", AppDomain.CurrentDomain.BaseDirectory);
            appPaths.SetValue("RegPath", @"HKEY_LOCAL_MACHINE\" + ProductKey);
        }
        using (RegistryKey itConsole = Registry.LocalMachine.CreateSubKey(ITConsoleKey))
            itConsole.SetValue("Path", AppDomain.CurrentDomain.BaseDirectory);
        using (RegistryKey product = Registry.LocalMachine.CreateSubKey(ProductKey))
        {
            product.SetValue("MachineMake", Dmi("sys_vendor"));
            product.SetValue("MachineModel", Dmi("product_name"));
            product.CreateSubKey(@"Settings\Setup").Close();
        }
    }

    static string Dmi(string name)
    {
        string file = "/sys/class/dmi/id/" + name;
        return File.Exists(file) ? File.ReadAllText(file).Trim() : "Unknown";
    }
}
