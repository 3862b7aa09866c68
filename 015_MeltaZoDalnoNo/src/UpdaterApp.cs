/*
 * Runs a given form under the VisualBasic application model as one instance: the first launch
 * raises Startup and shows the form, and later launches raise StartupNextInstance in the running
 * copy.
 */
using System;
using Microsoft.VisualBasic.ApplicationServices;
using System.Windows.Forms;

namespace MeltaZo.DalnoNo
{
    public class UpdaterApp : WindowsFormsApplicationBase
    {
        private UpdaterApp() : base()
        {
            IsSingleInstance = true;
        }

        public static void Run(Form form, StartupEventHandler firstStartupHandler, StartupNextInstanceEventHandler startupHandler)
        {
            UpdaterApp wfapp = new UpdaterApp();
            wfapp.MainForm = form;
            // Both handlers are attached before Run, because Run raises the startup events and a
            // handler attached afterwards would miss them.
            wfapp.Startup += new StartupEventHandler(firstStartupHandler);
            wfapp.StartupNextInstance += new StartupNextInstanceEventHandler(startupHandler);
            wfapp.Run(Environment.GetCommandLineArgs());
        }
    }
}
