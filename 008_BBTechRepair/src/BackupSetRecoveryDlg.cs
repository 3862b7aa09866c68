/*
 * The technician's backup-set recovery dialog: BBPages' BackupSetRecovery page (the set read from its
 * ".BB" description, Accept takes it back into the registry) in a dialog of its own. While it shows,
 * the dialog is the form the wizard's pages are laid into: the page runs as the restore wizard's page
 * above RestorePage, with the program's recovery context; when its Accept or Cancel ends that wizard,
 * the dialog closes.
 */
using System.Windows.Forms;
using BBPages;
using CyvaTix;
using GalmeNia;
using MelroTix;

namespace BBTechRepair
{
	public class BackupSetRecoveryDlg : Form
	{
		public CTRBackup pTRBackup;
		private BackupSetRecovery m_page;
		private Form m_mainForm;

		public void OnInitControls()
		{
			m_mainForm = RuntimeEnvironment.MainForm;
			RuntimeEnvironment.MainForm = this;
			if (WizardApp.GetApp() == null)
				new WizardApp("BBPages", Font, Font, "");

			m_page = new BackupSetRecovery();
			m_page.DoOneTimeInitialization();
			Controls.Add(m_page);
			ClientSize = m_page.Size;
			Text = ResourceLoader.GetInstance().LoadString("BSR00001");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MaximizeBox = MinimizeBox = false;
			// The pages show through the window's loop once pushed.
			CreateHandle();
		}

		public void OnAboutToShow(CBackupSet RecoveryBackupSet)
		{
			PageManager pages = PageManager.GetInstance();
			// The page it returns to, laid into this dialog (an earlier dialog holds it after the first time).
			WizardPage restorePage = pages.GetPageNamed("RestorePage");
			Controls.Add(restorePage);
			pages.PushPage(restorePage);
			pages.LaunchWizard(m_page, pTRBackup);
			pages.ContextChangedEventDelegates += OnContextChanged;
		}

		private void OnContextChanged(int oldWizardID, int newWizardID)
		{
			if (PageManager.GetInstance().GetCurrentContext() != pTRBackup)
				Close();
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			PageManager.GetInstance().ContextChangedEventDelegates -= OnContextChanged;
			// Closed by its window: the wizard ends as the page's Cancel ends it.
			if (PageManager.GetInstance().GetCurrentContext() == pTRBackup)
				PageManager.GetInstance().CancelCurrentWizard(true);
			RuntimeEnvironment.MainForm = m_mainForm;
			base.OnFormClosed(e);
		}
	}
}
