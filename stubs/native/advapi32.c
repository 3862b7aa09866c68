/*
 * Stand-in for the advapi32 functions that MelroTix calls. Hives: Mono's registry keeps keys in
 * files and has no hives to mount, so RegLoadKey and RegUnLoadKey fail with ERROR_NOT_SUPPORTED.
 * Token membership: this process's user is in Administrators (S-1-5-32-544) when it is root or a
 * member of the group sudo, wheel or admin; everyone is in Users (S-1-5-32-545) and Everyone
 * (S-1-1-0). Privileges: a privilege is held when this process has the Linux capability that does
 * its work (SeShutdownPrivilege CAP_SYS_BOOT, SeBackupPrivilege CAP_DAC_READ_SEARCH,
 * SeRestorePrivilege CAP_DAC_OVERRIDE); enabling one that is not held fails.
 */
#include <grp.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define ERROR_NOT_SUPPORTED 50

int RegLoadKeyA(int key, const char *subKey, const char *file)
{
    return ERROR_NOT_SUPPORTED;
}

int RegUnLoadKeyA(int key, const char *subKey)
{
    return ERROR_NOT_SUPPORTED;
}

typedef struct {
    uint8_t Revision;
    uint8_t SubAuthorityCount;
    uint8_t IdentifierAuthority[6];
    uint32_t SubAuthority[8];
} SID;

int AllocateAndInitializeSid(const uint8_t *authority, uint8_t count, uint32_t a0, uint32_t a1, uint32_t a2,
                             uint32_t a3, uint32_t a4, uint32_t a5, uint32_t a6, uint32_t a7, SID **sid)
{
    uint32_t sub[8] = { a0, a1, a2, a3, a4, a5, a6, a7 };
    SID *s;
    if (!authority || !sid || count < 1 || count > 8)
        return 0;
    s = calloc(1, 8 + 4 * count);
    s->Revision = 1;
    s->SubAuthorityCount = count;
    memcpy(s->IdentifierAuthority, authority, 6);
    memcpy(s->SubAuthority, sub, 4 * count);
    *sid = s;
    return 1;
}

void *FreeSid(SID *sid)
{
    free(sid);
    return NULL;
}

static int is_sid(const SID *s, uint8_t authority, int count, uint32_t a0, uint32_t a1)
{
    static const uint8_t zero[5];
    return s->SubAuthorityCount == count && memcmp(s->IdentifierAuthority, zero, 5) == 0 &&
           s->IdentifierAuthority[5] == authority && s->SubAuthority[0] == a0 && (count < 2 || s->SubAuthority[1] == a1);
}

static int in_admin_group(void)
{
    static const char *names[] = { "sudo", "wheel", "admin" };
    gid_t groups[256];
    int n = getgroups(256, groups), i, k;
    if (geteuid() == 0)
        return 1;
    for (k = 0; k < 3; k++) {
        struct group *g = getgrnam(names[k]);
        for (i = 0; g && i < n; i++)
            if (groups[i] == g->gr_gid)
                return 1;
    }
    return 0;
}

/* The token is this process's (the callers pass 0, the thread's or process's own token). */
int CheckTokenMembership(int token, const SID *sid, int *isMember)
{
    if (!sid || !isMember)
        return 0;
    if (is_sid(sid, 5, 2, 32, 544))
        *isMember = in_admin_group();
    else
        *isMember = is_sid(sid, 5, 2, 32, 545) || is_sid(sid, 1, 1, 0, 0);
    return 1;
}

typedef struct {
    uint32_t LowPart;
    int32_t HighPart;
} LUID;

static const struct {
    const char *name;
    uint32_t luid;
    int capability;
} privileges[] = {
    { "SeBackupPrivilege", 17, 2 },     /* CAP_DAC_READ_SEARCH */
    { "SeRestorePrivilege", 18, 1 },    /* CAP_DAC_OVERRIDE */
    { "SeShutdownPrivilege", 19, 22 },  /* CAP_SYS_BOOT */
};

int LookupPrivilegeValueA(const char *systemName, const char *name, LUID *luid)
{
    size_t i;
    for (i = 0; name && luid && i < sizeof privileges / sizeof privileges[0]; i++)
        if (strcasecmp(name, privileges[i].name) == 0) {
            luid->LowPart = privileges[i].luid;
            luid->HighPart = 0;
            return 1;
        }
    return 0;
}

static int has_capability(int capability)
{
    char line[256];
    unsigned long long caps = 0;
    FILE *f = fopen("/proc/self/status", "r");
    while (f && fgets(line, sizeof line, f))
        if (strncmp(line, "CapEff:", 7) == 0)
            sscanf(line + 7, "%llx", &caps);
    if (f)
        fclose(f);
    return (caps >> capability) & 1;
}

typedef struct {
    uint32_t PrivilegeCount;
    struct {
        LUID Luid;
        uint32_t Attributes;
    } Privileges[1];
} TOKEN_PRIVILEGES;

#define SE_PRIVILEGE_ENABLED 0x2

int AdjustTokenPrivileges(void *token, int disableAll, const TOKEN_PRIVILEGES *newState, uint32_t bufferLength,
                          void *previousState, uint32_t *returnLength)
{
    uint32_t i;
    size_t k;
    if (disableAll)
        return 1;
    if (!newState)
        return 0;
    for (i = 0; i < newState->PrivilegeCount; i++) {
        int held = 0;
        if (!(newState->Privileges[i].Attributes & SE_PRIVILEGE_ENABLED))
            continue;
        for (k = 0; k < sizeof privileges / sizeof privileges[0]; k++)
            if (newState->Privileges[i].Luid.LowPart == privileges[k].luid)
                held = has_capability(privileges[k].capability);
        if (!held)
            return 0;
    }
    return 1;
}
