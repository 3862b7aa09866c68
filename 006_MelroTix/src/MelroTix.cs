/*
 * Plain data holders describe storage devices, their media geometry and their partition tables.
 * Two list classes wrap an untyped ArrayList behind typed indexers. CDeviceList holds CDevice
 * objects, and each CDevice can point at a CPartitionList of DrivePartition entries and a
 * MEDIA_INFO record. Nothing here creates those linked objects, so callers fill every public field
 * and connect the objects themselves. The only logic beyond storage is CDevice.GetInterfaceString,
 * which turns the nDeviceType bit mask into a connection name.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.CompilerServices;

namespace MelroTix
{
    /// <summary>
    /// Keeps partitions in insertion order. The count, block and capacity fields beside the list
    /// are set by callers and are not updated by AddPartition or RemoveAllPartitions.
    /// </summary>
    public class CPartitionList
    {
        public class DrivePartition
        {
            public string strDriveLetter;
            public string strFormat;
            public string strSize;
            public string strType;
            public uint ulStartBlock;
            public uint ulLength;
            public uint ulHidBlocks;
            public sbyte chPartNum;
            public sbyte chPartTableNum;
            public byte chType;
            public byte chBoot;
            public Boolean bDiag;
            public Boolean bBcdPart;
            public Boolean bPrimary;
            public Boolean bFlushed;
        }

        /// <summary>
        /// Holds only DrivePartition objects, because AddPartition and the indexer setter are the
        /// only ways to put items into this private list.
        /// </summary>
        private ArrayList alParts;
        public int nTotalItems;
        public int nPartitionCount;
        public int nPrimaryCount;
        public uint ulExtendedBlock;
        public uint dwCapacity;
        public uint dwSigniture;
      

        public CPartitionList()
        {
            alParts = new ArrayList();
        }

        public void AddPartition(DrivePartition pPartition)
        {
            alParts.Add(pPartition);
        }

        public void RemoveAllPartitions()
        {
            alParts.Clear();
        }

        /// <summary>
        /// IndexerName makes other .NET languages see this indexer as a property named Partition
        /// instead of the default Item.
        /// </summary>
        [IndexerName("Partition")]
        public DrivePartition this[int nPartIndex]
        {
            get
            {
                // Only the upper bound is checked here. A negative index reaches ArrayList, which
                // throws ArgumentOutOfRangeException instead of this exception.
                if (nPartIndex < alParts.Count)
                    return alParts[nPartIndex] as DrivePartition;
                else
                    throw( new Exception("Invalid partition index") );
            }
            set
            {
                if (value != null)
                {
                    // Removing and then inserting at the same position replaces the entry in
                    // place. The index must already exist, so this cannot append: with 3 entries,
                    // index 3 fails in RemoveAt.
                    alParts.RemoveAt(nPartIndex);
                    alParts.Insert(nPartIndex, value);
                }
                else
                {
                    throw( new Exception("Invalid partition.") );
                }
            }
        }

    }

    public class CDevice
    {
        public class MEDIA_INFO
        {
            public int MediaStatus;
            public uint DeviceType;
            public uint MediaInfoCount;
            public long Cylinders;
            public int MediaType;
            public uint TracksPerCylinder;
            public uint SectorsPerTrack;
            public uint BytesPerSector;
            public uint NumberMediaSides;
            public uint MediaCharacteristics;
        }

        public int nConnectStatus;
        public byte [] btInstalledDevice;
        public byte [] btSelectedDevice;
        public byte [] btSourceDevice;
        public int nDeviceType;
        public bool bAutoLaunch;
        public bool bPasswordProtect;
        public bool bPasswordPrompt;
        public int nPasswordLevel;
        public byte [] btPasswordStatus;
        public int nReminderQuestion;
        public uint nDeviceCapacity;
        public bool bOneButton;
        public int nPortAddress;
        public int nAltPortAddress;
        public sbyte chPortSlave;
        public int nFixedDiskDriver;
        public int nDeviceSigniture;
        public int nDriveNumber;
        public int nDriveSerialNumber;
        public ushort usPhyCylinders;
        public ushort usPhyHeads;
        public ushort usCylinders;
        public ushort usHeads;
        public string szDriveLetters;
        public string szDeviceModel;
        public string szFirmwareRevision;
        public string szCapacity;
        public string szPassword;
        public string szPasswordReminder;
        public string szProgramPassword;
        public UInt64 [] n64DriveCapacity;
        public UInt64 [] n64DriveFreeSpace;
        public string pAccessString;
        public MEDIA_INFO pMediaInfo;
        public CPartitionList pPartition;
        public string pszLocalID;
        public string pszDatabaseID;
        public string[] pszDriveLocalID, pszDriveDatabaseID;

        /// <summary>
        /// Only the two ID arrays are allocated, each with eight slots. Every other array,
        /// pMediaInfo and pPartition stay null until a caller assigns them.
        /// </summary>
        public CDevice()
        {
            pszDriveLocalID = new string[8];
            pszDriveDatabaseID = new string[8];
        }

        /// <summary>
        /// Returns the name for the lowest set bit among those tested, because the checks run in
        /// ascending bit order and stop at the first match. For nDeviceType 6, bits 2 and 4 are
        /// set, bit 2 is tested first, and the result is USB. Several bits map to the same name. A
        /// mask with none of the tested bits, such as 0, leaves sConnect null, and null is
        /// returned.
        /// </summary>
        public string GetInterfaceString()
        {
            string sConnect = null;
            int nType = nDeviceType;

            if ((nType & 1) != 0)
                sConnect = "PCMCIA";
            else if ((nType & 2) != 0)
                sConnect = "USB";
            else if ((nType & 4) != 0)
                sConnect = "1394";
            else if ((nType & 8) != 0)
                sConnect = "ATA";
            else if ((nType & 16) != 0)
                sConnect = "ATA";
            else if ((nType & 32) != 0)
                sConnect = "SATA";
            else if ((nType & 64) != 0)
                sConnect = "SATA";
            else if ((nType & 128) != 0)
                sConnect = "SATA";
            else if ((nType & 256) != 0)
                sConnect = "SCSI";
            else if ((nType & 512) != 0)
                sConnect = "CDR";
            else if ((nType & 1024) != 0)
                sConnect = "DVD";
            else if ((nType & 2048) != 0)
                sConnect = "SDCard";

            else if ((nType & 1048576) != 0)
                sConnect = "PCMCIA";
            else if ((nType & 2097152) != 0)
                sConnect = "USB";
            else if ((nType & 4194304) != 0)
                sConnect = "ATA";
            else if ((nType & 8388608) != 0)
                sConnect = "1394";
            else if ((nType & 16777216) != 0)
                sConnect = "SATA";
            else if ((nType & 33554432) != 0)
                sConnect = "DVD";
            else if ((nType & 67108864) != 0)
                sConnect = "SDCard";

            return sConnect;
        }
    }

    /// <summary>
    /// Follows the same pattern as CPartitionList for devices. The count and flag fields are plain
    /// values set by callers and are not kept in step with the list.
    /// </summary>
    public class CDeviceList
    {
        private ArrayList alDevices;
        public int nNewDevice;
        public int nDeviceCount;
        public int nBackupDevCount;
        public int nHDDCount;
        public int bOneButtonDevice;
        public int bSecurityEnabled;
        public int nRescueTransfer;

        public CDeviceList()
        {
            alDevices = new ArrayList();
        }

        public void AddDevice(CDevice pNewDevice)
        {
            alDevices.Add(pNewDevice);
        }

        public void RemoveAllDevices()
        {
            alDevices.Clear();
        }

        [IndexerName("Device")]
        public CDevice this[int nDeviceIndex]
        {
            get
            {
                // The same bound rule applies as in the partition indexer: only indexes at or
                // above Count are rejected here.
                if (nDeviceIndex < alDevices.Count)
                    return alDevices[nDeviceIndex] as CDevice;
                else
                    throw (new Exception("Invalid device index"));
            }
            set
            {
                if (value != null)
                {
                    // Replacement keeps the device's position in the list. An index with no
                    // existing entry throws from RemoveAt, so the setter cannot grow the list.
                    alDevices.RemoveAt(nDeviceIndex);
                    alDevices.Insert(nDeviceIndex, value);
                }
                else
                {
                    throw (new Exception("Invalid device."));
                }
            }
        }

    }

}
