/*
 * The product's native device records as MelroTix declares them in C# (006_MelroTix/src/
 * NativeTypes.cs: CBBOptions, BACKUP_DEVICE, PartList, and the partition record that BBPages'
 * CopyPartitionList reads by offset); the two must stay the same.
 */
#ifndef BBOPTS_H
#define BBOPTS_H
#include <stdint.h>

typedef uint16_t WCHAR;

/* One device: a disk and the lettered volumes on it. Strings are UTF-16. */
typedef struct {
    int32_t nConnectStatus;
    int32_t nDriveNumber;
    int32_t nDeviceType;            /* DeviceType flags (MelroTix Shared.cs) */
    int32_t nDeviceSigniture;       /* the MBR's disk signature */
    uint64_t n64Capacity;
    WCHAR szDriveLetters[10];
    WCHAR szDeviceModel[40];
    WCHAR szFirmwareRevision[10];
    WCHAR szCapacity[16];
    WCHAR szAccessString[64];
    uint64_t n64DriveCapacity[8];   /* for each drive letter */
    uint64_t n64DriveFreeSpace[8];
} BACKUP_DEVICE;

/* One entry of a disk's partition list: a partition, or free space (chType 0). Strings are UTF-16. */
#pragma pack(push, 1)
typedef struct PARTITION {
    WCHAR szDriveLetter[32];        /* 0: "E:" */
    WCHAR szFormat[16];             /* 64: FAT32 or NTFS */
    WCHAR szSize[16];               /* 96 */
    WCHAR szType[16];               /* 128: Primary */
    uint32_t ulStartBlock;          /* 160: first sector (512 bytes each) */
    uint32_t ulLength;              /* 164: sectors */
    uint32_t ulHidBlocks;           /* 168: sectors before it */
    int8_t chPartNum;               /* 172: its number, from 1 */
    int8_t chPartTableNum;          /* 173: its entry in the partition table */
    uint8_t chType;                 /* 174: the table's type byte (0x0B FAT32, 0x07 NTFS, 0x12 diagnostics) */
    uint8_t chBoot;                 /* 175: 0x80 when it is the one booted */
    uint8_t bDiag;                  /* 176: the vendor's diagnostics partition */
    uint8_t bBcdPart;               /* 177 */
    uint8_t bPrimary;               /* 178 */
    uint8_t bFlushed;               /* 179: on the disk as it is listed */
    struct PARTITION *pNext;        /* 180 */
} PARTITION;

/* A disk's partition list, partitions first, then free space. */
typedef struct {
    int32_t nTotalItems;
    int32_t nPartitionCount;
    int32_t nPrimaryCount;
    uint32_t ulExtendedBlock;
    uint32_t dwCapacity;            /* sectors */
    uint32_t dwSigniture;
    PARTITION *pFirst;              /* 24 */
} PartList;
#pragma pack(pop)

/* The options block, 1720 bytes; the counts at 61-101 are where MelroTix's ClearDeviceLists clears them. */
#pragma pack(push, 1)
typedef struct {
    uint8_t reserved0[61];
    int32_t nDeviceCount;           /* 61 */
    int32_t nBackupDevCount;        /* 65 */
    int32_t nHDDCount;              /* 69 */
    uint32_t devices32[4];          /* 73: the 32-bit build's device vector, empty here */
    int32_t bOneButtonDevice;       /* 89 */
    int32_t bSecurityEnabled;       /* 93 */
    int32_t nRescueTransfer;        /* 97 */
    int32_t nNewDevice;             /* 101: connection type of a device that came since the last look */
    uint8_t reserved1[7];
    BACKUP_DEVICE *pDevices;        /* 112: nDeviceCount records, malloc'd */
    int32_t nCurrentDevice;         /* 120: the device that BBPart lays out (its index in pDevices) */
    uint8_t reserved2[4];
    PartList partitions;            /* 128: its partition list (BBPart's GET_DEFAULT_PARTITIONS) */
    uint8_t reserved3[1720 - 160];
} CBBOptions;
#pragma pack(pop)

_Static_assert(sizeof(CBBOptions) == 1720, "CBBOptions is 1720 bytes");
_Static_assert(sizeof(PARTITION) == 188 && sizeof(PartList) == 32, "as CopyPartitionList reads them");
_Static_assert(sizeof(BACKUP_DEVICE) == 432, "BACKUP_DEVICE as MelroTix declares it");

#define DEVTYPE_PASSWORD  0x00002000
#define DEVTYPE_REMOVABLE 0x00004000
#define DEVTYPE_USB       0x00200000
#define DEVTYPE_ATAATAPI  0x00400000
#define DEVTYPE_SATA      0x01000000
#define DEVTYPE_DVD       0x02000000
#define DEVTYPE_SDCARD    0x04000000

#endif
