/*
 * Compresses and decompresses data in memory with the framework's GZipStream and DeflateStream,
 * offering each format for byte arrays and for streams. The byte-array methods return a fresh
 * array and close every stream they create. The stream methods return a MemoryStream left open for
 * the caller, with its position at the end of the written data. GZip output wraps Deflate data in
 * a header and checksum, so each format must be undone by its own Un method.
 */
using System.Linq;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Zip;

namespace SimpleControls
{
    public class SimpleZip
    {
        #region 常量
        /// <summary>
        /// Chunk size for the decompression loops; the decompressed length is not known in advance,
        /// so output is copied in 8192-byte pieces until Read returns 0.
        /// </summary>
        private const int BUF_SIZE = 8192;
        #endregion

        #region GZip格式
        #region 压缩，流中取，流返回
        /// <summary>
        /// 压缩
        /// </summary>
        public static System.IO.Stream GZip(System.IO.Stream inStream)
        {
            // inStream must be seekable because Length and Position are used, and the whole input
            // is read into one array before compressing. The returned outMs has its position at
            // the end, so a caller must set Position to 0 before reading it.
            System.IO.MemoryStream outMs = null;
            System.IO.Compression.GZipStream zip = null;
            try
            {
                outMs = new System.IO.MemoryStream();
                // leaveOpen true keeps outMs open when zip is closed, so it can be returned;
                // closing zip is what writes the last compressed block and the GZip trailer into
                // outMs.
                zip = new System.IO.Compression.GZipStream(outMs, System.IO.Compression.CompressionMode.Compress, true);

                byte[] bInput = new byte[inStream.Length];
                inStream.Position = 0;
                // A single Read call may return fewer bytes, so reading goes on until the buffer
                // is full or the stream ends.
                for (int read = 0, n = 1; read < bInput.Length && n > 0; read += n)
                    n = inStream.Read(bInput, read, bInput.Length - read);

                zip.Write(bInput, 0, bInput.Length);
                // Closed inside try so the data is complete before returning; the Close in finally
                // then has no further effect, and it covers the exception path, since the catch
                // only rethrows.
                zip.Close();
            }
            catch
            {
                throw;
            }
            finally
            {
                if (zip != null)
                    zip.Close();
            }
            return outMs;
        }
        /// <summary>
        /// 压缩
        /// </summary>
        public static byte[] GZip(byte[] inBytes)
        {
            System.IO.MemoryStream outMs = null;
            System.IO.Compression.GZipStream zip = null;
            byte[] outBytes = null;
            try
            {
                outMs = new System.IO.MemoryStream();
                zip = new System.IO.Compression.GZipStream(outMs, System.IO.Compression.CompressionMode.Compress, true);

                zip.Write(inBytes, 0, inBytes.Length);
                // Must come before ToArray: until zip is closed, the last compressed bytes are
                // still buffered inside GZipStream and an earlier ToArray would be truncated.
                zip.Close();
                outBytes = outMs.ToArray();
            }
            catch
            {
                throw;
            }
            finally
            {
                if (zip != null)
                    zip.Close();

                if (outMs != null)
                    outMs.Close();
            }
            return outBytes;
        }

        /// <summary>
        /// Rewinds inStream to 0, so it must be seekable and hold the GZip data from its start;
        /// leaveOpen true leaves it open afterwards. The returned stream's position is at its end.
        /// </summary>
        public static System.IO.Stream UnGZip(System.IO.Stream inStream)
        {
            System.IO.MemoryStream outMs = null;
            System.IO.Compression.GZipStream zip = null;
            try
            {
                inStream.Position = 0;
                zip = new System.IO.Compression.GZipStream(inStream, System.IO.Compression.CompressionMode.Decompress, true);
                outMs = new System.IO.MemoryStream();
                byte[] bs = new byte[BUF_SIZE];
                // Read returns 0 only at the end of the data; if each read fills the buffer, 20000
                // decompressed bytes arrive as 8192, 8192 and 3616, then 0.
                int readed = zip.Read(bs, 0, bs.Length);
                while (readed > 0)
                {
                    outMs.Write(bs, 0, readed);

                    readed = zip.Read(bs, 0, bs.Length);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (zip != null)
                    zip.Close();
            }
            return outMs;
        }

        /// <summary>
        /// 解压缩
        /// </summary>
        public static byte[] UnGZip(byte[] inBytes)
        {
            System.IO.MemoryStream ms = null;
            System.IO.MemoryStream outMs = null;
            System.IO.Compression.GZipStream zip = null;
            byte[] outBytes = null;
            try
            {
                // The MemoryStream wraps inBytes without copying; inBytes must begin with a GZip
                // header, or the first Read throws InvalidDataException.
                ms = new System.IO.MemoryStream(inBytes);
                zip = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Decompress, true);
                outMs = new System.IO.MemoryStream();
                byte[] bInput = new byte[BUF_SIZE];
                int readed = zip.Read(bInput, 0, bInput.Length);
                while (readed > 0)
                {
                    outMs.Write(bInput, 0, readed);

                    readed = zip.Read(bInput, 0, bInput.Length);
                }
                outBytes = outMs.ToArray();
            }
            catch
            {
                throw;
            }
            finally
            {
                if (zip != null)
                    zip.Close();

                if (ms != null)
                    ms.Close();

                if (outMs != null)
                    outMs.Close();
            }
            return outBytes;
        }
        #endregion
        #endregion

        #region Deflate格式
        #region Deflate格式
        /// <summary>
        /// Same flow as GZip(Stream), but producing raw Deflate data with no header or checksum;
        /// the result again needs its Position reset before reading.
        /// </summary>
        public static System.IO.Stream Deflate(System.IO.Stream inStream)
        {
            System.IO.MemoryStream outMs = null;
            System.IO.Compression.DeflateStream zip = null;
            try
            {
                outMs = new System.IO.MemoryStream();
                zip = new System.IO.Compression.DeflateStream(outMs, System.IO.Compression.CompressionMode.Compress, true);

                byte[] bInput = new byte[inStream.Length];
                inStream.Position = 0;
                for (int read = 0, n = 1; read < bInput.Length && n > 0; read += n)
                    n = inStream.Read(bInput, read, bInput.Length - read);

                zip.Write(bInput, 0, bInput.Length);
                zip.Close();
            }
            catch
            {
                throw;
            }
            finally
            {
                if (zip != null)
                    zip.Close();
            }
            return outMs;
        }

        /// <summary>
        /// Raw Deflate counterpart of GZip(byte[]); zip is closed before ToArray for the same
        /// reason.
        /// </summary>
        public static byte[] Deflate(byte[] inBytes)
        {
            System.IO.MemoryStream outMs = null;
            System.IO.Compression.DeflateStream zip = null;
            byte[] outBytes = null;
            try
            {
                outMs = new System.IO.MemoryStream();
                zip = new System.IO.Compression.DeflateStream(outMs, System.IO.Compression.CompressionMode.Compress, true);

                zip.Write(inBytes, 0, inBytes.Length);
                zip.Close();
                outBytes = outMs.ToArray();
            }
            catch
            {
                throw;
            }
            finally
            {
                if (zip != null)
                    zip.Close();

                if (outMs != null)
                    outMs.Close();
            }
            return outBytes;
        }

        /// <summary>
        /// Expects raw Deflate data as written by Deflate(); GZip output carries a header and must
        /// go to UnGZip instead.
        /// </summary>
        public static byte[] UnDeflate(byte[] inBytes)
        {
            System.IO.MemoryStream ms = null;
            System.IO.MemoryStream outMs = null;
            System.IO.Compression.DeflateStream zip = null;
            byte[] outBytes = null;
            try
            {
                ms = new System.IO.MemoryStream(inBytes);
                zip = new System.IO.Compression.DeflateStream(ms, System.IO.Compression.CompressionMode.Decompress, true);
                outMs = new System.IO.MemoryStream();
                byte[] bInput = new byte[BUF_SIZE];
                int readed = zip.Read(bInput, 0, bInput.Length);
                while (readed > 0)
                {
                    outMs.Write(bInput, 0, readed);

                    readed = zip.Read(bInput, 0, bInput.Length);
                }
                outBytes = outMs.ToArray();
            }
            catch
            {
                throw;
            }
            finally
            {
                if (zip != null)
                    zip.Close();

                if (ms != null)
                    ms.Close();

                if (outMs != null)
                    outMs.Close();
            }
            return outBytes;
        }

        /// <summary>
        /// Stream counterpart of UnDeflate(byte[]): the input is rewound to 0 and left open, and
        /// the result is returned with its position at the end.
        /// </summary>
        public static System.IO.Stream UnDeflate(System.IO.Stream inStream)
        {
            System.IO.MemoryStream outMs = null;
            System.IO.Compression.DeflateStream zip = null;
            try
            {
                inStream.Position = 0;
                zip = new System.IO.Compression.DeflateStream(inStream, System.IO.Compression.CompressionMode.Decompress, true);
                outMs = new System.IO.MemoryStream();
                byte[] bs = new byte[BUF_SIZE];
                int readed = zip.Read(bs, 0, bs.Length);
                while (readed > 0)
                {
                    outMs.Write(bs, 0, readed);

                    readed = zip.Read(bs, 0, bs.Length);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (zip != null)
                    zip.Close();
            }
            return outMs;
        }
        #endregion
        #endregion

    
}
}
