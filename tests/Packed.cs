using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;

/// <summary>Reads what the library packs: GZip over DataContractSerializer's XML, as the client does.</summary>
static class Packed
{
    public static byte[] Gunzip(byte[] packed)
    {
        MemoryStream plain = new MemoryStream();
        new GZipStream(new MemoryStream(packed), CompressionMode.Decompress).CopyTo(plain);
        return plain.ToArray();
    }

    public static T Unpack<T>(byte[] packed)
    {
        return (T)new DataContractSerializer(typeof(T)).ReadObject(new MemoryStream(Gunzip(packed)));
    }
}
