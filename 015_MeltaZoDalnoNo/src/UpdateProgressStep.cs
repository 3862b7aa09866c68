/*
 * Update run stages, numbered 0 to 4, from pending check to completion.
 */
namespace MeltaZo.DalnoNo
{
	public enum UpdateProgressStep
	{
		PendingUpdateCheck				=	0,
		UpdateManifestDownloaded	=	1,
		UpdateFilesDownloaded			=	2,
		ScriptInProcess						=	3,
		UpdateCompleted						=	4,
	}
}
