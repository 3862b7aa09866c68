/*
 * Shows a borderless dialog in one of two modes, chosen by whether a device-letter string is
 * passed. In shutdown mode, a one-second timer counts down from 30 through SetText and closes the
 * dialog with OK at zero. In drive mode, the dialog compares the device and registered letter
 * strings position by position and lists the differences. OK (or ChangeDriveLetter) then replaces
 * the first character of matching backup paths in the list and in every registered set, and
 * flushes them. FormClosing stops and releases the timer.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources; // for ResourceManager
using System.Reflection; // for the Assembly class.
using System.Runtime.InteropServices; // for MarshalAs
using System.Globalization;
using DrawingImage = System.Drawing.Image;
using GalmeNia;
using RuntimeEnvironment = GalmeNia.RuntimeEnvironment;
using TALDARENControls;

namespace MelroTix
{
	/// <summary>
	/// Summary description for BackupPrompt.
	/// </summary>
	public class BackupPrompt : BBDialog
	{
		/// <summary>
		/// Holds the most recently constructed instance, since the constructor overwrites it each
		/// time.
		/// </summary>
		public static BackupPrompt m_CProg = null;
		private bool m_bReassigned;
		private bool m_bShutdown;
		private CBackupList	m_bsl;
		private CultureInfo cult;
		private int m_mouseX;
		private int m_mouseY;
		/// <summary>
		/// Seconds left in shutdown mode; TimerTicked decrements it and closes the dialog when it
		/// reaches zero or below.
		/// </summary>
		private int nShutdownSeconds;
		private string m_szSdMsg;
		private string m_szDev;
		private string m_szReg;
		private Timer m_timer;

        /// <summary>
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.Container components = null;

		private TALDARENButton btnOK;
		private TALDARENButton btnCancel;
		private Label lblDriveLetters;
		private Label lblTitle;

		// public: ************************************************************************
		public BackupPrompt( CBackupList bsl, string szSdMsg, string szDev, string szReg )
		{

			ResourceLoader res = ResourceLoader.GetInstance();

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_CProg = this;

			m_bsl = bsl;

			m_szSdMsg = szSdMsg;
			m_szDev   = szDev;
			m_szReg   = szReg;

			m_bShutdown   = false;
			m_bReassigned = false;
			// A null szDev selects shutdown mode; otherwise szReg is read for its Length, so it
			// must also be non-null.
			if ( null == szDev )
			{
				// shutdown version.
				m_bShutdown    = true;
				nShutdownSeconds = 30;
				SetText( 30 );
				m_timer        = new Timer();
				m_timer.Tick  += new EventHandler( TimerTicked );
				m_timer.Interval = 1000; //1 second
				m_timer.Start();
			}
			else
			{
				string szTemp = res.LoadString( "DUPB0007" );
				int cchPathsLen;
				int j = 0;
				if ( szDev.Length > szReg.Length )
					cchPathsLen = szDev.Length;
				else
					cchPathsLen = szReg.Length;
				// Walks up to the longer string's length, but j caps the listing at the first
				// three positions that differ or where only one string has a letter.
				for ( int i = 0; i < cchPathsLen; i++ )
				{
					if ( j < 3 &&
						 (szDev.Length <= i || szReg.Length <= i || szDev[i] != szReg[i]) )
					{
						string szDrvLetters;
						// The position lies past the end of szReg, so the letter exists only in
						// szDev; for example, dev "CDE" and reg "CD" report E with DUPB0004 at
						// i=2.
						if ( (i+1) > szReg.Length )
						{
							StringBuilder szTmp3 = new StringBuilder( 16 );
							szTmp3.Insert(0, szDev[i] );
							szDrvLetters = string.Format( "{0}:  {1}\n", szTmp3, res.LoadString( "DUPB0004" ) );
						}
						else if ( (i+1) > szDev.Length )
						{
							// The position lies past the end of szDev, so the letter exists only
							// in szReg and is reported with DUPB0005.
							StringBuilder szTmp3 = new StringBuilder( 16 );
							szTmp3.Insert(0, szReg[i] );
							szDrvLetters = string.Format( "{0}:  {1}\n", szTmp3, res.LoadString( "DUPB0005" ) );
						}
						else
						{
							StringBuilder lpWeekTemp = new StringBuilder( 16 );
							lpWeekTemp.Insert(0, szDev[i] );
							StringBuilder szBuf = new StringBuilder( 16 );
							szBuf.Insert(0, szReg[i] );
							// Both strings have a letter here but they differ; for example, dev
							// "CDE" and reg "CDF" give "F: … E:". Only this case marks the prompt
							// as reassigned, which later enables remapping and flushing.
							szDrvLetters = string.Format( "{0}: {1} {2}:\n", szBuf, res.LoadString( "DUPB0006" ), lpWeekTemp );
							m_bReassigned = true;
						}

						szTemp += szDrvLetters;
						j++;
					}
				}

				szTemp = string.Concat( szTemp, res.LoadString( "DUPB0008" ) );
				lblDriveLetters.Text = szTemp;
			}

			// The form starts fully transparent when fading is wanted, and fully opaque otherwise.
			if( Fader.WantFading() )
				this.Opacity = 0;
			else
				this.Opacity = 1;
		 }

		public void SetText(int nSeconds)
		{
			ResourceLoader res = ResourceLoader.GetInstance();
			string strSecondsMsg;
				// Substitutes the seconds count for the "^1" placeholder, and Update repaints at
				// once so each tick is visible.
				strSecondsMsg = m_szSdMsg.Replace("^1", nSeconds.ToString());
				lblDriveLetters.Text = strSecondsMsg;
				Update();

		}
		
		public void TimerTicked(object sender, EventArgs args)
		{
			// The countdown starts at 30, so the first tick shows 29 and the thirtieth tick
			// reaches 0 and closes with OK.
			nShutdownSeconds--;
			SetText(nShutdownSeconds);
			if ( nShutdownSeconds <= 0 )
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( [MarshalAs( UnmanagedType.U1 )] bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupPrompt));
			this.lblDriveLetters= new System.Windows.Forms.Label();
			this.lblTitle = new System.Windows.Forms.Label();
			this.btnOK = new TALDARENControls.TALDARENButton();
			this.btnCancel = new TALDARENControls.TALDARENButton();
			this.SuspendLayout();
			// 
			// lblDriveLetters
			// 
			this.lblDriveLetters.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblDriveLetters, "lblDriveLetters");
			this.lblDriveLetters.ForeColor = System.Drawing.Color.SaddleBrown;
			this.lblDriveLetters.Name = "lblDriveLetters";
			// 
			// lblTitle
			// 
			this.lblTitle.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.lblTitle, "lblTitle");
			this.lblTitle.ForeColor = System.Drawing.Color.White;
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BackupPrompt_MouseMove);
			this.lblTitle.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BackupPrompt_MouseDown);
			// 
			// btnOK
			// 
			this.btnOK.BackColor = System.Drawing.Color.Transparent;
			this.btnOK.BottomMargin = 0F;
			this.btnOK.DesignModeResourceFile = "";
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.btnOK, "btnOK");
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
			this.btnCancel.BackColor = System.Drawing.Color.Transparent;
			this.btnCancel.BottomMargin = 0F;
			this.btnCancel.DesignModeResourceFile = "";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.LeftMargin = 0F;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.ResourceName = "BounceBack.BBControlCenter.Button.Standard123x27";
			this.btnCancel.RightMargin = 0F;
			this.btnCancel.TopMargin = 0F;
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.WantShadow = false;
			// 
			// BackupPrompt
			// 
			resources.ApplyResources(this, "$this");
			this.ControlBox = false;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblTitle);
			this.Controls.Add(this.lblDriveLetters);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "BackupPrompt";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.BackupPrompt_Load);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BackupPrompt_MouseDown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BackupPrompt_FormClosing);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BackupPrompt_MouseMove);
			this.ResumeLayout(false);

		}
		#endregion

		private void BackupPrompt_Load(object sender, System.EventArgs e)
		{
			CMainClass bbLib = CMainClass.GetInstance();
			

					ResourceLoader res = ResourceLoader.GetInstance();
					BackgroundImage = (DrawingImage)res.LoadBitmap("BounceBack.BBControlCenter.Dialog.Standard332x228.Background");

					// The window shape is cut from the background bitmap's alpha, so it must be
					// set after BackgroundImage is loaded.
					Region = ResourceLoader.AlphaBitmapToRegion( BackgroundImage, (byte)255, false );

					if ( RuntimeEnvironment.GetInstance().IsCustomScaling() )
					{
						SizeF f = res.GetScalingFactor();
						Scale(f);
					}
					else
					{
						Width  = BackgroundImage.Width;
						Height = BackgroundImage.Height;
					}


					// localize the texts here:
					btnOK.Text     = res.LoadString( "BUTN0016" );		// "_Ok"
					btnCancel.Text = res.LoadString( "BUTN0008" );
					lblTitle.Text  = res.LoadUntranslatedString( "BAPP0001" );
					// small tweaking of the title font for the Japanese lite app.
					if ( (bbLib.nAppLevel & 2) != 0 )
					{
						if ( (bbLib.nLangID & 0xff) == 17 )
						{
							if ( lblTitle.Font.Size != 8.0f )
							{
								Font font = new Font( lblTitle.Font.Name, 8.0f, lblTitle.Font.Style, lblTitle.Font.Unit, lblTitle.Font.GdiCharSet, lblTitle.Font.GdiVerticalFont );
								double fSize2 = lblTitle.Font.Size;
								if ( fSize2 != font.Size )
									lblTitle.Font = font;
							}
						}
					}

						// Show window center parent and on top of it:
						Point point = new Point();
						Form frmParent = Owner;
						// A parent whose X is exactly 10000 is handled like no parent at all, so
						// the dialog is centered on the primary screen instead.
						if ( null != frmParent && frmParent.Location.X != 10000  )
						{
							point.X = frmParent.Location.X + ((frmParent.Width - Width)/2);
							point.Y = frmParent.Location.Y + ((frmParent.Height - Height)/2);
						}
						else
						{
							// Find the width and height of the screen's working area.
							Rectangle r;
							Screen screen = Screen.PrimaryScreen;
							r = screen.WorkingArea;
							Size scrWorkingAreaSize = r.Size;
							Size windowSize = Size;

							int wWidth = windowSize.Width/2;
							// Centering uses only the working area's size, not its origin; for
							// example, a 1920-wide area and a 332-wide dialog give X = 960 - 166 =
							// 794.
							point.X = scrWorkingAreaSize.Width/2-(windowSize.Width)/2;

							// Find the height of the screen's working area.
							r = screen.WorkingArea;
							scrWorkingAreaSize = r.Size;
							windowSize = Size;

							int wHeight = windowSize.Height/2;
							point.Y = scrWorkingAreaSize.Height/2-(windowSize.Height)/2;
					}

					Location = point;
					// The base dialog's load logic runs only after the image, size and location
					// are all set.
					BBDialog_Load( sender, e );
					
	}
#region Event handlers copied here from BBDialog:

		private void BackupPrompt_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			BBDialog_MouseDown( sender, e );
		}

		private void BackupPrompt_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			BBDialog_MouseMove( sender, e );
		}

		private void BackupPrompt_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			BBDialog_FormClosing( sender, e );
			// The timer is released only when the base handler did not cancel the close, so a
			// cancelled close keeps the countdown running.
			if ( null != m_timer && !e.Cancel )
			{
				m_timer.Stop();
				m_timer.Dispose();
				m_timer = null;
			}
		}
#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			CMainClass bbLib = CMainClass.GetInstance();
			// Paths are remapped only in drive mode and only when at least one letter actually
			// differed.
			if ( false == m_bShutdown && true == m_bReassigned )
			{
				CRegistryAccess ra = CRegistryAccess.GetInstance();
				int i = 0;
				// The done flags stop a path from being remapped twice in chained swaps. With reg
				// "CD" and dev "DE", "C:\x" becomes "D:\x" at i=0 and is skipped at i=1.
				bool[] abItemDone = new bool[ m_bsl.BackupItemCount ];
				bool[][] abSetDone = new bool[ bbLib.pBackup.BackupSetCount ][];
				for ( int s = 0; s < abSetDone.Length; s++ )
					abSetDone[s] = new bool[ bbLib.pBackup[s].BackupItemCount ];
				if (0 < m_szDev.Length)
				{
					do
					{
						int j = 0;
						if (0 < m_bsl.BackupItemCount)
						{
							do
							{
								// The length check guards the case where szDev is longer than
								// szReg, so there is no registered letter at i.
								if ( i < m_szReg.Length && !abItemDone[j] && m_bsl[j].szBackupPath[0] == m_szReg[i] )
								{
									StringBuilder szPath = new StringBuilder( m_bsl[j].szBackupPath );
									szPath[0] = m_szDev[i];
									m_bsl[j].szBackupPath = szPath.ToString();
									abItemDone[j] = true;
								}
								j++;
							} while (j < m_bsl.BackupItemCount);
						}
						
						int n = 0;
						if ( 0 < bbLib.pBackup.BackupSetCount )
						{
							do
							{
								int k = 0;
								if ( 0 < bbLib.pBackup[n].BackupItemCount )
								{
									do
									{
										if ( i < m_szReg.Length )
										{
											// Every registered set receives the same letter
											// mapping as the list, tracked by its own per-set,
											// per-item flags.
											if (!abSetDone[n][k] && bbLib.pBackup[n].get_BackupPath(k)[0] == m_szReg[i])
											{
												StringBuilder szTemp = new StringBuilder( bbLib.pBackup[n].get_BackupPath( k ) );
												szTemp[0] = m_szDev[i];
												bbLib.pBackup[n].set_BackupPath( k, szTemp.ToString() );
												abSetDone[n][k] = true;
											}
										}
										k += 1;
									} while (k < bbLib.pBackup[n].BackupItemCount);
								}
								n = n + 1;
							} while (n < bbLib.pBackup.BackupSetCount);
						}
						i++;
					} while (i < m_szDev.Length);
				}
			}
			
			// Flushes the sets and options to the registry whenever a reassignment was detected,
			// and registry errors are passed to CErrors.
			if ( m_bReassigned )
			{
				CErrors error = new CErrors();
				try
				{
					           bbLib.pBackup.FlushRegisteredBackupSets( bbLib.nAppLevel );
					           bbLib.FlushRegisteredBackupOptions();
                               
				}
				catch ( stRegError ex )
				{
					error.HandleRegistryError(ex);
				}
			}
		}

		public void ChangeDriveLetter()
		{
			// Runs the same remap-and-flush logic as pressing OK; the handler never reads its
			// sender or args, so nulls are fine.
			btnOK_Click( null, null );
		}
	}
}
