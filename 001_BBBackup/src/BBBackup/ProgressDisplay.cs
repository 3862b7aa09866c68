/*
 * The progress window of a BBBackup run, which no file held: it shows the step the backup is at,
 * with a Cancel button while the step can be cancelled, and the amount the scan has found. Only
 * what Form1 and CBackupProcessBB call is here. The control center's wizard does the same through
 * BBPages (BackupManager.cs: CheckMessageCancel, UpdateSizingDisplay; MessagePage.ShowMessage):
 * BBBackup does not reference BBPages, so this window follows that logic.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using GalmeNia;

namespace TALDARENWinApp
{
	public class ProgressDisplay : Form
	{
		private Label lblMessage;
		private Label lblSizing;
		private Button btnCancel;

		// 2 once the user has cancelled, as BackupManager keeps it.
		private int m_nCancel = 0;
		private DateTime m_lastTime = DateTime.MinValue;
		private TimeSpan m_delay = TimeSpan.FromMilliseconds(100);

		public ProgressDisplay()
		{
			ResourceLoader pLoader = ResourceLoader.GetInstance();

			lblMessage = new Label();
			lblMessage.Location = new Point(12, 14);
			lblMessage.Size = new Size(336, 36);
			lblSizing = new Label();
			lblSizing.Location = new Point(12, 54);
			lblSizing.Size = new Size(336, 18);
			btnCancel = new Button();
			btnCancel.Location = new Point(142, 80);
			btnCancel.Size = new Size(75, 23);
			btnCancel.Text = pLoader.LoadString("BUTN0008");
			btnCancel.Click += new EventHandler(btnCancel_Click);

			Text = pLoader.LoadUntranslatedString("BAPP0001");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(360, 114);
			Controls.Add(lblMessage);
			Controls.Add(lblSizing);
			Controls.Add(btnCancel);
		}

		/// <summary>
		/// Shows a message, with Cancel when the step can be cancelled; with a delay the message
		/// stays that many seconds before the call returns.
		/// </summary>
		public void ShowMessageWindow(string szMessage, bool bCancel, int nDelay)
		{
			lblMessage.Text = szMessage;
			lblSizing.Text = "";
			btnCancel.Visible = bCancel;
			Cursor.Current = bCancel ? Cursors.Default : Cursors.WaitCursor;
			Show();
			Application.DoEvents();

			for (int i = nDelay * 10 + 1; nDelay != 0 && i > 0; i--)
			{
				Application.DoEvents();
				Thread.Sleep(100);
			}
		}

		/// <summary>
		/// Shows the amount found so far, at most every 100 ms unless bAlwaysUpdate; 0 once the user
		/// has cancelled, else 1.
		/// </summary>
		public int UpdateSizingDisplay(long n64Total, bool bAlwaysUpdate)
		{
			DateTime now = DateTime.Now;

			Application.DoEvents();
			if (m_nCancel == 2)
				return 0;
			if (bAlwaysUpdate || now - m_lastTime >= m_delay)
			{
				lblSizing.Text = ResourceLoader.GetInstance().LoadString("BBBK0003").Replace("^1",
					MelroTix.CUtil.GetInstance().TruncateSize((ulong)n64Total));
				m_lastTime = now;
			}
			return 1;
		}

		public bool CheckMessageCancel()
		{
			Application.DoEvents();
			return (m_nCancel == 2);
		}

		public void Exit_Dialog()
		{
			Close();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			ResourceLoader pLoader = ResourceLoader.GetInstance();

			if (MessageBox.Show(pLoader.LoadString("DUPB0021"), pLoader.LoadUntranslatedString("BAPP0001"),
				MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
			{
				m_nCancel = 2;
			}
		}
	}
}
