/*
 * Starts the application hidden and hands control to UpdaterApp.Run along with two startup
 * handlers. The first-instance handler forwards the arguments to the update engine and stores the
 * exit code. It then either cancels startup or reveals the form for console mode. Main returns the
 * stored code once Run ends.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using MeltaZo.DalnoNo.AdminConsole;
using MeltaZo.DalnoNo.TestOutput;
using Microsoft.VisualBasic.ApplicationServices;

namespace MeltaZo.DalnoNo
{
    /// <summary>
    /// Main application launch class.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Stays 1 unless StartupInstanceHandler reaches Execute, so that path is the only way Main
        /// returns anything else.
        /// </summary>
        private static int _result = 1;
        private static MainForm _mainForm = null;

        internal static MainForm MainForm
        {
            get
            {
                return _mainForm;
            }
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            TestHooks.Output("Startup", args);
            // A first argument of "break" stops in the debugger before any UI setup.
            if (args.Length > 0 &&
                args[0] == "break")
            {
                Debugger.Break();
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The form starts invisible, minimized and out of the taskbar so nothing flashes on
            // screen before the engine decides whether console mode applies.
            _mainForm = new MainForm();
            _mainForm.Visible = false;
            _mainForm.ShowInTaskbar = false;
            _mainForm.WindowState = FormWindowState.Minimized;
            UpdaterApp.Run(_mainForm, StartupInstanceHandler, StartupNextInstanceHandler);
            return _result;
        }

        private static void StartupInstanceHandler(object sender,
            StartupEventArgs e)
        {
            string[] args;
            // Drops the first command-line entry. For example, entries [a, b, c] give args [b, c],
            // and a single entry gives an empty array.
            if (e.CommandLine.Count == 1)
            {
                args = new string[0];
            }
            else
            {
                int length = e.CommandLine.Count;
                args = new string[length - 1];
                for (int x = 1; x < length; x++)
                {
                    string arg = e.CommandLine[x];
                    args[x - 1] = arg;
                }
            }
            if (Configuration.LaunchTraceMonitor)
            {
                Process traceLog = Process.Start("TraceViewer.exe");
                // Waits until the trace viewer is idle and ready for input, then runs the engine.
                traceLog.WaitForInputIdle();
            }

            _result = TaldarenUpdateEngine.Instance.Execute(args);
            // if not in console mode, then
            // close: otherwise show the form
            if (!MainForm.InConsoleMode)
            {
                // Cancelling startup makes Run return without showing the form, so Main exits with
                // the engine's result.
                e.Cancel = true;
                return;
            }
            _mainForm.Visible = true;
            _mainForm.ShowInTaskbar = true;
            _mainForm.WindowState = FormWindowState.Normal;
        }

        private static void StartupNextInstanceHandler(object sender,
            StartupNextInstanceEventArgs e)
        {

            // A later launch only echoes its command line to the test output and brings the
            // running instance forward. Its arguments are not executed.
            TestHooks.Output("Startup", new object[] { e.CommandLine });
            e.BringToForeground = true;
        }
    }
}
