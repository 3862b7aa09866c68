/*
 * Lets the user activate the installed product by typing a product key in four five-character
 * boxes, and reports the licence state. Every box's TextChanged handler reruns
 * CheckActivationCode, which enables OK only when the first group starts with the letter expected
 * for the application level and the remaining groups pass simple shape checks. OK then calls
 * ActivateLicense, which stores this machine's ID in the registry, and saves the full key.
 * GetLicense later compares that stored ID with a freshly generated one, and falls back to the
 * trial status on any mismatch. SetApplicationLicenseWindow turns a product number and a day count
 * into the status text.
 */
namespace MelroTix
{
	using System;
	using System.Drawing;
	using System.Resources;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
	//
	using TALDARENControls;
	using Taldaren.Licensing;
	using GalmeNia;
	public class Activation : BBDialog
	{
		private int m_mouseX;
		private int m_mouseY;
		/// <summary>
		/// Generates the machine ID and reads the trial state; GetLicense replaces it with a fresh
		/// instance when asked to reread.
		/// </summary>
		private LicenseUtilities m_licUtil;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label pnlLabel1;
		private System.Windows.Forms.Panel panel1;
		/// <summary>
		/// First group of the key; like the other three boxes it upper-cases input, so its first
		/// character can be compared with the capital letters CheckActivationCode expects.
		/// </summary>
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.TextBox textBox3;
		private System.Windows.Forms.TextBox textBox4;
		private System.Windows.Forms.PictureBox pbHeaderImage;
		private TALDARENControls.TALDARENButton btnCancel;
		/// <summary>
		/// Opens the purchase web page rather than taking part in activation.
		/// </summary>
		private TALDARENControls.TALDARENButton taldarenButton1;
		private TALDARENControls.TALDARENButton btnOK;

		/// <summary>
		/// Last status found by GetLicense or set by ActivateLicense.
		/// </summary>
		private Taldaren.Licensing.LicenseStatus m_licStatus;

		/// <summary>
		/// The products a licence is made for. CheckActivationCode compares them with the
		/// application level's product bits less one (0x01 gives 0, 0x02 gives 1, 0x04 gives 3,
		/// 0x08 the server, 7); SetApplicationLicenseWindow names the first ones.
		/// </summary>
		private enum eProducts
		{
			eUltimate = 0,
			eTransfer = 1,
			eEssential = 2,
			eProfessional = 3,
			eTransferEngine5x = 4,
			eTransferPE = 5,
			ePridavexOEMTransfer = 6,
			eTransferServer = 7,
			eDellOEMTransfer = 8,
			eNorroroOEMTransfer = 9,
			eCylaDorOEMTransfer = 10,
			eQuestOEMTransfer = 11,
			eVARLicenseTransfer = 12,
			eGalririaOEMTransfer = 13,
			eUltimateMobile = 14,
			eProfessionalMobile = 15,
			eConnectUtilityOEMTransfer = 16,
			eCPMOEMTransfer = 17,
			eTransferDemo = 18,
			eTransferFreeDemo = 19,
			eTransferEval = 20,
			eTransferTrial = 21,
			eTransferVARTrial = 22,
			eMSPEval = 23,
			eMSPPESilentInstall = 24,
			eSiteEval = 25,
			eResellerEval = 26,
			ePridavexEval = 27,
			eNorroroEval = 28,
			eRALNEDOREval = 29,
			eResellerLic_2Users = 30,
			eResellerLic_5Users = 31,
			eResellerLic_10Users = 32,
			eResellerLic_25Users = 33,
			eResellerLic_50Users = 34,
			eResellerLic_100Users = 35,
			eNonEncryption = 36,
			eDellOEMTransfer_ServersOnly = 37,
			ePridavexOEMTransfer_OS_Upgrade = 38,
			eDellOEMTransfer_10Users_OS_Upgrade = 39,
			eDellOEMTransfer_25Users_OS_Upgrade = 40,
			eDellOEMLicense_10Users_FT = 41,
			eDellOEMLicense_25Users_FT = 42,
			eDellOEMLicense_Server_FT = 43,
			eDellOEMVARLicense_10Users_FT = 44,
			eDellOEMVARLicense_25Users_FT = 45,
			eDellOEMVARLicense_Server_FT = 46,
			eTransferEventLoggingSetupUtility = 47,
			eTransferLogCollectorUtility = 48,
			eDellOEM_BID1258 = 49,
			eRemoteOEMLicense_250OEMAccounts = 50,
			eRemoteOEMLicense_500OEMAccounts = 51,
			eUndefined = 52,
		}

		/// <summary>
		/// Primary language IDs (the low byte of the application's LangID), as Language has them.
		/// </summary>
		private enum eLangIds
		{
			/// <summary>
			/// CheckActivationCode compares this with the low byte of nLangID to choose 'J' instead
			/// of 'B' for the professional level.
			/// </summary>
			LangID_ja = (int)Language.LANGUAGE_JAPANESE,
		}

		/// <summary>
		/// SetApplicationLicenseWindow's product number for "no product": the status alone.
		/// </summary>
		private enum eFeatures
		{
			NONE = -1,
		}

		/// <summary>
		/// The web pages CRegistration.OpenWebURL opens: 0 the upgrade page, 1 registration,
		/// any other the page for trial users, where the product is bought.
		/// </summary>
		private enum eWebPage
		{
			UPGRADE = 0,
			REGISTER = 1,
			BUYNOW = 2,
		}

		/// <summary>
		/// The registry value under the product key that holds the ID of the machine this
		/// product was activated on (ActivateLicense).
		/// </summary>
		private const string ActivatedMachineValue = "MachineID";
	
		public Activation()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Created here so that GetLicense called without bReread has an instance to use.
			m_licUtil = new LicenseUtilities();
			//Check to see if we want fading, if we do start out with 0 and fade in
			if(GalmeNia.Fader.WantFading() == true )
			{
				// Starts fully transparent when fading is wanted; otherwise it is fully opaque, so
				// the dialog shows at once.
				this.Opacity = 0;
			}
			else
			{
				this.Opacity = 1;
			}
		}
		/// <summary>
		/// Reads this product's licence state: activated on this machine (ActivateLicense stored
		/// the machine's ID, from the Windows drive), or else the trial's, whose days left go to the
		/// application, where About and the control center show them (0 once activated or when the
		/// trial has run out). nApp is the product as SetApplicationLicenseWindow numbers them
		/// (0: the one installed, whose licence is the only one kept here); bReread reads the trial
		/// state again rather than what this dialog read before.
		/// </summary>
		public LicenseStatus GetLicense(int nApp, bool bReread)
		{
			// A new LicenseUtilities makes the trial state be read again rather than reusing the
			// earlier instance.
			if( bReread )
			{
				m_licUtil = new LicenseUtilities();
			}

			// Null when no machine ID was ever stored, which sends control to the trial branch.
			object activated = CRegistryAccess.GetInstance().GetAppValue("", ActivatedMachineValue, false);
			char chDrive = GetWindowsDrive();
			// Both the stored ID and a drive letter are needed. An ID stored on another machine,
			// or a missing system drive, does not match, so the trial status applies instead.
			if( activated != null && chDrive != '\0' &&
				String.Compare( activated.ToString(), m_licUtil.GenerateMachineID(chDrive) ) == 0 )
			{
				m_licStatus = LicenseStatus.Activated;
				CMainClass.GetInstance().TrialDaysRemaining = 0;
			}
			else
			{
				m_licStatus = m_licUtil.GetLicenseStatus();
				// Only a valid trial reports days; an expired or other non-trial status gives 0.
				CMainClass.GetInstance().TrialDaysRemaining =
					(m_licStatus == LicenseStatus.TrialValid) ? m_licUtil.TrialDaysRemaining : 0;
			}
			return m_licStatus;
		}

		/// <summary>
		/// Records that this product is activated on this machine: the machine's ID, which
		/// LicenseUtilities makes from the drive chDrive, goes under the product key, where
		/// GetLicense finds it, and the trial's days no longer count. OK calls it only once
		/// CheckActivationCode has accepted the product key.
		/// </summary>
		private void ActivateLicense(char chDrive)
		{
			// Overwrites any ID stored before, so the last activation wins.
			CRegistryAccess.GetInstance().SetAppValue("", ActivatedMachineValue, m_licUtil.GenerateMachineID(chDrive));
			m_licStatus = LicenseStatus.Activated;
			CMainClass.GetInstance().TrialDaysRemaining = 0;
		}

		/// <summary>
		/// The letter of the drive Windows runs from, as OK passes it to ActivateLicense, or
		/// '\0' where there is none.
		/// </summary>
		private static char GetWindowsDrive()
		{
			string systemDirectory = System.Environment.SystemDirectory;
			// For example, a system directory of "C:\Windows\System32" gives 'C'; a null or empty
			// path gives '\0', which GetLicense treats as no match.
			return (systemDirectory != null && systemDirectory.Length != 0) ? systemDirectory[0] : '\0';
		}

		//Set the Window with the correct Registration Status
		public string SetApplicationLicenseWindow(int nApp,int nDaysRemaining)
		{
			ResourceLoader rl;
			string strApp = null;
			rl = ResourceLoader.GetInstance();

			//If it is NOT a Extract Licenes thn go ahaed
			if((CMainClass.GetInstance().nAppLevel & (int)(CMainClass.eAppFeatures.e_AppLevel_Extract) ) == 0)
			{
				switch (nApp)
				{
					case 0:
					{
						//Ultimate
						strApp = rl.LoadString("DUPB0077");
						break;
					}
					case 1:
					{
						// Tranfer
						strApp = rl.LoadString("BAPP0002");
						break;
					}
					case 2:
					{
						//Essential
						strApp = rl.LoadString("DUPB0070");
						break;
					}
					case 3:
					{
						strApp = rl.LoadString("DUPB0073");
						break;
					}
					case 4:
					{
						strApp = "";
						break;
					}
					case 5:
					{
						strApp = rl.LoadString("DUPB0071");
						break;
					}
					case 6:
					{
						 strApp = "" ;
						break;
					}
					case 7:
					{
						strApp = rl.LoadString("DUPB0076");
						break;
					}
					case 8:
					{
						strApp = rl.LoadString("DUPB0072");
						break;
					}
					case 9:
					{
						strApp = rl.LoadString("DUPB0075");
						break;
					}
					case 10:
					{
						strApp = rl.LoadString("DUPB0074");
						break;
					}
					default :
					{
						strApp = "" ;
						break;
					}
				}
			
				string strLicenseStatus = rl.LoadString("DUPB0078");
				// The status resource carries a "^1" placeholder for the day count; "D" writes
				// plain digits, for example 12 becomes "12".
				strLicenseStatus = strLicenseStatus.Replace("^1",nDaysRemaining.ToString("D"));
			
				// NONE (-1) passes through the switch's default branch, but the empty name is
				// dropped here.
				if(nApp == (int)eFeatures.NONE)
				{
					return strLicenseStatus;
				}
				return String.Format("{0}, {1}",strApp,strLicenseStatus);
			}
			return ""; //No License for this product
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( [MarshalAs(UnmanagedType.U1)] bool disposing )
		{
			// Only managed components are released when disposing; the base class is called in
			// both cases.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Activation));
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.textBox3 = new System.Windows.Forms.TextBox();
			this.textBox4 = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.pnlLabel1 = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.lblTitle = new System.Windows.Forms.Label();
			this.pbHeaderImage = new System.Windows.Forms.PictureBox();
			this.btnOK = new TALDARENControls.TALDARENButton();
			this.btnCancel = new TALDARENControls.TALDARENButton();
			this.taldarenButton1 = new TALDARENControls.TALDARENButton();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbHeaderImage)).BeginInit();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			resources.ApplyResources(this.textBox1, "textBox1");
			this.textBox1.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.textBox1.Name = "textBox1";
			this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
			// 
			// textBox2
			// 
			resources.ApplyResources(this.textBox2, "textBox2");
			this.textBox2.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.textBox2.Name = "textBox2";
			this.textBox2.TextChanged += new System.EventHandler(this.textBox2_TextChanged);
			// 
			// textBox3
			// 
			resources.ApplyResources(this.textBox3, "textBox3");
			this.textBox3.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.textBox3.Name = "textBox3";
			this.textBox3.TextChanged += new System.EventHandler(this.textBox3_TextChanged);
			// 
			// textBox4
			// 
			resources.ApplyResources(this.textBox4, "textBox4");
			this.textBox4.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.textBox4.Name = "textBox4";
			this.textBox4.TextChanged += new System.EventHandler(this.textBox4_TextChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Name = "label2";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Name = "label3";
			// 
			// pnlLabel1
			// 
			resources.ApplyResources(this.pnlLabel1, "pnlLabel1");
			this.pnlLabel1.Name = "pnlLabel1";
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.BackColor = System.Drawing.Color.Transparent;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.pnlLabel1);
			this.panel1.Name = "panel1";
			// 
			// lblTitle
			// 
			resources.ApplyResources(this.lblTitle, "lblTitle");
			this.lblTitle.BackColor = System.Drawing.Color.Transparent;
			this.lblTitle.ForeColor = System.Drawing.Color.White;
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Activation_MouseMove);
			this.lblTitle.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Activation_MouseDown);
			// 
			// pbHeaderImage
			// 
			resources.ApplyResources(this.pbHeaderImage, "pbHeaderImage");
			this.pbHeaderImage.BackColor = System.Drawing.Color.Transparent;
			this.pbHeaderImage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pbHeaderImage.Name = "pbHeaderImage";
			this.pbHeaderImage.TabStop = false;
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.BackColor = System.Drawing.Color.Transparent;
			this.btnOK.BottomMargin = 0F;
			this.btnOK.DesignModeResourceFile = "";
			this.btnOK.LeftMargin = 0F;
			this.btnOK.Name = "btnOK";
			this.btnOK.ResourceName = "BounceBack.BBControlCenter.Button.Standard123x27";
			this.btnOK.RightMargin = 0F;
			this.btnOK.TopMargin = 0F;
			this.btnOK.UseVisualStyleBackColor = false;
			this.btnOK.WantShadow = false;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.BackColor = System.Drawing.Color.Transparent;
			this.btnCancel.BottomMargin = 0F;
			this.btnCancel.DesignModeResourceFile = "";
			this.btnCancel.LeftMargin = 0F;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.ResourceName = "BounceBack.BBControlCenter.Button.Standard123x27";
			this.btnCancel.RightMargin = 0F;
			this.btnCancel.TopMargin = 0F;
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.WantShadow = false;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// taldarenButton1
			// 
			resources.ApplyResources(this.taldarenButton1, "taldarenButton1");
			this.taldarenButton1.BackColor = System.Drawing.Color.Transparent;
			this.taldarenButton1.BottomMargin = 0F;
			this.taldarenButton1.DesignModeResourceFile = "";
			this.taldarenButton1.LeftMargin = 0F;
			this.taldarenButton1.Name = "taldarenButton1";
			this.taldarenButton1.ResourceName = "BounceBack.BBControlCenter.Button.Standard123x27";
			this.taldarenButton1.RightMargin = 0F;
			this.taldarenButton1.TopMargin = 0F;
			this.taldarenButton1.UseVisualStyleBackColor = false;
			this.taldarenButton1.WantShadow = false;
			this.taldarenButton1.Click += new System.EventHandler(this.taldarenButton1_Click);
			// 
			// Activation
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.Color.LightSteelBlue;
			this.ControlBox = false;
			this.Controls.Add(this.taldarenButton1);
			this.Controls.Add(this.pbHeaderImage);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBox4);
			this.Controls.Add(this.textBox3);
			this.Controls.Add(this.textBox2);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.panel1);
			this.ForeColor = System.Drawing.Color.Black;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Activation";
			this.Load += new System.EventHandler(this.BBActivation_Load);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Activation_MouseDown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Activation_FormClosing);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Activation_MouseMove);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pbHeaderImage)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Sets the background, size, texts and header image for the current application level,
		/// then hands over to the base dialog's load logic.
		/// </summary>
		private void BBActivation_Load(object sender, System.EventArgs e)
		{
			ResourceLoader rl;
			int appLevel;
			CMainClass f = CMainClass.GetInstance();
			rl = ResourceLoader.GetInstance();

			this.BackgroundImage = (System.Drawing.Image)rl.LoadBitmap("BounceBack.BBControlCenter.Dialog.Activation.Background");
			this.Region = ResourceLoader.AlphaBitmapToRegion(this.BackgroundImage, 255, false);

			// With custom scaling the whole form is scaled by the runtime factors; otherwise it
			// simply takes the background bitmap's pixel size.
			if(GalmeNia.RuntimeEnvironment.GetInstance().IsCustomScaling() == true)
			{
				SizeF fScale = new SizeF(GalmeNia.RuntimeEnvironment.ScaleX, GalmeNia.RuntimeEnvironment.ScaleY);

				this.Scale(fScale);
			}
			else
			{
				this.Width = this.BackgroundImage.Width;
				this.Height = this.BackgroundImage.Height;
			}
			this.Text = rl.LoadUntranslatedString("BAPP0001");
			this.taldarenButton1.Text = rl.LoadString("BUTN0052");
			// Extract-level installs get a different title from the rest.
			if((f.nAppLevel & ((int)(CMainClass.eAppFeatures.e_AppLevel_Extract)) )!= 0)
			{
				this.lblTitle.Text = rl.LoadString("TRNS0015");
			}
			else
			{
				this.lblTitle.Text = rl.LoadString("DUPB0098");
			}
			this.btnOK.Text = rl.LoadString("BUTN0001");
		
			
			//
			// Set the Enabled state
			//
			this.btnOK.Enabled = false;
			appLevel = f.nAppLevel;
			// The bits are tested in this order, so when several are set the first match picks the
			// image; a level with none of them gets the last image.
			if((appLevel & ((int)(CMainClass.eAppFeatures.e_AppLevel_Extract))) != 0)
			{
				//Extract
				this.pbHeaderImage.Image = (System.Drawing.Image)rl.LoadBitmap("BounceBack.BBControlCenter.Activation.Transfer");
			}
			else if((appLevel & ((int)(CMainClass.eAppFeatures.e_AppLevel_Standard))) != 0)
			{
				//Express
				this.pbHeaderImage.Image = (System.Drawing.Image)rl.LoadBitmap("BounceBack.BBControlCenter.Activation.Express");
			}
			else if((appLevel & ((int)(CMainClass.eAppFeatures.e_AppLevel_Advanced))) != 0)
			{
				//Professional
				this.pbHeaderImage.Image = (System.Drawing.Image)rl.LoadBitmap("BounceBack.BBControlCenter.Activation.Professional");
			}
			else if((appLevel & ((int)(CMainClass.eAppFeatures.e_AppLevel_Ultimate))) != 0)
			{
				//Ultimate
				this.pbHeaderImage.Image = (System.Drawing.Image)rl.LoadBitmap("BounceBack.BBControlCenter.Activation.Ultimate");
			}
			else if((appLevel & ((int)(CMainClass.eAppFeatures.e_AppLevel_Essential))) != 0)
			{
				//Essential
				this.pbHeaderImage.Image = (System.Drawing.Image)rl.LoadBitmap("BounceBack.BBControlCenter.Activation.Essential");
			}
			else if((appLevel & ((int)(CMainClass.eAppFeatures.e_AppLevel_Mobile))) != 0)
			{
				//Mobile
				this.pbHeaderImage.Image = (System.Drawing.Image)rl.LoadBitmap("BounceBack.BBControlCenter.Activation.Mobile");
			}
			else
			{
				//Server
				this.pbHeaderImage.Image = (System.Drawing.Image)rl.LoadBitmap("BounceBack.BBControlCenter.Activation.Server");
			}

			// Runs after this dialog's own setup, so the base class sees the final image and size.
			BBDialog_Load(sender,e);
		}
		/// <summary>
		/// Returns true only when all four groups are five characters long, the first group starts
		/// with the expected letter, each group differs from the one before it, and the second
		/// group has digits at positions 1 and 3. Only neighbouring groups are compared, so groups
		/// one and three may be equal.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool CheckActivationCode()
		{
			char firstChar = new char();
			bool flgActivate = false;

			if(textBox1.TextLength == 5) 
			{
				// The level's low byte minus one selects the product. For example, a low byte of
				// 0x40 gives 63, which expects 'F'; a low byte of 0 gives -1 and matches no case.
				switch((CMainClass.GetInstance().nAppLevel & 0xFF) - 1)
				{
					case (int)eProducts.eUltimate: //Ultimate
						firstChar = 'A';
						break;

					case (int)eProducts.eTransfer: //Transfer
						firstChar = 'H';
						break;

					case (int)eProducts.eEssential: //Essential
						break;

					case (int)eProducts.eProfessional: //Professional
						// The professional level expects 'J' for a Japanese interface and 'B' for
						// every other language.
						firstChar = ((CMainClass.GetInstance().nLangID & 0xFF) == (int)eLangIds.LangID_ja) ? 'J' : 'B';
						break;

					case (int)eProducts.eTransferEngine5x: //5.x Transfer
						break;
					
					case (int)eProducts.eTransferPE:
						break;
					
					case (int)eProducts.ePridavexOEMTransfer:
						break;
					
					case (int)eProducts.eCPMOEMTransfer:
						break;
					
					case (int)eProducts.eDellOEMTransfer:
						break;

					case (int)eProducts.eNorroroOEMTransfer:
						break;

					case (int)eProducts.eCylaDorOEMTransfer:
						break;

					case (int)eProducts.eQuestOEMTransfer:
						break;

					case (int)eProducts.eVARLicenseTransfer:
						break;

					case (int)eProducts.eGalririaOEMTransfer:
						break;

					case (int)eProducts.eUltimateMobile:
						firstChar = 'D';//Mobile
						break;

					case (int)eProducts.eProfessionalMobile:
						break;

					case (int)eProducts.eConnectUtilityOEMTransfer:
						break;

					case (int)eProducts.eTransferServer:
						firstChar = 'C';
						break;

					case (int)eProducts.eTransferDemo:
					case (int)eProducts.eTransferFreeDemo:
					case (int)eProducts.eTransferEval:
					case (int)eProducts.eTransferTrial:
					case (int)eProducts.eTransferVARTrial:
					case (int)eProducts.eMSPEval:
					case (int)eProducts.eMSPPESilentInstall:
					case (int)eProducts.eSiteEval:
					case (int)eProducts.eResellerEval:
					case (int)eProducts.ePridavexEval:
					case (int)eProducts.eNorroroEval:
					case (int)eProducts.eRALNEDOREval:
					case (int)eProducts.eResellerLic_2Users:
					case (int)eProducts.eResellerLic_5Users:
					case (int)eProducts.eResellerLic_10Users:
					case (int)eProducts.eResellerLic_25Users:
					case (int)eProducts.eResellerLic_50Users:
					case (int)eProducts.eResellerLic_100Users:
						break;

					case (int)eProducts.eNonEncryption:
						firstChar = 'M';
						break;

					case (int)eProducts.eDellOEMTransfer_ServersOnly:
					case (int)eProducts.ePridavexOEMTransfer_OS_Upgrade:
					case (int)eProducts.eDellOEMTransfer_10Users_OS_Upgrade:
					case (int)eProducts.eDellOEMTransfer_25Users_OS_Upgrade:
					case (int)eProducts.eDellOEMLicense_10Users_FT:
					case (int)eProducts.eDellOEMLicense_25Users_FT:
					case (int)eProducts.eDellOEMLicense_Server_FT:
					case (int)eProducts.eDellOEMVARLicense_10Users_FT:
					case (int)eProducts.eDellOEMVARLicense_25Users_FT:
					case (int)eProducts.eDellOEMVARLicense_Server_FT:
					case (int)eProducts.eTransferEventLoggingSetupUtility:
					case (int)eProducts.eTransferLogCollectorUtility:
					case (int)eProducts.eDellOEM_BID1258:
					case (int)eProducts.eRemoteOEMLicense_250OEMAccounts:
					case (int)eProducts.eRemoteOEMLicense_500OEMAccounts:
						break;

					case (int)eProducts.eUndefined:
						break;

					// Lies outside eProducts and is reached only through a low byte of 0x40.
					case 63:
						firstChar = 'F';
						break;
				}

				// Index 0 exists because the length was checked as 5. Levels that set no letter
				// leave firstChar at '\0' here.
				if(textBox1.Text[0] != firstChar)
				{
					return false;
				}
            
				if(textBox2.TextLength == 5 && (string.Compare(textBox1.Text, textBox2.Text, false) != 0) )
				{
					// Zero-based positions, so the second and fourth characters: "X1Y2Z" passes,
					// "XY12Z" fails.
					if(Char.IsDigit(textBox2.Text, 1) && Char.IsDigit(textBox2.Text, 3))
					{
						if(textBox3.TextLength == 5 && (string.Compare(textBox2.Text, textBox3.Text, false) != 0))
						{
							if(textBox4.TextLength == 5 && (string.Compare(textBox3.Text, textBox4.Text, false) != 0))
							{
								flgActivate = true;
							}
						}
					}
				}
			}
			return flgActivate;
		}

		/// <summary>
		/// The form and the title label both send mouse-down events here, and they go on to the
		/// base dialog's handler.
		/// </summary>
		private void Activation_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			BBDialog_MouseDown(sender, e);
		}

		/// <summary>
		/// Mouse moves from the form and the title label are forwarded the same way.
		/// </summary>
		private void Activation_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			BBDialog_MouseMove(sender, e);
		}

		/// <summary>
		/// A full box reruns the whole check. On success OK takes focus; on failure focus moves to
		/// the next box, so typing flows from group to group. Any box that is not full disables OK.
		/// </summary>
		private void textBox1_TextChanged(object sender, System.EventArgs e)
		{
			if(textBox1.TextLength == 5)
			{
				if(CheckActivationCode() == true)
				{
					this.btnOK.Enabled = true;
					this.btnOK.Focus();
				}
				else
				{
					this.btnOK.Enabled = false;
					this.textBox2.Focus();
				}
			}
			else
			{
				this.btnOK.Enabled = false;
			}
		}

		/// <summary>
		/// Same as the first box, but failure moves focus to the third box.
		/// </summary>
		private void textBox2_TextChanged(object sender, System.EventArgs e)
		{
			if(textBox2.TextLength == 5)
			{
				if(CheckActivationCode() == true)
				{
					this.btnOK.Enabled = true;
					this.btnOK.Focus();
				}
				else
				{
					this.btnOK.Enabled = false;
					this.textBox3.Focus();
				}
			}
			else
			{
				this.btnOK.Enabled = false;
			}
		}

		/// <summary>
		/// Same pattern; failure moves focus to the fourth box.
		/// </summary>
		private void textBox3_TextChanged(object sender, System.EventArgs e)
		{
			if(textBox3.TextLength == 5)
			{
				if(CheckActivationCode() == true)
				{
					this.btnOK.Enabled = true;
					this.btnOK.Focus();
				}
				else
				{
					this.btnOK.Enabled = false;
					this.textBox4.Focus();
				}
			}
			else
			{
				this.btnOK.Enabled = false;
			}
		}

		/// <summary>
		/// The last box has no next box, so a failed check only leaves OK disabled.
		/// </summary>
		private void textBox4_TextChanged(object sender, System.EventArgs e)
		{
			if(textBox4.TextLength == 5)
			{
				if(CheckActivationCode() == true)
				{
					this.btnOK.Enabled = true;
					this.btnOK.Focus();
				}
				else
				{
					this.btnOK.Enabled = false;
				}
			}
			else
			{
				this.btnOK.Enabled = false;
			}
		}

		/// <summary>
		/// Closing is handled by the base dialog.
		/// </summary>
		private void Activation_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			BBDialog_FormClosing(sender, e);
		}

		/// <summary>
		/// Reached only while OK is enabled, which means CheckActivationCode has passed. It stores
		/// the machine ID first, then saves the key, then closes with OK.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			CRegistryAccess cra;
			
			// Takes the drive letter straight from the system directory, as GetWindowsDrive does,
			// without the empty-path check.
			ActivateLicense(System.Environment.SystemDirectory.Substring(0,1)[0]);
			this.DialogResult = DialogResult.OK;

			cra = CRegistryAccess.GetInstance();
			if(cra != null)
			{
				// The groups are joined with dashes, for example "AB1CD", "X1Y2Z", "PQRST" and
				// "LMNOP" are saved as "AB1CD-X1Y2Z-PQRST-LMNOP".
				String key = String.Format(@"{0}-{1}-{2}-", this.textBox1.Text, this.textBox2.Text, this.textBox3.Text);
				cra.SetAppValue("", "ProductKey", key + this.textBox4.Text);
			}
			this.Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Cancel writes nothing to the registry, so the licence state stays as it was.
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
		/// <summary>
		/// True when any argument after index 0, which holds the program path, equals
		/// "/USB-Reinstall" exactly, with case taken into account.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
			private bool IsRunningFromUSB()
		{
			string[] array;
			array = System.Environment.GetCommandLineArgs();
			if(array != null)
			{
				int n;
				n = array.Length;
				if(n > 1)
				{
					int i;
					for(i =  1; i < n; i++)
					{
						if(0 == string.Compare(array[i], "/USB-Reinstall"))
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		private void taldarenButton1_Click(object sender, System.EventArgs e)
		{
			// Opens the purchase page, whatever the current licence state is.
			CRegistration cr = new CRegistration();

			cr.OpenWebURL((int)eWebPage.BUYNOW);
		}

	}
}
