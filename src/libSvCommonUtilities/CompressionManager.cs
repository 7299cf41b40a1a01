/*
 * Gzips bytes or UTF-8 text and turns gzipped bytes back into text. Decompress always decodes
 * UTF-8, so gzipped serializer output needs a deserializer instead.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

namespace PelvoZa.libSvCommonUtilities
{
    /// <summary>GZip compression of the payloads that the service sends and receives; text is UTF-8.</summary>
    public static class CompressionManager
    {
        public static byte[] Compress(byte[] data)
        {
            MemoryStream output = new MemoryStream();
            using (GZipStream zip = new GZipStream(output, CompressionMode.Compress))
            {
                zip.Write(data, 0, data.Length);
            }
            // ToArray comes after the GZipStream is disposed, because disposing writes the gzip
            // footer; MemoryStream.ToArray still works once the stream is closed.
            return output.ToArray();
        }

        public static byte[] Compress(string text)
        {
            return Compress(Encoding.UTF8.GetBytes(text));
        }

        public static string Decompress(byte[] compressedData)
        {
            using (StreamReader reader = new StreamReader(new GZipStream(new MemoryStream(compressedData), CompressionMode.Decompress), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
