// Stand-in for the QuickLZ compression library: compress/decompress handed on to System.IO.Compression (deflate).
using System.IO;
using System.IO.Compression;

public static class QuickLZ
{
    public static byte[] compress(byte[] source, int level)
    {
        MemoryStream output = new MemoryStream();
        using (DeflateStream d = new DeflateStream(output, level >= 3 ? CompressionLevel.Optimal : CompressionLevel.Fastest))
            d.Write(source, 0, source.Length);
        return output.ToArray();
    }

    public static byte[] decompress(byte[] source)
    {
        MemoryStream output = new MemoryStream();
        using (DeflateStream d = new DeflateStream(new MemoryStream(source), CompressionMode.Decompress))
            d.CopyTo(output);
        return output.ToArray();
    }
}
