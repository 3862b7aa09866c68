/*
 * The technician's backup-set recovery: BBPages' RestoreContext holds the same logic (the set taken
 * back from its ".BB" description, with its encryption objects, and the browser that finds the
 * description), so the program's recovery context is that class; BackupSetRecoveryDlg shows
 * BBPages' recovery page with it.
 */
using BBPages;

namespace BBTechRepair
{
	public class CTRBackup : RestoreContext
	{
	}
}
