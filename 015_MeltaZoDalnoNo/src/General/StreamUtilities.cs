/*
 * Copies bytes into streams, either from a byte array, from a file on disk, or from a web response
 * fetched with WebRequest. The download path reports progress through an optional callback and
 * logs any failure, turning it into a false result. DownloadFile wraps that download in a newly
 * created file.
 */
using System;
using System.IO;
using System.Net;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace MeltaZo.DalnoNo.General
{
    static class StreamUtilities
    {
        public static int WriteToStream(byte[] buffer, FileStream outputStream)
        {
            outputStream.Write(buffer, 0, buffer.Length);
            return buffer.Length;
        }

        /// <summary>
        /// Copies the file to outputStream's current position in chunks of up to 1024 bytes and
        /// returns the total copied. The input is closed in finally even if a read or write throws,
        /// while outputStream stays open.
        /// </summary>
        public static int AppendFileToStream(string filename, FileStream outputStream)
        {
            FileStream inputStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            try
            {
                byte[] buffer = new byte[1024];
                int readbytes = 0;
                int result = 0;
                while ((readbytes = inputStream.Read(buffer, 0, 1024)) > 0)
                {
                    outputStream.Write(buffer, 0, readbytes);
                    result += readbytes;

                }

                return result;
            }
            finally
            {
                inputStream.Close();
            }
        }

        public static bool DownloadStream(Stream stream, Uri uri)
        {
            return DownloadStream(stream, uri, null);
        }

        public static bool DownloadStream(Stream stream, Uri uri, DownloadProgressUpdate updateCallback)
        {
            long contentLength = 0;
            int totalLength = 0;
            try
            {
                WebRequest request = WebRequest.Create(uri);

                using (WebResponse response = request.GetResponse())
                {
                    // The callback first receives the content length with zero bytes, then the
                    // running total after each chunk. ContentLength is read only when a callback
                    // is given.
                    if (updateCallback != null)
                    {
                        contentLength = response.ContentLength;

                        updateCallback(contentLength, 0);
                    }

                    using (Stream webstream = response.GetResponseStream())
                    {
                        byte[] buffer = new byte[256];
                        int currentLength = 0;

                        while ((currentLength = webstream.Read(buffer, 0, 256)) > 0)
                        {
                            totalLength += currentLength;

                            stream.Write(buffer, 0, currentLength);

                            if (updateCallback != null)
                            {
                                updateCallback(contentLength, totalLength);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure during the request or the copy is logged and returns false. Bytes
                // already written to stream stay there.
                Logger.Error(ex);
                return false;
            }
            return true;
        }

        public static bool DownloadFile(Uri uri, string destinationPath)
        {
            return DownloadFile(uri, destinationPath, null);
        }

        public static bool DownloadFile(Uri uri, string destinationPath, DownloadProgressUpdate updateCallback)
        {
            // FileMode.Create creates or truncates the destination. Errors opening the file
            // propagate, while download failures return false and leave the file in place.
            using (FileStream fileStream = new FileStream(destinationPath, FileMode.Create))
                return DownloadStream(fileStream, uri, updateCallback);
        }
    }
}
