/*
 * Stand-in for the product's DevClass.dll, which finds the backup devices. Here a device is a disk
 * of this machine with mounted volumes (volumes.h gives their letters; "/" is C): its model and
 * revision, size, interface and removability come from /sys/block, its access string is
 * "\\?\<disk>" (e.g. \\?\sda). No device here has the product's one-touch button.
 * Every disk but an optical drive, a disk image too, can take a password (DEVTYPE_PASSWORD), which
 * BBSec's stand-in keeps.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/statvfs.h>
#include <fcntl.h>
#include <unistd.h>
#include "bbopts.h"
#include "volumes.h"

/* The disk in /sys/block that holds a volume (sdb for /dev/sdb1); what is mounted when none is. */
static void disk_of(const struct volume *vol, char *disk, size_t size)
{
    char path[512], real[4096], *slash;
    const char *name = strrchr(vol->source, '/');
    FILE *f;
    snprintf(disk, size, "%s", vol->source);
    if (!name || strncmp(vol->source, "/dev/", 5) != 0)
        return;
    snprintf(disk, size, "%s", name + 1);
    snprintf(path, sizeof path, "/sys/class/block/%s/partition", name + 1);
    if (!(f = fopen(path, "r")))
        return;
    fclose(f);
    snprintf(path, sizeof path, "/sys/class/block/%s", name + 1);
    if (realpath(path, real) && (slash = strrchr(real, '/'))) {
        *slash = 0;
        if ((slash = strrchr(real, '/')))
            snprintf(disk, size, "%s", slash + 1);
    }
}

/* A line of a /sys/block/<disk> file without surrounding blanks, or "". */
static void sys_text(const char *disk, const char *file, char *out, size_t size)
{
    char path[512], *s, *e;
    FILE *f;
    out[0] = 0;
    snprintf(path, sizeof path, "/sys/block/%s/%s", disk, file);
    if (!(f = fopen(path, "r")))
        return;
    if (!fgets(out, (int)size, f))
        out[0] = 0;
    fclose(f);
    for (s = out; *s == ' ' || *s == '\t'; s++)
        ;
    memmove(out, s, strlen(s) + 1);
    for (e = out + strlen(out); e > out && (e[-1] == '\n' || e[-1] == ' ' || e[-1] == '\t'); )
        *--e = 0;
}

static void put_text(WCHAR *dst, size_t room, const char *text)
{
    size_t i;
    for (i = 0; i + 1 < room && text[i]; i++)
        dst[i] = (unsigned char)text[i];
    dst[i] = 0;
}

static void get_text(const WCHAR *src, char *out, size_t size)
{
    size_t i;
    for (i = 0; i + 1 < size && src[i]; i++)
        out[i] = (char)src[i];
    out[i] = 0;
}

static void describe(BACKUP_DEVICE *d, const char *disk, const struct volume *vol, int index)
{
    char text[300], path[512], real[4096];
    unsigned long long sectors = 0;
    struct statvfs st;
    int fd;
    uint32_t signature = 0;
    memset(d, 0, sizeof *d);
    d->nConnectStatus = 1;
    d->nDriveNumber = index;
    snprintf(path, sizeof path, "/sys/class/block/%s", disk);
    if (!realpath(path, real))
        real[0] = 0;
    if (strncmp(disk, "sr", 2) == 0 || strcmp(vol->fstype, "iso9660") == 0 || strcmp(vol->fstype, "udf") == 0)
        d->nDeviceType = DEVTYPE_DVD;
    else if (strstr(real, "/usb"))
        d->nDeviceType = DEVTYPE_USB;
    else if (strncmp(disk, "mmcblk", 6) == 0)
        d->nDeviceType = DEVTYPE_SDCARD;
    else if (strstr(real, "/ata"))
        d->nDeviceType = DEVTYPE_SATA;
    else
        d->nDeviceType = DEVTYPE_ATAATAPI;
    sys_text(disk, "removable", text, sizeof text);
    if (strcmp(text, "1") == 0)
        d->nDeviceType |= DEVTYPE_REMOVABLE;
    if (!(d->nDeviceType & DEVTYPE_DVD))
        d->nDeviceType |= DEVTYPE_PASSWORD;
    sys_text(disk, "size", text, sizeof text);
    if (sscanf(text, "%llu", &sectors) == 1)
        d->n64Capacity = sectors * 512;
    else if (statvfs(vol->mount, &st) == 0)
        d->n64Capacity = (uint64_t)st.f_blocks * st.f_frsize;
    snprintf(path, sizeof path, "/dev/%s", disk);
    if ((fd = open(path, O_RDONLY)) >= 0) {
        if (pread(fd, &signature, 4, 440) == 4)
            d->nDeviceSigniture = (int32_t)signature;
        close(fd);
    }
    sys_text(disk, "device/model", text, sizeof text);
    put_text(d->szDeviceModel, 40, text[0] ? text : disk);
    sys_text(disk, "device/rev", text, sizeof text);
    put_text(d->szFirmwareRevision, 10, text);
    if (d->n64Capacity >= 1000000000ull)
        snprintf(text, sizeof text, "%.1f GB", d->n64Capacity / 1e9);
    else
        snprintf(text, sizeof text, "%llu MB", (unsigned long long)(d->n64Capacity / 1000000));
    put_text(d->szCapacity, 16, text);
    snprintf(text, sizeof text, "\\\\?\\%s", disk);
    put_text(d->szAccessString, 64, text);
}

/*
 * Disk images stand for devices too: each image of list_images (volumes.h) is the USB device
 * "\\?\<name>.img", whose partitions have the letters that list_images gives them.
 */

/* Adds the images to the device list (after count devices) and returns the new count. */
static int add_images(BACKUP_DEVICE *list, int count, int nFilter, const struct volume *v, int nVolumes)
{
    struct image im[MAX_VOLUMES];
    int n = list_images(v, nVolumes, im), i;
    for (i = 0; i < n && count < MAX_VOLUMES; i++) {
        char text[300];
        BACKUP_DEVICE *d = &list[count];
        memset(d, 0, sizeof *d);
        d->n64Capacity = im[i].size;
        d->nDeviceSigniture = (int32_t)im[i].signature;
        d->nConnectStatus = 1;
        d->nDriveNumber = count;
        d->nDeviceType = DEVTYPE_USB | DEVTYPE_REMOVABLE | DEVTYPE_PASSWORD;
        put_text(d->szDeviceModel, 40, im[i].name);
        snprintf(text, sizeof text, d->n64Capacity >= 1000000000ull ? "%.1f GB" : "%.0f MB", d->n64Capacity / (d->n64Capacity >= 1000000000ull ? 1e9 : 1e6));
        put_text(d->szCapacity, 16, text);
        snprintf(text, sizeof text, "\\\\?\\%.255s", im[i].name);
        put_text(d->szAccessString, 64, text);
        if (!nFilter || (d->nDeviceType & nFilter))
            count++;
    }
    return count;
}

/* Gives the listed images the letters of their partitions, with their size and free space. */
static int image_letters(CBBOptions *o, const struct volume *v, int n)
{
    struct image im[MAX_VOLUMES];
    int count = list_images(v, n, im), i, j, k, letters = 0;
    for (i = 0; i < count; i++) {
        char access[300], have[300];
        snprintf(access, sizeof access, "\\\\?\\%.255s", im[i].name);
        for (k = 0; k < o->nDeviceCount; k++) {
            BACKUP_DEVICE *d = &o->pDevices[k];
            get_text(d->szAccessString, have, sizeof have);
            if (strcmp(have, access) != 0)
                continue;
            for (j = 0; j < im[i].parts; j++) {
                d->szDriveLetters[j] = (WCHAR)im[i].letters[j];
                d->n64DriveCapacity[j] = im[i].capacity[j];
                d->n64DriveFreeSpace[j] = im[i].room[j];
            }
            d->szDriveLetters[im[i].parts] = 0;
            letters += im[i].parts;
        }
    }
    return letters;
}

/*
 * With bBuildList, lists the disks that have mounted volumes (only those whose type has a bit of
 * nFilter, when it is not 0). Returns the number of backup devices: all but optical drives.
 */
int IS_ABS_PRESENT(CBBOptions *o, int bBuildList, int nFilter, int bWake)
{
    struct volume v[MAX_VOLUMES];
    int n, i, k, count = 0;
    if (bBuildList) {
        BACKUP_DEVICE *list = calloc(MAX_VOLUMES, sizeof *list);
        n = list_volumes(v);
        for (i = 0; i < n; i++) {
            char disk[256], access[300], have[300];
            int seen = 0;
            disk_of(&v[i], disk, sizeof disk);
            snprintf(access, sizeof access, "\\\\?\\%s", disk);
            for (k = 0; k < count; k++) {
                get_text(list[k].szAccessString, have, sizeof have);
                seen |= strcmp(have, access) == 0;
            }
            if (seen)
                continue;
            describe(&list[count], disk, &v[i], count);
            if (!nFilter || (list[count].nDeviceType & nFilter))
                count++;
        }
        count = add_images(list, count, nFilter, v, n);
        free(o->pDevices);
        o->pDevices = list;
        o->nDeviceCount = count;
        o->nBackupDevCount = o->nHDDCount = 0;
        for (k = 0; k < count; k++) {
            int type = list[k].nDeviceType;
            if (!(type & DEVTYPE_DVD))
                o->nBackupDevCount++;
            if (type & (DEVTYPE_ATAATAPI | DEVTYPE_SATA) && !(type & DEVTYPE_REMOVABLE))
                o->nHDDCount++;
        }
        o->bOneButtonDevice = 0;
        o->bSecurityEnabled = 0;
        o->nRescueTransfer = 0;
    }
    return o->nBackupDevCount;
}

/* Gives each listed device the letters of its mounted volumes, with their size and free space. */
int GET_ABS_DRIVELETTERS(CBBOptions *o)
{
    struct volume v[MAX_VOLUMES];
    int n = list_volumes(v), i, k, letters = 0;
    for (k = 0; k < o->nDeviceCount; k++) {
        BACKUP_DEVICE *d = &o->pDevices[k];
        char access[300], disk[256], have[300];
        int used = 0;
        get_text(d->szAccessString, have, sizeof have);
        for (i = 0; i < n && used < 8; i++) {
            struct statvfs st;
            disk_of(&v[i], disk, sizeof disk);
            snprintf(access, sizeof access, "\\\\?\\%s", disk);
            if (strcmp(have, access) != 0)
                continue;
            d->szDriveLetters[used] = (WCHAR)v[i].letter;
            if (statvfs(v[i].mount, &st) == 0) {
                d->n64DriveCapacity[used] = (uint64_t)st.f_blocks * st.f_frsize;
                d->n64DriveFreeSpace[used] = (uint64_t)st.f_bavail * st.f_frsize;
            }
            used++;
        }
        d->szDriveLetters[used] = 0;
        letters += used;
    }
    letters += image_letters(o, v, n);
    return letters;
}

/*
 * Looks at the devices again. Returns, with bDisconnect, whether a device listed before is gone;
 * otherwise whether a backup device is there. nNewDevice is the connection type (USB, SATA, ...)
 * of a device that was not listed before, or 0.
 */
int CHECK_DEVICE_CONNECTION(CBBOptions *o, int bDisconnect)
{
    int before = o->nDeviceCount, k, j, gone = 0;
    char (*had)[300] = calloc(before > 0 ? before : 1, sizeof *had), have[300];
    for (k = 0; k < before; k++)
        get_text(o->pDevices[k].szAccessString, had[k], sizeof had[k]);
    IS_ABS_PRESENT(o, 1, 0, 0);
    GET_ABS_DRIVELETTERS(o);
    o->nNewDevice = 0;
    for (j = 0; j < before; j++) {
        int found = 0;
        for (k = 0; k < o->nDeviceCount; k++) {
            get_text(o->pDevices[k].szAccessString, have, sizeof have);
            found |= strcmp(have, had[j]) == 0;
        }
        gone |= !found;
    }
    for (k = 0; k < o->nDeviceCount && before > 0 && !o->nNewDevice; k++) {
        int found = 0;
        get_text(o->pDevices[k].szAccessString, have, sizeof have);
        for (j = 0; j < before; j++)
            found |= strcmp(have, had[j]) == 0;
        if (!found)
            o->nNewDevice = o->pDevices[k].nDeviceType & ~(DEVTYPE_REMOVABLE | DEVTYPE_PASSWORD);
    }
    free(had);
    return bDisconnect ? gone : o->nBackupDevCount > 0;
}

/* No device here has the one-touch button, so there is none to switch. */
int ISSUE_ONE_BUTTON(CBBOptions *o, int bLedOn)
{
    return 0;
}

/* GET_MEDIA_INFO's record (MelroTix's MEDIA_INFO): status, then GET_MEDIA_TYPES with one DISK_INFO. */
typedef struct {
    int32_t reserved;
    int32_t MediaStatus;            /* optical discs: 0 a CD with data, 1 a DVD with data */
    int32_t DeviceType;             /* FILE_DEVICE_CD_ROM, FILE_DEVICE_DVD or FILE_DEVICE_DISK */
    int32_t MediaInfoCount;
    int64_t Cylinders;
    int32_t MediaType;              /* RemovableMedia or FixedMedia */
    int32_t TracksPerCylinder;
    int32_t SectorsPerTrack;
    int32_t BytesPerSector;
    int32_t NumberMediaSides;
    int32_t MediaCharacteristics;
} MEDIA_INFO;

_Static_assert(sizeof(MEDIA_INFO) == 48, "MEDIA_INFO as MelroTix declares it");

/* The medium in a listed device (its access string); 0 on success, -1 for no such device. */
int GET_MEDIA_INFO(const char *access, MEDIA_INFO *m)
{
    struct volume v[MAX_VOLUMES];
    int n = list_volumes(v), i;
    memset(m, 0, sizeof *m);
    for (i = 0; access && i < n; i++) {
        char disk[256], have[300], text[64];
        BACKUP_DEVICE d;
        disk_of(&v[i], disk, sizeof disk);
        snprintf(have, sizeof have, "\\\\?\\%s", disk);
        if (strcmp(have, access) != 0)
            continue;
        describe(&d, disk, &v[i], 0);
        sys_text(disk, "queue/logical_block_size", text, sizeof text);
        m->BytesPerSector = atoi(text) > 0 ? atoi(text) : 512;
        m->MediaInfoCount = 1;
        m->TracksPerCylinder = 255;
        m->SectorsPerTrack = 63;
        m->Cylinders = (int64_t)(d.n64Capacity / m->BytesPerSector / (255 * 63));
        m->NumberMediaSides = 1;
        m->MediaType = (d.nDeviceType & DEVTYPE_REMOVABLE) ? 11 : 12;
        m->MediaCharacteristics = (int32_t)(0x80000000u | (v[i].readonly ? 0x200 : 0x100));
        if (d.nDeviceType & DEVTYPE_DVD) {
            m->MediaStatus = d.n64Capacity > 900000000ull ? 1 : 0;
            m->DeviceType = d.n64Capacity > 900000000ull ? 0x33 : 0x02;
        } else {
            m->DeviceType = 0x07;
        }
        return 0;
    }
    return -1;
}

/*
 * Gives the volume at letter chOld the free letter chNew (A to Z) for good, as volumes.h says: the
 * device list, GetLogicalDrives and drive paths use the new one from now on. Returns 1, or 0 when
 * chOld is no volume or the system volume C, or chNew is no letter or one in use.
 */
int CHANGE_ABS_DRIVELETTER(CBBOptions *o, char chOld, char chNew)
{
    struct volume v[MAX_VOLUMES];
    int n = list_volumes(v), k, i;
    const struct volume *vol = volume_of_letter(v, n, chOld);
    if (!vol || vol == v || chNew < 'A' || chNew > 'Z' || volume_of_letter(v, n, chNew) || record_letter(vol->source, chNew) != 0)
        return 0;
    for (k = 0; o && k < o->nDeviceCount; k++)
        for (i = 0; o->pDevices[k].szDriveLetters[i]; i++)
            if (o->pDevices[k].szDriveLetters[i] == vol->letter)
                o->pDevices[k].szDriveLetters[i] = (WCHAR)chNew;
    return 1;
}
