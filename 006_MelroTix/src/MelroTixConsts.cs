namespace MelroTix
{
	/// <summary>
	/// Windows values the file system tree uses: the special folders (CSIDL_) it shows as roots,
	/// and the messages that hand the system image list to a tree or list view.
	/// </summary>
	public class MelroTixConsts
	{
		public const int CSIDL_PERSONAL		= 0x0005;
		public const int CSIDL_MYMUSIC		= 0x000d;
		public const int CSIDL_MYPICTURES	= 0x0027;

		public const int TVSIL_NORMAL		= 0;
		public const int TVM_SETIMAGELIST	= 0x1100 + 9;
		public const int LVSIL_NORMAL		= 0;
		public const int LVM_SETIMAGELIST	= 0x1000 + 3;
	}
}
