/*
 * Stand-in for kernel32's CopyFile (CopyFileA, as Mono calls an ANSI-marshalled "CopyFile"):
 * copies a file on this machine, a Windows path turned into this machine's path (volumes.h).
 * With failIfExists an existing target is left as it is and the call fails, as on Windows.
 */
#include <stdio.h>
#include <stdlib.h>
#include <fcntl.h>
#include <unistd.h>
#include <sys/stat.h>
#include "volumes.h"

int CopyFileA(const char *existingFileName, const char *newFileName, int failIfExists)
{
    char *from = unix_path(existingFileName), *to = unix_path(newFileName);
    char buffer[65536];
    ssize_t n = 0;
    int in = -1, out = -1, ok = 0;
    struct stat st;

    if (from && to && (in = open(from, O_RDONLY)) >= 0 && fstat(in, &st) == 0 &&
        (out = open(to, O_WRONLY | O_CREAT | O_TRUNC | (failIfExists ? O_EXCL : 0), st.st_mode & 0777)) >= 0) {
        while ((n = read(in, buffer, sizeof buffer)) > 0)
            if (write(out, buffer, n) != n) {
                n = -1;
                break;
            }
        ok = n == 0;
    }
    if (in >= 0)
        close(in);
    if (out >= 0)
        close(out);
    free(from);
    free(to);
    return ok;
}
