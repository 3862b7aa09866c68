namespace BBSetup
{
	partial class Form1
	{
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.btnInstall = new TALDARENControls.TALDARENButton();
			this.btnUpdate = new TALDARENControls.TALDARENButton();
			this.btnHelp = new TALDARENControls.TALDARENButton();
			this.btnExit = new TALDARENControls.TALDARENButton();
			this.pbLogoExp = new System.Windows.Forms.PictureBox();
			this.pbLogoTrn = new System.Windows.Forms.PictureBox();
			this.pbLogoEnt = new System.Windows.Forms.PictureBox();
			this.pbLogoPro = new System.Windows.Forms.PictureBox();
			this.pbLogoBB = new System.Windows.Forms.PictureBox();
			this.pbLogoBBBolt = new System.Windows.Forms.PictureBox();
			this.pbLogoFB = new System.Windows.Forms.PictureBox();
			this.pbLogoServer = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pbLogoExp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLogoTrn)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLogoEnt)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLogoPro)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLogoBB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLogoBBBolt)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLogoFB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLogoServer)).BeginInit();
			this.SuspendLayout();
			// 
			// btnInstall
			// 
			this.btnInstall.DrawingMethod = TALDARENControls.TALDARENButton.DrawMethod.UsingImages;
			resources.ApplyResources(this.btnInstall, "btnInstall");
			this.btnInstall.ForeColor = System.Drawing.Color.White;
			this.btnInstall.Name = "btnInstall";
			this.btnInstall.NormalImage = ((System.Drawing.Bitmap)(resources.GetObject("btnInstall.NormalImage")));
			this.btnInstall.RolloverImage = ((System.Drawing.Bitmap)(resources.GetObject("btnInstall.RolloverImage")));
			this.btnInstall.PressedImage = ((System.Drawing.Bitmap)(resources.GetObject("btnInstall.PressedImage")));
			this.btnInstall.WantShadow = true;
			this.btnInstall.Click += new System.EventHandler(this.btnInstall_Click);
			// 
			// btnUpdate
			// 
			this.btnUpdate.DrawingMethod = TALDARENControls.TALDARENButton.DrawMethod.UsingImages;
			resources.ApplyResources(this.btnUpdate, "btnUpdate");
			this.btnUpdate.ForeColor = System.Drawing.Color.White;
			this.btnUpdate.Name = "btnUpdate";
			this.btnUpdate.NormalImage = ((System.Drawing.Bitmap)(resources.GetObject("btnUpdate.NormalImage")));
			this.btnUpdate.RolloverImage = ((System.Drawing.Bitmap)(resources.GetObject("btnUpdate.RolloverImage")));
			this.btnUpdate.PressedImage = ((System.Drawing.Bitmap)(resources.GetObject("btnUpdate.PressedImage")));
			this.btnUpdate.WantShadow = true;
			this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
			// 
			// btnHelp
			// 
			this.btnHelp.DrawingMethod = TALDARENControls.TALDARENButton.DrawMethod.UsingImages;
			resources.ApplyResources(this.btnHelp, "btnHelp");
			this.btnHelp.ForeColor = System.Drawing.Color.White;
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.NormalImage = ((System.Drawing.Bitmap)(resources.GetObject("btnHelp.NormalImage")));
			this.btnHelp.RolloverImage = ((System.Drawing.Bitmap)(resources.GetObject("btnHelp.RolloverImage")));
			this.btnHelp.PressedImage = ((System.Drawing.Bitmap)(resources.GetObject("btnHelp.PressedImage")));
			this.btnHelp.WantShadow = true;
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// btnExit
			// 
			this.btnExit.DrawingMethod = TALDARENControls.TALDARENButton.DrawMethod.UsingImages;
			resources.ApplyResources(this.btnExit, "btnExit");
			this.btnExit.ForeColor = System.Drawing.Color.White;
			this.btnExit.Name = "btnExit";
			this.btnExit.NormalImage = ((System.Drawing.Bitmap)(resources.GetObject("btnExit.NormalImage")));
			this.btnExit.RolloverImage = ((System.Drawing.Bitmap)(resources.GetObject("btnExit.RolloverImage")));
			this.btnExit.PressedImage = ((System.Drawing.Bitmap)(resources.GetObject("btnExit.PressedImage")));
			this.btnExit.WantShadow = true;
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// pbLogoExp
			// 
			this.pbLogoExp.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.pbLogoExp, "pbLogoExp");
			this.pbLogoExp.Name = "pbLogoExp";
			this.pbLogoExp.TabStop = false;
			// 
			// pbLogoTrn
			// 
			this.pbLogoTrn.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.pbLogoTrn, "pbLogoTrn");
			this.pbLogoTrn.Name = "pbLogoTrn";
			this.pbLogoTrn.TabStop = false;
			// 
			// pbLogoEnt
			// 
			this.pbLogoEnt.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.pbLogoEnt, "pbLogoEnt");
			this.pbLogoEnt.Name = "pbLogoEnt";
			this.pbLogoEnt.TabStop = false;
			// 
			// pbLogoPro
			// 
			this.pbLogoPro.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.pbLogoPro, "pbLogoPro");
			this.pbLogoPro.Name = "pbLogoPro";
			this.pbLogoPro.TabStop = false;
			// 
			// pbLogoBB
			// 
			this.pbLogoBB.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.pbLogoBB, "pbLogoBB");
			this.pbLogoBB.Name = "pbLogoBB";
			this.pbLogoBB.TabStop = false;
			// 
			// pbLogoBBBolt
			// 
			this.pbLogoBBBolt.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.pbLogoBBBolt, "pbLogoBBBolt");
			this.pbLogoBBBolt.Name = "pbLogoBBBolt";
			this.pbLogoBBBolt.TabStop = false;
			// 
			// pbLogoFB
			// 
			this.pbLogoFB.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.pbLogoFB, "pbLogoFB");
			this.pbLogoFB.Name = "pbLogoFB";
			this.pbLogoFB.TabStop = false;
			// 
			// pbLogoServer
			// 
			this.pbLogoServer.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.pbLogoServer, "pbLogoServer");
			this.pbLogoServer.Name = "pbLogoServer";
			this.pbLogoServer.TabStop = false;
			// 
			// Form1
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.pbLogoServer);
			this.Controls.Add(this.pbLogoFB);
			this.Controls.Add(this.pbLogoBBBolt);
			this.Controls.Add(this.pbLogoBB);
			this.Controls.Add(this.pbLogoPro);
			this.Controls.Add(this.pbLogoEnt);
			this.Controls.Add(this.pbLogoTrn);
			this.Controls.Add(this.pbLogoExp);
			this.Controls.Add(this.btnExit);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnUpdate);
			this.Controls.Add(this.btnInstall);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.Name = "Form1";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseMove);
			((System.ComponentModel.ISupportInitialize)(this.pbLogoExp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLogoTrn)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLogoEnt)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLogoPro)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLogoBB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLogoBBBolt)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLogoFB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pbLogoServer)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
