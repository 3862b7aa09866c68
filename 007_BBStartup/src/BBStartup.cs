using System;
using BBScanless;
using Microsoft.Win32;

namespace BBStartup
{
    class BBStartup
    {
        static void Main(string[] args)
        {
            ExtractAccess access = new ExtractAccess();

            int result;

            result = access.ScanlessStart();
            access.ScanlessLogErrorString("ScanlessStart result: ", result);

            // Give the other threads a chance to get things started (a minute at most)
            int count;
            for (count = 60; System.Diagnostics.Process.GetCurrentProcess().PriorityClass != System.Diagnostics.ProcessPriorityClass.Normal && count > 0; count--)
            {
                System.Threading.Thread.Sleep(1000);
            }

            // Turn off security prompts
            result = access.ScanlessSecurityPromptOff();
            access.ScanlessLogErrorString("ScanlessSecurityPromptOff result: ", result);

            // Start the launcher from the configured install path
            try
            {
                RegistryKey pathsKey = access.ScanlessGetPathsKey();
                object pathValue = pathsKey.GetValue("Path");
                string path = pathValue.ToString();
                string launcherPath = path + "BBLauncher.exe";
                System.Diagnostics.Process launcher = new System.Diagnostics.Process();
                launcher.StartInfo.FileName = launcherPath;
                launcher.StartInfo.UseShellExecute = true;
                launcher.Start();
            }
            catch (Exception ex)
            {
                access.ScanlessLogMessageString("launch failure: ", ex.ToString());
            }

            // Turn on security prompts
            if (result == 0)
            {
                result = access.ScanlessSecurityPromptOn();
                access.ScanlessLogErrorString("ScanlessSecurityPromptOn result: ", result);
            }
        }
    }
}
