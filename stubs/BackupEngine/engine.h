/*
 * The records that MelroTix's CBBEngine (006_MelroTix/src/CBBEngine.cs: ProgressRec, EngineItem)
 * hands the backup engine; the two must stay the same. Strings are UTF-16, as the product's were.
 */
#ifndef ENGINE_H
#define ENGINE_H
#include <stddef.h>
#include <stdint.h>

typedef uint16_t WCHAR;

/* Set types (MelroTix BackupProgress): the bits of EngineItem.nSetType that the engine reads. */
#define SET_SYNCHRO     0x0002
#define SET_VERSION     0x0004
#define SET_COMPRESS    0x0040
#define SET_ENCRYPT     0x0080
#define SET_RESTORE     0x0100  /* restoring: szBackup names the item's folder (or file) in the backup */
#define SET_NOFULLPATH  0x2000
#define SET_ISAFILE     0x8000

/* Windows error codes that the engine answers with. */
#define ERR_FILE_NOT_FOUND   2
#define ERR_PATH_NOT_FOUND   3
#define ERR_ACCESS_DENIED    5
#define ERR_NOT_ENOUGH_MEM   8
#define ERR_WRITE_FAULT      29
#define ERR_DISK_FULL        112
#define ERR_INVALID_PARAM    87
#define ERR_NOT_SUPPORTED    50
#define ERR_CRC              23
#define ERR_CANCELLED        1067

/* Lines of the event file that CBBEngine passes on to CLog (MelroTix LOG_MODE, ERROR_TYPE). */
#define LOG_FILEERROR 1
#define LOG_PURGELIST 2
#define ERRTYPE_BACKUP 0
#define ERRTYPE_VERIFY 1
#define ERRTYPE_VERSION_PURGE 2
#define ERRTYPE_SCANNING 4

/* The progress record (178 bytes): counters the engine adds to, and at 166-174 the words that
 * BBPages writes (pause bit 1 and cancel bit 2) and reads (the set line and name). */
#pragma pack(push, 1)
typedef struct {
    uint16_t wTransferPercent;      /* 0: ProgressRec.Transfer.wPercent */
    uint16_t wVerifyPercent;        /* 2: ProgressRec.Verify.wPercent */
    int32_t reserved0;
    uint64_t n64TotalSize;          /* 8: bytes to copy */
    uint64_t n64CurrentSize;        /* 16: bytes copied */
    uint64_t n64ScanSize;           /* 24: bytes of every file scanned */
    uint64_t n64PurgeSize;          /* 32: bytes backed up whose source is gone */
    uint64_t n64VerifySize;         /* 40: bytes verified */
    uint32_t nScanFiles;            /* 48: files scanned */
    uint32_t nScanFolders;          /* 52 */
    uint32_t nTotalFiles;           /* 56: files to copy */
    uint32_t nCurrentFiles;         /* 60: files copied */
    uint32_t nSkipped;              /* 64: unchanged files */
    uint32_t nExcluded;             /* 68 */
    uint32_t nMissing;              /* 72: backed-up files whose source is gone */
    uint32_t nPurgeFiles;           /* 76: of those, the ones to delete */
    uint32_t nDeletedFiles;         /* 80 */
    uint32_t nDeletedFolders;       /* 84 */
    uint32_t nFileErrors;           /* 88 */
    uint32_t nUpdatedFolders;       /* 92: folders that files were copied into */
    uint32_t nVersions;             /* 96: versions of the set in its destination */
    uint32_t nVersionsRemoved;      /* 100 */
    uint32_t nFilesMoved;           /* 104: by the version purge */
    uint32_t nVersionFilesDeleted;  /* 108 */
    uint32_t nNewFolders;           /* 112 */
    uint32_t nFoldersRemoved;       /* 116 */
    uint64_t n64ByteErrors;         /* 120 */
    uint8_t reserved1[166 - 128];
    int32_t nControl;               /* 166 */
    int32_t nSetLine;               /* 170 */
    int32_t pSetName;               /* 174 */
} PROGRESS_REC;
#pragma pack(pop)

/* One item of the backup list. */
typedef struct {
    WCHAR szSource[1024];           /* a folder (ending in \*.*, a pattern or \) or a file */
    WCHAR szBackup[1024];           /* the destination folder */
    WCHAR szSetName[256];
    WCHAR szSetID[64];
    WCHAR szVersionFolder[64];      /* versioned sets: this run's version (in, or out when empty) */
    uint32_t nSetNumber, nItemNumber, nSetType, nSetOptions;
    uint32_t nCompressionLevel, nCompressionType, nEncryptionLevel, nEncryptionType;
    uint32_t nVersNum, nVersLimit;
    int32_t nDirection;
    int32_t nLoggingLevel;
    uint8_t key[64];                /* the set's encryption key */
    uint64_t n64ItemSize;           /* out: bytes of the item's files */
    uint32_t nItemFolders;          /* out */
    uint32_t reserved;
    void *pWork;                    /* the engine's compare list of the item */
} ENGINE_ITEM;

_Static_assert(sizeof(PROGRESS_REC) == 178, "ProgressRec is 178 bytes");
_Static_assert(offsetof(PROGRESS_REC, nControl) == 166, "the control word is at 166");
_Static_assert(offsetof(ENGINE_ITEM, nSetNumber) == 4864, "EngineItem as CBBEngine declares it");
_Static_assert(sizeof(ENGINE_ITEM) == 5000, "EngineItem as CBBEngine declares it");

#pragma GCC visibility push(hidden)
/* engine.c: the file format of compressed and encrypted data (COMPRESS's output). */
#define BBZ_HEADER 32
typedef struct bbz bbz;
bbz *bbz_writer(int level, int encrypt, const uint8_t *key, uint64_t size, uint8_t header[BBZ_HEADER]);
bbz *bbz_reader(const uint8_t header[BBZ_HEADER], const uint8_t *key, uint64_t *size);
void bbz_input(bbz *z, uint8_t *in, size_t n);
size_t bbz_pending(bbz *z);
int bbz_run(bbz *z, uint8_t *out, size_t cap, size_t *produced, int finish);
void bbz_free(bbz *z);
#pragma GCC visibility pop

#endif
