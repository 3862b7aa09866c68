/*
 * Stand-in for the shell32 functions that MelroTix calls. SHGetSpecialFolderPathW gives this
 * machine's folder for a CSIDL, as Mono's Environment.SpecialFolder has the user's documents (the
 * home folder) and as the freedesktop user folders (~/.config/user-dirs.dirs, else ~/Music,
 * ~/Pictures, ~/Videos) and menus name the others; Mono passes a CharSet.Unicode string's own
 * characters, so the path is written there as on Windows. SHGetSpecialFolderLocation gives an item
 * ID list of one item, the folder's path, allocated as the task allocator does (malloc, which
 * Mono's Marshal.FreeCoTaskMem frees); SHGetFileInfoW gives such a list's display name (the last
 * part of the path) and icon index. This machine has no shell icons or shell folder objects (COM):
 * SHGetFileInfo of a path, or for an icon handle, and SHGetDesktopFolder fail, and ExtractIcon finds
 * no icon in a file.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

typedef uint16_t WCHAR;

#define MAX_PATH 260
#define CSIDL_PERSONAL 0x05
#define CSIDL_MYMUSIC 0x0D
#define CSIDL_MYVIDEO 0x0E
#define CSIDL_COMMON_PROGRAMS 0x17
#define CSIDL_MYPICTURES 0x27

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

/* This machine's folder for a CSIDL (room for 1024), or 0 for one it has not or too long a path. */
static int special_folder(int csidl, char *folder)
{
    switch (csidl & 0xFF) {
    case CSIDL_PERSONAL:
        snprintf(folder, 1024, "%s", getenv("HOME") ? getenv("HOME") : "/");
        break;
    case CSIDL_MYMUSIC:
        user_dir("XDG_MUSIC_DIR", "Music", folder, 1024);
        break;
    case CSIDL_MYPICTURES:
        user_dir("XDG_PICTURES_DIR", "Pictures", folder, 1024);
        break;
    case CSIDL_MYVIDEO:
        user_dir("XDG_VIDEOS_DIR", "Videos", folder, 1024);
        break;
    case CSIDL_COMMON_PROGRAMS:
        strcpy(folder, "/usr/share/applications");
        break;
    default:
        return 0;
    }
    return strlen(folder) < MAX_PATH;
}

int SHGetSpecialFolderPathW(void *hwndOwner, WCHAR *path, int csidl, int create)
{
    char folder[1024];
    size_t i;
    if (!special_folder(csidl, folder))
        return 0;
    if (create)
        mkdir(folder, 0755);
    for (i = 0; folder[i]; i++)
        path[i] = (unsigned char)folder[i];
    path[i] = 0;
    return 1;
}

typedef struct {
    void *hIcon;
    int iIcon;
    uint32_t dwAttributes;
    WCHAR szDisplayName[MAX_PATH];
    WCHAR szTypeName[80];
} SHFILEINFOW;

#define SHGFI_PIDL 0x8
#define SHGFI_ICON 0x100
#define SHGFI_DISPLAYNAME 0x200
#define SHGFI_SYSICONINDEX 0x4000

/* A path's icon fails (there are no shell icons); so does the A form, which no caller gives a list. */
uintptr_t SHGetFileInfoA(const char *path, uint32_t attributes, void *info, uint32_t size, uint32_t flags)
{
    return 0;
}

/*
 * For an item ID list of SHGetSpecialFolderLocation: its display name, the last part of the
 * folder's path, and its icon index: 1 to 4 for the folder of documents, music, pictures or videos
 * (by its path), else 0, a plain folder's (what a path's failing call leaves). 0 for a path, or when
 * an icon handle is asked for.
 */
uintptr_t SHGetFileInfoW(const void *path, uint32_t attributes, SHFILEINFOW *info, uint32_t size, uint32_t flags)
{
    static const int places[] = { CSIDL_PERSONAL, CSIDL_MYMUSIC, CSIDL_MYPICTURES, CSIDL_MYVIDEO };
    const unsigned char *item = path;
    const char *folder = (const char *)item + 2, *name;
    char place[1024];
    size_t i, cb = item ? (size_t)(item[0] | item[1] << 8) : 0;
    if (!(flags & SHGFI_PIDL) || (flags & SHGFI_ICON) || cb < 3 || folder[cb - 3] || !info || size < sizeof *info)
        return 0;
    if (flags & SHGFI_DISPLAYNAME) {
        name = strrchr(folder, '/');
        name = name && name[1] ? name + 1 : folder;
        for (i = 0; i + 1 < MAX_PATH && name[i]; i++)
            info->szDisplayName[i] = (unsigned char)name[i];
        info->szDisplayName[i] = 0;
    }
    if (flags & SHGFI_SYSICONINDEX) {
        info->iIcon = 0;
        for (i = 0; i < sizeof places / sizeof places[0] && !info->iIcon; i++)
            if (special_folder(places[i], place) && strcmp(place, folder) == 0)
                info->iIcon = (int)i + 1;
    }
    return 1;
}

#define E_FAIL ((int)0x80004005)
#define E_NOTIMPL ((int)0x80004001)
#define E_OUTOFMEMORY ((int)0x8007000E)

/* The item ID list of a special folder (one item: its path with the null, then the 0 that ends it). */
int SHGetSpecialFolderLocation(void *hwndOwner, int csidl, void **pidl)
{
    char folder[1024];
    unsigned char *list;
    size_t n;
    if (!pidl)
        return E_FAIL;
    *pidl = NULL;
    if (!special_folder(csidl, folder))
        return E_FAIL;
    n = strlen(folder) + 1;
    if (!(list = malloc(2 + n + 2)))
        return E_OUTOFMEMORY;
    list[0] = (unsigned char)((2 + n) & 0xFF);
    list[1] = (unsigned char)((2 + n) >> 8);
    memcpy(list + 2, folder, n);
    list[2 + n] = list[3 + n] = 0;
    *pidl = list;
    return 0;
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
