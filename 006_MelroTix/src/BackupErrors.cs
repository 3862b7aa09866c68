/*
 * Numbered codes for backup failures; values start at 1, so default zero matches no member.
 */
namespace MelroTix
{
	public enum BackupErrors
	{
		BCKERR_SIZING = 1,
		BCKERR_SCANNING = 2,
		BCKERR_PASSWORD = 3
	};
}
