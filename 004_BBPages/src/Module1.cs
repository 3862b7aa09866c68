/*
 * Declares the native entry points used by the pages in BBPart, BBSec, DevClass and Windows, and
 * moves partition and media data between the native options block and managed objects. Partition
 * lists cross in both directions as a header plus a chain of 188-byte records linked by a pointer
 * at offset 180. CopyPartitionList walks that chain into a CPartitionList, and CopyToPartList lays
 * a managed list out as such a chain. PartitionAndFormatDevice ties these together: it selects the
 * current device in the options block, then either asks BBPart for a default layout or swaps in
 * the user's layout before calling PARTITION_DEVICE. ClearBackupDevices empties the options
 * block's device list and frees each entry on the process heap.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace BBPages
{

	internal class Module1
	{
		// Methods
		[DllImport("BBPart", EntryPoint = "GET_DEFAULT_PARTITIONS", ExactSpelling = false, SetLastError = false)]
		public static extern unsafe int GET_DEFAULT_PARTITIONS(void* p0, bool p1);

		[DllImport("kernel32.dll", EntryPoint = "GetLogicalDrives", CharSet = CharSet.Auto, ExactSpelling = false, SetLastError = false)]
		public static extern int GetLogicalDrives();

		[DllImport("kernel32.dll", EntryPoint = "GetVolumeInformation", CharSet = CharSet.Auto, ExactSpelling = false, SetLastError = false)]
		public static extern int GetVolumeInformation(string szRootPath, StringBuilder szVolumeName, uint nVolumeNameBuffer, IntPtr pnVolumeSerialNumber, IntPtr pnMaximumComponentLength, IntPtr pnFileSystemFlags, StringBuilder szFileSystemName, uint nFileSystemNameSize);

		[DllImport("BBPart", EntryPoint = "UPDATE_FAILSAFE_MENU", ExactSpelling = false, SetLastError = false)]
		public static extern void UPDATE_FAILSAFE_MENU(bool p0, sbyte p1);

		/// <summary>
		/// ClearBackupDevices passes GetProcessHeap's handle with flags 0, so the blocks it frees
		/// have to come from the process heap.
		/// </summary>
		[DllImport("Kernel32", EntryPoint = "HeapFree", ExactSpelling = false, SetLastError = false)]
		public static extern int HeapFree(int hHeap, int dwFlags, int lpMem);

		[DllImport("DevClass", EntryPoint = "CHANGE_ABS_DRIVELETTER", ExactSpelling = false, SetLastError = false)]
		public static extern unsafe int CHANGE_ABS_DRIVELETTER(void* m_ABSOpts, sbyte chOldLetter, sbyte chNewLetter);

		[DllImport("BBSec", EntryPoint = "RESCAN_BUS", CharSet = CharSet.Auto, ExactSpelling = false, SetLastError = false)]
		public static extern int RESCAN_BUS(string p0, int p1);

		[DllImport("kernel32.dll", EntryPoint = "GetSystemWindowsDirectory", CharSet = CharSet.Auto, ExactSpelling = false, SetLastError = false)]
		public static extern uint GetSystemWindowsDirectory(StringBuilder lpBuffer, uint uSize);

		[DllImport("shell32", EntryPoint = "SHGetSpecialFolderPath", CharSet = CharSet.Auto, ExactSpelling = false, SetLastError = false)]
		public static extern bool SHGetSpecialFolderPath(int hwndOwner, StringBuilder lpszPath, int nFolder, bool fCreate);

		[DllImport("BBSec", EntryPoint = "CHECK_PASSWORD", CharSet = CharSet.Auto, ExactSpelling = false, SetLastError = false)]
		public static extern int CHECK_PASSWORD(string p0, int p1);

		[DllImport("Kernel32", EntryPoint = "HeapAlloc", ExactSpelling = false, SetLastError = false)]
		public static extern int HeapAlloc(int hHeap, int dwFlags, int dwBytes);

		[DllImport("DevClass", EntryPoint = "IS_ABS_PRESENT", ExactSpelling = false, SetLastError = false)]
		public static extern unsafe int IS_ABS_PRESENT(void* m_ABSOpts, int bBuildList, int nFilter, int bWake);

		// The native MelroTix exported its options block: MelroTix's own Module1.GetBBOptions.
		public static unsafe MelroTix.CBBOptions* GetBBOptions()
		{
			return global::Module1.GetBBOptions();
		}

		// Lists the devices and their drive letters into the options block (MelroTix's GET_DEVICE_LIST).
		public static unsafe void gq(MelroTix.CBBOptions* options, int nBuildList, int nLangID)
		{
			global::Module1.GET_DEVICE_LIST(options, nBuildList, nLangID);
		}

		/// <summary>
		/// PartitionAndFormatDevice passes true as the second and fourth arguments, its boot mode
		/// third and bRemoveDiags last. When it calls this, options-&gt;partitions holds the list
		/// to be written.
		/// </summary>
		[DllImport("BBPart", EntryPoint = "PARTITION_DEVICE", ExactSpelling = false, SetLastError = false)]
		public static extern unsafe int PARTITION_DEVICE(void* p0, bool p1, int p2, bool p3, bool p4);

		[DllImport("BBPart", EntryPoint = "REMOVE_HIDDEN_PARTITION_DRIVE_LETTER", ExactSpelling = false, SetLastError = false)]
		public static extern unsafe int REMOVE_HIDDEN_PARTITION_DRIVE_LETTER(void* p0);

		[DllImport("DevClass", EntryPoint = "ISSUE_ONE_BUTTON", ExactSpelling = false, SetLastError = false)]
		public static extern unsafe int ISSUE_ONE_BUTTON(void* m_ABSOpts, int bLedOn);

		[DllImport("user32.dll", EntryPoint = "SystemParametersInfo", CharSet = CharSet.Auto, ExactSpelling = false, SetLastError = false)]
		public static extern unsafe int SystemParametersInfo(uint uiAction, uint uiParam, void* pvParam, uint fWinIni);

		[DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString", CharSet = CharSet.Auto, ExactSpelling = false, SetLastError = false)]
		public static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, uint uSize, StringBuilder lpFileName);

		[DllImport("BBSec", EntryPoint = "UNLOCK_PASSWORD", CharSet = CharSet.Auto, ExactSpelling = false, SetLastError = false)]
		public static extern int UNLOCK_PASSWORD(string p0, int p1, string p2, short p3);

		[DllImport("BBPart", EntryPoint = "RESET_HIDDEN_PARTITIONS", ExactSpelling = false, SetLastError = false)]
		public static extern unsafe int RESET_HIDDEN_PARTITIONS(void* p0);

		[DllImport("BBPart", EntryPoint = "READ_DRIVE_TRANSLATION", ExactSpelling = false, SetLastError = false)]
		public static extern unsafe int READ_DRIVE_TRANSLATION(void* p0, int p1);

		[DllImport("Kernel32", EntryPoint = "GetProcessHeap", ExactSpelling = false, SetLastError = false)]
		public static extern int GetProcessHeap();

		[DllImport("user32.dll", EntryPoint = "GetForegroundWindow", ExactSpelling = false, SetLastError = false)]
		public static extern int GetForegroundWindow();

		[DllImport("BBSec", EntryPoint = "REMOVE_PASSWORD", CharSet = CharSet.Auto, ExactSpelling = false, SetLastError = false)]
		public static extern int REMOVE_PASSWORD(string p0, int p1, string p2, short p3);

		[DllImport("BBSec", EntryPoint = "SET_PASSWORD", CharSet = CharSet.Auto, ExactSpelling = false, SetLastError = false)]
		public static extern int SET_PASSWORD(string p0, int p1, string p2, short p3);

		[return: MarshalAs(UnmanagedType.U1)]
		internal static unsafe bool CopyPartitionList(MelroTix.CBBOptions* options, MelroTix.CPartitionList mngList, MelroTix.PartList* unmPart)
		{
			// The header holds the item count at 0, the partition and primary counts at 4 and 8,
			// the capacity at 16, the signature at 20 and the first record pointer at 24. Offset
			// 12 is not read.
			byte* list = (byte*)unmPart;
			bool hasDiagPartition = false;

			mngList.nTotalItems = *(int*)list;
			mngList.nPartitionCount = *(int*)(list + 4);
			mngList.nPrimaryCount = *(int*)(list + 8);
			mngList.dwCapacity = *(uint*)(list + 16);
			mngList.dwSigniture = *(uint*)(list + 20);

			byte* part = *(byte**)(list + 24);
			// The count is read again on each pass, and the walk stops on it rather than on a null
			// next pointer, so the chain must hold at least that many records.
			for (int index = 0; index < *(int*)list; index++)
			{
				MelroTix.CPartitionList.DrivePartition partition = new MelroTix.CPartitionList.DrivePartition();
				// A record has four UTF-16 strings at 0, 64, 96 and 128, three block values at 160
				// to 168, the part numbers at 172 and 173, type and boot bytes, four flag bytes at
				// 176 to 179 and the next pointer at 180.
				partition.ulStartBlock = *(uint*)(part + 160);
				partition.ulLength = *(uint*)(part + 164);
				partition.ulHidBlocks = *(uint*)(part + 168);
				partition.chPartNum = *(sbyte*)(part + 172);
				partition.chPartTableNum = *(sbyte*)(part + 173);
				partition.chType = part[174];
				partition.chBoot = part[175];
				partition.bPrimary = part[178] != 0;
				partition.bFlushed = part[179] != 0;
				partition.bBcdPart = part[177] != 0;
				partition.bDiag = part[176] != 0;
				if (partition.bDiag)
				{
					hasDiagPartition = true;
				}
				// Each string is read up to its first zero char. CopyToPartList leaves such a zero
				// in every field.
				partition.strDriveLetter = new string((char*)part);
				partition.strFormat = new string((char*)(part + 64));
				partition.strSize = new string((char*)(part + 96));
				partition.strType = new string((char*)(part + 128));
				mngList.AddPartition(partition);

				part = *(byte**)(part + 180);
			}
			// True when at least one record has its diagnostics flag set, and false for an empty
			// list.
			return hasDiagPartition;
		}

		// Writes a managed partition list into records (188 bytes each) and links them into list, as
		// CopyPartitionList reads them.
		internal static unsafe void CopyToPartList(MelroTix.CPartitionList mngList, byte* records, MelroTix.PartList* unmList)
		{
			byte* list = (byte*)unmList;

			*(int*)list = mngList.nTotalItems;
			*(int*)(list + 4) = mngList.nPartitionCount;
			*(int*)(list + 8) = mngList.nPrimaryCount;
			*(uint*)(list + 16) = mngList.dwCapacity;
			*(uint*)(list + 20) = mngList.dwSigniture;
			*(byte**)(list + 24) = mngList.nTotalItems > 0 ? records : null;
			// With 3 items the records sit at records, records + 188 and records + 376. The first
			// two point to the record after them and the third's next pointer is null, so records
			// must hold 188 * nTotalItems bytes.
			for (int index = 0; index < mngList.nTotalItems; index++)
			{
				MelroTix.CPartitionList.DrivePartition partition = mngList[index];
				byte* part = records + 188 * index;
				// Zeroing the whole record first gives every string field its terminating zero and
				// also clears the bytes that CopyText does not reach.
				for (int b = 0; b < 188; b++)
					part[b] = 0;
				// Rooms are counted in chars: 32 chars fill the 64 bytes before offset 64, and 16
				// chars fill each of the 32-byte fields.
				CopyText(partition.strDriveLetter, (char*)part, 32);
				CopyText(partition.strFormat, (char*)(part + 64), 16);
				CopyText(partition.strSize, (char*)(part + 96), 16);
				CopyText(partition.strType, (char*)(part + 128), 16);
				*(uint*)(part + 160) = partition.ulStartBlock;
				*(uint*)(part + 164) = partition.ulLength;
				*(uint*)(part + 168) = partition.ulHidBlocks;
				*(sbyte*)(part + 172) = partition.chPartNum;
				*(sbyte*)(part + 173) = partition.chPartTableNum;
				part[174] = partition.chType;
				part[175] = partition.chBoot;
				part[176] = (byte)(partition.bDiag ? 1 : 0);
				part[177] = (byte)(partition.bBcdPart ? 1 : 0);
				part[178] = (byte)(partition.bPrimary ? 1 : 0);
				part[179] = (byte)(partition.bFlushed ? 1 : 0);
				*(byte**)(part + 180) = index + 1 < mngList.nTotalItems ? part + 188 : null;
			}
		}

		/// <summary>
		/// Copies at most room - 1 chars, which leaves the field's last char as the zero the caller
		/// wrote there. A null text writes nothing. For room 16 and a 20-char text, chars 0 to 14
		/// are copied.
		/// </summary>
		private static unsafe void CopyText(string text, char* to, int room)
		{
			for (int i = 0; text != null && i < text.Length && i < room - 1; i++)
				to[i] = text[i];
		}

		// Partitions and formats the current device (CMainClass.pCurrentDevice) through BBPart. With
		// bDefaultLayout the device's pPartition becomes the layout that BBPart makes for it
		// (without the diagnostics partition when bRemoveDiags); otherwise pPartition is the layout
		// written. With bExpert the user edits the layout first, so nothing is written yet.
		// nBootMode is BackupManager.IsBootedFromFailSafe's. Returns 0, or BBPart's error (32: the
		// device cannot be opened).
		internal static unsafe int PartitionAndFormatDevice(MelroTix.CBBOptions* options, bool bDefaultLayout, bool bExpert, int nBootMode, bool bRemoveDiags)
		{
			MelroTix.CDevice device = MelroTix.CMainClass.GetInstance().pCurrentDevice;
			// A copy of BBPart's list header. It is restored after a user layout is written, so
			// options->partitions does not keep pointing at stack memory.
			MelroTix.PartList defaults = options->partitions;
			int nResult;

			// Points nCurrentDevice at the entry whose access string matches the current device.
			// If several match, the last one wins; if none matches, -1 stays.
			options->nCurrentDevice = -1;
			for (int i = 0; i < options->nDeviceCount; i++)
			{
				if (new string(options->pDevices[i].szAccessString) == device.pAccessString)
					options->nCurrentDevice = i;
			}
			if (bDefaultLayout)
			{
				nResult = GET_DEFAULT_PARTITIONS(options, bRemoveDiags);
				// On an error or in expert mode, the device gets BBPart's layout as a fresh list
				// and nothing is written.
				if (nResult != 0 || bExpert)
				{
					device.pPartition = new MelroTix.CPartitionList();
					CopyPartitionList(options, device.pPartition, &options->partitions);
					return nResult;
				}
				return PARTITION_DEVICE(options, true, nBootMode, true, bRemoveDiags);
			}

			// The user's layout stands in for BBPart's list while it is written; BBPart keeps its own.
			byte* records = stackalloc byte[188 * Math.Max(device.pPartition.nTotalItems, 1)];
			CopyToPartList(device.pPartition, records, &options->partitions);
			nResult = PARTITION_DEVICE(options, true, nBootMode, true, bRemoveDiags);
			// Restores BBPart's own list before returning, whatever PARTITION_DEVICE returned.
			options->partitions = defaults;
			return nResult;
		}

		internal static unsafe void CopyMediaInfo(MelroTix.CBBOptions* options, MelroTix.CDevice.MEDIA_INFO pmngInfo, MEDIA_INFO* punmngInfo)
		{
			// Fields are read at fixed offsets in the native struct. Its first four bytes are not
			// read, and Cylinders is an 8-byte value at 16.
			byte* info = (byte*)punmngInfo;
			pmngInfo.MediaStatus = *(int*)(info + 4);
			pmngInfo.DeviceType = *(uint*)(info + 8);
			pmngInfo.MediaInfoCount = *(uint*)(info + 12);
			pmngInfo.Cylinders = *(long*)(info + 16);
			pmngInfo.MediaType = *(int*)(info + 24);
			pmngInfo.TracksPerCylinder = *(uint*)(info + 28);
			pmngInfo.SectorsPerTrack = *(uint*)(info + 32);
			pmngInfo.BytesPerSector = *(uint*)(info + 36);
			pmngInfo.NumberMediaSides = *(uint*)(info + 40);
			pmngInfo.MediaCharacteristics = *(uint*)(info + 44);
		}

		internal static unsafe void ClearBackupDevices(MelroTix.CBBOptions* options)
		{
			// Zeroes six int fields around the device list at 73; the list itself is emptied by
			// the loop below.
			byte* opts = (byte*)options;
			*(int*)(opts + 61) = 0;
			*(int*)(opts + 65) = 0;
			*(int*)(opts + 69) = 0;
			*(int*)(opts + 93) = 0;
			*(int*)(opts + 89) = 0;
			*(int*)(opts + 97) = 0;

			// The device list keeps its first and last entry pointers at offsets 4 and 8.
			byte* deviceList = opts + 73;
			// Each pass frees the first entry, shifts the rest down one slot and pulls the end
			// pointer back by one. The loop ends when first is null or equals last. With three
			// entries the passes move 2, 1 and 0 pointers.
			while (true)
			{
				int* first = *(int**)(deviceList + 4);
				int* last = *(int**)(deviceList + 8);
				if (first == null || last - first == 0)
				{
					break;
				}

				byte* device = (byte*)first[0];
				// When bit 25 (33554432) of the entry's int at offset 8 is set, a further buffer
				// held at offset 608 is freed if it is non-zero.
				if ((*(int*)(device + 8) & 33554432) != 0)
				{
					int extraBuffer = *(int*)(device + 608);
					if (extraBuffer != 0)
					{
						HeapFree(GetProcessHeap(), 0, extraBuffer);
					}
				}
				// The buffer at 604 is freed without a zero check, and after it the entry itself.
				HeapFree(GetProcessHeap(), 0, *(int*)(device + 604));
				HeapFree(GetProcessHeap(), 0, (int)device);

				// remaining counts the pointers after the first. Because these are int pointers,
				// the difference is in 4-byte slots, not bytes.
				long remaining = last - (first + 1);
				for (long i = 0; i < remaining; i++)
				{
					first[i] = first[i + 1];
				}
				*(int**)(deviceList + 8) = last - 1;
			}
		}
	}

}
