// Stand-in for the "lzip" native compression plug-in (the gzip calls the game makes), done for real with
// System.IO.Compression: gzip data with header (10 bytes) and footer (CRC32 + size, 8 bytes), or raw deflate.
using System;
using System.IO;
using System.IO.Compression;

public static class lzip
{
    /// <summary>Compresses source into outBuffer; returns the bytes written, or -1 when outBuffer is too small.</summary>
    public static int gzip(byte[] source, byte[] outBuffer, int level, bool addHeader = true, bool addFooter = true)
    {
        var lvl = level <= 0 ? CompressionLevel.NoCompression : level < 6 ? CompressionLevel.Fastest : level >= 9 ? CompressionLevel.SmallestSize : CompressionLevel.Optimal;
        var ms = new MemoryStream();
        using (Stream z = addHeader ? new GZipStream(ms, lvl, true) : new DeflateStream(ms, lvl, true)) z.Write(source, 0, source.Length);
        var data = ms.ToArray();
        int len = addHeader && !addFooter ? data.Length - 8 : data.Length;
        if (len > outBuffer.Length) return -1;
        Array.Copy(data, outBuffer, len);
        return len;
    }

    /// <summary>The uncompressed size stored in the gzip footer (last 4 bytes, little endian).</summary>
    public static int gzipUncompressedSize(byte[] source)
    {
        int n = source.Length;
        return n < 4 ? 0 : source[n - 4] | source[n - 3] << 8 | source[n - 2] << 16 | source[n - 1] << 24;
    }

    /// <summary>Decompresses gzip (hasHeader) or raw deflate data into outBuffer; returns the bytes written, -1 on bad data.</summary>
    public static int unGzip(byte[] source, byte[] outBuffer, bool hasHeader = true, bool hasFooter = true)
    {
        try
        {
            using Stream z = hasHeader ? new GZipStream(new MemoryStream(source), CompressionMode.Decompress) : new DeflateStream(new MemoryStream(source), CompressionMode.Decompress);
            int total = 0;
            for (int n; total < outBuffer.Length && (n = z.Read(outBuffer, total, outBuffer.Length - total)) > 0;) total += n;
            return total;
        }
        catch (InvalidDataException) { return -1; }
    }
}
