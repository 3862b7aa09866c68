/*
 * Callback signature that carries a download's total byte count and its current byte count.
 */
namespace MeltaZo.DalnoNo
{
	public delegate void DownloadProgressUpdate(long totalBytes, long currentBytes);
}
