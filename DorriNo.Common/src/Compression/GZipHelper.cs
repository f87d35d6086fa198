/*
 * Gzip compression and decompression of streams and byte arrays in memory, copying through a
 * 4096-byte buffer until the source reports end of stream.
 */
using System.IO;
using System.IO.Compression;

namespace DorriNo.Common.Compression
{
    public class GZipHelper
    {
        public static void CopyTo(Stream src, Stream dest)
        {
            var bytes = new byte[4096];
            int cnt;
            while ((cnt = src.Read(bytes, 0, bytes.Length)) != 0)
                dest.Write(bytes, 0, cnt);
        }
        public static Stream Compress(Stream src)
        {
            var dest = new MemoryStream();
            // leaveOpen is true, so disposing the GZipStream writes the gzip trailer without
            // closing dest, which is then rewound for the caller to read.
            using (var gs = new GZipStream(dest, CompressionMode.Compress, true))
            {
                CopyTo(src, gs);
                gs.Flush();
            }
            dest.Position = 0;

            return dest;
        }
        /// <summary>
        /// The cast holds because Compress(Stream) returns a MemoryStream.
        /// </summary>
        public static byte[] Compress(byte[] bytes) => ((MemoryStream)Compress(new MemoryStream(bytes))).ToArray();
        public static byte[] Decompress(byte[] bytes)
        {
            using (var gZip = new MemoryStream(bytes))
            using (var mem = new MemoryStream())
            {
                using (var gs = new GZipStream(gZip, CompressionMode.Decompress, true))
                {
                    CopyTo(gs, mem);
                }
                return mem.ToArray();
            }
        }
    }
}
