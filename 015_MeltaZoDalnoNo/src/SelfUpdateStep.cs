/*
 * Self-update stages, numbered 0 to 3, from preparation through download and extraction to
 * restart.
 */
namespace MeltaZo.DalnoNo
{
	public enum SelfUpdateStep
	{
		Preparing = 0,
		PackageDownloadUpdate = 1,
		Extracting = 2,
		Restarting = 3
	}
}
