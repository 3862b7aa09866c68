/*
 * The constants that BackupManager names and no file held: log levels, the bits of a backup
 * list's nBackupProcess, the edition and Windows-version bits, the host's page options, the
 * bits of nAppLevel that tell a sub-wizard's pages how it was started, and BBGlobals, the pages'
 * name for MelroTix's options block and one-button call.
 */
namespace BBPages
{
	public static class GLOBALDEFS
	{
		public enum MSG_LEVEL : uint { MISC = 1 }

		// the fail-safe menu entry was moved for this run (taken off again by OnUserCancel)
		public const int BK_PROC_BUMPED_QMENU = 16;
		// a restore of the boot device, which shows no progress to complete
		public const int BK_PROC_RESTORE_BOOT = 512;
	}

	public static class DEFINES
	{
		public enum APPLEVEL { APPLEVEL_ONETOUCH_RESTORE = 0x200 }	// a bit that AppType (MelroTix Shared.cs) leaves free

		// a system set is in the list (CBackupProcess.BASE_GetBackupSetList)
		public const int BK_PROC_BACKUP = 1;
		// bits of CMainClass.nMajor
		public const int MAJVER_VISTA_OR_GREATER = 0x10;
		public const int MAJVER_WIN7_OR_GREATER = 0x20;
	}

	// WizardEntryPoint 3: the installation setup (/SettingsWiz), which ends in PostInstall and the
	// first backup (as the custodian pages compare with 3)
	public enum WizardEntryPointEnum { kEntryPointBackupManager = 3 }

	public static class CWizardHost
	{
		// ShowMessage's wizard: none, so the message page keeps the current wizard's look
		public enum PageOption { NonStop = -1 }
	}

	public static class SubWizardMessage
	{
		// running silently (AppType.APP_INSTALL_SILENT): the pages go on by themselves
		public const int AL_SILENT = (int)MelroTix.AppType.APP_INSTALL_SILENT;
		// started from the device list, to which Start Over goes back (beside CMainClass.SCHEDULING_ON
		// and FAST_TRANSFERING)
		public const int AL_FROM_DEVLIST = 0x40000;
	}

	public static class BBGlobals
	{
		public static unsafe MelroTix.CBBOptions* GetBBOptions()
		{
			return global::Module1.GetBBOptions();
		}

		// Turns the one-button device's button on or off (MelroTix Module1.im).
		public static unsafe void OneTouchButtonTimerCheckAndConfigure(MelroTix.CBBOptions* pOptions, bool bOn)
		{
			global::Module1.im(pOptions, bOn);
		}
	}
}
