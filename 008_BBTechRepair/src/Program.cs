/*
 * BBTechRepair's entry point, which the program lacked: GalmeNia and MelroTix's global state are
 * set up as the other programs do (RuntimeEnvironment.Initialize with the main window, then
 * CMainClass), then the settings form runs.
 */
using System;
using System.Windows.Forms;
using GalmeNia;

namespace BBTechRepair
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Form1 mainForm = new Form1();
			RuntimeEnvironment.Initialize(mainForm, null, "BounceBack", "TALDAREN", "Skins", "BounceBack", "BBTechRepair");
			MelroTix.CMainClass.GetInstance();
			Application.Run(mainForm);
		}
	}
}
