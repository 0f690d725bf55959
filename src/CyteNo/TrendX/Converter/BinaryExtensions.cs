/*
 * Converts between a file on disk and a gzip-compressed LINQ to SQL Binary value. ToBinary streams
 * the file through a GZipStream into a MemoryStream and returns the bytes. WriteToFile reverses
 * this by decompressing a Binary into an existing file. Both methods copy in 1024-byte chunks and
 * close their streams in a finally block, so a failed read or write still closes every stream that
 * was opened.
 */
using System;
using System.Data.Linq;
using System.Linq;
using System.IO;

namespace CyteNo.TrendX.Converter
{
    /// <summary>
    /// <see cref="Binary"/>を拡張します。
    /// </summary>
    internal static class BinaryExtensions
    {
        /// <summary>
        /// 指定した<paramref name="description"/>のファイルを読み込み、圧縮して<see cref="Binary"/>型に変換して返します。
        /// </summary>
        /// <param name="description">読み込み対象のファイルパス</param>
        public static Binary ToBinary(this string description)
        {
            var fileStream = default(FileStream);
            var ms = default(MemoryStream);
            var gzipStream = default(System.IO.Compression.GZipStream);

            try
            {
                // FileShare.None locks the file against other readers and writers while it is
                // compressed. A missing file throws here before any other stream is created, so
                // the finally block has only nulls to skip.
                fileStream = new FileStream(description, FileMode.Open, FileAccess.Read, FileShare.None);
                ms = new MemoryStream();
                gzipStream = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Compress);

                const int readSize = 1024;
                var buffer = new byte[readSize];
                while (true)
                {
                    // Read returns up to 1024 bytes and returns 0 only at the end of the file. For
                    // example, a 2500-byte file gives 1024, 1024 and 452, and then 0 ends the
                    // loop.
                    var count = fileStream.Read(buffer, 0, buffer.Length);
                    if (count == 0)
                    {
                        break;
                    }

                    gzipStream.Write(buffer, 0, count);
                }
            }
            finally
            {
                if (gzipStream != null)
                {
                    // Closing the GZipStream first writes its remaining compressed data and gzip
                    // footer into ms; reading ms before this step would return a truncated
                    // archive.
                    gzipStream.Close();
                }
                if (ms != null)
                {
                    ms.Close();
                }
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
            // MemoryStream.ToArray still works after the stream is closed, and the byte array
            // converts implicitly to Binary.
            return ms.ToArray();
        }

        /// <summary>
        /// 指定した<see cref="Binary"/>を展開し、<paramref name="path"/>のファイルへ書き込みます。
        /// </summary>
        /// <param name="binary">展開対象のデータ</param>
        /// <param name="path">書き込み先のファイルパス</param>
        public static void WriteToFile(this Binary binary, string path)
        {
            var ms = default(MemoryStream);
            var gzipStream = default(System.IO.Compression.GZipStream);
            var fileStream = default(FileStream);

            try
            {
                ms = new MemoryStream(binary.ToArray());
                gzipStream = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Decompress);
                // FileMode.Truncate requires the target file to already exist and empties it
                // before writing; a missing file throws here.
                fileStream = new FileStream(path, FileMode.Truncate, FileAccess.Write, FileShare.None);

                const int readSize = 1024;
                var buffer = new byte[readSize];
                while (true)
                {
                    var count = gzipStream.Read(buffer, 0, buffer.Length);
                    if (count == 0)
                    {
                        break;
                    }

                    fileStream.Write(buffer, 0, count);
                }
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                if (gzipStream != null)
                {
                    gzipStream.Close();
                }
                if (ms != null)
                {
                    ms.Close();
                }
            }
        }
    }
}
