/*
 * Stand-in for kernel32's INI-file functions, which Mono does not have. It reads and writes real INI
 * files on this machine: a Windows path is turned into this machine's path (volumes.h), section and
 * key names compare without regard to case, and strings cross the boundary as UTF-16 in the W
 * functions (CharSet.Unicode callers) and as UTF-8 in the A functions (CharSet.Auto callers, which
 * Mono marshals as UTF-8).
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include "volumes.h"

typedef uint16_t WCHAR;
typedef uint32_t DWORD;

/* UTF-16 (no surrogates beyond the BMP are expected in INI names) to a malloc'd UTF-8 string. */
static char *to_utf8(const WCHAR *s)
{
    size_t n = 0, i, o = 0;
    char *out;
    if (!s)
        return NULL;
    while (s[n])
        n++;
    out = malloc(n * 3 + 1);
    for (i = 0; i < n; i++) {
        WCHAR c = s[i];
        if (c < 0x80) {
            out[o++] = (char)c;
        } else if (c < 0x800) {
            out[o++] = (char)(0xC0 | (c >> 6));
            out[o++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[o++] = (char)(0xE0 | (c >> 12));
            out[o++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[o++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[o] = 0;
    return out;
}

/* Copies UTF-8 text into a UTF-16 buffer of room characters; returns the characters written. */
static DWORD from_utf8(const char *s, WCHAR *dst, DWORD room)
{
    const unsigned char *p = (const unsigned char *)s;
    DWORD o = 0;
    while (*p && o < room) {
        WCHAR c;
        if (*p < 0x80) {
            c = *p++;
        } else if ((*p & 0xE0) == 0xC0 && p[1]) {
            c = (WCHAR)(((p[0] & 0x1F) << 6) | (p[1] & 0x3F));
            p += 2;
        } else if ((*p & 0xF0) == 0xE0 && p[1] && p[2]) {
            c = (WCHAR)(((p[0] & 0x0F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F));
            p += 3;
        } else {
            c = '?';
            p++;
        }
        dst[o++] = c;
    }
    return o;
}

/* Opens the INI file that a Windows path (UTF-8) names. */
static FILE *open_ini_utf8(const char *winPath, const char *mode)
{
    char *path = unix_path(winPath);
    FILE *f = path ? fopen(path, mode) : NULL;
    free(path);
    return f;
}

static FILE *open_ini(const WCHAR *wpath)
{
    char *path = to_utf8(wpath);
    FILE *f = path ? open_ini_utf8(path, "r") : NULL;
    free(path);
    return f;
}

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s))
        s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1]))
        *--e = 0;
    return s;
}

/* Returns the section name when the line is a section header, else NULL. */
static char *section_of(char *line)
{
    char *s = trim(line), *e;
    if (*s != '[' || !(e = strchr(s, ']')))
        return NULL;
    *e = 0;
    return trim(s + 1);
}

/*
 * Fills the buffer with the file's section names, each ended by a null, and a final null. Returns
 * the characters copied without the final null; when the names do not fit, nSize - 2.
 */
DWORD GetPrivateProfileSectionNamesW(WCHAR *buffer, DWORD nSize, const WCHAR *fileName)
{
    char line[4096];
    DWORD used = 0;
    FILE *f;
    if (!buffer || nSize == 0)
        return 0;
    buffer[0] = 0;
    if (nSize == 1 || !(f = open_ini(fileName)))
        return 0;
    while (fgets(line, sizeof line, f)) {
        char *name = section_of(line);
        DWORD n;
        if (!name)
            continue;
        n = from_utf8(name, buffer + used, nSize - 1 - used);
        if (used + n + 1 > nSize - 1) {
            buffer[nSize - 2] = 0;
            buffer[nSize - 1] = 0;
            fclose(f);
            return nSize - 2;
        }
        used += n;
        buffer[used++] = 0;
    }
    fclose(f);
    buffer[used] = 0;
    return used;
}

/*
 * The value of key in section app of the file (or the default when there is none), without
 * surrounding blanks and quotes, as a malloc'd UTF-8 string.
 */
static char *profile_value(const char *wantSection, const char *wantKey, const char *def, FILE *f)
{
    char line[4096];
    char *found = NULL;
    int inSection = 0;
    while (f && wantSection && wantKey && !found && fgets(line, sizeof line, f)) {
        char *name = section_of(line), *eq;
        if (name) {
            inSection = strcasecmp(name, wantSection) == 0;
        } else if (inSection && (eq = strchr(line, '='))) {
            *eq = 0;
            if (strcasecmp(trim(line), wantKey) == 0)
                found = strdup(trim(eq + 1));
        }
    }
    if (f)
        fclose(f);
    if (!found)
        return strdup(def ? def : "");
    size_t len = strlen(found);
    if (len >= 2 && (found[0] == '"' || found[0] == '\'') && found[len - 1] == found[0]) {
        found[len - 1] = 0;
        memmove(found, found + 1, len - 1);
    }
    return found;
}

/*
 * Copies the value of key in section app (or the default when there is none) into the buffer, cut
 * to nSize - 1 characters. Returns the characters copied.
 */
DWORD GetPrivateProfileStringW(const WCHAR *app, const WCHAR *key, const WCHAR *def,
                               WCHAR *buffer, DWORD nSize, const WCHAR *fileName)
{
    char *wantSection = to_utf8(app), *wantKey = to_utf8(key), *wantDef = to_utf8(def);
    char *found = profile_value(wantSection, wantKey, wantDef, open_ini(fileName));
    DWORD n = 0;
    if (buffer && nSize > 0) {
        n = from_utf8(found, buffer, nSize - 1);
        buffer[n] = 0;
    }
    free(found);
    free(wantSection);
    free(wantKey);
    free(wantDef);
    return n;
}

/* The same for UTF-8 strings; the length counts bytes, and a cut never splits a character. */
DWORD GetPrivateProfileStringA(const char *app, const char *key, const char *def,
                               char *buffer, DWORD nSize, const char *fileName)
{
    char *found = profile_value(app, key, def, open_ini_utf8(fileName, "r"));
    DWORD n = (DWORD)strlen(found);
    if (buffer && nSize > 0) {
        if (n > nSize - 1)
            for (n = nSize - 1; n > 0 && ((unsigned char)found[n] & 0xC0) == 0x80; n--)
                ;
        memcpy(buffer, found, n);
        buffer[n] = 0;
    } else {
        n = 0;
    }
    free(found);
    return n;
}

/*
 * Sets key in section app to string, adding the section or key when missing and making the file
 * when there is none. A null string removes the key, a null key the whole section. Returns
 * nonzero on success.
 */
int WritePrivateProfileStringA(const char *app, const char *key, const char *string, const char *fileName)
{
    char line[4096], copy[4096];
    char **lines = NULL;
    size_t count = 0, i, first = 0, end = 0, keyLine = 0, insertAt;
    int found = 0, keyFound = 0;
    FILE *f;
    if (!app)
        return 0;
    if ((f = open_ini_utf8(fileName, "r"))) {
        while (fgets(line, sizeof line, f)) {
            lines = realloc(lines, (count + 1) * sizeof *lines);
            lines[count++] = strdup(line);
        }
        fclose(f);
    }
    /* The section's header line, the line after its last line, and the key's line. */
    for (i = 0; i < count; i++) {
        char *name;
        strcpy(copy, lines[i]);
        name = section_of(copy);
        if (name && found) {
            end = i;
            break;
        }
        if (name && strcasecmp(name, app) == 0) {
            found = 1;
            first = i;
            end = count;
        } else if (found && key && !keyFound) {
            char *eq = strchr(copy, '=');
            if (eq && (*eq = 0, strcasecmp(trim(copy), key) == 0)) {
                keyFound = 1;
                keyLine = i;
            }
        }
    }
    if (!(f = open_ini_utf8(fileName, "w"))) {
        for (i = 0; i < count; i++)
            free(lines[i]);
        free(lines);
        return 0;
    }
    /* A key added to the section goes after its last line that is not blank. */
    for (insertAt = end; found && insertAt > first + 1; insertAt--) {
        strcpy(copy, lines[insertAt - 1]);
        if (*trim(copy))
            break;
    }
    for (i = 0; i < count; i++) {
        if (found && !key && i >= first && i < end)
            continue;
        if (keyFound && i == keyLine) {
            if (string)
                fprintf(f, "%s=%s\n", key, string);
            continue;
        }
        if (found && key && string && !keyFound && i == insertAt)
            fprintf(f, "%s=%s\n", key, string);
        fputs(lines[i], f);
        if (i == count - 1 && lines[i][strlen(lines[i]) - 1] != '\n')
            fputc('\n', f);
    }
    if (found && key && string && !keyFound && insertAt == count)
        fprintf(f, "%s=%s\n", key, string);
    if (!found && key && string)
        fprintf(f, "[%s]\n%s=%s\n", app, key, string);
    fclose(f);
    for (i = 0; i < count; i++)
        free(lines[i]);
    free(lines);
    return 1;
}
