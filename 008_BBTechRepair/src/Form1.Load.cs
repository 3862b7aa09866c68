/*
 * The settings form's load, which Form1 wires but no file held: it shows the values that OK writes
 * (the throttling values, log, archive bit, fading and Outlook prompt under "TechRepair", the
 * registry-backup interval under "Settings"), the log's size and time, and which service buttons
 * apply. Also the client-log entry that OK writes first when the IT console is on.
 */
using System;
using System.IO;
using System.Windows.Forms;
using GalmeNia;

namespace BBTechRepair
{
	public partial class Form1
	{
		private void Form1_Load(object sender, System.EventArgs e)
		{
			CRegistryAccess AppRegistry = CRegistryAccess.GetInstance();
			ResourceLoader CMSRM = ResourceLoader.GetInstance();
			String subKeyPath = "TechRepair";
			String subRegKey = "Settings";
			object o;

			// The same fallbacks as OK's reload: 250, 30 and 180, and a missing CDPAuto is "YES".
			o = AppRegistry.GetAppValue(subKeyPath, "BackupSleep", false);
			txtBackupSleep.Text = (o != null) ? o.ToString() : "250";
			o = AppRegistry.GetAppValue(subKeyPath, "CPULimit", false);
			cpuLimit.Text = (o != null) ? o.ToString() : "30";
			o = AppRegistry.GetAppValue(subKeyPath, "IdleLimit", false);
			txtIdleLimit.Text = (o != null) ? o.ToString() : "180";
			o = AppRegistry.GetAppValue(subKeyPath, "CDPAuto", false);
			chkAutoAdjustment.Checked = (o == null || String.Compare(o.ToString(), "YES") == 0);
			// Setting Checked to its current value raises no event, so the inputs follow it here.
			chkAutoAdjustment_CheckedChanged(chkAutoAdjustment, EventArgs.Empty);

			// Each check box as the reader of its value takes it: the log level is a number, the
			// archive bit only "YES", fading and the Outlook prompt are on unless "NO".
			o = AppRegistry.GetAppValue(subKeyPath, "DetailedLog", false);
			m_DetailedLogCheck.Checked = (o != null && Convert.ToInt32(o) != 0);
			o = AppRegistry.GetAppValue(subKeyPath, "UseArchiveBit", false);
			m_UseArchiveBitCheck.Checked = (o != null && o.Equals("YES"));
			o = AppRegistry.GetAppValue(subKeyPath, "AppFading", false);
			m_TurnOffApplicationFading.Checked = (o != null && o.Equals("NO"));
			o = AppRegistry.GetAppValue(subKeyPath, "OutlookPrompt", false);
			m_DisplayOutlookWarning.Checked = !(o != null && o.Equals("NO"));

			// The interval in days; the first item (1) when none is stored.
			o = AppRegistry.GetAppValue(subRegKey, "RegistryBackupInterval", false);
			m_RegistryBackupCombo.SelectedIndex = Math.Max(0, (o != null) ? m_RegistryBackupCombo.Items.IndexOf(o.ToString()) : 0);

			// The log that View and Purge open: its size and when the last backup wrote it. With no
			// log the controls are disabled, as Purge leaves them.
			FileInfo log = new FileInfo(AppRegistry.GetAppWorkingFolder() + CMSRM.LoadUntranslatedString("BAPP0022"));
			if (log.Exists)
			{
				m_LogSizeText.Text = String.Format("{0:N0} bytes", log.Length);
				m_LastBackupText.Text = log.LastWriteTime.ToString();
			}
			else
			{
				m_LogSizeText.Text = "0 bytes";
				m_LastBackupText.Text = "";
				m_LogViewButton.Enabled = false;
				m_LogPurgeButton.Enabled = false;
				m_LogSizeLabel.Enabled = false;
			}

			// The service buttons as Start and Stop leave them.
			bool bRunning = new BBScanless.ExtractAccess().ScanlessRunning();
			m_StartServiceButton.Enabled = !bRunning;
			m_UpdateServiceButton.Enabled = bRunning;
			m_StopServiceButton.Enabled = bRunning;
		}

		/// <summary>
		/// This machine's repair entry in the client log: a new one while no local ID is stored
		/// under "TechRepair", else what changed since the stored values.
		/// </summary>
		private unsafe void ITAddTechRepairDataToClientLog()
		{
			object o = CRegistryAccess.GetInstance().GetAppValue("TechRepair", "Local ID", false);
			if (o == null || o.ToString().Length == 0)
			{
				ITAddNewTechRepairData();
			}
			else
			{
				bool bNewData = false;
				ITUpdateTechRepairData(&bNewData);
			}
		}
	}
}
