/*
 * Stand-in for the shell32 functions that MelroTix calls. SHGetSpecialFolderPathW gives this
 * machine's folder for a CSIDL, as the freedesktop user folders (~/.config/user-dirs.dirs, else
 * ~/Videos) and menus name them; Mono passes a CharSet.Unicode string's own characters, so the
 * path is written there as on Windows. This machine has no shell icons, system image list, item ID
 * lists or shell folder objects (COM): SHGetFileInfo, SHGetSpecialFolderLocation and
 * SHGetDesktopFolder fail, and ExtractIcon finds no icon in a file.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

typedef uint16_t WCHAR;

#define MAX_PATH 260
#define CSIDL_MYVIDEO 0x0E
#define CSIDL_COMMON_PROGRAMS 0x17

/* A user folder of user-dirs.dirs ("XDG_VIDEOS_DIR"), else fallback under the home folder. */
static void user_dir(const char *name, const char *fallback, char *out, size_t size)
{
    const char *home = getenv("HOME") ? getenv("HOME") : "/";
    const char *config = getenv("XDG_CONFIG_HOME");
    char path[1024], line[1024], *value, *end;
    FILE *f;
    snprintf(out, size, "%s/%s", home, fallback);
    if (config && *config)
        snprintf(path, sizeof path, "%s/user-dirs.dirs", config);
    else
        snprintf(path, sizeof path, "%s/.config/user-dirs.dirs", home);
    if (!(f = fopen(path, "r")))
        return;
    while (fgets(line, sizeof line, f)) {
        if (strncmp(line, name, strlen(name)) != 0 || line[strlen(name)] != '=')
            continue;
        value = strchr(line, '"');
        if (!value || !(end = strchr(value + 1, '"')))
            continue;
        *end = 0;
        value++;
        if (strncmp(value, "$HOME", 5) == 0)
            snprintf(out, size, "%s%s", home, value + 5);
        else
            snprintf(out, size, "%s", value);
    }
    fclose(f);
}

int SHGetSpecialFolderPathW(void *hwndOwner, WCHAR *path, int csidl, int create)
{
    char folder[1024];
    size_t i;
    switch (csidl & 0xFF) {
    case CSIDL_MYVIDEO:
        user_dir("XDG_VIDEOS_DIR", "Videos", folder, sizeof folder);
        break;
    case CSIDL_COMMON_PROGRAMS:
        strcpy(folder, "/usr/share/applications");
        break;
    default:
        return 0;
    }
    if (strlen(folder) >= MAX_PATH)
        return 0;
    if (create)
        mkdir(folder, 0755);
    for (i = 0; folder[i]; i++)
        path[i] = (unsigned char)folder[i];
    path[i] = 0;
    return 1;
}

/* Both forms (Auto callers bind the A one, Unicode callers the W one) fail: no icons or names here. */
uintptr_t SHGetFileInfoA(const char *path, uint32_t attributes, void *info, uint32_t size, uint32_t flags)
{
    return 0;
}

uintptr_t SHGetFileInfoW(const WCHAR *path, uint32_t attributes, void *info, uint32_t size, uint32_t flags)
{
    return 0;
}

#define E_FAIL ((int)0x80004005)
#define E_NOTIMPL ((int)0x80004001)

int SHGetSpecialFolderLocation(void *hwndOwner, int csidl, void **pidl)
{
    if (pidl)
        *pidl = NULL;
    return E_FAIL;
}

int SHGetDesktopFolder(void **folder)
{
    if (folder)
        *folder = NULL;
    return E_NOTIMPL;
}

void *ExtractIconA(void *instance, const char *file, int index)
{
    return NULL;
}
