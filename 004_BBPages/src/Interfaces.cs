namespace BBPages
{
	/// <summary>
	/// Defines the wizards that this process can start
	/// </summary>
	public enum WizardID
	{
		Invalid = -1,
		Backup = 1,
		Restore,
		Security,
		Settings,
		Options,
		Installation,
		Transfer
	}

	/// <summary>
	/// The wizard IDs under the names the contexts use
	/// </summary>
	public enum WIZARDS
	{
		kInstallationWizard = WizardID.Installation,
		kTransferWizard = WizardID.Transfer
	}

	/// <summary>
	/// The resource numbers the pages use
	/// </summary>
	public enum CResources
	{
		Wizard_Restore = WizardID.Restore,
		BackupSet = 2,	// the set icon, as HomePage extracts it
		// the personal editions: every edition bit of nAppLevel but server and transfer (MelroTix AppType; Ultimate 0x80)
		Personal = (int)(MelroTix.AppType.APP_EXPRESS | MelroTix.AppType.APP_PROFESSIONAL | MelroTix.AppType.APP_ENTERPRISE
			| MelroTix.AppType.APP_ESSENTIAL | MelroTix.AppType.APP_MOBILE) | 0x80
	}

	public interface IScanningProgress
	{
		unsafe void UpdateScanningProgress(uint nTotalAdd, bool bVerify, void* pStruc);
		void SetOpenFileBackup();
		void ScanningComplete();
	}
	
	public interface ISizingProgress
	{
		void UpdateSizingProgress(ulong n64Total);
	}
	
	public interface ITransferProgress
	{
		unsafe void UpdateTransferProgress(void* pStruc);
		unsafe void UpdateSetDisplay(int nSetType, char* lpSetName);
		void ProgressComplete();
	}
}
