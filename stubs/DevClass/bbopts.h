/*
 * The product's native device records as MelroTix declares them in C# (006_MelroTix/src/
 * NativeTypes.cs: CBBOptions, BACKUP_DEVICE); the two must stay the same.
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
    uint8_t reserved2[1720 - 120];
} CBBOptions;
#pragma pack(pop)

_Static_assert(sizeof(CBBOptions) == 1720, "CBBOptions is 1720 bytes");
_Static_assert(sizeof(BACKUP_DEVICE) == 432, "BACKUP_DEVICE as MelroTix declares it");

#define DEVTYPE_PASSWORD  0x00002000
#define DEVTYPE_REMOVABLE 0x00004000
#define DEVTYPE_USB       0x00200000
#define DEVTYPE_ATAATAPI  0x00400000
#define DEVTYPE_SATA      0x01000000
#define DEVTYPE_DVD       0x02000000
#define DEVTYPE_SDCARD    0x04000000

#endif
