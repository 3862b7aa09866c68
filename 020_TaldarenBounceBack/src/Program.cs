/*
 * Entry point that runs the OemUtil form on an STA thread with visual styles enabled.
 */
using System;
using System.Windows.Forms;

namespace Taldaren.BounceBack
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new OemUtil());
        }
    }
}
