using System;
using System.Windows.Forms;
using CyvaTix;
using GalmeNia;

namespace BBControlCenter
{
	static class Program
	{
		/// <summary>
		/// The control center: the wizard application over the page library BBPages with the
		/// command line, the main window as its host and as the window the pages go into, and the
		/// window following a change of scale.
		/// </summary>
		[STAThread]
		static void Main()
		{
			WizardApp wizardApp = new WizardApp("BBPages", null, null, Environment.CommandLine);
			Form1 mainForm = new Form1();
			RuntimeEnvironment.Initialize(mainForm, null, "BounceBack", "TALDAREN", "Skins", "BounceBack", "BBControlCenter");
			wizardApp.SetHost(mainForm);
			wizardApp.SetPanelOrigin(ResourceLoader.GetInstance().LoadPoint("BounceBack.BBControlCenter.WizardPanel"));
			RuntimeEnvironment.GetInstance().ScaleChanged += new RuntimeEnvironment.ScaleChangedHandler(mainForm.OnScaleChanged);
			Application.Run(mainForm);
			wizardApp.Dispose();
		}
	}
}
