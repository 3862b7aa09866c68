/*
 * Stand-in for the compression calls of the product's BackupEngine.dll: COMPRESS and UNCOMPRESS
 * turn a buffer into a zlib stream and back (the compression level is zlib's, 1 to 9; any other
 * is zlib's default; this engine has one compression type). Encryption is not done here: a call
 * that asks for it fails. Both return 0 on success, else zlib's error code (Z_BUF_ERROR when the
 * output buffer is too small, Z_DATA_ERROR for input that is no stream of COMPRESS, Z_STREAM_ERROR
 * for encryption).
 */
#include <zlib.h>

int COMPRESS(const void *input, int inputSize, void *output, int outputSize, int *outputDataSize,
             int compressionType, int compressionLevel, int encryption, int encryptionLevel, const void *key)
{
    uLongf size = outputSize > 0 ? (uLongf)outputSize : 0;
    int result;
    if (encryption)
        return Z_STREAM_ERROR;
    if (!input || !output || inputSize < 0)
        return Z_STREAM_ERROR;
    if (compressionLevel < 1 || compressionLevel > 9)
        compressionLevel = Z_DEFAULT_COMPRESSION;
    result = compress2(output, &size, input, (uLong)inputSize, compressionLevel);
    if (outputDataSize)
        *outputDataSize = result == Z_OK ? (int)size : 0;
    return result;
}

int UNCOMPRESS(const void *input, int inputSize, void *output, int outputSize, int *outputDataSize,
               int compressionType, int encryption, const void *key)
{
    uLongf size = outputSize > 0 ? (uLongf)outputSize : 0;
    int result;
    if (encryption)
        return Z_STREAM_ERROR;
    if (!input || !output || inputSize < 0)
        return Z_STREAM_ERROR;
    result = uncompress(output, &size, input, (uLong)inputSize);
    if (outputDataSize)
        *outputDataSize = result == Z_OK ? (int)size : 0;
    return result;
}
