/*
 * The native types of MelroTix's lost C++ part, as Module1 and the native stand-ins of stubs/
 * (DevClass, kernel32, advapi32) use them. CBBOptions and BACKUP_DEVICE are the product's own
 * device records; their C side is stubs/DevClass/bbopts.h, which must stay the same.
 */
using System.Runtime.InteropServices;

namespace MelroTix
{
	/// <summary>
	/// The native options block (1720 bytes) that GetBBOptions makes and the DevClass functions
	/// fill with the device list. The counts sit where ClearDeviceLists clears them; the vector at
	/// 73 has the 32-bit layout that ClearDeviceLists reads and stays empty in this 64-bit build,
	/// whose device records are the array pDevices (nDeviceCount of them). BBPart lays out the
	/// device nCurrentDevice into partitions.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 1720)]
	public unsafe struct CBBOptions
	{
		[FieldOffset(61)] public int nDeviceCount;
		[FieldOffset(65)] public int nBackupDevCount;
		[FieldOffset(69)] public int nHDDCount;
		[FieldOffset(73)] public std.af devices;
		[FieldOffset(89)] public int bOneButtonDevice;
		[FieldOffset(93)] public int bSecurityEnabled;
		[FieldOffset(97)] public int nRescueTransfer;
		[FieldOffset(101)] public int nNewDevice;
		[FieldOffset(112)] public BACKUP_DEVICE* pDevices;
		[FieldOffset(120)] public int nCurrentDevice;
		[FieldOffset(128)] public PartList partitions;
	}

	/// <summary>One device of the list: a disk and the lettered volumes on it.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct BACKUP_DEVICE
	{
		public int nConnectStatus;
		public int nDriveNumber;
		public int nDeviceType;                 // DeviceType flags (offset 8, as ClearDeviceLists reads)
		public int nDeviceSigniture;
		public ulong n64Capacity;
		public fixed char szDriveLetters[10];
		public fixed char szDeviceModel[40];
		public fixed char szFirmwareRevision[10];
		public fixed char szCapacity[16];
		public fixed char szAccessString[64];
		public fixed ulong n64DriveCapacity[8];
		public fixed ulong n64DriveFreeSpace[8];
	}

	/// <summary>
	/// A disk's partition list (partitions, then free space) as BBPart makes it; 004's
	/// CopyPartitionList reads it, and the 188-byte partition records it links, by offset.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 32)]
	public struct PartList
	{
	}

	/// <summary>advapi32's LUID and a TOKEN_PRIVILEGES of one privilege.</summary>
	public class TokenPrivileges
	{
		[StructLayout(LayoutKind.Sequential)]
		public struct LUID
		{
			public uint LowPart;
			public int HighPart;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct TOKENP
		{
			public int PrivilegeCount;
			public LUID Luid;
			public int Attributes;
		}
	}
}

/// <summary>GET_MEDIA_INFO's record: status, then GET_MEDIA_TYPES with one DEVICE_MEDIA_INFO.</summary>
[StructLayout(LayoutKind.Explicit, Size = 48)]
public struct MEDIA_INFO
{
	[FieldOffset(4)] public int MediaStatus;
	[FieldOffset(8)] public int DeviceType;
	[FieldOffset(12)] public int MediaInfoCount;
	[FieldOffset(16)] public long Cylinders;
	[FieldOffset(24)] public int MediaType;
	[FieldOffset(28)] public int TracksPerCylinder;
	[FieldOffset(32)] public int SectorsPerTrack;
	[FieldOffset(36)] public int BytesPerSector;
	[FieldOffset(40)] public int NumberMediaSides;
	[FieldOffset(44)] public int MediaCharacteristics;
}

[StructLayout(LayoutKind.Sequential)]
public struct _MEMORYSTATUSEX
{
	public uint dwLength;
	public uint dwMemoryLoad;
	public ulong ullTotalPhys;
	public ulong ullAvailPhys;
	public ulong ullTotalPageFile;
	public ulong ullAvailPageFile;
	public ulong ullTotalVirtual;
	public ulong ullAvailVirtual;
	public ulong ullAvailExtendedVirtual;
}

[StructLayout(LayoutKind.Sequential)]
public unsafe struct OSVERSIONINFOEX
{
	public uint dwOSVersionInfoSize;
	public uint dwMajorVersion;
	public uint dwMinorVersion;
	public uint dwBuildNumber;
	public uint dwPlatformId;
	public fixed char szCSDVersion[128];
	public ushort wServicePackMajor;
	public ushort wServicePackMinor;
	public ushort wSuiteMask;
	public byte wProductType;
	public byte wReserved;
}

[StructLayout(LayoutKind.Sequential)]
public unsafe struct _SHFILEINFOW
{
	public void* hIcon;
	public int iIcon;
	public uint dwAttributes;
	public fixed char szDisplayName[260];
	public fixed char szTypeName[80];
}

// Handles and shell objects that the code only passes by pointer.
public struct HWND__ { public int unused; }
public struct HICON__ { public int unused; }
public struct _ITEMIDLIST { }
public struct _browseinfoW { }
public struct IShellFolder { }
public struct IMalloc { }

namespace std
{
	/// <summary>std::vector&lt;BACKUP_DEVICE*&gt; of the 32-bit build: first, last, end at 4, 8, 12.</summary>
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	public struct af
	{
	}
}
