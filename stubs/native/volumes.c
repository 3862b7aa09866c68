/* Drive letters for this machine's mounted volumes and the disk images' partitions (see volumes.h). */
#include <ctype.h>
#include <dirent.h>
#include <fcntl.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>
#include "volumes.h"

/* /proc/mounts writes blanks and backslashes in names as octal escapes. */
static void unescape(char *s)
{
    char *o = s;
    while (*s) {
        if (s[0] == '\\' && s[1] >= '0' && s[1] <= '7' && s[2] && s[3]) {
            *o++ = (char)(((s[1] - '0') << 6) | ((s[2] - '0') << 3) | (s[3] - '0'));
            s += 4;
        } else {
            *o++ = *s++;
        }
    }
    *o = 0;
}

/* ~/.config/DevClass/letters, opened for mode (the folder made for writing), or NULL. */
static FILE *open_letters(const char *mode)
{
    char path[1024];
    const char *home = getenv("HOME");
    if (!home)
        return NULL;
    if (*mode == 'w') {
        snprintf(path, sizeof path, "%s/.config", home);
        mkdir(path, 0755);
        snprintf(path, sizeof path, "%s/.config/DevClass", home);
        mkdir(path, 0755);
    }
    snprintf(path, sizeof path, "%s/.config/DevClass/letters", home);
    return fopen(path, mode);
}

/* The recorded letters first (each once, C never), then D, E, ... to the others in their order. */
static void give_letters(struct volume *v, int n)
{
    char line[512], source[256], letter;
    unsigned used = 1u << ('C' - 'A');
    int i;
    FILE *f = open_letters("r");
    while (f && fgets(line, sizeof line, f)) {
        if (sscanf(line, " %c %255s", &letter, source) != 2 || letter < 'A' || letter > 'Z' || (used & (1u << (letter - 'A'))))
            continue;
        for (i = 1; i < n; i++)
            if (!v[i].letter && strcmp(v[i].source, source) == 0) {
                v[i].letter = letter;
                used |= 1u << (letter - 'A');
                break;
            }
    }
    if (f)
        fclose(f);
    for (i = 1, letter = 'D'; i < n; i++) {
        if (v[i].letter)
            continue;
        while (used & (1u << (letter - 'A')))
            letter++;
        v[i].letter = letter;
        used |= 1u << (letter - 'A');
    }
}

int record_letter(const char *source, char letter)
{
    char line[512], have[256], *kept = NULL, had;
    size_t size = 0;
    FILE *f = open_letters("r"), *keep = open_memstream(&kept, &size);
    while (f && fgets(line, sizeof line, f))
        if (sscanf(line, " %c %255s", &had, have) == 2 && had != letter && strcmp(have, source) != 0)
            fputs(line, keep);
    if (f)
        fclose(f);
    fclose(keep);
    if (!(f = open_letters("w"))) {
        free(kept);
        return -1;
    }
    fprintf(f, "%s%c %s\n", kept, letter, source);
    free(kept);
    return fclose(f) == 0 ? 0 : -1;
}

int list_volumes(struct volume *v)
{
    char line[2048], source[256], mount[512], fstype[64], options[1024];
    int n = 1, i;
    FILE *f = fopen("/proc/mounts", "r");
    memset(v, 0, sizeof *v);
    v[0].letter = 'C';
    strcpy(v[0].mount, "/");
    while (f && fgets(line, sizeof line, f)) {
        struct stat st;
        int seen = 0;
        if (sscanf(line, "%255s %511s %63s %1023s", source, mount, fstype, options) != 4)
            continue;
        unescape(source);
        unescape(mount);
        if (strcmp(mount, "/") == 0) {
            snprintf(v[0].source, sizeof v[0].source, "%s", source);
            snprintf(v[0].fstype, sizeof v[0].fstype, "%s", fstype);
            v[0].readonly = strncmp(options, "ro", 2) == 0 && (options[2] == ',' || !options[2]);
            continue;
        }
        if (strncmp(source, "/dev/", 5) != 0 || stat(source, &st) != 0 || !S_ISBLK(st.st_mode))
            continue;
        if (stat(mount, &st) != 0 || !S_ISDIR(st.st_mode))
            continue;
        for (i = 1; i < n; i++)
            seen |= strcmp(v[i].mount, mount) == 0;
        if (seen || n == MAX_VOLUMES)
            continue;
        memset(&v[n], 0, sizeof v[n]);
        snprintf(v[n].mount, sizeof v[n].mount, "%s", mount);
        snprintf(v[n].source, sizeof v[n].source, "%s", source);
        snprintf(v[n].fstype, sizeof v[n].fstype, "%s", fstype);
        v[n].readonly = strncmp(options, "ro", 2) == 0 && (options[2] == ',' || !options[2]);
        n++;
    }
    if (f)
        fclose(f);
    give_letters(v, n);
    return n;
}

const struct volume *volume_of_letter(const struct volume *v, int n, char letter)
{
    int i;
    for (i = 0; i < n; i++)
        if (v[i].letter == toupper((unsigned char)letter))
            return &v[i];
    return NULL;
}

char *unix_path(const char *path)
{
    struct volume v[MAX_VOLUMES];
    const char *rest = path, *root = "";
    char *out, *c;
    if (!path)
        return NULL;
    if (isalpha((unsigned char)path[0]) && path[1] == ':') {
        const struct volume *vol = volume_of_letter(v, list_volumes(v), path[0]);
        if (!vol)
            return NULL;
        root = strcmp(vol->mount, "/") == 0 ? "" : vol->mount;
        rest = path + 2;
        if (!*rest)
            rest = "/";
    }
    out = malloc(strlen(root) + strlen(rest) + 1);
    strcpy(out, root);
    strcat(out, rest);
    for (c = out; *c; c++)
        if (*c == '\\')
            *c = '/';
    return out;
}

static int is_image(const struct dirent *e)
{
    size_t n = strlen(e->d_name);
    return n > 4 && strcmp(e->d_name + n - 4, ".img") == 0;
}

/* Reads an image's size, signature and partitions: sectors and free bytes (FAT32's FSInfo). */
static void read_image(const char *dir, struct image *im)
{
    char path[4096];
    unsigned char mbr[512], boot[512], info[512];
    uint32_t start, length;
    int fd, i;
    snprintf(path, sizeof path, "%s/%s", dir, im->name);
    if ((fd = open(path, O_RDONLY)) < 0)
        return;
    im->size = (uint64_t)lseek(fd, 0, SEEK_END);
    if (pread(fd, mbr, 512, 0) == 512 && mbr[510] == 0x55 && mbr[511] == 0xAA) {
        memcpy(&im->signature, mbr + 440, 4);
        for (i = 0; i < 4; i++) {
            if (!mbr[446 + 16 * i + 4])
                continue;
            memcpy(&start, mbr + 446 + 16 * i + 8, 4);
            memcpy(&length, mbr + 446 + 16 * i + 12, 4);
            im->capacity[im->parts] = (uint64_t)length * 512;
            if (pread(fd, boot, 512, (off_t)start * 512) == 512 && memcmp(boot + 82, "FAT32   ", 8) == 0
                && pread(fd, info, 512, ((off_t)start + 1) * 512) == 512 && memcmp(info, "RRaA", 4) == 0)
                im->room[im->parts] = (uint64_t)(info[488] | info[489] << 8 | info[490] << 16 | (uint32_t)info[491] << 24) * boot[13] * 512;
            im->parts++;
        }
    }
    close(fd);
}

int list_images(const struct volume *v, int n, struct image *im)
{
    struct dirent **names;
    const char *dir = getenv("BB_DISK_IMAGES");
    int count = dir ? scandir(dir, &names, is_image, alphasort) : 0, i, j, k = 0;
    char next = 'C';
    for (i = 0; i < n; i++)
        if (v[i].letter > next)
            next = v[i].letter;
    next++;
    for (i = 0; i < count; i++) {
        if (k < MAX_VOLUMES) {
            memset(&im[k], 0, sizeof im[k]);
            snprintf(im[k].name, sizeof im[k].name, "%s", names[i]->d_name);
            read_image(dir, &im[k]);
            for (j = 0; j < im[k].parts; j++)
                im[k].letters[j] = next++;
            k++;
        }
        free(names[i]);
    }
    if (count > 0)
        free(names);
    return k;
}
