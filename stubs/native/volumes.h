/*
 * Drive letters for this machine's mounted volumes, shared by the kernel32 and DevClass stand-ins.
 * "/" is C; every other filesystem mounted on a directory from a block device (/dev/...) gets the
 * next free letter, D, E, ..., in the order of /proc/mounts (a mount point listed twice counts once),
 * unless a letter was given to its block device for good (record_letter), as Windows' mount manager
 * keeps them: then it has that one.
 * A letter stands for its mount point: "D:\dir\file" is <mount point of D>/dir/file.
 * The partitions of the disk images that stand for devices (list_images) take the letters after the
 * highest of them.
 */
#ifndef VOLUMES_H
#define VOLUMES_H

#include <stdint.h>

#define MAX_VOLUMES 24

/* Shared by the stand-ins' sources, exported by none of them. */
#pragma GCC visibility push(hidden)

struct volume {
    char letter;
    char mount[512];    /* mount point */
    char source[256];   /* what is mounted, e.g. /dev/sdb1 */
    char fstype[64];
    int readonly;
};

/* Fills v (room for MAX_VOLUMES) and returns the number of volumes; v[0] is C, "/". */
int list_volumes(struct volume *v);

/* The volume of a drive letter (either case), or NULL; v is list_volumes' result, n its count. */
const struct volume *volume_of_letter(const struct volume *v, int n, char letter);

/*
 * This machine's path for a Windows path: "X:" and "X:\rest" go to X's mount point, any other
 * backslash becomes "/". Returns a malloc'd string, or NULL for an unknown letter.
 */
char *unix_path(const char *path);

/*
 * Gives the volumes of a block device (e.g. /dev/loop0) the letter from now on: a line
 * "<letter> <device>" in ~/.config/DevClass/letters, which no other device keeps. 0 on success.
 */
int record_letter(const char *source, char letter);

/* A disk image that stands for a device, and its partitions (its MBR's, as BBPart's stand-in writes them). */
struct image {
    char name[256];     /* "<name>.img" */
    uint64_t size;
    uint32_t signature;
    int parts;
    char letters[5];    /* the partitions' drive letters */
    uint64_t capacity[4];
    uint64_t room[4];   /* free bytes (FAT32's FSInfo), else 0 */
};

/*
 * Fills im (room for MAX_VOLUMES) with the images "<name>.img" in the folder that BB_DISK_IMAGES
 * names, in name order, and returns their number. Their partitions get the letters after the highest
 * volume letter (v and n as list_volumes gives them), image by image.
 */
int list_images(const struct volume *v, int n, struct image *im);

#pragma GCC visibility pop

#endif
