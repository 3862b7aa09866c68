namespace MelroTix
{
	partial class BackupSetEditor
	{
		private System.ComponentModel.IContainer components;
		private TaldarenUtilities.Controls.ClosableTabControl itemEditor;
		private TALDARENControls.TALDARENButton btnOK;
		private TALDARENControls.TALDARENButton btnCancel;
		private TALDARENControls.TALDARENButton btnRefresh;
		private TALDARENControls.TALDARENButton btnClose;
		private System.Windows.Forms.CheckBox chkVer;
		private System.Windows.Forms.CheckBox chkShd;
		private System.Windows.Forms.CheckBox chkExt;
		private System.Windows.Forms.RadioButton radioVer;
		private System.Windows.Forms.RadioButton radioSyn;
		private System.Windows.Forms.RadioButton radioNrm;
		private System.Windows.Forms.RadioButton radioEnc;
		private System.Windows.Forms.RadioButton radioCmp;
		private TALDARENControls.TALDARENButton btnSchedule;
		private System.Windows.Forms.GroupBox gbSetSchedule;
		private System.Windows.Forms.Label lblSchedule;
		private System.Windows.Forms.Label lblBackupSetList;
		private System.Windows.Forms.Label lblSetType;
		private System.Windows.Forms.Label lblSetOptions;
		private System.Windows.Forms.RadioButton radioSys;
		private System.Windows.Forms.CheckBox chkBackgrnd;
		private System.Windows.Forms.ComboBox cmbSetName;
		private System.Windows.Forms.TextBox txtSetName;
		private System.Windows.Forms.Label lblBGText;
		private System.Windows.Forms.Label lblBGMinutes;
		private System.Windows.Forms.ComboBox cmbBackground;
		private System.Windows.Forms.CheckBox chkAutoLaunch;
		private System.Windows.Forms.Label lblCaption;
		private System.Windows.Forms.Panel pnlHowWhen;
		private System.Windows.Forms.Label lblWhenText;
		private System.Windows.Forms.Label lblHowText;
		private System.Windows.Forms.Label lblHow;
		private System.Windows.Forms.Label lblWhen;
		private System.Windows.Forms.Label lblHelp;
		private System.Windows.Forms.GroupBox gbSetType;

		// Dispose - Disposes of all resources used while the dialog is alive.
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if ((components != null))
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}
	}
}
