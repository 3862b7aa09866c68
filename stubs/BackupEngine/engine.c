/*
 * Stand-in for the compression and encryption of the product's BackupEngine.dll. COMPRESS and
 * UNCOMPRESS turn a buffer into the engine's format and back; the backup (backup.c) writes each
 * file of a compressed set in the same format, so UNCOMPRESS of a backed-up file's bytes gives the
 * file back. The format: a 32-byte header ("BBZ1", flags (1: encrypted), level, the original size,
 * a random 12-byte nonce), then a zlib stream (the level is zlib's, 1 to 9, any other its default;
 * this engine has one compression type). An encrypted stream is XORed with the ChaCha20 (RFC 8439)
 * keystream of the set's 64-byte key and the nonce. Both return 0 on success, else zlib's error
 * code (Z_BUF_ERROR when the output buffer is too small, Z_DATA_ERROR for input that is not the
 * engine's format or was encrypted with another key, Z_STREAM_ERROR for encryption without a key).
 */
#include <stdlib.h>
#include <string.h>
#include <sys/random.h>
#include <zlib.h>
#include "engine.h"

/* ---------------------------------------------------------------- ChaCha20 */

typedef struct { uint32_t st[16]; uint8_t ks[64]; int used; } chacha;

#define ROTL(a, b) (((a) << (b)) | ((a) >> (32 - (b))))
#define QR(a, b, c, d) (a += b, d ^= a, d = ROTL(d, 16), c += d, b ^= c, b = ROTL(b, 12), \
                        a += b, d ^= a, d = ROTL(d, 8), c += d, b ^= c, b = ROTL(b, 7))

static uint32_t le32(const uint8_t *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }

static void chacha_block(const uint32_t in[16], uint8_t out[64])
{
    uint32_t x[16];
    int i;
    memcpy(x, in, sizeof x);
    for (i = 0; i < 10; i++) {
        QR(x[0], x[4], x[8], x[12]); QR(x[1], x[5], x[9], x[13]);
        QR(x[2], x[6], x[10], x[14]); QR(x[3], x[7], x[11], x[15]);
        QR(x[0], x[5], x[10], x[15]); QR(x[1], x[6], x[11], x[12]);
        QR(x[2], x[7], x[8], x[13]); QR(x[3], x[4], x[9], x[14]);
    }
    for (i = 0; i < 16; i++) {
        uint32_t v = x[i] + in[i];
        out[4 * i] = v; out[4 * i + 1] = v >> 8; out[4 * i + 2] = v >> 16; out[4 * i + 3] = v >> 24;
    }
}

static void chacha_setup(chacha *c, const uint8_t key[32], const uint8_t nonce[12])
{
    static const uint8_t sigma[16] = "expand 32-byte k";
    int i;
    for (i = 0; i < 4; i++) c->st[i] = le32(sigma + 4 * i);
    for (i = 0; i < 8; i++) c->st[4 + i] = le32(key + 4 * i);
    c->st[12] = 0;
    for (i = 0; i < 3; i++) c->st[13 + i] = le32(nonce + 4 * i);
    c->used = 64;
}

/* The cipher key is the first half of the keystream block of the folded 64-byte set key. */
static void chacha_init(chacha *c, const uint8_t key[64], const uint8_t nonce[12])
{
    uint8_t folded[32], block[64], zero[12] = { 0 };
    int i;
    for (i = 0; i < 32; i++) folded[i] = key[i] ^ key[i + 32];
    chacha_setup(c, folded, zero);
    chacha_block(c->st, block);
    chacha_setup(c, block, nonce);
}

static void chacha_xor(chacha *c, uint8_t *p, size_t n)
{
    size_t i;
    for (i = 0; i < n; i++) {
        if (c->used == 64) {
            chacha_block(c->st, c->ks);
            c->st[12]++;
            c->used = 0;
        }
        p[i] ^= c->ks[c->used++];
    }
}

/* ---------------------------------------------------------------- the stream */

struct bbz { z_stream s; int writer; int encrypt; chacha c; };

bbz *bbz_writer(int level, int encrypt, const uint8_t *key, uint64_t size, uint8_t h[BBZ_HEADER])
{
    bbz *z = calloc(1, sizeof *z);
    int i;
    if (!z || (encrypt && !key))
        return free(z), NULL;
    if (level < 1 || level > 9)
        level = Z_DEFAULT_COMPRESSION;
    memset(h, 0, BBZ_HEADER);
    memcpy(h, "BBZ1", 4);
    h[4] = encrypt ? 1 : 0;
    h[5] = (uint8_t)level;
    for (i = 0; i < 8; i++) h[8 + i] = (uint8_t)(size >> (8 * i));
    if (getrandom(h + 16, 12, 0) != 12)
        return free(z), NULL;
    z->writer = 1;
    z->encrypt = encrypt;
    if (encrypt)
        chacha_init(&z->c, key, h + 16);
    if (deflateInit(&z->s, level) != Z_OK)
        return free(z), NULL;
    return z;
}

bbz *bbz_reader(const uint8_t h[BBZ_HEADER], const uint8_t *key, uint64_t *size)
{
    bbz *z;
    int i;
    if (memcmp(h, "BBZ1", 4) != 0 || (h[4] && !key))
        return NULL;
    if (!(z = calloc(1, sizeof *z)))
        return NULL;
    for (*size = 0, i = 7; i >= 0; i--) *size = *size << 8 | h[8 + i];
    z->encrypt = h[4];
    if (z->encrypt)
        chacha_init(&z->c, key, h + 16);
    if (inflateInit(&z->s) != Z_OK)
        return free(z), NULL;
    return z;
}

/* Gives the stream its next input; a reader deciphers it in place. */
void bbz_input(bbz *z, uint8_t *in, size_t n)
{
    if (!z->writer && z->encrypt)
        chacha_xor(&z->c, in, n);
    z->s.next_in = in;
    z->s.avail_in = (uInt)n;
}

size_t bbz_pending(bbz *z)
{
    return z->s.avail_in;
}

/* Deflates (a writer, enciphering what it gives) or inflates into out; Z_STREAM_END at the end. */
int bbz_run(bbz *z, uint8_t *out, size_t cap, size_t *produced, int finish)
{
    int r;
    z->s.next_out = out;
    z->s.avail_out = (uInt)cap;
    r = z->writer ? deflate(&z->s, finish ? Z_FINISH : Z_NO_FLUSH) : inflate(&z->s, Z_NO_FLUSH);
    *produced = cap - z->s.avail_out;
    if (z->writer && z->encrypt)
        chacha_xor(&z->c, out, *produced);
    if (r == Z_BUF_ERROR)
        r = Z_OK;
    return r;
}

void bbz_free(bbz *z)
{
    if (!z)
        return;
    if (z->writer)
        deflateEnd(&z->s);
    else
        inflateEnd(&z->s);
    free(z);
}

/* ---------------------------------------------------------------- the calls */

int COMPRESS(const void *input, int inputSize, void *output, int outputSize, int *outputDataSize,
             int compressionType, int compressionLevel, int encryption, int encryptionLevel, const void *key)
{
    bbz *z;
    size_t produced;
    int r;
    if (outputDataSize)
        *outputDataSize = 0;
    if (!input || !output || inputSize < 0 || (encryption && !key))
        return Z_STREAM_ERROR;
    if (outputSize < BBZ_HEADER)
        return Z_BUF_ERROR;
    if (!(z = bbz_writer(compressionLevel, encryption, key, (uint64_t)inputSize, output)))
        return Z_MEM_ERROR;
    bbz_input(z, (uint8_t *)input, (size_t)inputSize);
    r = bbz_run(z, (uint8_t *)output + BBZ_HEADER, (size_t)(outputSize - BBZ_HEADER), &produced, 1);
    bbz_free(z);
    if (r != Z_STREAM_END)
        return r == Z_OK ? Z_BUF_ERROR : r;
    if (outputDataSize)
        *outputDataSize = BBZ_HEADER + (int)produced;
    return Z_OK;
}

int UNCOMPRESS(const void *input, int inputSize, void *output, int outputSize, int *outputDataSize,
               int compressionType, int encryption, const void *key)
{
    bbz *z;
    uint8_t *copy;
    uint64_t size;
    size_t produced;
    int r;
    if (outputDataSize)
        *outputDataSize = 0;
    if (!input || !output || inputSize < 0 || outputSize < 0)
        return Z_STREAM_ERROR;
    if (inputSize < BBZ_HEADER)
        return Z_DATA_ERROR;
    if (((const uint8_t *)input)[4] && (!encryption || !key))
        return Z_STREAM_ERROR;
    if (!(z = bbz_reader(input, key, &size)))
        return Z_DATA_ERROR;
    if (!(copy = malloc((size_t)inputSize - BBZ_HEADER + 1)))
        return bbz_free(z), Z_MEM_ERROR;
    memcpy(copy, (const uint8_t *)input + BBZ_HEADER, (size_t)inputSize - BBZ_HEADER);
    bbz_input(z, copy, (size_t)inputSize - BBZ_HEADER);
    r = bbz_run(z, output, (size_t)outputSize, &produced, 1);
    bbz_free(z);
    free(copy);
    if (r == Z_OK)
        return produced == (size_t)outputSize ? Z_BUF_ERROR : Z_DATA_ERROR;
    if (r != Z_STREAM_END)
        return r == Z_NEED_DICT ? Z_DATA_ERROR : r;
    if (outputDataSize)
        *outputDataSize = (int)produced;
    return Z_OK;
}
