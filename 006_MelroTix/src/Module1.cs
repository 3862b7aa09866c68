/*
 * Gathers native entry points for Windows system, shell, registry and security calls and for the
 * DevClass, BBSec, Security, BBPart and BackupEngine libraries, and adds a few helpers over a
 * shared unmanaged options block. GetBBOptions and IsBootedDeviceUSB both create that block lazily
 * in the static g_bbOptions with the malloc-backed @new, so whichever runs first allocates it and
 * later calls reuse it. ClearDeviceLists zeroes six dwords inside the block and empties a pointer
 * list there, freeing each record through the process heap. CopyMediaInfo moves media geometry
 * from a native record into its managed counterpart, and StrLeftAlign pads text to a 40-character
 * column.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using MelroTix;

internal partial class Module1
{
	/// <summary>
	/// CharSet.Auto makes the marshaller bind the Unicode variant on NT-based Windows, and the
	/// IntPtr outputs accept IntPtr.Zero when the serial number, component length or flags are not
	/// wanted.
	/// </summary>
	[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
	public static extern int GetVolumeInformation(string szRootPath, System.Text.StringBuilder szVolumeName, uint nVolumeNameBuffer, IntPtr pnVolumeSerialNumber, IntPtr pnMaximumComponentLength, IntPtr pnFileSystemFlags, System.Text.StringBuilder szFileSystemName, uint nFileSystemNameSize);

	/// <summary>
	/// Heap handles and addresses are declared as int here, matching the int returned by
	/// GetProcessHeap and HeapAlloc; ClearDeviceLists frees its records through this with the
	/// process heap.
	/// </summary>
	[DllImport("Kernel32")]
	public static extern int HeapFree(int hHeap, int dwFlags, int lpMem);

	[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
	public static extern int GetDiskFreeSpaceEx(string lpDirectoryName, ref ulong lpFreeBytesAvailable, ref ulong lpTotalNumberOfBytes, ref ulong lpTotalNumberOfFreeBytes);

	[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
	public static extern uint GetSystemWindowsDirectory(System.Text.StringBuilder lpBuffer, uint uSize);

	/// <summary>
	/// Pairs with HeapFree: a block obtained from HeapAlloc on GetProcessHeap() is released with
	/// HeapFree on that same heap.
	/// </summary>
	[DllImport("Kernel32")]
	public static extern int HeapAlloc(int hHeap, int dwFlags, int dwBytes);

	/// <summary>
	/// The DevClass entries take the options block as void*, so the marshaller passes the address
	/// through untouched and the memory must be unmanaged or pinned for the duration of the call.
	/// </summary>
	[DllImport("DevClass")]
	public unsafe static extern int IS_ABS_PRESENT(void* m_ABSOpts, int bBuildList, int nFilter, int bWake);

	[DllImport("DevClass")]
	public unsafe static extern int GET_MEDIA_INFO(string pAccess, void* pMedia);

	/// <summary>
	/// Loading or unloading a hive file under a root key succeeds only when the caller's token has
	/// the backup and restore privileges enabled.
	/// </summary>
	[DllImport("Advapi32")]
	public static extern int RegLoadKey(int p0, string p1, string p2);

	[DllImport("Advapi32")]
	public static extern int RegUnLoadKey(int p0, string p1);

	/// <summary>
	/// Reads the calling thread's last Win32 error code, which FormatMessage can turn into readable
	/// text.
	/// </summary>
	[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
	public static extern uint GetLastError();

	[DllImport("DevClass")]
	public unsafe static extern bool CHECK_DEVICE_CONNECTION(void* m_ABSOpts, bool bDisconnect);

	[DllImport("DevClass")]
	public unsafe static extern int ISSUE_ONE_BUTTON(void* m_ABSOpts, int bLedOn);

	[DllImport("BBSec", CharSet = CharSet.Auto)]
	public static extern int UNLOCK_PASSWORD(string p0, int p1, string p2, short p3);

	[DllImport("Security")]
	public static extern int SET_BACKUP_PRIVILEGE();

	[DllImport("Kernel32")]
	public static extern int GetProcessHeap();

	[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
	public unsafe static extern uint GetCompressedFileSize(string p0, void* p1);

	[DllImport("Security")]
	public static extern int SET_RESTORE_PRIVILEGE();

	[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
	public static extern uint GetDriveType(string lpRootPathName);

	[DllImport("BBSec", CharSet = CharSet.Auto)]
	public static extern int SET_PASSWORD(string p0, int p1, string p2, short p3);

	[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
	public unsafe static extern uint FormatMessage(int nFlags, void* pVoid, int nMessageID, int nLangID, System.Text.StringBuilder pBuffer, int nSize, void* pArgs);

	/// <summary>
	/// The structure's length member must be set to its own size before the call, or Windows
	/// rejects the request.
	/// </summary>
	[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
	public unsafe static extern int GlobalMemoryStatusEx(_MEMORYSTATUSEX* pMem);

	[DllImport("BBPart")]
	public unsafe static extern int UPDATE_DRIVE_BOOTABILITY_FOR_TRIALS(void* p0, bool p1);

	[DllImport("shell32", CharSet = CharSet.Unicode)]
	public static extern bool SHGetSpecialFolderPath(int hwndOwner, string lpszPath, int nFolder, bool fCreate);

	[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
	public static extern uint GetPrivateProfileInt(string lpAppName, string lpKeyName, int nDefault, System.Text.StringBuilder lpFileName);

	/// <summary>
	/// As with GlobalMemoryStatusEx, the size member of the version structure must be filled in
	/// before calling.
	/// </summary>
	[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
	public unsafe static extern int GetVersionEx(OSVERSIONINFOEX* pOs);

	[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
	public static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, System.Text.StringBuilder lpReturnedString, uint uSize, System.Text.StringBuilder lpFileName);

	[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
	public unsafe static extern int GetSystemInfo(void* pSi);

	[DllImport("user32.dll", CharSet = CharSet.Auto)]
	public static extern int DestroyIcon(IntPtr hIcon);

	[DllImport("shell32.dll", CharSet = CharSet.Auto)]
	public static extern int SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);

	/// <summary>
	/// BackupEngine entries take only raw pointers and flags; the layout of each pointed-to buffer
	/// is defined by that library, not by any managed type here.
	/// </summary>
	[DllImport("BackupEngine")]
	public unsafe static extern int WRITE_COMPARE_LIST(void* p0, void* p1, int p2);

	[DllImport("BackupEngine")]
	public unsafe static extern int BUILD_PURGE_LIST(void* p0, void* p1, void* p2, bool p3, bool p4, bool p5);

	[DllImport("BackupEngine")]
	public unsafe static extern int CREATE_COMPARE_LIST(void* p0, void* p1, void* p2, void* p3, int p4, uint p5, int p6);

	[DllImport("BackupEngine")]
	public unsafe static extern int VERSION_PURGE(void* p0, void* p1, void* p2, void* p3, bool p4);

	[DllImport("BackupEngine")]
	public unsafe static extern int CREATE_BACKUP_DIRECTORY(void* p0, void* p1, void* p2, bool p3, bool p4);

	[DllImport("BackupEngine")]
	public unsafe static extern int WRITE_BACKUP(void* p0, void* p1, void* p2, bool p3, bool p4);

	[DllImport("BackupEngine")]
	public unsafe static extern int UNCOMPRESS(void* p0, int p1, void* p2, int p3, int* p4, int p5, bool p6, void* p7);

	[DllImport("BackupEngine")]
	public unsafe static extern int CREATE_VERSIONED_PURGE_LIST(void* p0, void* p1, void* p2, bool p3);

	[DllImport("BackupEngine")]
	public unsafe static extern int GET_SETINFO_DATA(void* p0, void* p1);

	[DllImport("BackupEngine")]
	public unsafe static extern int GET_SETINFO_DATASIZE(void* p0, void* p1);

	[DllImport("BackupEngine")]
	public unsafe static extern int GET_ITEMINFO_DATA(void* p0, int p1, void* p2);

	[DllImport("BackupEngine")]
	public unsafe static extern int GET_ITEMINFO_DATASIZE(void* p0, int p1, void* p2);

	[DllImport("BackupEngine")]
	public unsafe static extern int BACKUP_REGISTRY(void* p0, int p1, void* p2, void* p3, int p4, bool p5);

	[DllImport("BackupEngine")]
	public unsafe static extern int COMPRESS(void* p0, int p1, void* p2, int p3, int* p4, int p5, int p6, bool p7, int p8, void* p9);

	/// <summary>
	/// Returns a bitmask of present drive letters with bit 0 for A:, bit 1 for B:, and so on; for
	/// example 12 (binary 1100) means C: and D: exist.
	/// </summary>
	[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
	public static extern int GetLogicalDrives();

	/// <summary>
	/// Returns the previous mode, which callers can pass back later to restore the earlier setting.
	/// </summary>
	[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
	public static extern uint SetErrorMode(uint p0);

	[DllImport("DevClass")]
	public unsafe static extern int GET_ABS_DRIVELETTERS(void* m_ABSOpts);

	[DllImport("shell32.dll", CharSet = CharSet.Auto)]
	public static extern int ExtractIcon(IntPtr hInstance, string szSource, int nIndex);

	/// <summary>
	/// A SID created here must be released with FreeSid; CheckTokenMembership with a zero token
	/// handle tests the calling thread's own token.
	/// </summary>
	[DllImport("advapi32", CharSet = CharSet.Auto)]
	public unsafe static extern int AllocateAndInitializeSid(void* pIdent, sbyte nSubAuthCount, int dwAuth0, int dwAuth1, int dwAuth2, int dwAuth3, int dwAuth4, int dwAuth5, int dwAuth6, int dwAuth7, void* pSid);

	/// <summary>
	/// AdjustTokenPrivileges can return true without granting every requested privilege, so
	/// GetLastError has to be read right after the call to know whether all were assigned.
	/// </summary>
	[DllImport("advapi32", CharSet = CharSet.Auto)]
	public unsafe static extern bool AdjustTokenPrivileges(IntPtr handle, bool dsall, TokenPrivileges.TOKENP* newstate, int len, ref IntPtr oldstate, IntPtr retlen);

	[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
	public static extern uint GetPrivateProfileSection(string lpAppName, char[] lpKeyName, uint uSize, string lpFileName);

	[DllImport("user32.dll", CharSet = CharSet.Auto)]
	public static extern int ExitWindowsEx(int nFlags, int nReason);

	/// <summary>
	/// Turns a privilege name into the LUID that goes into the TOKENP state handed to
	/// AdjustTokenPrivileges.
	/// </summary>
	[DllImport("advapi32", CharSet = CharSet.Auto)]
	public unsafe static extern bool LookupPrivilegeValue(string sysname, string privname, TokenPrivileges.LUID* luid);

	[DllImport("advapi32", CharSet = CharSet.Auto)]
	public unsafe static extern bool CheckTokenMembership(int TokenHandle, void* SidToCheck, void* IsMember);

	[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
	public static extern int WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

	[DllImport("user32.dll", CharSet = CharSet.Auto)]
	public static extern int FindWindow(string strClassName, string strWindowName);

	[DllImport("user32.dll", CharSet = CharSet.Auto)]
	public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);

	[DllImport("advapi32", CharSet = CharSet.Auto)]
	public unsafe static extern void* FreeSid(void* pSid);

	[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
	public static extern uint WritePrivateProfileSection(string lpAppName, string lpString, string lpFileName);

	/// <summary>
	/// The flags pointer may be IntPtr.Zero when the connection type is not needed; the reserved
	/// argument must be zero.
	/// </summary>
	[DllImport("wininet.dll", CharSet = CharSet.Auto)]
	public static extern int InternetGetConnectedState(IntPtr lpdwFlags, uint dwReserved);

	[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
	public static extern int GetVolumeInformationW(string szRootPath, System.Text.StringBuilder szVolumeName, uint nVolumeNameBuffer, IntPtr pnVolumeSerialNumber, IntPtr pnMaximumComponentLength, IntPtr pnFileSystemFlags, System.Text.StringBuilder szFileSystemName, uint nFileSystemNameSize);

	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "malloc", SetLastError = true)]
	public unsafe static extern void* @new(uint p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "free", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void delete(void* p0);

	/// <summary>
	/// Called by ClearDeviceLists when a list's start pointer lies past its end pointer.
	/// </summary>
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_invalid_parameter_noinfo", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void _invalid_parameter_noinfo();

	/// <summary>
	/// memmove_s takes the destination capacity before the source and count, and copes with
	/// overlapping ranges, which ClearDeviceLists relies on when shifting pointers down by one
	/// slot.
	/// </summary>
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "memmove_s", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int memmove_s(void* p0, uint p1, void* p2, uint p3);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "exit", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void exit(int p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "wcsncpy", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern char* wcsncpy(char* p0, char* p1, uint p2);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("ole32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CoTaskMemAlloc", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern void* CoTaskMemAlloc(uint p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("shell32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SHGetPathFromIDListW", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int SHGetPathFromIDListW(_ITEMIDLIST* p0, char* p1);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("shell32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SHGetFileInfoW", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern uint SHGetFileInfoW(char* p0, uint p1, _SHFILEINFOW* p2, uint p3, uint p4);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("shell32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SHGetDesktopFolder", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int SHGetDesktopFolder(IShellFolder** p0);

	[DllImport("shell32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SHGetFolderLocation", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int SHGetFolderLocation(HWND__* p0, int p1, void* p2, uint p3, _ITEMIDLIST** p4);

	[DllImport("shell32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SHGetSpecialFolderLocation", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int SHGetSpecialFolderLocation(HWND__* p0, int p1, _ITEMIDLIST** p2);

	[DllImport("shell32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SHGetMalloc", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int SHGetMalloc(IMalloc** p0);

	[DllImport("shell32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SHGetFolderPathW", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int SHGetFolderPathW(HWND__* p0, int p1, void* p2, uint p3, char* p4);

	/// <summary>
	/// CoInitialize and CoUninitialize must be balanced on the same thread around COM-based shell
	/// calls such as SHBrowseForFolderW.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[DllImport("ole32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CoInitialize", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int CoInitialize(void* p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("shell32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SHBrowseForFolderW", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern _ITEMIDLIST* SHBrowseForFolderW(_browseinfoW* p0);

	[DllImport("ole32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "CoUninitialize", SetLastError = true)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void CoUninitialize();

	[SuppressUnmanagedCodeSecurity]
	[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "DestroyIcon", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public unsafe static extern int DestroyIcon(HICON__* p0);

	[SuppressUnmanagedCodeSecurity]
	[DllImport("kernel32.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "Sleep", SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void Sleep(uint p0);

	internal unsafe static void CopyMediaInfo(CBBOptions* b, CDevice.MEDIA_INFO pmngInfo, MEDIA_INFO* punmngInfo)
	{
		// Most native fields are int and are cast to uint; in the default unchecked context a
		// negative value wraps, e.g. -1 becomes 4294967295, while Cylinders stays a long and
		// MediaType stays signed.
		pmngInfo.MediaStatus = punmngInfo->MediaStatus;
		int deviceType = punmngInfo->DeviceType;
		pmngInfo.DeviceType = (uint)deviceType;
		int mediaInfoCount = punmngInfo->MediaInfoCount;
		pmngInfo.MediaInfoCount = (uint)mediaInfoCount;
		long cylinders = punmngInfo->Cylinders;
		pmngInfo.Cylinders = cylinders;
		int mediaType = punmngInfo->MediaType;
		pmngInfo.MediaType = mediaType;
		int tracksPerCylinder = punmngInfo->TracksPerCylinder;
		pmngInfo.TracksPerCylinder = (uint)tracksPerCylinder;
		int sectorsPerTrack = punmngInfo->SectorsPerTrack;
		pmngInfo.SectorsPerTrack = (uint)sectorsPerTrack;
		int bytesPerSector = punmngInfo->BytesPerSector;
		pmngInfo.BytesPerSector = (uint)bytesPerSector;
		int numberMediaSides = punmngInfo->NumberMediaSides;
		pmngInfo.NumberMediaSides = (uint)numberMediaSides;
		int mediaCharacteristics = punmngInfo->MediaCharacteristics;
		pmngInfo.MediaCharacteristics = (uint)mediaCharacteristics;
	}

	/// <summary>
	/// Resets state in the options block: six dwords are zeroed, then the pointer list at offset 73
	/// is emptied front to back, freeing each record and the buffers it holds from the process
	/// heap.
	/// </summary>
	internal unsafe static void ClearDeviceLists(CBBOptions* b)
	{
		*(int*)((nint)b + 61) = 0;
		*(int*)((nint)b + 65) = 0;
		*(int*)((nint)b + 69) = 0;
		*(int*)((nint)b + 93) = 0;
		*(int*)((nint)b + 89) = 0;
		*(int*)((nint)b + 97) = 0;
		// The area at offset 73 is read as a run of 4-byte pointers whose start address is stored
		// at its offset 4 and whose end address is stored at its offset 8.
		CBBOptions* ptr = (CBBOptions*)((nint)b + 73);
		while (true)
		{
			std.af* devices = (std.af*)ptr;
			uint num = *(uint*)((nint)devices + 4);
			// Stops when the start pointer is zero or (end - start) >> 2 leaves no entries, so an
			// unallocated or already empty list ends the loop at once.
			if (num == 0 || *(int*)((nint)devices + 8) - (int)num >> 2 == 0)
			{
				break;
			}
			// Always takes the first entry; the removal below shifts the rest down, so the next
			// pass sees the new first entry.
			BACKUP_DEVICE* ptr2 = *(BACKUP_DEVICE**)ko((std.af*)ptr, 0u);
			// The pointer at offset 608 is freed only when bit 0x2000000 of the dword at offset 8
			// is set and the stored value is nonzero; the pointer at offset 604 and the record
			// itself are freed in every case.
			if ((*(int*)((nint)ptr2 + 8) & 0x2000000) != 0)
			{
				uint num2 = *(uint*)((nint)ptr2 + 608);
				if (num2 != 0)
				{
					HeapFree(GetProcessHeap(), 0, (int)num2);
				}
			}
			HeapFree(GetProcessHeap(), 0, *(int*)((nint)ptr2 + 604));
			HeapFree(GetProcessHeap(), 0, (int)ptr2);
			std.af* obj = (std.af*)ptr;
			BACKUP_DEVICE** value = *(BACKUP_DEVICE***)((nint)obj + 4);
			// Confirms the start pointer does not lie past the end pointer before shifting;
			// otherwise the C runtime invalid-parameter routine is called.
			if (!((nuint)value <= (uint)(*(int*)((nint)obj + 8))))
			{
				_invalid_parameter_noinfo();
			}
			std.af* obj2 = (std.af*)ptr;
			BACKUP_DEVICE** ptr3 = (BACKUP_DEVICE**)((nint)value + 4);
			// Counts the entries after the first: with three pointers spanning S to S+12, ptr3 is
			// S+4, so 8 bytes (two entries) move down to S, and the end is then pulled back 4
			// bytes to S+8.
			int num3 = (int)(*(int*)((nint)obj2 + 8) - (nint)ptr3 >> 2);
			if (num3 > 0)
			{
				uint num4 = (uint)(num3 * 4);
				memmove_s(value, num4, ptr3, num4);
			}
			*(int*)((nint)obj2 + 8) -= 4;
		}
	}

	internal unsafe static CBBOptions* GetBBOptions()
	{
		if (g_bbOptions == null)
		{
			CBBOptions* ptr = (CBBOptions*)@new(1720u);
			// The flag is set only after mh returns, so if mh throws, the finally frees the raw
			// block with delete before the exception moves upward and g_bbOptions remains null.
			bool flag = false;
			CBBOptions* ptr2;
			try
			{
				// When @new returns null, mh is skipped and null is stored, so g_bbOptions stays
				// null and the next call tries the allocation again.
				ptr2 = (ptr != null) ? mh(ptr) : null;
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					delete(ptr);
				}
			}
			g_bbOptions = ptr2;
		}
		return g_bbOptions;
	}

	/// <summary>
	/// U1 marshals the result as a single byte, matching a one-byte native bool.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsBootedDeviceUSB()
	{
		// Repeats the lazy creation from GetBBOptions inline so the block exists before mj reads
		// it; either method may run first and both fill the same g_bbOptions.
		if (g_bbOptions == null)
		{
			CBBOptions* ptr = (CBBOptions*)@new(1720u);
			bool flag = false;
			CBBOptions* ptr2;
			try
			{
				ptr2 = (ptr != null) ? mh(ptr) : null;
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					delete(ptr);
				}
			}
			g_bbOptions = ptr2;
		}
		return mj(g_bbOptions);
	}

	/// <summary>
	/// Appends spaces until the text is 40 characters wide, giving the same result as
	/// szStr.PadRight(40); "Drive C:" (8 characters) gains 32 spaces, longer text comes back
	/// unchanged, and a null argument throws on its Length.
	/// </summary>
	internal static string StrLeftAlign(string szStr)
	{
		// num is the shortfall; when it is zero or negative the loop is skipped, which matters
		// because the do-while would otherwise append at least one space.
		int num = 40 - szStr.Length;
		string num2 = szStr;
		if (0 < num)
		{
			int num3 = num;
			do
			{
				// Each pass builds a new string, so padding costs one allocation per added space.
				num2 = string.Concat(num2, " ");
				num3--;
			}
			while (num3 > 0);
		}
		return num2;
	}
}
