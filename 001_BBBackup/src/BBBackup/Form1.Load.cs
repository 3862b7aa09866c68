/*
 * The results window's load, which Form1 wires but no file held: before the window shows, it runs
 * the backup of the scheduled sets (the scan thread, then the backup thread, with the progress
 * window in front), closes the backup (CloseBackup) and fills the window with the results.
 */
using System;
using System.Threading;
using GalmeNia;
using MelroTix;
using TALDARENWinApp;

namespace BBBackup
{
	public partial class Form1
	{
		private unsafe void Form1_Load(object sender, System.EventArgs e)
		{
			CMainClass pMain = CMainClass.GetInstance();
			CRegistryAccess pReg = CRegistryAccess.GetInstance();
			ResourceLoader pLoader = ResourceLoader.GetInstance();
			CBackupProcessBB pProcess;
			bool bComplete;

			err = new CErrors();
			util = CUtil.GetInstance();
			AdjustControlsLayout();
			// The launcher marks the backups it starts; CloseBackup tells it when this one is done.
			m_bAutoLaunch = "Launcher".Equals(pReg.GetAppValue("", "BackupLaunch", false));

			pProcess = new CBackupProcessBB(this);
			prg = new ProgressDisplay();
			bsl = new CBackupList();
			m_log = pProcess.m_log;
			m_pEngine = new CBBEngine(pMain.nMajor, pMain.nLangID, pMain.bUserAdmin, true);

			// No set to back up: BASE_GetBackupSetList has told the user, and there is nothing to show.
			if (!pProcess.BASE_GetBackupSetList(bsl, true))
			{
				prg.Exit_Dialog();
				ExitApplication();
				return;
			}
			pProcess.BASE_OptimizeBackupSetList(bsl);

			prg.ShowMessageWindow(pLoader.LoadString("BBBK0001"), true, 0);
			bComplete = RunThread(new ThreadStart(RunScanningThread), true);
			if (bComplete)
			{
				prg.ShowMessageWindow(pLoader.LoadString("BBBK0002"), true, 0);
				bComplete = RunThread(new ThreadStart(RunBackupThread), false);
			}
			if (!bComplete)
			{
				pReg.SetAppValue("", "Status", "Cancel");
			}
			CloseBackup(prg, bComplete);
			ShowResults(bComplete);
		}

		/// <summary>
		/// Runs a step of the backup in a thread of its own while the progress window stays live;
		/// the scan shows what it has found. Cancel stops the engine through the cancel bit of its
		/// progress record, as BBPages' BackupManager sets it. False when the step was cancelled.
		/// </summary>
		private unsafe bool RunThread(ThreadStart step, bool bSizing)
		{
			Thread thread = new Thread(step);
			bool bCancelled = false;

			thread.Start();
			while (!thread.Join(100))
			{
				ProgressRec* pProg = (ProgressRec*)m_pEngine.GetProgressInfo();
				bool bCancel = prg.CheckMessageCancel();

				if (bSizing && pProg != null && prg.UpdateSizingDisplay((long)pProg->n64ScanSize, false) == 0)
					bCancel = true;
				if (bCancel && !bCancelled && pProg != null)
				{
					pProg->nControl |= 2;
					bCancelled = true;
				}
			}
			return !bCancelled;
		}

		/// <summary>
		/// What the backup did: files, bytes and folders updated, open files, time taken, rate and
		/// how it ended; then the OK and View Log buttons.
		/// </summary>
		private void ShowResults(bool bComplete)
		{
			ResourceLoader pLoader = ResourceLoader.GetInstance();
			CBackupList.BackupProgress bp = bsl.bpProgress;
			TimeSpan ts = bp.tsProcessTime;
			double dMinutes = Math.Max(ts.TotalMinutes, 1.0 / 60);

			lblFilesUpdated.Text = bp.nCurrentFiles.ToString("N0");
			lblBytesUpdated.Text = util.TruncateSize(bp.n64CurrentAmount);
			lblFoldersUpdated.Text = bp.nTotalFolders.ToString("N0");
			lblOpenFiles.Text = bsl.ofrResults.nOpenFiles.ToString("N0");
			lblElapsedTime.Text = String.Format("{0}:{1:00}:{2:00}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
			lblBackupRate.Text = pLoader.LoadString("BBBK0004").Replace("^1", util.TruncateSize((ulong)(bp.n64CurrentAmount / dMinutes)));
			lblResultsStatus.Text = pLoader.LoadString(!bComplete ? "BBBK0005" : bp.nFileErrors != 0 ? "BBBK0006" : "BBBK0007");
			pnlResultsSetButtons(2);
		}
	}
}
