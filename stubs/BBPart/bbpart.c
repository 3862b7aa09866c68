/*
 * Stand-in for the product's partition DLL, BBPart.dll, which lays out, partitions and formats the
 * backup device that is made bootable. It touches no real disk: the devices it works on are disk
 * images, the files "<name>.img" in the folder that the environment variable BB_DISK_IMAGES names
 * (DevClass's stand-in lists each as the USB device "\\?\<name>.img"; make one with
 * "truncate -s 1G <folder>/usb.img"). The layout goes into the image's MBR partition table; a FAT32
 * partition gets an empty FAT32 file system (boot sector, FSInfo, both FATs and the root folder), an
 * NTFS one only the boot sector that names it and its size (nothing here reads an MFT).
 */
#include <fcntl.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>
#include <sys/stat.h>
#include "bbopts.h"

#define ERROR_SHARING_VIOLATION 32  /* the device cannot be opened */
#define ERROR_INVALID_PARAMETER 87  /* a layout the partition table cannot hold */
#define ALIGN 2048                  /* partitions start on 1 MiB */

static void put_text(WCHAR *dst, size_t room, const char *text)
{
    size_t i;
    for (i = 0; i + 1 < room && text[i]; i++)
        dst[i] = (unsigned char)text[i];
    dst[i] = 0;
}

/* The image file of the device BBPart works on; -1 when that device is not an image. */
static int image_path(const CBBOptions *o, char *path, size_t size)
{
    const char *dir = getenv("BB_DISK_IMAGES");
    char access[64];
    int i;
    if (!dir || o->nCurrentDevice < 0 || o->nCurrentDevice >= o->nDeviceCount)
        return -1;
    for (i = 0; i < 63 && o->pDevices[o->nCurrentDevice].szAccessString[i]; i++)
        access[i] = (char)o->pDevices[o->nCurrentDevice].szAccessString[i];
    access[i] = 0;
    if (strncmp(access, "\\\\?\\", 4) != 0 || strchr(access + 4, '/') || strlen(access) < 9 || strcmp(access + strlen(access) - 4, ".img") != 0)
        return -1;
    snprintf(path, size, "%s/%s", dir, access + 4);
    return 0;
}

static void free_list(PartList *l)
{
    while (l->pFirst) {
        PARTITION *next = l->pFirst->pNext;
        free(l->pFirst);
        l->pFirst = next;
    }
    memset(l, 0, sizeof *l);
}

/* Appends an entry (a partition when type is not 0, else free space) and returns it. */
static PARTITION *append(PartList *l, uint32_t start, uint32_t length, uint8_t type)
{
    PARTITION *p = calloc(1, sizeof *p), **at = &l->pFirst;
    char text[32];
    while (*at)
        at = &(*at)->pNext;
    *at = p;
    p->ulStartBlock = p->ulHidBlocks = start;
    p->ulLength = length;
    p->chType = type;
    if (length * 512ull >= 1000000000ull)
        snprintf(text, sizeof text, "%.2f GB", length * 512.0 / 1e9);
    else
        snprintf(text, sizeof text, "%.2f MB", length * 512.0 / 1e6);
    put_text(p->szSize, 16, text);
    l->nTotalItems++;
    if (type) {
        p->chPartNum = p->chPartTableNum = (int8_t)++l->nPartitionCount;
        p->bPrimary = 1;
        l->nPrimaryCount++;
        put_text(p->szType, 16, "Primary");
        put_text(p->szFormat, 16, type == 0x0B ? "FAT32" : type == 0x07 ? "NTFS" : "");
    }
    return p;
}

/*
 * Lays out the current device (nCurrentDevice) as BBPart would make it, into o->partitions: the
 * vendor's diagnostics partition (type 0x12) when the disk has one and bRemoveDiags is 0, then one
 * partition over the rest, FAT32 up to 32 GB and NTFS above. The partitions take the device's
 * drive letters, then the letters after the highest one listed. Returns 0, or
 * ERROR_SHARING_VIOLATION when the image cannot be read.
 */
int GET_DEFAULT_PARTITIONS(CBBOptions *o, int bRemoveDiags)
{
    char path[4096], letter = 'C', text[4];
    unsigned char mbr[512];
    struct stat st;
    uint32_t next = ALIGN, sectors;
    int fd, i, k, used = 0;
    PARTITION *p;
    if (image_path(o, path, sizeof path) != 0 || (fd = open(path, O_RDONLY)) < 0)
        return ERROR_SHARING_VIOLATION;
    if (fstat(fd, &st) != 0 || pread(fd, mbr, 512, 0) != 512) {
        close(fd);
        return ERROR_SHARING_VIOLATION;
    }
    close(fd);
    free_list(&o->partitions);
    sectors = st.st_size / 512 > 0xFFFFFFFFull ? 0xFFFFFFFFu : (uint32_t)(st.st_size / 512);
    o->partitions.dwCapacity = sectors;
    memcpy(&o->partitions.dwSigniture, mbr + 440, 4);
    for (k = 0; k < o->nDeviceCount; k++)
        for (i = 0; i < 10 && o->pDevices[k].szDriveLetters[i]; i++)
            if (o->pDevices[k].szDriveLetters[i] > letter)
                letter = (char)o->pDevices[k].szDriveLetters[i];
    for (i = 0; mbr[510] == 0x55 && mbr[511] == 0xAA && i < 4 && !bRemoveDiags; i++) {
        unsigned char *e = mbr + 446 + 16 * i;
        uint32_t start, length;
        memcpy(&start, e + 8, 4);
        memcpy(&length, e + 12, 4);
        if (e[4] != 0x12 || start < next || start + length > sectors)
            continue;
        p = append(&o->partitions, start, length, 0x12);
        p->bDiag = p->bFlushed = 1;
        put_text(p->szFormat, 16, "FAT");
        next = (start + length + ALIGN - 1) / ALIGN * ALIGN;
    }
    if (next < sectors) {
        p = append(&o->partitions, next, sectors - next, sectors - next <= 67108864u ? 0x0B : 0x07);
        p->chBoot = 0x80;
    }
    for (p = o->partitions.pFirst; p; p = p->pNext, used++) {
        WCHAR have = used < 10 ? o->pDevices[o->nCurrentDevice].szDriveLetters[used] : 0;
        snprintf(text, sizeof text, "%c:", have ? (char)have : ++letter);
        put_text(p->szDriveLetter, 32, text);
    }
    return 0;
}

static void put16(unsigned char *b, int at, unsigned v) { b[at] = v & 0xFF; b[at + 1] = (v >> 8) & 0xFF; }
static void put32(unsigned char *b, int at, uint32_t v) { put16(b, at, v & 0xFFFF); put16(b, at + 2, v >> 16); }

/* Writes count zero sectors from sector at. */
static int zero(int fd, uint64_t at, uint32_t count)
{
    static unsigned char none[64 * 512];
    while (count) {
        uint32_t n = count < 64 ? count : 64;
        if (pwrite(fd, none, n * 512, (off_t)(at * 512)) != (ssize_t)(n * 512))
            return -1;
        at += n;
        count -= n;
    }
    return 0;
}

/* The boot sector fields that FAT32 and NTFS share (BIOS parameter block up to the hidden sectors). */
static void boot_sector(unsigned char *b, const char *oem, int perCluster, const PARTITION *p)
{
    memset(b, 0, 512);
    b[0] = 0xEB;
    b[1] = 0x58;
    b[2] = 0x90;
    memcpy(b + 3, oem, 8);
    put16(b, 11, 512);
    b[13] = (unsigned char)perCluster;
    b[21] = 0xF8;
    put16(b, 24, 63);
    put16(b, 26, 255);
    put32(b, 28, p->ulHidBlocks);
    b[510] = 0x55;
    b[511] = 0xAA;
}

/* An empty FAT32 file system over the partition (Microsoft's cluster sizes). */
static int format_fat32(int fd, const PARTITION *p, uint32_t serial)
{
    unsigned char b[512];
    uint32_t n = p->ulLength, spc = n <= 532480 ? 1 : n <= 16777216 ? 8 : n <= 67108864 ? 16 : 32;
    uint32_t reserved = 32, fatSize = (n - reserved + (256 * spc + 2) / 2 - 1) / ((256 * spc + 2) / 2);
    uint32_t clusters = (n - reserved - 2 * fatSize) / spc, f;
    if (n <= reserved + 2 * fatSize || clusters < 65525)
        return ERROR_INVALID_PARAMETER;
    if (zero(fd, p->ulStartBlock, reserved + 2 * fatSize + spc) != 0)
        return ERROR_SHARING_VIOLATION;
    boot_sector(b, "MSWIN4.1", spc, p);
    put16(b, 14, reserved);
    b[16] = 2;
    put32(b, 32, n);
    put32(b, 36, fatSize);
    put32(b, 44, 2);            /* the root folder's cluster */
    put16(b, 48, 1);            /* FSInfo */
    put16(b, 50, 6);            /* the boot sector's copy */
    b[64] = 0x80;
    b[66] = 0x29;
    put32(b, 67, serial);
    memcpy(b + 71, "NO NAME    FAT32   ", 19);
    if (pwrite(fd, b, 512, (off_t)p->ulStartBlock * 512) != 512 || pwrite(fd, b, 512, ((off_t)p->ulStartBlock + 6) * 512) != 512)
        return ERROR_SHARING_VIOLATION;
    memset(b, 0, 512);
    put32(b, 0, 0x41615252);
    put32(b, 484, 0x61417272);
    put32(b, 488, clusters - 1);
    put32(b, 492, 3);
    put32(b, 508, 0xAA550000);
    if (pwrite(fd, b, 512, ((off_t)p->ulStartBlock + 1) * 512) != 512 || pwrite(fd, b, 512, ((off_t)p->ulStartBlock + 7) * 512) != 512)
        return ERROR_SHARING_VIOLATION;
    memset(b, 0, 512);
    put32(b, 0, 0x0FFFFFF8);
    put32(b, 4, 0x0FFFFFFF);
    put32(b, 8, 0x0FFFFFFF);    /* the root folder: one cluster */
    for (f = 0; f < 2; f++)
        if (pwrite(fd, b, 12, ((off_t)p->ulStartBlock + reserved + f * fatSize) * 512) != 12)
            return ERROR_SHARING_VIOLATION;
    return 0;
}

/* NTFS's boot sector: its size, where its MFT would be, and its serial number. */
static int format_ntfs(int fd, const PARTITION *p, uint32_t serial)
{
    unsigned char b[512];
    boot_sector(b, "NTFS    ", 8, p);
    b[1] = 0x52;
    put32(b, 36, 0x00800080);
    put32(b, 40, p->ulLength - 1);
    put32(b, 48, 4);
    put32(b, 56, (p->ulLength - 1) / 16);
    b[64] = 0xF6;
    b[68] = 0x01;
    put32(b, 72, serial);
    return zero(fd, p->ulStartBlock, 16) == 0 && pwrite(fd, b, 512, (off_t)p->ulStartBlock * 512) == 512 ? 0 : ERROR_SHARING_VIOLATION;
}

/*
 * Writes o->partitions to the current device: a new partition table (the disk signature kept, a new
 * one for a disk without), the first partition active when bBootable, and, with bFormat, the file
 * system of each partition not on the disk yet (a diagnostics partition is kept as it is, or left
 * out of the table with bRemoveDiags). No boot code is written here, so nBootMode (how this
 * machine started: 1 the fail-safe menu, 3 the BIOS) changes nothing. Returns 0, or the error.
 */
int PARTITION_DEVICE(CBBOptions *o, int bFormat, int nBootMode, int bBootable, int bRemoveDiags)
{
    char path[4096];
    unsigned char mbr[512];
    uint32_t signature, capacity = 0;
    int fd, entry = 0, result = 0;
    struct stat st;
    PARTITION *p;
    if (image_path(o, path, sizeof path) != 0 || (fd = open(path, O_RDWR)) < 0)
        return ERROR_SHARING_VIOLATION;
    if (fstat(fd, &st) == 0)
        capacity = st.st_size / 512 > 0xFFFFFFFFull ? 0xFFFFFFFFu : (uint32_t)(st.st_size / 512);
    if (pread(fd, mbr, 512, 0) != 512)
        memset(mbr, 0, 512);
    memcpy(&signature, mbr + 440, 4);
    if (!signature)
        signature = (uint32_t)time(NULL) ^ (uint32_t)getpid() << 16;
    memset(mbr, 0, 512);
    put32(mbr, 440, signature);
    for (p = o->partitions.pFirst; p && !result; p = p->pNext) {
        unsigned char *e = mbr + 446 + 16 * entry;
        if (!p->chType || (p->bDiag && bRemoveDiags))
            continue;
        if (entry == 4 || p->ulStartBlock < 1 || p->ulLength == 0 || p->ulStartBlock + (uint64_t)p->ulLength > capacity) {
            result = ERROR_INVALID_PARAMETER;
            break;
        }
        e[0] = bBootable && entry == 0 ? 0x80 : 0;
        memcpy(e + 1, "\xFE\xFF\xFF", 3);   /* past the CHS range: the LBA fields count */
        e[4] = p->chType;
        memcpy(e + 5, "\xFE\xFF\xFF", 3);
        put32(e, 8, p->ulStartBlock);
        put32(e, 12, p->ulLength);
        p->chBoot = e[0];
        p->chPartTableNum = (int8_t)++entry;
    }
    mbr[510] = 0x55;
    mbr[511] = 0xAA;
    if (!result && pwrite(fd, mbr, 512, 0) != 512)
        result = ERROR_SHARING_VIOLATION;
    for (p = o->partitions.pFirst; p && !result; p = p->pNext) {
        if (!p->chType || p->bFlushed || !bFormat)
            continue;
        p->ulHidBlocks = p->ulStartBlock;
        result = p->chType == 0x07 ? format_ntfs(fd, p, signature + p->chPartTableNum) : format_fat32(fd, p, signature + p->chPartTableNum);
        p->bFlushed = !result;
    }
    o->partitions.dwSigniture = signature;
    if (close(fd) != 0 && !result)
        result = ERROR_SHARING_VIOLATION;
    return result;
}
