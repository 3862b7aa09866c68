/*
 * Runs the setup disc's splash window. On load it allows only one running instance, reads the UI
 * language and whether the product's uninstall entry exists, and maps the AppName in setup.ini to
 * an edition level. It then labels the buttons, shows one logo, shapes the window and centers it.
 * The language and edition level set at load also drive the help topic, and the installed flag
 * decides whether the install button waits and rechecks. The mouse handlers share the last cursor
 * position so the window can be dragged.
 */
using Microsoft.VisualC;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Security.Permissions;
using System.Runtime.Versioning;
using TALDARENControls;
using MelroTix;
namespace BBSetup
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public partial class Form1 : Form
	{
		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();
			
		}

		/// <summary>
		///	Clean up any resources being used.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void Form1_Load(object sender, EventArgs e)
		{
			string csAppName;
			System.Windows.Forms.Screen screen;
			bool pbCreatedNew = false;

			// The mutex is created already owned under the name "BBSetup", so a second launch sees
			// pbCreatedNew false and exits with 0. Keeping it in a field holds the reference for
			// the form's lifetime.
			this.m_pMutex = new System.Threading.Mutex(true, "BBSetup", out pbCreatedNew);
			if (!pbCreatedNew)
				Module.exit(0);

			// Masking the LCID keeps only its low byte, the primary language. For example, 0x0407
			// & 255 = 7, which later picks the German help topic.
			this.m_nLangID = Thread.CurrentThread.CurrentUICulture.LCID & 255;
			// The product counts as installed unless the Version value is missing under both the
			// machine-wide and the per-user uninstall keys.
			this.m_bInstalled = true;
			CRegistryAccess regAccess = new CRegistryAccess((BBResources)null);
			if (regAccess.GetMiscValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{95632566-071E-4A02-92C1-4BD907065736}", "Version") == null
				&& regAccess.GetMiscValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{95632566-071E-4A02-92C1-4BD907065736}", "Version") == null)
			{
				this.m_bInstalled = false;
			}

			csAppName = GetAppString();

			// -1 means no edition matched. It stays -1 when setup.ini is missing (null) or AppName
			// is empty, and the default logo is then shown.
			this.m_nAppLevel = -1;
			if ((csAppName == null ? 0 : csAppName.Length) != 0)
			{
				// Substring tests run in order, so the first matching edition name wins. Two
				// different names both map to level 4, and two others both map to level 2.
				if (csAppName.IndexOf("BounceBack Express") >= 0)
				{
					this.m_nAppLevel = 1;
				}
				else if (csAppName.IndexOf("BounceBack Professional") >= 0 || csAppName.IndexOf("Final Backup") >= 0)
				{
					this.m_nAppLevel = 4;
				}
				else if (csAppName.IndexOf("Final Transfer") >= 0 || csAppName.IndexOf("BounceBack Transfer") >= 0)
				{
					this.m_nAppLevel = 2;
				}
				else if (csAppName.IndexOf("BounceBack Enterprise") >= 0)
				{
					this.m_nAppLevel = 16;
				}
				else if (csAppName.IndexOf("BounceBack Server") >= 0)
				{
					this.m_nAppLevel = 8;
				}
			}

			CStrings loc = new CStrings(this.m_nLangID, this.m_nAppLevel);
			this.btnInstall.Text = loc.Install;
			this.btnUpdate.Text = loc.Update;
			this.btnHelp.Text = loc.Help;
			this.btnExit.Text = loc.Exit;

			// Language 17 overrides the edition choice and always shows the pbLogoFB logo.
			// Otherwise exactly one logo is picked by level, and pbLogoBB covers -1 and any
			// unmatched value.
			if (this.m_nLangID == 17)
			{
				this.pbLogoFB.Show();
			}
			else if (this.m_nAppLevel == 1)
			{
				this.pbLogoExp.Show();
			}
			else if (this.m_nAppLevel == 4)
			{
				this.pbLogoPro.Show();
			}
			else if (this.m_nAppLevel == 16)
			{
				this.pbLogoEnt.Show();
			}
			else if (this.m_nAppLevel == 2)
			{
				this.pbLogoTrn.Show();
			}
			else if (this.m_nAppLevel == 8)
			{
				this.pbLogoServer.Show();
			}
			else
			{
				this.pbLogoBB.Show();
			}

			// Image scaling runs only when the form's size differs from 673 by 325.
			Point value = new Point(673, 325);
			if (this.Width != value.X || this.Height != value.Y)
			{
				CUtil.GetInstance().ScaleFormImages(this);
			}

			Bitmap bgBitmap = new Bitmap(this.BackgroundImage);
			// The window's Region is built from a copy of the background image with 75 passed in,
			// so painting and clicks are limited to that region.
			this.Region = CUtil.GetInstance().GetNonTransparentRegionByAlpha(bgBitmap, 75);
			
			Point point = default(Point);
			screen = System.Windows.Forms.Screen.PrimaryScreen;
			// Integer division centers the form in the primary screen's working area. For a 1920
			// by 1040 area and a 673 by 325 form: X = 960 - 336 = 624 and Y = 520 - 162 = 358.
			point.X = screen.WorkingArea.Size.Width / 2 - this.Size.Width / 2;
			point.Y = screen.WorkingArea.Size.Height / 2 - this.Size.Height / 2;
			this.Location = point;
		}

		private void Form1_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// Stores the screen position where the left button went down. MouseMove measures
				// each drag step from this point.
				Point screenLocation = base.PointToScreen(new Point(e.X, e.Y));
				m_mouseX = screenLocation.X;
				m_mouseY = screenLocation.Y;
			}
		}

		private void Form1_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				Point screenLocation = base.PointToScreen(new Point(e.X, e.Y));
				if (m_mouseX != screenLocation.X || m_mouseY != screenLocation.Y)
				{
					// Moves the window by the cursor's screen delta. For example, with the window
					// at (100,100) and the cursor going from (300,300) to (310,305), the new
					// location is (110,105).
					Point offsetPoint = new Point(base.DesktopLocation.X - m_mouseX + screenLocation.X, base.DesktopLocation.Y - m_mouseY + screenLocation.Y);
					base.DesktopLocation = offsetPoint;
					base.Invalidate();
					base.Update();
					// Resets the reference point so the next move adds only its own delta.
					m_mouseX = screenLocation.X;
					m_mouseY = screenLocation.Y;
				}
			}
		}

		private void btnInstall_Click(object sender, EventArgs e)
		{
			string setupPath;
			// The installer is expected at Software\Setup.exe under the launcher's folder. If it
			// is absent, the click does nothing.
			setupPath = string.Format("{0}\\{1}\\{2}", Application.StartupPath, "Software", "Setup.exe");

			if (File.Exists(setupPath))
			{
				Hide();
				CUtil.GetInstance().LaunchNewProcess(setupPath, null, false, null);

				// This wait-and-recheck runs only if the product was found at load. It sleeps 7
				// seconds, waits for the first process named "setup", and rechecks both uninstall
				// keys. If neither key has a Version, it clears the flag and runs the install
				// again; that second call skips this block.
				if (m_bInstalled)
				{
					Process[] runningProcesses;
					Thread.Sleep(7000);
					runningProcesses = Process.GetProcessesByName("setup");
					if (runningProcesses.Length != 0)
					{
						CRegistryAccess regAccess;
						runningProcesses[0].WaitForExit();
						regAccess = new CRegistryAccess((BBResources)null);
						new CStrings(m_nLangID, m_nAppLevel);
						if (regAccess.GetMiscValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{95632566-071E-4A02-92C1-4BD907065736}", "Version") == null
							&& regAccess.GetMiscValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{95632566-071E-4A02-92C1-4BD907065736}", "Version") == null)
						{
							this.m_bInstalled = false;
							btnInstall_Click(null, null);
						}
					}
				}
				// Once the installer has been launched, the launcher ends with code 1.
				Module.exit(1);
			}
		}

		private void btnUpdate_Click(object sender, EventArgs e)
		{
			StringBuilder sbUpgradeUrl;
			string url;
			IntPtr lpdwFlags = default(IntPtr);
			// The upgrade page is opened only when Module.InternetGetConnectedState returns
			// nonzero. Otherwise the click does nothing.
			if (Module.InternetGetConnectedState(lpdwFlags, 0u) != 0)
			{
				sbUpgradeUrl = new StringBuilder(500);
				GetRegPromptString("Web URLs", "upgrade", sbUpgradeUrl);
				// An empty result means RegPrompt.ini is absent or has no "upgrade" key under "Web
				// URLs", so the built-in address is used.
				if (sbUpgradeUrl.Length == 0)
				{
					url = "http://www.vendor.example";
				}
				else
				{
					url = sbUpgradeUrl.ToString();
				}
				OpenURL(url );
			}
		}

		private void GetRegPromptString(string szAppName, string szKeyName, StringBuilder sbReturnedString)
		{
			StringBuilder sbFileName;
			string fileName = string.Format("{0}\\{1}", Application.StartupPath, "Software\\RegPrompt.ini");
			if (File.Exists(fileName))
			{
				sbFileName = new StringBuilder(500);
				sbFileName.Append(fileName);
				// Reads the key from Software\RegPrompt.ini with an empty default, writing at most
				// the builder's capacity into it.
				Module.GetPrivateProfileString(szAppName, szKeyName, "", sbReturnedString, (uint)sbReturnedString.Capacity, sbFileName);
			}
			else
			{
				// When the file is missing, the caller's builder is left unchanged, so a fresh
				// builder stays empty.
				sbReturnedString.Append("");
			}
		}

		private string GetAppString()
		{
			StringBuilder sbAppName;
			StringBuilder sbFileName;
			string fileName = string.Format("{0}\\{1}", Application.StartupPath, "Software\\setup.ini");
			if (File.Exists(fileName))
			{
				sbFileName = new StringBuilder(500);
				sbAppName = new StringBuilder(500);
				sbFileName.Append(fileName);
				// Returns the Startup/AppName value, or an empty string when the key is missing.
				// Null is returned only when setup.ini does not exist.
				Module.GetPrivateProfileString("Startup", "AppName", "", sbAppName, (uint)sbAppName.Capacity, sbFileName);
				return sbAppName.ToString();
			}
			return null;
		}

		private void OpenURL(string szUrl)
		{
			Process process = new Process();
			process.StartInfo.UseShellExecute = true;
			process.StartInfo.FileName = szUrl;
			// The URL is shell-executed. When a new process starts, this call blocks the UI thread
			// until that process exits.
			if (process.Start() == true)
			{
				process.WaitForExit();
				process.Close();
			}
		}

		private void btnHelp_Click(object sender, EventArgs e)
		{
			string chmFilePath;
			StringBuilder topicToOpen;
			chmFilePath = string.Format("{0}\\{1}",Application.StartupPath, "BBQuickStart.chm");
			if (File.Exists(chmFilePath))
			{
				topicToOpen = new StringBuilder("");
				// The language IDs 7, 10, 12, 16 and 19 select localized topics inside
				// BBQuickStart.chm. Every other language opens Section5.html.
				switch (this.m_nLangID)
				{
				case 7:
					topicToOpen.Append("German/Section_2_1_Ger.htm");
					break;
				case 10:
					topicToOpen.Append("Spanish/Section_2_1_spn.htm");
					break;
				case 12:
					topicToOpen.Append("French/Section_2_1_frn.htm");
					break;
				case 16:
					topicToOpen.Append("Italian/Section_2_1_ita.htm");
					break;
				case 19:
					topicToOpen.Append("Dutch/Section_2_1_ntl.htm");
					break;
				default:
					topicToOpen.Append("Section5.html");
					break;
				}
				if (topicToOpen.Length != 0)
				{
					Help.ShowHelp(this, chmFilePath, HelpNavigator.Topic, topicToOpen.ToString());
				}
				else
				{
					Help.ShowHelp(this, chmFilePath);
				}
			}
		}

		private void btnExit_Click(object sender, EventArgs e)
		{
			Module.exit(0);
		}
		
		protected Mutex m_pMutex;
		protected int m_nLangID;
		/// <summary>
		/// Edition level from setup.ini: 1, 2, 4, 8 or 16, or -1 when nothing matched.
		/// </summary>
		protected int m_nAppLevel;
		/// <summary>
		/// Set at load from the uninstall keys. The install handler clears it once the product is
		/// still missing after setup ends.
		/// </summary>
		protected bool m_bInstalled;
		/// <summary>
		/// Last cursor position in screen coordinates, shared by MouseDown and MouseMove.
		/// </summary>
		private int m_mouseX;
		private int m_mouseY;
		private TALDARENControls.TALDARENButton btnInstall;
		private TALDARENControls.TALDARENButton btnExit;
		private TALDARENControls.TALDARENButton btnHelp;
		private TALDARENControls.TALDARENButton btnUpdate;
		private PictureBox pbLogoExp;
		private PictureBox pbLogoTrn;
		private PictureBox pbLogoEnt;
		private PictureBox pbLogoPro;
		private PictureBox pbLogoBB;
		private PictureBox pbLogoBBBolt;
		private PictureBox pbLogoFB;
		private PictureBox pbLogoServer;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
	}
}
