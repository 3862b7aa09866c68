/*
 * The backup wizard's driver, which BackupLaunch's Next, the control center's entry points and
 * the setup wizards call and no file held: LaunchBackup gathers the chosen sets and sizes them on
 * the SizingPage, offers the estimate (once) and the compare list, and ContinueBackup copies them
 * on the ProgressDisplay; CloseBackup then records the run as BBBackup's CloseBackup does.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using GalmeNia;
using CyvaTix;
using MelroTix;

namespace BBPages
{
	public partial class BackupManager
	{
		private BackupManager()
			: base(null, 1)
		{
			m_log = ((CBackupProcess)this).m_log;
			m_launchStage = LaunchStageEnum.kLaunchStageNotInProgress;
		}

		/// <summary>
		/// Starts a backup of the sets the user chose (every scheduled set when none was chosen):
		/// scans them while the SizingPage shows the size found, then shows the estimate or goes on
		/// with ContinueBackup. True when the backup ran and its system set is to be scanned again
		/// (IsRebootNeeded), so that the caller launches it again.
		/// </summary>
		public bool LaunchBackup()
		{
			CMainClass pMain = CMainClass.GetInstance();
			IWizardHost host = WizardApp.GetApp().GetHost();

			m_nCancel = 0;
			m_success = false;
			m_launchStage = LaunchStageEnum.kLaunchStageStart;
			m_bAutoLaunch = "Launcher".Equals(CRegistryAccess.GetInstance().GetAppValue("", "BackupLaunch", false));
			bsl = new CBackupList();
			pEngine = new CBBEngine(pMain.nMajor, pMain.nLangID, pMain.bUserAdmin, true);

			host.NotifyBackupStarted();
			if (!BASE_GetBackupSetList(bsl, false))
			{
				m_launchStage = LaunchStageEnum.kLaunchStageNotInProgress;
				host.NotifyBackupComplete();
				PageManager.GetInstance().RewindStack("SetsEditor");
				return false;
			}
			BASE_OptimizeBackupSetList(bsl);
			if (pMain.UseCompareList)
				bsl.nBackupProcess |= 2;
			SetupConsoleDeviceOptions();

			PageManager.GetInstance().PushPage("SizingPage");
			if (!RunEngineThread(new ThreadStart(RunScanningThread), true))
			{
				OnUserCancel(false);
				return false;
			}
			if (DisplayBackupEstimate())
				return false;
			ContinueBackup();
			return m_success && IsRebootNeeded();
		}

		/// <summary>
		/// Goes on from the estimate to the compare list (when the user asked for one), and from
		/// there to the backup itself, which runs on the ProgressDisplay.
		/// </summary>
		public void ContinueBackup()
		{
			if (m_launchStage == LaunchStageEnum.kLaunchStageStart)
			{
				m_launchStage = LaunchStageEnum.kLaunchStagePostEstimate;
				if ((bsl.nBackupProcess & 2) != 0)
				{
					PageManager.GetInstance().ShowTransientPage("CompareListPage");
					return;
				}
			}
			if (m_launchStage != LaunchStageEnum.kLaunchStagePostEstimate)
				return;
			m_launchStage = LaunchStageEnum.kLaunchStagePostCompareList;

			IWizardHost host = WizardApp.GetApp().GetHost();
			host.NotifyBackupRunning();
			ShowBackupWindow(bsl);
			if (!RunEngineThread(new ThreadStart(RunBackupThread), false))
			{
				OnUserCancel(false);
				return;
			}
			m_success = true;
			CloseBackupWindow(bsl);
			CloseBackup(true);
			host.NotifyBackupComplete();
			PageManager.GetInstance().RewindStack("SetsEditor");
		}

		/// <summary>
		/// Ends the run: marks the scanned sets and counts their backups, lets the device options
		/// go, saves the sets, closes the log and tells the launcher.
		/// </summary>
		public void CloseBackup(bool bScannedBackupComplete)
		{
			CMainClass pMain = CMainClass.GetInstance();

			m_launchStage = LaunchStageEnum.kLaunchStageNotInProgress;
			try
			{
				for (int nCount = 0; bScannedBackupComplete && nCount < bsl.BackupItemCount; nCount++)
				{
					CBackupSet pBS = pMain.pBackup[(int)bsl[nCount].nSetNumber - 1];
					if (pBS.SystemBackup || bsl.bpProgress.nFileErrors == 0)
						pBS.Scanned = 1;
					if (nCount == 0 || bsl[nCount - 1].nSetNumber != bsl[nCount].nSetNumber)
						pBS.Backups = pBS.Backups + 1;
				}
				global::Module1.ju();
				pMain.pBackup.FlushRegisteredBackupSets(pMain.nAppLevel);
				m_log.FinalizeLog(bsl, bsl.bpProgress.n64CurrentAmount);
				CRegistryAccess.GetInstance().DeleteAppValue("", "BackupLaunch");
				if (bScannedBackupComplete)
					UpdateFailSafeMenu();
				RemoveFailSafeMenu(false);
				if (m_bAutoLaunch)
					CUtil.GetInstance().NotifyLauncher(1);
			}
			catch (stRegError x)
			{
				WizardApp.GetApp().GetHost().HandleError(x);
			}
		}

		/// <summary>
		/// How this Windows was started: 1 through the fail-safe menu (BootDirector runs), 3 from
		/// the BIOS.
		/// </summary>
		public static int IsBootedFromFailSafe()
		{
			return CUtil.IsFailSafeMode() ? 1 : 3;
		}

		/// <summary>
		/// Runs a step of the engine in a thread of its own while the pages stay live and show its
		/// progress. False when the user cancelled it.
		/// </summary>
		private unsafe bool RunEngineThread(ThreadStart step, bool bSizing)
		{
			Thread thread = new Thread(step);

			thread.Start();
			while (!thread.Join(100))
			{
				ProgressRec* pProg = GetProgressInfo();
				if (pProg != null && bSizing)
					VIRTUAL_UpdateSizingDisplay(pProg->n64ScanSize, false);
				else if (pProg != null)
				{
					UpdateProgress(0, false, pProg);
					UpdateSetDisplay(0, null);
				}
				Application.DoEvents();
			}
			if (bSizing && m_nCancel != 2)
				VIRTUAL_UpdateSizingDisplay(GetProgressInfo()->n64ScanSize, true);
			return m_nCancel != 2;
		}
	}
}
