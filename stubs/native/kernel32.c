/*
 * Stand-in for the kernel32 functions of drives, volumes and the Windows folder that MelroTix calls
 * (declared CharSet.Auto, which Mono marshals as UTF-8 and binds to the A export).
 * Drive letters are this machine's mounted volumes as volumes.h gives them (GetLogicalDrives also
 * counts the disk images' partitions after them); there is no Windows folder here, so the Windows
 * folder is named on the system volume C, where it would be.
 */
#include <ctype.h>
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/statvfs.h>
#include <unistd.h>
#include "volumes.h"

typedef uint32_t DWORD;

#define DRIVE_NO_ROOT_DIR 1
#define DRIVE_REMOVABLE 2
#define DRIVE_FIXED 3
#define DRIVE_CDROM 5

/* A bit for each drive letter, bit 0 for A: the volumes' and the disk images' partitions'. */
DWORD GetLogicalDrives(void)
{
    struct volume v[MAX_VOLUMES];
    struct image im[MAX_VOLUMES];
    int n = list_volumes(v), images = list_images(v, n, im), i, j;
    DWORD mask = 0;
    for (i = 0; i < n; i++)
        mask |= 1u << (v[i].letter - 'A');
    for (i = 0; i < images; i++)
        for (j = 0; im[i].letters[j]; j++)
            mask |= 1u << (im[i].letters[j] - 'A');
    return mask;
}

/* The volume of a root path: "X:" or "X:\", a mount point, or (null) the current folder's. */
static const struct volume *volume_of_root(const struct volume *v, int n, const char *root)
{
    char cwd[4096];
    const struct volume *best = NULL;
    size_t len, bestLen = 0;
    int i;
    if (root && isalpha((unsigned char)root[0]) && root[1] == ':' &&
        (!root[2] || ((root[2] == '\\' || root[2] == '/') && !root[3])))
        return volume_of_letter(v, n, root[0]);
    if (root) {
        len = strlen(root);
        while (len > 1 && root[len - 1] == '/')
            len--;
        for (i = 0; i < n; i++)
            if (strlen(v[i].mount) == len && strncmp(v[i].mount, root, len) == 0)
                return &v[i];
        return NULL;
    }
    if (!getcwd(cwd, sizeof cwd))
        return NULL;
    for (i = 0; i < n; i++) {
        len = strlen(v[i].mount);
        if (strncmp(cwd, v[i].mount, len) == 0 && (len == 1 || cwd[len] == '/' || !cwd[len]) && len >= bestLen) {
            best = &v[i];
            bestLen = len;
        }
    }
    return best;
}

/* The disk in /sys/block that holds a block device such as /dev/sdb1 (sdb), or "" */
static void disk_of(const char *source, char *disk, size_t size)
{
    char path[512], real[4096], *slash;
    const char *name = strrchr(source, '/');
    FILE *f;
    disk[0] = 0;
    if (!name)
        return;
    snprintf(path, sizeof path, "/sys/class/block/%s/partition", name + 1);
    if ((f = fopen(path, "r"))) {
        fclose(f);
        snprintf(path, sizeof path, "/sys/class/block/%s", name + 1);
        if (!realpath(path, real) || !(slash = strrchr(real, '/')))
            return;
        *slash = 0;
        name = strrchr(real, '/');
    }
    snprintf(disk, size, "%s", name + 1);
}

static int disk_removable(const char *disk)
{
    char path[512];
    int removable = 0;
    FILE *f;
    snprintf(path, sizeof path, "/sys/block/%s/removable", disk);
    if ((f = fopen(path, "r"))) {
        if (fscanf(f, "%d", &removable) != 1)
            removable = 0;
        fclose(f);
    }
    return removable;
}

static int is_optical(const struct volume *vol)
{
    return strcmp(vol->fstype, "iso9660") == 0 || strcmp(vol->fstype, "udf") == 0;
}

DWORD GetDriveTypeA(const char *rootPathName)
{
    struct volume v[MAX_VOLUMES];
    char disk[256];
    const struct volume *vol = volume_of_root(v, list_volumes(v), rootPathName);
    if (!vol)
        return DRIVE_NO_ROOT_DIR;
    if (is_optical(vol))
        return DRIVE_CDROM;
    disk_of(vol->source, disk, sizeof disk);
    return disk[0] && disk_removable(disk) ? DRIVE_REMOVABLE : DRIVE_FIXED;
}

/* Copies text into a buffer of size bytes; fails (0) when it does not fit. */
static int copy_out(char *buffer, DWORD size, const char *text)
{
    if (!buffer)
        return 1;
    if (strlen(text) + 1 > size)
        return 0;
    strcpy(buffer, text);
    return 1;
}

/*
 * The volume's label (from /dev/disk/by-label), serial number (the filesystem id), longest name,
 * flags (case-sensitive, case-preserving, Unicode names, read-only) and filesystem name as Windows
 * names them (CDFS, UDF, FAT32, NTFS, else the Linux name in capitals).
 */
int GetVolumeInformationA(const char *rootPathName, char *volumeName, DWORD volumeNameSize,
                          DWORD *serialNumber, DWORD *maxComponentLength, DWORD *fileSystemFlags,
                          char *fileSystemName, DWORD fileSystemNameSize)
{
    struct volume v[MAX_VOLUMES];
    struct statvfs st;
    char label[256] = "", fs[64], real[4096], target[4096];
    const struct volume *vol = volume_of_root(v, list_volumes(v), rootPathName);
    DIR *dir;
    size_t i;
    if (!vol || statvfs(vol->mount, &st) != 0)
        return 0;
    if (realpath(vol->source, target) && (dir = opendir("/dev/disk/by-label"))) {
        struct dirent *e;
        while ((e = readdir(dir))) {
            char path[600], *o = label;
            const char *c;
            snprintf(path, sizeof path, "/dev/disk/by-label/%s", e->d_name);
            if (e->d_name[0] == '.' || !realpath(path, real) || strcmp(real, target) != 0)
                continue;
            /* udev writes a blank as \x20 */
            for (c = e->d_name; *c && o < label + sizeof label - 1; c++) {
                unsigned hex;
                if (c[0] == '\\' && c[1] == 'x' && sscanf(c + 2, "%2x", &hex) == 1) {
                    *o++ = (char)hex;
                    c += 3;
                } else {
                    *o++ = *c;
                }
            }
            *o = 0;
        }
        closedir(dir);
    }
    if (is_optical(vol))
        strcpy(fs, strcmp(vol->fstype, "udf") == 0 ? "UDF" : "CDFS");
    else if (strcmp(vol->fstype, "vfat") == 0)
        strcpy(fs, "FAT32");
    else if (strncmp(vol->fstype, "ntfs", 4) == 0)
        strcpy(fs, "NTFS");
    else
        for (i = 0; i < sizeof fs; i++)
            if (!(fs[i] = (char)toupper((unsigned char)vol->fstype[i])))
                break;
    if (serialNumber)
        *serialNumber = (DWORD)st.f_fsid;
    if (maxComponentLength)
        *maxComponentLength = (DWORD)st.f_namemax;
    if (fileSystemFlags)
        *fileSystemFlags = 0x1 | 0x2 | 0x4 | (vol->readonly ? 0x80000 : 0);
    return copy_out(volumeName, volumeNameSize, label) && copy_out(fileSystemName, fileSystemNameSize, fs);
}

/* "C:\Windows": its length, or the size needed (with the null) when the buffer is too small. */
DWORD GetSystemWindowsDirectoryA(char *buffer, DWORD size)
{
    static const char windows[] = "C:\\Windows";
    if (!buffer || size < sizeof windows)
        return sizeof windows;
    strcpy(buffer, windows);
    return sizeof windows - 1;
}
