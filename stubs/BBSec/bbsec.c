/*
 * Stand-in for the password calls of the product's BBSec.dll, which keep a device's user (level 0)
 * and master (level 1) password. Here a device cannot hold one, so each device's passwords are kept
 * for this user in ~/.config/BBSec/<access string>, as crypt(3) hashes (SHA-512), readable by the
 * user alone. Strings come as UTF-8 (CharSet.Auto). A device is unlocked by its password, and a
 * rescan of its bus finds the device's disk in /sys/block (access string \\?\<disk>).
 */
#include <crypt.h>
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/random.h>

/* The file of a device's passwords; with make, its folder is made. */
static void password_file(const char *access, char *path, size_t size, int make)
{
    const char *home = getenv("HOME") ? getenv("HOME") : "/";
    char dir[1024];
    size_t len;
    snprintf(dir, sizeof dir, "%s/.config", home);
    if (make)
        mkdir(dir, 0700);
    snprintf(dir, sizeof dir, "%s/.config/BBSec", home);
    if (make)
        mkdir(dir, 0700);
    len = (size_t)snprintf(path, size, "%s/", dir);
    for (; *access && len + 1 < size; access++)
        path[len++] = isalnum((unsigned char)*access) ? *access : '_';
    path[len] = 0;
}

/* The stored hash of a level ("" when none); returns 0 when the device has no password file. */
static int stored_hash(const char *access, int level, char *hash, size_t size)
{
    char path[1200], line[512];
    FILE *f;
    int l;
    hash[0] = 0;
    password_file(access, path, sizeof path, 0);
    if (!(f = fopen(path, "r")))
        return 0;
    while (fgets(line, sizeof line, f))
        if (sscanf(line, "%d %255s", &l, hash) == 2 && l == level)
            break;
        else
            hash[0] = 0;
    fclose(f);
    return 1;
}

/* Writes a level's hash (none for NULL), keeping the other level's. */
static int store_hash(const char *access, int level, const char *hash)
{
    char path[1200], other[256];
    FILE *f;
    int otherLevel = level ? 0 : 1;
    stored_hash(access, otherLevel, other, sizeof other);
    password_file(access, path, sizeof path, 1);
    if (!(f = fopen(path, "w")))
        return -1;
    chmod(path, 0600);
    if (other[0])
        fprintf(f, "%d %s\n", otherLevel, other);
    if (hash)
        fprintf(f, "%d %s\n", level, hash);
    fclose(f);
    return 0;
}

static int matches(const char *password, const char *hash)
{
    struct crypt_data data;
    const char *again;
    memset(&data, 0, sizeof data);
    again = crypt_r(password, hash, &data);
    return again && strcmp(again, hash) == 0;
}

/* Sets the device's password of a level (0 user, 1 master). Returns 0 on success. */
int SET_PASSWORD(const char *access, int deviceType, const char *password, short level)
{
    struct crypt_data data;
    char salt[64];
    const char *hash;
    if (!access || !password || !*password || getrandom(salt, 16, 0) != 16)
        return -1;
    memset(&data, 0, sizeof data);
    if (!crypt_gensalt_rn("$6$", 0, salt, 16, salt, sizeof salt) || !(hash = crypt_r(password, salt, &data)) || hash[0] == '*')
        return -1;
    return store_hash(access, level ? 1 : 0, hash);
}

/* 1 when the device has a user password, 0 when it has none, -1 without an access string. */
int CHECK_PASSWORD(const char *access, int deviceType)
{
    char hash[256];
    if (!access)
        return -1;
    stored_hash(access, 0, hash, sizeof hash);
    return hash[0] ? 1 : 0;
}

/* Removes the password of a level when the password given is it. Returns 0 on success. */
int REMOVE_PASSWORD(const char *access, int deviceType, const char *password, short level)
{
    char hash[256];
    if (!access || !password)
        return -1;
    stored_hash(access, level ? 1 : 0, hash, sizeof hash);
    if (!hash[0] || !matches(password, hash))
        return -1;
    return store_hash(access, level ? 1 : 0, NULL);
}

/* Unlocks the device with the password of a level. Returns 0 when it is that password, -1 otherwise. */
int UNLOCK_PASSWORD(const char *access, int deviceType, const char *password, short level)
{
    char hash[256];
    if (!access || !password)
        return -1;
    stored_hash(access, level ? 1 : 0, hash, sizeof hash);
    return hash[0] && matches(password, hash) ? 0 : -1;
}

/* Looks for the device on its bus again. Returns 0 when its disk is there, -1 when it is not. */
int RESCAN_BUS(const char *access, int deviceType)
{
    char path[1200];
    struct stat st;
    const char *disk = access ? strrchr(access, '\\') : NULL;
    if (!disk || !disk[1])
        return -1;
    snprintf(path, sizeof path, "/sys/block/%s", disk + 1);
    return stat(path, &st) == 0 ? 0 : -1;
}
