/*
 * Shows a top-most prompt with a message, an OK button and a checkbox, unless the stored
 * application value "TechRepair"/"OutlookPrompt" is "NO", in which case the constructor calls
 * Module1.exit(0) before building any controls. Ticking the checkbox and pressing OK stores "NO",
 * so later constructions take that early exit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using GalmeNia;

namespace MelroTix
{
	public class OutlookPrompt : BBDialog
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.CheckBox checkBox1;

		private System.ComponentModel.Container components = null;

		public OutlookPrompt()
		{
			object val = CRegistryAccess.GetInstance().GetAppValue("TechRepair", "OutlookPrompt", false); 
			// Only the exact, case-sensitive string "NO" suppresses the prompt; a null value or
			// any other string lets it show.
			if (val != null && ((string)val).Equals("NO"))
			{
				Module1.exit(0);
			}
			
			InitializeComponent();

			// load the resources now.
			ResourceLoader loader = ResourceLoader.GetInstance();
			// Set after InitializeComponent so these texts replace the ones the designer resources
			// applied.
			label1.Text = loader.LoadString("CCBB0015");
			checkBox1.Text = loader.LoadString("CCBB0016");

			Text = loader.LoadUntranslatedString("BAPP0001");
		}

		public virtual void OnInitControls() {}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
					components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(OutlookPrompt));
			this.label1 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// checkBox1
			// 
			resources.ApplyResources(this.checkBox1, "checkBox1");
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.UseVisualStyleBackColor = true;
			// 
			// OutlookPrompt
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OutlookPrompt";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.TopMost = true;
			this.Load += new System.EventHandler(this.OutlookPrompt_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private void OutlookPrompt_Load(object sender, System.EventArgs e)
		{
			// adjust screen to compensate for 120 dpi scaling
			if (RuntimeEnvironment.GetInstance().IsHighDPI())
			{
				SizeF factor = new SizeF(RuntimeEnvironment.ScaleX, RuntimeEnvironment.ScaleY);
				// Scales control sizes and positions before the base dialog's load handler runs.
				this.Scale(factor);
			}
			
			this.BBDialog_Load(sender, e);
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			// save don't show anymore registry
			if (checkBox1.Checked)
			{
				CRegistryAccess.GetInstance().SetAppValue("TechRepair", "OutlookPrompt", "NO");
			}
		}
	}
}
