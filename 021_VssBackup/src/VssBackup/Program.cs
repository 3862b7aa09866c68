using Alphaleonis.Win32.Vss;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Management.Automation;
using ExchangeCommands;

namespace VssBackup
{
    public class Win32
    {
        [DllImport("Kernel32.dll", EntryPoint = "CopyFile")]
        public static extern bool CopyFile(string lpExistingFileName,
                                            string lpNewFileName,
                                            bool bFailIfExists);
    }    
}
