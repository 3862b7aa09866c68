namespace BBWatcherService
{
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.ServiceProcess;

    [RunInstaller(true)]
    public class Installer1 : Installer
    {
        // component storage
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Installer1()
        {
            // create components
            serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;

            // component properties
            serviceInstaller1.ServiceName = "BBWatcherService";
            serviceInstaller1.Description = "BounceBack Scanless Backup Service";

            // add components
            Installers.Add(serviceProcessInstaller1);
            Installers.Add(serviceInstaller1);
        }
    }
}
