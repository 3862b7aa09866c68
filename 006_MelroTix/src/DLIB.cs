namespace MelroTix
{
	/// <summary>
	/// Values of the disk library (BBPart) that the partition dialog writes into a partition.
	/// </summary>
	public class DLIB
	{
		/// <summary>
		/// Partition type bytes of the partition table, as Windows names them.
		/// </summary>
		public enum DLIB_PARTITION_TYPE : byte
		{
			PARTITION_IFS	= 0x07,
			PARTITION_FAT32	= 0x0B,
		}
	}
}
