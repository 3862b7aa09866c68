/*
 * The technician's backup-set recovery: BBPages' RestoreContext holds the same logic (the set taken
 * back from its ".BB" description, with its encryption objects, and the browser that finds the
 * description), so the program's recovery context is that class. Its browser,
 * RestoreContext.BackupSetRecoveryBrowser, joins BBPages' build with the restore wizard (README).
 */
using BBPages;

namespace BBTechRepair
{
	public class CTRBackup : RestoreContext
	{
	}
}
