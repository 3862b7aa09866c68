/*
 * Wizard context for restore, carrying the backup set and encryption objects recovered from a set
 * on disk to the pages that run afterwards. Pages reach it through GetCurrentAs, and
 * BackupSetRecoveryBrowser fills its public fields after the user picks a file.
 */
namespace BBPages
{
	using CyvaTix;
	using System.Collections.Specialized;
	using System.Runtime.InteropServices;
	using System.Text;
	using System.Windows.Forms;
	using MelroTix;
	using GalmeNia;

	public class RestoreContext : WizardContext
	{
		public		CBackupSet			m_RecoveryBackupSet;
		public		CEncryption			m_Encryption;
		public		CEncryptionUser		m_User;
		public		CEncryptionCustodian	m_Custodian;

		public RestoreContext()
		{
		}

		public override int GetWizardID()
		{
			return (int)CResources.Wizard_Restore;
		}

		public override string GetWizardName()
		{
			return ("RestoreWizard");
		}

		public static RestoreContext GetCurrentAs()
		{
			RestoreContext	ret = null;

			WizardContext	context = PageManager.GetInstance().GetCurrentContext();

			// Returns null both when no context is current and when the current one belongs to
			// another wizard, so callers must check the result.
			if (context != null)
				ret = (context as RestoreContext);

			return ret;
		}


		public bool BackupSetRecoveryBrowser()
		{
			CMainClass	pMain = CMainClass.GetInstance();
			ResourceLoader	loader = ResourceLoader.GetInstance();
			
			int				nFilter;
			StringBuilder	strbFolderName;
			StringCollection	scSelectedItemPath = new StringCollection();
			string			strFolderName;

			//Show Folder Dialog
			string		strCaption = loader.LoadString("BSR00100");
			nFilter = 1593;
			// A different filter value is used when the Personal bit is clear in the application
			// level; the pattern *.BB is passed to the browser together with it.
			if((pMain.nAppLevel & (int)CResources.Personal) == 0)
			{
				//If Server Application.
				//Show DVD-RAM.
				nFilter = 1849;
			}
			
			BackupItemBrowser	browser = new BackupItemBrowser(scSelectedItemPath, strCaption, GalmeNia.RuntimeEnvironment.MainForm, nFilter, "*.BB");
			if(browser.ShowDialog() == DialogResult.Cancel)
			{
				return false;
			}

			// Reads the first path that the browser put into the collection.
			strbFolderName	= new StringBuilder(scSelectedItemPath[0]);

			//If no file selected, show message and return.
			if(strbFolderName.Length == 0)
			{
				MessageBox.Show(loader.LoadString("BSR00200"), loader.LoadString("BSR00001"), MessageBoxButtons.OK);
				return false;
			}

			strFolderName	= strbFolderName.ToString();

			CMainClass.GetInstance();
			// Fresh objects are created on each attempt and handed to the engine, which fills them
			// from the chosen path. They replace any earlier values even if recovery then fails.
			m_RecoveryBackupSet = new CBackupSet();
			m_Encryption				= new CEncryption();
			m_User						= new CEncryptionUser();
			m_Custodian					= new CEncryptionCustodian();
			CBBEngine			engine	= new CBBEngine(CAppStartup.GetInstance().m_nMajor, CAppStartup.GetInstance().m_nLangID, CAppStartup.GetInstance().m_bUserAdmin);




			int nRet = engine.RecoverTheSet( strFolderName, m_RecoveryBackupSet, m_Encryption, m_User, m_Custodian );
			// Any non-zero result counts as failure: the user sees a message and the method
			// returns false.
			if( 0 != nRet )
			{
				MessageBox.Show(loader.LoadString("BSR00201"), loader.LoadString("BSR00001"), MessageBoxButtons.OK);
				return false;
			}

			return true;
		}
	}
}
