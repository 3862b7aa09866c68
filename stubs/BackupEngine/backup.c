/*
 * Stand-in for the backup calls of the product's BackupEngine.dll, doing the work on this machine
 * for MelroTix's CBBEngine (ScanBackup, ExecuteBackup, CreateCompareList, RecoverTheSet):
 * - CREATE_COMPARE_LIST compares an item's source tree (minus the set's exclusions) with the
 *   compare list that the item's last backup left in the destination: a file whose size and time
 *   are as recorded (and, outside versioned sets, whose copy is there) is skipped, any other is to
 *   be copied, and a recorded file that the source lacks is missing.
 * - BUILD_PURGE_LIST marks the missing files of a synchronized set for deletion.
 * - CREATE_BACKUP_DIRECTORY checks that the destination exists, makes the item's folder in it (a
 *   versioned set gets a new version folder, "Versions <n>\<seq> <date>", for this run) and keeps
 *   the set's description in "<set name> - <set ID>.BB" (GET_SETINFO_*, GET_ITEMINFO_*), with what
 *   the backup holds of each item: its files, their bytes as stored and as the source had them.
 * - WRITE_BACKUP copies the files to be copied, below the destination as under their volume's root
 *   (or straight into it for a synchronized set): plain, or in COMPRESS's format (engine.c) with
 *   "._@BC", or enciphered with the set's key with "._@BE"; it verifies them on request and deletes
 *   the files marked for deletion.
 * - CREATE_VERSIONED_PURGE_LIST and VERSION_PURGE keep no more versions than the set's limit: the
 *   oldest version goes into the next one (files the next one lacks are moved, the others deleted).
 * - WRITE_COMPARE_LIST records what the destination now holds ("<set name> - <set ID>_Item<n>.BBL",
 *   in the versions' folder for a versioned set; read by the next scan) and, in the set's description,
 *   what the backup now holds of the item, or writes the list of what this backup will copy and delete.
 * Counters go into the progress record (engine.h), whose control word pauses or cancels a call
 * (ERR_CANCELLED); errors on files and purged files are lines of an event file that CBBEngine
 * passes on to the log. Windows paths ("X:\...") are this machine's (volumes.h).
 * Restoring (direction -1): CREATE_COMPARE_LIST lists what the backup holds of the item (its folder
 * in the destination; for a versioned set each file's newest copy up to the item's version, all
 * versions when it names none; an item marked SET_RESTORE names that folder, or the file, itself),
 * CREATE_BACKUP_DIRECTORY makes the item's source folder, WRITE_BACKUP writes each file back there
 * as it was (uncompressed, deciphered, its time kept), deleting the backed-up copy when asked, and
 * nothing is recorded or purged in the destination. To restore elsewhere, the caller marks the
 * item SET_RESTORE, with its folder in the backup, and names the other folder as its source.
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <fnmatch.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>
#include <zlib.h>
#include "engine.h"
#include "volumes.h"

enum { ACT_COPY = 1, ACT_SKIP, ACT_MISSING, ACT_PURGE };

typedef struct { char *rel; uint64_t size; int64_t mtime; int action; int done; char *from; } ENTRY;
typedef struct { ENTRY *v; size_t n, cap; } LIST;
typedef struct { LIST files; char **versions; size_t nVersions, nRemove; } WORK;

/* Where an item's files are, on this machine. */
typedef struct {
    char *srcDir;       /* the item's folder */
    char *pattern;      /* the names it takes ("*.*": every file, in every subfolder) */
    int single;         /* a single file, named by pattern */
    char *root;         /* the destination */
    char *versions;     /* root/Versions <n> */
    char *base;         /* where the files go */
    char *record;       /* the compare list of the last backup */
    char *setFile;
    const char *suffix;
} PATHS;

/* The restore (at the end). */
static int restore_scan(ENGINE_ITEM *it, PROGRESS_REC *pr, PATHS *p, WORK *w);
static int restore_write(ENGINE_ITEM *it, PROGRESS_REC *pr, const WCHAR *events, int verify, int deleteAfter, PATHS *p, WORK *w);

/* ---------------------------------------------------------------- helpers */

static char *fmt(const char *f, ...)
{
    char *s = NULL;
    va_list a;
    va_start(a, f);
    if (vasprintf(&s, f, a) < 0)
        s = NULL;
    va_end(a);
    return s;
}

static char *utf8(const WCHAR *w)
{
    size_t n = 0, o = 0, i;
    char *s;
    while (w[n]) n++;
    if (!(s = malloc(4 * n + 1)))
        return NULL;
    for (i = 0; i < n; i++) {
        uint32_t c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && w[i + 1] >= 0xDC00 && w[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
        if (c < 0x80) s[o++] = c;
        else if (c < 0x800) { s[o++] = 0xC0 | c >> 6; s[o++] = 0x80 | (c & 63); }
        else if (c < 0x10000) { s[o++] = 0xE0 | c >> 12; s[o++] = 0x80 | (c >> 6 & 63); s[o++] = 0x80 | (c & 63); }
        else { s[o++] = 0xF0 | c >> 18; s[o++] = 0x80 | (c >> 12 & 63); s[o++] = 0x80 | (c >> 6 & 63); s[o++] = 0x80 | (c & 63); }
    }
    s[o] = 0;
    return s;
}

static void put_wide(WCHAR *w, size_t size, const char *s)
{
    size_t i;
    for (i = 0; s[i] && i + 1 < size; i++) w[i] = (unsigned char)s[i];
    w[i] = 0;
}

static int win_error(int e)
{
    switch (e) {
    case ENOENT: return ERR_FILE_NOT_FOUND;
    case ENOTDIR: return ERR_PATH_NOT_FOUND;
    case EACCES: case EPERM: case EROFS: return ERR_ACCESS_DENIED;
    case ENOMEM: return ERR_NOT_ENOUGH_MEM;
    case ENOSPC: case EDQUOT: return ERR_DISK_FULL;
    default: return ERR_WRITE_FAULT;
    }
}

static int is_dir(const char *p)
{
    struct stat st;
    return stat(p, &st) == 0 && S_ISDIR(st.st_mode);
}

/* Makes a folder and its parents; *made counts the ones made. */
static int make_dirs(const char *path, uint32_t *made)
{
    char *p = strdup(path), *s;
    int r = 0;
    if (!p)
        return ENOMEM;
    for (s = p + 1; ; s++) {
        if (*s == '/' || *s == 0) {
            char c = *s;
            *s = 0;
            if (mkdir(p, 0777) == 0) {
                if (made) (*made)++;
            } else if (errno != EEXIST || !is_dir(p)) {
                r = errno ? errno : ENOTDIR;
                break;
            }
            if (!(*s = c))
                break;
        }
    }
    free(p);
    return r;
}

static char *parent_of(const char *path)
{
    char *p = strdup(path), *s = p ? strrchr(p, '/') : NULL;
    if (s)
        *(s == p ? s + 1 : s) = 0;
    return p;
}

/* The path below its volume's root: "C:\a\b" and "/a/b" give "a/b", "\\srv\share\a" gives "a". */
static char *below_root(const char *path)
{
    const char *p = path;
    char *r, *s;
    if (((p[0] | 32) >= 'a' && (p[0] | 32) <= 'z') && p[1] == ':')
        p += 2;
    else if ((p[0] == '\\' && p[1] == '\\') || (p[0] == '/' && p[1] == '/')) {
        int seps = 0;
        for (p += 2; *p && seps < 2; p++)
            if (*p == '\\' || *p == '/') seps++;
    }
    while (*p == '\\' || *p == '/') p++;
    r = strdup(p);
    for (s = r; s && *s; s++)
        if (*s == '\\') *s = '/';
    while (r && *r && r[strlen(r) - 1] == '/') r[strlen(r) - 1] = 0;
    return r;
}

static void event(const WCHAR *file, int mode, int error, int type, const char *path)
{
    char *name;
    FILE *f;
    if (!file || !(name = utf8(file)))
        return;
    if ((f = fopen(name, "a"))) {
        fprintf(f, "%d\t%d\t%d\t%s\n", mode, error, type, path);
        fclose(f);
    }
    free(name);
}

/* Waits while paused; true when cancelled. */
static int stopped(PROGRESS_REC *pr)
{
    while ((pr->nControl & 1) && !(pr->nControl & 2))
        usleep(100000);
    return (pr->nControl & 2) != 0;
}

static void free_paths(PATHS *p)
{
    free(p->srcDir); free(p->pattern); free(p->root); free(p->versions);
    free(p->base); free(p->record); free(p->setFile);
    memset(p, 0, sizeof *p);
}

static int get_paths(ENGINE_ITEM *it, PATHS *p)
{
    char *src = utf8(it->szSource), *bak = utf8(it->szBackup), *name = utf8(it->szSetName);
    char *id = utf8(it->szSetID), *ver = utf8(it->szVersionFolder), *last, *dir, *rel;
    int r = 0;
    memset(p, 0, sizeof *p);
    if (!src || !bak || !name || !id || !ver) {
        r = ERR_NOT_ENOUGH_MEM;
        goto done;
    }
    last = src + strlen(src);
    while (last > src && last[-1] != '\\' && last[-1] != '/') last--;
    if (!*last)
        p->pattern = strdup("*.*");
    else {
        p->pattern = strdup(last);
        p->single = (it->nSetType & SET_ISAFILE) || !strpbrk(last, "*?");
    }
    dir = strndup(src, last - src);
    if (dir[0] && dir[1] && (dir[strlen(dir) - 1] == '\\' || dir[strlen(dir) - 1] == '/') && dir[strlen(dir) - 2] != ':')
        dir[strlen(dir) - 1] = 0;
    p->srcDir = dir[0] ? unix_path(dir) : strdup("/");
    p->root = bak[0] ? unix_path(bak) : NULL;
    rel = below_root(dir);
    free(dir);
    if (!p->srcDir || !p->root) {
        free(rel);
        r = ERR_PATH_NOT_FOUND;
        goto done;
    }
    if (!p->srcDir[0]) { free(p->srcDir); p->srcDir = strdup("/"); }
    while (strlen(p->root) > 1 && p->root[strlen(p->root) - 1] == '/') p->root[strlen(p->root) - 1] = 0;
    p->versions = fmt("%s/Versions %u", p->root, it->nVersNum);
    if (it->nSetType & SET_VERSION)
        p->base = fmt("%s/%s%s%s", p->versions, ver, (it->nSetType & SET_NOFULLPATH) || !rel[0] ? "" : "/",
                      (it->nSetType & SET_NOFULLPATH) ? "" : rel);
    else
        p->base = fmt("%s%s%s", p->root, (it->nSetType & SET_NOFULLPATH) || !rel[0] ? "" : "/",
                      (it->nSetType & SET_NOFULLPATH) ? "" : rel);
    free(rel);
    p->record = fmt("%s/%s - %s_Item%u.BBL", (it->nSetType & SET_VERSION) ? p->versions : p->root, name, id, it->nItemNumber);
    p->setFile = fmt("%s/%s - %s.BB", p->root, name, id);
    if (it->nSetType & SET_RESTORE) {
        free(p->base);
        p->base = strdup(p->root);
    }
    p->suffix = (it->nSetType & SET_ENCRYPT) ? "._@BE" : (it->nSetType & SET_COMPRESS) ? "._@BC" : "";
done:
    free(src); free(bak); free(name); free(id); free(ver);
    return r;
}

static ENTRY *add(LIST *l, const char *rel, uint64_t size, int64_t mtime, int action)
{
    if (l->n == l->cap) {
        size_t cap = l->cap ? 2 * l->cap : 256;
        ENTRY *v = realloc(l->v, cap * sizeof *v);
        if (!v)
            return NULL;
        l->v = v;
        l->cap = cap;
    }
    l->v[l->n] = (ENTRY){ strdup(rel), size, mtime, action, 0 };
    return &l->v[l->n++];
}

static void free_list(LIST *l)
{
    size_t i;
    for (i = 0; i < l->n; i++) { free(l->v[i].rel); free(l->v[i].from); }
    free(l->v);
    memset(l, 0, sizeof *l);
}

static void free_work(WORK *w)
{
    size_t i;
    if (!w)
        return;
    free_list(&w->files);
    for (i = 0; i < w->nVersions; i++) free(w->versions[i]);
    free(w->versions);
    free(w);
}

static int by_rel(const void *a, const void *b)
{
    return strcmp(((const ENTRY *)a)->rel, ((const ENTRY *)b)->rel);
}

static int by_name(const void *a, const void *b)
{
    return strcmp(*(char *const *)a, *(char *const *)b);
}

/* The compare list: one line per file, "size<TAB>time<TAB>path below the item's folder". */
static void read_record(const char *file, LIST *l)
{
    FILE *f = fopen(file, "r");
    char *line = NULL;
    size_t cap = 0;
    if (!f)
        return;
    while (getline(&line, &cap, f) > 0) {
        unsigned long long size;
        long long mtime;
        int at = 0;
        line[strcspn(line, "\n")] = 0;
        if (sscanf(line, "%llu\t%lld\t%n", &size, &mtime, &at) >= 2 && at > 0)
            add(l, line + at, size, mtime, 0);
    }
    free(line);
    fclose(f);
    if (l->n)
        qsort(l->v, l->n, sizeof *l->v, by_rel);
}

/* ---------------------------------------------------------------- the scan */

typedef struct { char *dir; char *pattern; int single; } EXCL;

typedef struct {
    ENGINE_ITEM *it;
    PROGRESS_REC *pr;
    PATHS *p;
    EXCL *excl;
    size_t nExcl;
    LIST record;
    LIST *out;
    int rc;
} SCAN;

static int under(const char *path, const char *dir)
{
    size_t n = strlen(dir);
    if (n == 1 && dir[0] == '/')
        return 1;
    return strncasecmp(path, dir, n) == 0 && (path[n] == '/' || path[n] == 0);
}

static int matches(const char *pattern, const char *name)
{
    return strcmp(pattern, "*.*") == 0 || fnmatch(pattern, name, FNM_CASEFOLD) == 0;
}

/* A file is excluded when an exclusion names it, or its name matches an exclusion's pattern at
 * or below the exclusion's folder; a folder when an exclusion takes every file below it. */
static int excluded(SCAN *s, const char *dir, const char *name, int isDir)
{
    size_t i;
    for (i = 0; i < s->nExcl; i++) {
        EXCL *e = &s->excl[i];
        if (isDir) {
            char *path = fmt("%s/%s", strcmp(dir, "/") ? dir : "", name);
            int r = !e->single && strcmp(e->pattern, "*.*") == 0 && path && under(path, e->dir);
            free(path);
            if (r) return 1;
        } else if (e->single ? strcasecmp(dir, e->dir) == 0 && strcasecmp(name, e->pattern) == 0
                             : under(dir, e->dir) && matches(e->pattern, name))
            return 1;
    }
    return 0;
}

static void take_file(SCAN *s, const char *dir, const char *rel, const char *name, const struct stat *st)
{
    ENTRY key, *rec;
    uint64_t size = (uint64_t)st->st_size;
    int unchanged = 0;
    if (excluded(s, dir, name, 0)) {
        s->pr->nExcluded++;
        return;
    }
    s->pr->nScanFiles++;
    s->pr->n64ScanSize += size;
    s->it->n64ItemSize += size;
    key.rel = (char *)rel;
    rec = s->record.n ? bsearch(&key, s->record.v, s->record.n, sizeof key, by_rel) : NULL;
    if (rec) {
        rec->done = 1;
        if (rec->size == size && rec->mtime == (int64_t)st->st_mtime) {
            char *copy = fmt("%s/%s%s", s->p->base, rel, s->p->suffix);
            struct stat cs;
            unchanged = (s->it->nSetType & SET_VERSION) || (copy && stat(copy, &cs) == 0);
            free(copy);
        }
    }
    if (unchanged) {
        s->pr->nSkipped++;
        add(s->out, rel, size, st->st_mtime, ACT_SKIP);
    } else {
        s->pr->nTotalFiles++;
        s->pr->n64TotalSize += size;
        add(s->out, rel, size, st->st_mtime, ACT_COPY);
    }
}

static void walk(SCAN *s, const char *dir, const char *rel)
{
    DIR *d = opendir(dir);
    struct dirent *de;
    if (!d) {
        s->pr->nFileErrors++;
        return;
    }
    while (!s->rc && (de = readdir(d))) {
        char *path, *sub;
        struct stat st;
        if (strcmp(de->d_name, ".") == 0 || strcmp(de->d_name, "..") == 0)
            continue;
        if (stopped(s->pr)) {
            s->rc = ERR_CANCELLED;
            break;
        }
        path = fmt("%s/%s", strcmp(dir, "/") ? dir : "", de->d_name);
        sub = rel[0] ? fmt("%s/%s", rel, de->d_name) : strdup(de->d_name);
        if (path && sub && lstat(path, &st) == 0) {
            if (S_ISLNK(st.st_mode) && (stat(path, &st) != 0 || S_ISDIR(st.st_mode)))
                ;   /* links to folders are not followed */
            else if (S_ISDIR(st.st_mode)) {
                if (strcmp(path, s->p->root) != 0 && !excluded(s, dir, de->d_name, 1)) {
                    s->pr->nScanFolders++;
                    s->it->nItemFolders++;
                    walk(s, path, sub);
                }
            } else if (S_ISREG(st.st_mode) && matches(s->p->pattern, de->d_name))
                take_file(s, dir, sub, de->d_name, &st);
        }
        free(path);
        free(sub);
    }
    closedir(d);
}

/* Exclusions: UTF-16 strings one after the other, an empty one at the end. */
static void read_exclusions(SCAN *s, const WCHAR *w)
{
    size_t cap = 0;
    while (w && *w) {
        char *one = utf8(w), *path = one ? unix_path(one) : NULL, *last;
        while (*w) w++;
        w++;
        free(one);
        if (!path)
            continue;
        if (s->nExcl == cap) {
            cap = cap ? 2 * cap : 8;
            s->excl = realloc(s->excl, cap * sizeof *s->excl);
        }
        last = strrchr(path, '/');
        if (!last || !last[1]) {
            if (last && last != path) *last = 0;
            s->excl[s->nExcl++] = (EXCL){ path, strdup("*.*"), 0 };
        } else {
            *last = 0;
            s->excl[s->nExcl++] = (EXCL){ last == path ? strdup("/") : path, strdup(last + 1), !strpbrk(last + 1, "*?") };
            if (last == path) free(path);
        }
    }
}

int CREATE_COMPARE_LIST(void *item, void *prog, void *exclusions, void *reserved, int nDirection,
                        unsigned nSetType, int nLoggingLevel)
{
    ENGINE_ITEM *it = item;
    PROGRESS_REC *pr = prog;
    PATHS p;
    SCAN s;
    WORK *w;
    struct stat st;
    size_t i;
    int r;
    if (!it || !pr)
        return ERR_INVALID_PARAM;
    free_work(it->pWork);
    it->pWork = w = calloc(1, sizeof *w);
    it->n64ItemSize = 0;
    it->nItemFolders = 0;
    if (!w)
        return ERR_NOT_ENOUGH_MEM;
    if ((r = get_paths(it, &p)))
        return r;
    if (nDirection < 0) {
        r = restore_scan(it, pr, &p, w);
        free_paths(&p);
        return r;
    }
    memset(&s, 0, sizeof s);
    s.it = it;
    s.pr = pr;
    s.p = &p;
    s.out = &w->files;
    read_exclusions(&s, exclusions);
    read_record(p.record, &s.record);
    if (p.single) {
        char *path = fmt("%s/%s", strcmp(p.srcDir, "/") ? p.srcDir : "", p.pattern);
        if (path && stat(path, &st) == 0 && S_ISREG(st.st_mode))
            take_file(&s, p.srcDir, p.pattern, p.pattern, &st);
        else
            s.rc = ERR_FILE_NOT_FOUND;
        free(path);
    } else if (is_dir(p.srcDir))
        walk(&s, p.srcDir, "");
    else
        s.rc = ERR_PATH_NOT_FOUND;
    for (i = 0; !s.rc && i < s.record.n; i++) {
        if (!s.record.v[i].done) {
            pr->nMissing++;
            pr->n64PurgeSize += s.record.v[i].size;
            add(&w->files, s.record.v[i].rel, s.record.v[i].size, s.record.v[i].mtime, ACT_MISSING);
        }
    }
    free_list(&s.record);
    for (i = 0; i < s.nExcl; i++) { free(s.excl[i].dir); free(s.excl[i].pattern); }
    free(s.excl);
    free_paths(&p);
    return s.rc;
}

int BUILD_PURGE_LIST(void *item, void *prog, void *reserved, int bSynchronize, int bVersioned, int bRestore)
{
    ENGINE_ITEM *it = item;
    PROGRESS_REC *pr = prog;
    WORK *w = it ? it->pWork : NULL;
    size_t i;
    if (!w || !pr)
        return ERR_INVALID_PARAM;
    for (i = 0; bSynchronize && !bVersioned && !bRestore && i < w->files.n; i++) {
        if (w->files.v[i].action == ACT_MISSING) {
            w->files.v[i].action = ACT_PURGE;
            pr->nPurgeFiles++;
        }
    }
    return 0;
}

/* ---------------------------------------------------------------- the set file */

/* "<set name> - <set ID>.BB": "BBSET001", then the set's description and each item's, each as a
 * 32-bit length and its bytes (what CBBEngine gives, UTF-16). An item's: its source, its destination
 * and what the backup holds of it (its files, their bytes as stored and as the source had them), each
 * a string ending in 0. */
typedef struct { uint32_t n; uint8_t *b; } BLOB;

static int read_set_file(const char *file, BLOB *set, BLOB **items, uint32_t *nItems)
{
    FILE *f = fopen(file, "rb");
    char magic[8];
    uint32_t i;
    int ok;
    *items = NULL;
    *nItems = 0;
    set->b = NULL;
    if (!f)
        return ERR_FILE_NOT_FOUND;
    ok = fread(magic, 8, 1, f) == 1 && memcmp(magic, "BBSET001", 8) == 0
         && fread(&set->n, 4, 1, f) == 1 && set->n < (1u << 24) && (set->b = malloc(set->n + 1))
         && fread(set->b, 1, set->n, f) == set->n && fread(nItems, 4, 1, f) == 1 && *nItems < 4096
         && (*items = calloc(*nItems + 1, sizeof **items));
    for (i = 0; ok && i < *nItems; i++)
        ok = fread(&(*items)[i].n, 4, 1, f) == 1 && (*items)[i].n < (1u << 24)
             && ((*items)[i].b = malloc((*items)[i].n + 1)) && fread((*items)[i].b, 1, (*items)[i].n, f) == (*items)[i].n;
    fclose(f);
    return ok ? 0 : 13;   /* ERROR_INVALID_DATA */
}

static void free_blobs(BLOB *set, BLOB *items, uint32_t n)
{
    uint32_t i;
    free(set->b);
    for (i = 0; items && i < n; i++) free(items[i].b);
    free(items);
}

static size_t wide_bytes(const WCHAR *w)
{
    size_t n = 0;
    while (w && w[n]) n++;
    return 2 * n;
}

static int write_set_file(ENGINE_ITEM *it, const WCHAR *setInfo)
{
    BLOB set, *items;
    PATHS p;
    PROGRESS_REC pr = { 0 };
    WORK w = { { 0 } };
    ENGINE_ITEM scratch = *it;
    struct stat st;
    uint64_t held[3] = { 0, 0, 0 };
    uint32_t n, i, index = it->nItemNumber - 1;
    WCHAR counts[3 * 24];
    size_t nCounts = 0, src = wide_bytes(it->szSource), bak = wide_bytes(it->szBackup);
    char *tmp;
    FILE *f;
    int r;
    if ((r = get_paths(it, &p)))
        return r;
    /* what the backup holds of the item, as a restore finds it */
    restore_scan(&scratch, &pr, &p, &w);
    for (i = 0; i < w.files.n; i++) {
        held[0]++;
        held[1] += stat(w.files.v[i].from, &st) == 0 ? (uint64_t)st.st_size : 0;
        held[2] += w.files.v[i].size;
    }
    free_list(&w.files);
    for (i = 0; i < 3; i++) {
        char text[24];
        snprintf(text, sizeof text, "%llu", (unsigned long long)held[i]);
        put_wide(counts + nCounts, 24, text);
        nCounts += strlen(text) + 1;
    }
    tmp = fmt("%s.tmp", p.setFile);
    set.n = 0;
    read_set_file(p.setFile, &set, &items, &n);
    if (index >= n) {
        BLOB *more = realloc(items, (index + 1) * sizeof *items);
        if (!more)
            return free_blobs(&set, items, n), free(tmp), free_paths(&p), ERR_NOT_ENOUGH_MEM;
        items = more;
        memset(items + n, 0, (index + 1 - n) * sizeof *items);
        n = index + 1;
    }
    free(items[index].b);
    items[index].n = (uint32_t)(src + 2 + bak + 2 + 2 * nCounts);
    items[index].b = calloc(1, items[index].n);
    if (items[index].b) {
        memcpy(items[index].b, it->szSource, src);
        memcpy(items[index].b + src + 2, it->szBackup, bak);
        memcpy(items[index].b + src + 2 + bak + 2, counts, 2 * nCounts);
    }
    if (!tmp || !items[index].b || !(f = fopen(tmp, "wb")))
        r = tmp && items[index].b ? win_error(errno) : ERR_NOT_ENOUGH_MEM;
    else {
        /* no description given: the one there stays */
        uint32_t setBytes = setInfo ? (uint32_t)wide_bytes(setInfo) : set.b ? set.n : 0;
        fwrite("BBSET001", 8, 1, f);
        fwrite(&setBytes, 4, 1, f);
        fwrite(setInfo ? (const void *)setInfo : set.b, 1, setBytes, f);
        fwrite(&n, 4, 1, f);
        for (i = 0; i < n; i++) {
            fwrite(&items[i].n, 4, 1, f);
            fwrite(items[i].b, 1, items[i].n, f);
        }
        if (fclose(f) != 0 || rename(tmp, p.setFile) != 0)
            r = win_error(errno);
    }
    free(tmp);
    free_blobs(&set, items, n);
    free_paths(&p);
    return r;
}

static int set_file_blob(const WCHAR *file, int index, BLOB *out)
{
    BLOB set, *items;
    uint32_t n;
    char *name = utf8(file), *path = name ? unix_path(name) : NULL;
    int r = path ? read_set_file(path, &set, &items, &n) : ERR_FILE_NOT_FOUND;
    free(name);
    free(path);
    if (r)
        return r;
    if (index < 0)
        *out = set, set.b = NULL;
    else if ((uint32_t)index < n)
        *out = items[index], items[index].b = NULL;
    else
        r = 18;   /* ERROR_NO_MORE_FILES */
    free_blobs(&set, items, n);
    return r;
}

int GET_SETINFO_DATASIZE(void *file, void *size)
{
    BLOB b;
    int r = set_file_blob(file, -1, &b);
    if (!r) { *(int *)size = (int)b.n; free(b.b); }
    return r;
}

int GET_SETINFO_DATA(void *file, void *buffer)
{
    BLOB b;
    int r = set_file_blob(file, -1, &b);
    if (!r) { memcpy(buffer, b.b, b.n); free(b.b); }
    return r;
}

int GET_ITEMINFO_DATASIZE(void *file, int index, void *size)
{
    BLOB b;
    int r = set_file_blob(file, index, &b);
    if (!r) { *(int *)size = (int)b.n; free(b.b); }
    return r;
}

int GET_ITEMINFO_DATA(void *file, int index, void *buffer)
{
    BLOB b;
    int r = set_file_blob(file, index, &b);
    if (!r) { memcpy(buffer, b.b, b.n); free(b.b); }
    return r;
}

/* ---------------------------------------------------------------- the backup */

static int version_number(const char *name)
{
    int n = 0;
    if (name[0] < '0' || name[0] > '9')
        return -1;
    while (*name >= '0' && *name <= '9') n = 10 * n + (*name++ - '0');
    return n;
}

int CREATE_BACKUP_DIRECTORY(void *item, void *prog, void *setInfo, int bCompressed, int bEncrypted)
{
    ENGINE_ITEM *it = item;
    PATHS p;
    int r;
    if (!it || !prog)
        return ERR_INVALID_PARAM;
    if ((r = get_paths(it, &p)))
        return r;
    if (it->nDirection < 0) {
        r = make_dirs(p.srcDir, NULL);
        free_paths(&p);
        return r ? win_error(r) : 0;
    }
    if (!is_dir(p.root))
        r = ERR_PATH_NOT_FOUND;
    else if (it->nSetType & SET_VERSION) {
        if (!it->szVersionFolder[0]) {
            DIR *d = opendir(p.versions);
            struct dirent *de;
            int last = 0;
            char name[64];
            time_t now = time(NULL);
            struct tm tm;
            while (d && (de = readdir(d)))
                if (version_number(de->d_name) > last) last = version_number(de->d_name);
            if (d) closedir(d);
            localtime_r(&now, &tm);
            snprintf(name, sizeof name, "%04d %04d-%02d-%02d %02d%02d%02d", last + 1, tm.tm_year + 1900,
                     tm.tm_mon + 1, tm.tm_mday, tm.tm_hour, tm.tm_min, tm.tm_sec);
            put_wide(it->szVersionFolder, 64, name);
        }
        r = make_dirs(p.versions, NULL);
        r = r ? win_error(r) : 0;
    } else {
        r = make_dirs(p.base, NULL);
        r = r ? win_error(r) : 0;
    }
    if (!r && it->nItemNumber > 0)
        r = write_set_file(it, setInfo);
    free_paths(&p);
    return r;
}

static uint16_t percent(uint64_t part, uint64_t whole)
{
    return (uint16_t)(whole ? (part >= whole ? 100 : part * 100 / whole) : 100);
}

/* Reads a backed-up file as its original bytes: the CRC-32 and the size; writes them to fdOut
 * (unless it is -1), counting them into pr (unless it is NULL). */
static int read_back(const char *file, const ENGINE_ITEM *it, int transformed, uLong *crc, uint64_t *size,
                     int fdOut, PROGRESS_REC *pr)
{
    enum { IN = 1 << 16, OUT = 1 << 16 };
    uint8_t *in = malloc(IN), *out = malloc(OUT);
    int fd = open(file, O_RDONLY), r = 0, end = !transformed;
    bbz *z = NULL;
    ssize_t n;
    uint64_t expected;
    *crc = crc32(0, NULL, 0);
    *size = 0;
    if (fd < 0 || !in || !out) {
        r = fd < 0 ? win_error(errno) : ERR_NOT_ENOUGH_MEM;
        if (fd >= 0) close(fd);
        free(in);
        free(out);
        return r;
    }
    if (transformed) {
        uint8_t h[BBZ_HEADER];
        if (read(fd, h, BBZ_HEADER) != BBZ_HEADER || !(z = bbz_reader(h, it->key, &expected)))
            r = ERR_CRC;
    }
    while (!r && (n = read(fd, in, IN)) > 0) {
        if (pr && stopped(pr)) {
            r = ERR_CANCELLED;
            break;
        }
        if (!z) {
            *crc = crc32(*crc, in, (uInt)n);
            *size += n;
            if (fdOut >= 0 && write(fdOut, in, (size_t)n) != n) r = win_error(errno);
            if (pr) pr->n64CurrentSize += (uint64_t)n;
            continue;
        }
        bbz_input(z, in, (size_t)n);
        do {
            size_t got;
            int zr = bbz_run(z, out, OUT, &got, 0);
            *crc = crc32(*crc, out, (uInt)got);
            *size += got;
            if (fdOut >= 0 && got && write(fdOut, out, got) != (ssize_t)got) { r = win_error(errno); break; }
            if (pr) pr->n64CurrentSize += got;
            if (zr == Z_STREAM_END) end = 1;
            else if (zr != Z_OK) r = ERR_CRC;
            if (zr == Z_STREAM_END || (zr == Z_OK && got == 0 && bbz_pending(z) == 0)) break;
        } while (!r);
    }
    if (!r && !end)
        r = ERR_CRC;
    if (pr) pr->wTransferPercent = percent(pr->n64CurrentSize, pr->n64TotalSize);
    bbz_free(z);
    close(fd);
    free(in);
    free(out);
    return r;
}

/* Copies one file into the backup (in the engine's format for a compressed set), through a
 * temporary file that replaces the old copy when it is whole. */
static int copy_file(const char *src, const char *dst, ENGINE_ITEM *it, PROGRESS_REC *pr, int verify, int *type)
{
    enum { IN = 1 << 16, OUT = (1 << 16) + 1024 };
    uint8_t *in = malloc(IN), *out = malloc(OUT);
    int transformed = (it->nSetType & (SET_COMPRESS | SET_ENCRYPT)) != 0;
    char *tmp = fmt("%s.~bb", dst);
    int fin = open(src, O_RDONLY), fout = -1, r = 0;
    struct stat st;
    bbz *z = NULL;
    uLong crc = crc32(0, NULL, 0);
    ssize_t n;
    *type = ERRTYPE_BACKUP;
    if (!tmp || !in || !out)
        r = ERR_NOT_ENOUGH_MEM;
    else if (fin < 0 || fstat(fin, &st) != 0 || (fout = open(tmp, O_WRONLY | O_CREAT | O_TRUNC, 0666)) < 0)
        r = win_error(errno);
    if (!r && transformed) {
        uint8_t h[BBZ_HEADER];
        if (!(z = bbz_writer((int)it->nCompressionLevel, (it->nSetType & SET_ENCRYPT) != 0, it->key, (uint64_t)st.st_size, h)))
            r = ERR_NOT_ENOUGH_MEM;
        else if (write(fout, h, BBZ_HEADER) != BBZ_HEADER)
            r = win_error(errno);
    }
    while (!r) {
        int last;
        if (stopped(pr)) {
            r = ERR_CANCELLED;
            break;
        }
        n = read(fin, in, IN);
        if (n < 0) { r = win_error(errno); break; }
        last = n == 0;
        crc = crc32(crc, in, (uInt)n);
        pr->n64CurrentSize += (uint64_t)n;
        pr->wTransferPercent = percent(pr->n64CurrentSize, pr->n64TotalSize);
        if (!z) {
            if (n > 0 && write(fout, in, (size_t)n) != n) r = win_error(errno);
        } else {
            int zr;
            bbz_input(z, in, (size_t)n);
            do {
                size_t got;
                zr = bbz_run(z, out, OUT, &got, last);
                if (zr != Z_OK && zr != Z_STREAM_END) { r = ERR_WRITE_FAULT; break; }
                if (got && write(fout, out, got) != (ssize_t)got) { r = win_error(errno); break; }
            } while (bbz_pending(z) > 0 || (last && zr != Z_STREAM_END));
        }
        if (last) break;
    }
    bbz_free(z);
    if (fin >= 0) close(fin);
    if (fout >= 0 && close(fout) != 0 && !r) r = win_error(errno);
    if (!r) {
        struct timespec times[2] = { st.st_atim, st.st_mtim };
        utimensat(AT_FDCWD, tmp, times, 0);
    }
    if (!r && verify) {
        uLong back;
        uint64_t size;
        r = read_back(tmp, it, transformed, &back, &size, -1, NULL);
        if (!r && (back != crc || size != (uint64_t)st.st_size))
            r = ERR_CRC;
        if (r) *type = ERRTYPE_VERIFY;
        pr->n64VerifySize += (uint64_t)st.st_size;
        pr->wVerifyPercent = percent(pr->n64VerifySize, pr->n64TotalSize);
    }
    if (!r && rename(tmp, dst) != 0)
        r = win_error(errno);
    if (r && tmp)
        unlink(tmp);
    free(tmp);
    free(in);
    free(out);
    return r;
}

/* Deletes a backed-up file and the folders it leaves empty, up to the item's folder. */
static void purge_file(const char *base, const char *file, PROGRESS_REC *pr, const WCHAR *events)
{
    char *dir;
    if (unlink(file) != 0) {
        pr->nFileErrors++;
        event(events, LOG_FILEERROR, win_error(errno), ERRTYPE_BACKUP, file);
        return;
    }
    pr->nDeletedFiles++;
    event(events, LOG_PURGELIST, 0, 0, file);
    for (dir = parent_of(file); dir && strlen(dir) > strlen(base) && under(dir, base) && rmdir(dir) == 0; ) {
        char *up = parent_of(dir);
        pr->nDeletedFolders++;
        free(dir);
        dir = up;
    }
    free(dir);
}

int WRITE_BACKUP(void *item, void *prog, void *events, int bVerify, int bDeleteAfterRestore)
{
    ENGINE_ITEM *it = item;
    PROGRESS_REC *pr = prog;
    WORK *w = it ? it->pWork : NULL;
    PATHS p;
    char **dirs = calloc(w && w->files.n ? w->files.n : 1, sizeof *dirs);
    size_t i, nDirs = 0;
    int r;
    if (!w || !pr || !dirs)
        return free(dirs), w && pr ? ERR_NOT_ENOUGH_MEM : ERR_INVALID_PARAM;
    if ((r = get_paths(it, &p)))
        return free(dirs), r;
    if (it->nDirection < 0) {
        r = restore_write(it, pr, events, bVerify, bDeleteAfterRestore, &p, w);
        free(dirs);
        free_paths(&p);
        return r;
    }
    for (i = 0; !r && i < w->files.n; i++) {
        ENTRY *e = &w->files.v[i];
        if (e->action != ACT_COPY && e->action != ACT_PURGE)
            continue;
        if (stopped(pr)) {
            r = ERR_CANCELLED;
            break;
        }
        if (e->action == ACT_COPY) {
            char *src = fmt("%s/%s", strcmp(p.srcDir, "/") ? p.srcDir : "", e->rel);
            char *dst = fmt("%s/%s%s", p.base, e->rel, p.suffix), *dir = dst ? parent_of(dst) : NULL;
            int err = src && dst && dir ? make_dirs(dir, NULL) : ENOMEM, type = ERRTYPE_BACKUP;
            uint64_t before = pr->n64CurrentSize;
            err = err ? win_error(err) : copy_file(src, dst, it, pr, bVerify, &type);
            if (err == ERR_CANCELLED) {
                pr->n64CurrentSize = before;
                r = err;
                free(dir);
            } else if (err) {
                pr->n64CurrentSize = before;
                pr->nFileErrors++;
                pr->n64ByteErrors += e->size;
                event(events, LOG_FILEERROR, err, type, src ? src : e->rel);
                free(dir);
            } else {
                e->done = 1;
                pr->nCurrentFiles++;
                dirs[nDirs++] = dir;
            }
            free(src);
            free(dst);
        } else {
            char *dst = fmt("%s/%s%s", p.base, e->rel, p.suffix);
            if (dst)
                purge_file(p.base, dst, pr, events);
            e->done = 1;
            free(dst);
        }
    }
    pr->wTransferPercent = r ? pr->wTransferPercent : 100;
    /* the folders that files were copied into */
    if (nDirs)
        qsort(dirs, nDirs, sizeof *dirs, by_name);
    for (i = 0; i < nDirs; i++) {
        if (i == 0 || strcmp(dirs[i], dirs[i - 1]) != 0)
            pr->nUpdatedFolders++;
    }
    for (i = 0; i < nDirs; i++) free(dirs[i]);
    free(dirs);
    free_paths(&p);
    return r;
}

int WRITE_COMPARE_LIST(void *item, void *file, int nMode)
{
    ENGINE_ITEM *it = item;
    WORK *w = it ? it->pWork : NULL;
    PATHS p;
    FILE *f;
    char *name = NULL, *out;
    size_t i;
    int r;
    if (!w)
        return ERR_INVALID_PARAM;
    if (it->nDirection < 0 && nMode == 0)
        return 0;   /* a restore leaves the backup's record as it is */
    if ((r = get_paths(it, &p)))
        return r;
    if (nMode != 0) {
        name = file ? utf8(file) : NULL;
        out = name ? unix_path(name) : NULL;
    } else
        out = fmt("%s.tmp", p.record);
    if (!out || !(f = fopen(out, nMode ? "a" : "w")))
        r = out ? win_error(errno) : ERR_PATH_NOT_FOUND;
    else {
        for (i = 0; i < w->files.n; i++) {
            ENTRY *e = &w->files.v[i];
            if (nMode == 0 && (e->action == ACT_SKIP || (e->action == ACT_COPY && e->done)))
                fprintf(f, "%llu\t%lld\t%s\n", (unsigned long long)e->size, (long long)e->mtime, e->rel);
            else if (nMode != 0 && e->action == ACT_COPY)
                fprintf(f, "copy   %s/%s\n", strcmp(p.srcDir, "/") ? p.srcDir : "", e->rel);
            else if (nMode != 0 && e->action == ACT_PURGE)
                fprintf(f, "delete %s/%s%s\n", p.base, e->rel, p.suffix);
        }
        if (fclose(f) != 0 || (nMode == 0 && rename(out, p.record) != 0))
            r = win_error(errno);
        else if (nMode == 0 && it->nItemNumber > 0)
            r = write_set_file(it, NULL);
    }
    free(name);
    free(out);
    free_paths(&p);
    return r;
}

/* ---------------------------------------------------------------- versions */

int CREATE_VERSIONED_PURGE_LIST(void *item, void *prog, void *reserved, int bLog)
{
    ENGINE_ITEM *it = item;
    PROGRESS_REC *pr = prog;
    WORK *w = it ? it->pWork : NULL;
    PATHS p;
    DIR *d;
    struct dirent *de;
    size_t cap = 0;
    int r;
    if (!w || !pr)
        return ERR_INVALID_PARAM;
    if ((r = get_paths(it, &p)))
        return r;
    while (w->nVersions) free(w->versions[--w->nVersions]);
    if ((d = opendir(p.versions))) {
        while ((de = readdir(d))) {
            char *path = fmt("%s/%s", p.versions, de->d_name);
            if (version_number(de->d_name) >= 0 && path && is_dir(path)) {
                if (w->nVersions == cap) {
                    cap = cap ? 2 * cap : 16;
                    w->versions = realloc(w->versions, cap * sizeof *w->versions);
                }
                w->versions[w->nVersions++] = strdup(de->d_name);
            }
            free(path);
        }
        closedir(d);
    }
    if (w->nVersions)
        qsort(w->versions, w->nVersions, sizeof *w->versions, by_name);
    pr->nVersions = (uint32_t)w->nVersions;
    w->nRemove = it->nDirection >= 0 && it->nVersLimit > 0 && w->nVersions > it->nVersLimit ? w->nVersions - it->nVersLimit : 0;
    free_paths(&p);
    return 0;
}

/* Moves what the newer version lacks from an old version's folder into it, deletes the rest. */
static void merge(const char *old, const char *newer, PROGRESS_REC *pr, const WCHAR *events)
{
    DIR *d = opendir(old);
    struct dirent *de;
    while (d && (de = readdir(d))) {
        char *from, *to;
        struct stat st;
        if (strcmp(de->d_name, ".") == 0 || strcmp(de->d_name, "..") == 0)
            continue;
        from = fmt("%s/%s", old, de->d_name);
        to = fmt("%s/%s", newer, de->d_name);
        if (from && to && lstat(from, &st) == 0) {
            if (S_ISDIR(st.st_mode)) {
                if (!is_dir(to) && make_dirs(to, &pr->nNewFolders) != 0)
                    event(events, LOG_FILEERROR, win_error(errno), ERRTYPE_VERSION_PURGE, to);
                merge(from, to, pr, events);
            } else if (access(to, F_OK) == 0) {
                if (unlink(from) == 0) pr->nVersionFilesDeleted++;
                else event(events, LOG_FILEERROR, win_error(errno), ERRTYPE_VERSION_PURGE, from);
            } else if (rename(from, to) == 0)
                pr->nFilesMoved++;
            else
                event(events, LOG_FILEERROR, win_error(errno), ERRTYPE_VERSION_PURGE, from);
        }
        free(from);
        free(to);
    }
    if (d)
        closedir(d);
    if (rmdir(old) == 0)
        pr->nFoldersRemoved++;
}

int VERSION_PURGE(void *item, void *prog, void *events, void *reserved, int bLog)
{
    ENGINE_ITEM *it = item;
    PROGRESS_REC *pr = prog;
    WORK *w = it ? it->pWork : NULL;
    PATHS p;
    size_t i;
    int r;
    if (!w || !pr)
        return ERR_INVALID_PARAM;
    if ((r = get_paths(it, &p)))
        return r;
    for (i = 0; i < w->nRemove && i + 1 < w->nVersions; i++) {
        char *old = fmt("%s/%s", p.versions, w->versions[i]);
        char *newer = fmt("%s/%s", p.versions, w->versions[i + 1]);
        if (old && newer) {
            merge(old, newer, pr, events);
            if (!is_dir(old)) pr->nVersionsRemoved++;
        }
        free(old);
        free(newer);
    }
    w->nRemove = 0;
    free_paths(&p);
    return 0;
}

/* ---------------------------------------------------------------- the restore */

typedef struct { ENGINE_ITEM *it; PROGRESS_REC *pr; PATHS *p; LIST *out; int order; int rc; } RESTORE;

/* The engine's own files in a destination's folder: set descriptions, records, unfinished copies. */
static int engine_file(const char *name)
{
    static const char *ends[] = { ".BB", ".BBL", ".BB.tmp", ".BBL.tmp", ".~bb" };
    size_t i, n = strlen(name);
    for (i = 0; i < sizeof ends / sizeof *ends; i++)
        if (n > strlen(ends[i]) && strcmp(name + n - strlen(ends[i]), ends[i]) == 0)
            return 1;
    return 0;
}

/* Takes a backed-up file (rel below the item's folder, with the set's suffix) that the item names. */
static void take_copy(RESTORE *s, const char *from, const char *rel, const struct stat *st)
{
    size_t n = strlen(rel), k = strlen(s->p->suffix);
    char *orig, *name;
    ENTRY *e;
    if (n <= k || strcmp(rel + n - k, s->p->suffix) != 0 || !(orig = strndup(rel, n - k)))
        return;
    name = strrchr(orig, '/') ? strrchr(orig, '/') + 1 : orig;
    if (s->p->single || matches(s->p->pattern, name)) {
        uint64_t size = (uint64_t)st->st_size;
        int fd = k ? open(from, O_RDONLY) : -1;
        uint8_t h[BBZ_HEADER];
        bbz *z;
        /* the original size, from the header of the engine's format */
        if (fd >= 0 && read(fd, h, BBZ_HEADER) == BBZ_HEADER && (z = bbz_reader(h, s->it->key, &size)))
            bbz_free(z);
        if (fd >= 0)
            close(fd);
        if ((e = add(s->out, orig, size, st->st_mtime, ACT_COPY))) {
            e->from = strdup(from);
            e->done = s->order++;
        }
    }
    free(orig);
}

static void restore_walk(RESTORE *s, const char *dir, const char *rel)
{
    DIR *d = opendir(dir);
    struct dirent *de;
    int top = strcmp(dir, s->p->root) == 0;
    if (!d) {
        s->pr->nFileErrors++;
        return;
    }
    while (!s->rc && (de = readdir(d))) {
        char *path, *sub;
        struct stat st;
        if (strcmp(de->d_name, ".") == 0 || strcmp(de->d_name, "..") == 0)
            continue;
        if (stopped(s->pr)) {
            s->rc = ERR_CANCELLED;
            break;
        }
        path = fmt("%s/%s", dir, de->d_name);
        sub = rel[0] ? fmt("%s/%s", rel, de->d_name) : strdup(de->d_name);
        if (path && sub && lstat(path, &st) == 0) {
            if (S_ISDIR(st.st_mode)) {
                if (!(top && strncmp(de->d_name, "Versions ", 9) == 0)) {
                    s->pr->nScanFolders++;
                    s->it->nItemFolders++;
                    restore_walk(s, path, sub);
                }
            } else if (S_ISREG(st.st_mode) && !engine_file(de->d_name))
                take_copy(s, path, sub, &st);
        }
        free(path);
        free(sub);
    }
    closedir(d);
}

static int by_rel_and_order(const void *a, const void *b)
{
    int r = by_rel(a, b);
    return r ? r : ((const ENTRY *)a)->done - ((const ENTRY *)b)->done;
}

static int by_name_newest_first(const void *a, const void *b)
{
    return -by_name(a, b);
}

/* Lists what the backup holds of the item: the folders to look in (a versioned set's versions up
 * to the item's, newest first), and in them each file's first copy. */
static int restore_scan(ENGINE_ITEM *it, PROGRESS_REC *pr, PATHS *p, WORK *w)
{
    RESTORE s = { it, pr, p, &w->files, 0, 0 };
    char **dirs = NULL, *ver = utf8(it->szVersionFolder);
    size_t nDirs = 0, i, j;
    if (!ver)
        return ERR_NOT_ENOUGH_MEM;
    if ((it->nSetType & SET_VERSION) && !(it->nSetType & SET_RESTORE)) {
        const char *tail = p->base + strlen(p->versions) + 1 + strlen(ver);
        DIR *d = opendir(p->versions);
        struct dirent *de;
        size_t cap = 0;
        while (d && (de = readdir(d))) {
            if (version_number(de->d_name) < 0 || (ver[0] && strcmp(de->d_name, ver) > 0))
                continue;
            if (nDirs == cap)
                dirs = realloc(dirs, (cap = cap ? 2 * cap : 16) * sizeof *dirs);
            dirs[nDirs++] = fmt("%s/%s%s", p->versions, de->d_name, tail);
        }
        if (d)
            closedir(d);
        else
            s.rc = ERR_PATH_NOT_FOUND;
        if (nDirs)
            qsort(dirs, nDirs, sizeof *dirs, by_name_newest_first);
    } else if ((dirs = malloc(sizeof *dirs))) {
        dirs[nDirs++] = strdup(p->base);
        if (!p->single && !is_dir(p->base))
            s.rc = ERR_PATH_NOT_FOUND;
    }
    for (i = 0; !s.rc && i < nDirs; i++) {
        if (p->single) {
            char *from = (it->nSetType & SET_RESTORE) ? strdup(p->root) : fmt("%s/%s%s", dirs[i], p->pattern, p->suffix);
            char *rel = fmt("%s%s", p->pattern, p->suffix);
            struct stat st;
            if (from && rel && stat(from, &st) == 0 && S_ISREG(st.st_mode))
                take_copy(&s, from, rel, &st);
            free(from);
            free(rel);
        } else if (is_dir(dirs[i]))
            restore_walk(&s, dirs[i], "");
    }
    if (!s.rc && p->single && !w->files.n)
        s.rc = ERR_FILE_NOT_FOUND;
    /* each file once, from the first folder that holds it */
    if (w->files.n)
        qsort(w->files.v, w->files.n, sizeof *w->files.v, by_rel_and_order);
    for (i = j = 0; i < w->files.n; i++) {
        ENTRY *e = &w->files.v[i];
        if (j > 0 && strcmp(w->files.v[j - 1].rel, e->rel) == 0) {
            free(e->rel);
            free(e->from);
            continue;
        }
        e->done = 0;
        pr->nScanFiles++;
        pr->n64ScanSize += e->size;
        pr->nTotalFiles++;
        pr->n64TotalSize += e->size;
        it->n64ItemSize += e->size;
        w->files.v[j++] = *e;
    }
    w->files.n = j;
    for (i = 0; i < nDirs; i++) free(dirs[i]);
    free(dirs);
    free(ver);
    return s.rc;
}

/* Writes one backed-up file back as it was, through a temporary file that replaces the file when
 * it is whole. */
static int restore_file(const char *from, const char *to, ENGINE_ITEM *it, PROGRESS_REC *pr, int verify, int *type)
{
    int transformed = (it->nSetType & (SET_COMPRESS | SET_ENCRYPT)) != 0;
    char *tmp = fmt("%s.~bb", to);
    int fout = tmp ? open(tmp, O_WRONLY | O_CREAT | O_TRUNC, 0666) : -1, r;
    struct stat st;
    uLong crc, back;
    uint64_t size, again;
    *type = ERRTYPE_BACKUP;
    if (fout < 0 || stat(from, &st) != 0)
        r = tmp ? win_error(errno) : ERR_NOT_ENOUGH_MEM;
    else
        r = read_back(from, it, transformed, &crc, &size, fout, pr);
    if (fout >= 0 && close(fout) != 0 && !r)
        r = win_error(errno);
    if (!r) {
        struct timespec times[2] = { st.st_atim, st.st_mtim };
        utimensat(AT_FDCWD, tmp, times, 0);
    }
    if (!r && verify) {
        r = read_back(tmp, it, 0, &back, &again, -1, NULL);
        if (!r && (back != crc || again != size))
            r = ERR_CRC;
        if (r) *type = ERRTYPE_VERIFY;
        pr->n64VerifySize += size;
        pr->wVerifyPercent = percent(pr->n64VerifySize, pr->n64TotalSize);
    }
    if (!r && rename(tmp, to) != 0)
        r = win_error(errno);
    if (r && tmp)
        unlink(tmp);
    free(tmp);
    return r;
}

static int restore_write(ENGINE_ITEM *it, PROGRESS_REC *pr, const WCHAR *events, int verify, int deleteAfter, PATHS *p, WORK *w)
{
    char **dirs = calloc(w->files.n ? w->files.n : 1, sizeof *dirs);
    size_t i, nDirs = 0;
    int r = 0;
    if (!dirs)
        return ERR_NOT_ENOUGH_MEM;
    for (i = 0; !r && i < w->files.n; i++) {
        ENTRY *e = &w->files.v[i];
        char *to, *dir;
        uint64_t before = pr->n64CurrentSize;
        int err, type = ERRTYPE_BACKUP;
        if (e->action != ACT_COPY)
            continue;
        if (stopped(pr)) {
            r = ERR_CANCELLED;
            break;
        }
        to = fmt("%s/%s", strcmp(p->srcDir, "/") ? p->srcDir : "", e->rel);
        dir = to ? parent_of(to) : NULL;
        err = dir ? make_dirs(dir, NULL) : ENOMEM;
        err = err ? win_error(err) : restore_file(e->from, to, it, pr, verify, &type);
        if (err == ERR_CANCELLED) {
            pr->n64CurrentSize = before;
            r = err;
            free(dir);
        } else if (err) {
            pr->n64CurrentSize = before;
            pr->nFileErrors++;
            pr->n64ByteErrors += e->size;
            event(events, LOG_FILEERROR, err, type, e->from);
            free(dir);
        } else {
            e->done = 1;
            pr->nCurrentFiles++;
            dirs[nDirs++] = dir;
            if (deleteAfter)
                purge_file(p->root, e->from, pr, events);
        }
        free(to);
    }
    pr->wTransferPercent = r ? pr->wTransferPercent : 100;
    if (nDirs)
        qsort(dirs, nDirs, sizeof *dirs, by_name);
    for (i = 0; i < nDirs; i++) {
        if (i == 0 || strcmp(dirs[i], dirs[i - 1]) != 0)
            pr->nUpdatedFolders++;
    }
    for (i = 0; i < nDirs; i++) free(dirs[i]);
    free(dirs);
    return r;
}
