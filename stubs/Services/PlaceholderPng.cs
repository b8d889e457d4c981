// Stand-in image model output: a PNG of the asked size in one colour derived from the request text.
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

public static class PlaceholderPng
{
    public static string DataUrl(int width, int height, string request) =>
        "data:image/png;base64," + Convert.ToBase64String(Make(width, height, request));

    public static byte[] Make(int width, int height, string request)
    {
        byte[] rgb = SHA256.HashData(Encoding.UTF8.GetBytes(request ?? ""));
        return Encode(width, height, (x, y) => new[] { rgb[0], rgb[1], rgb[2], (byte)255 });
    }

    // A PNG (RGBA, 8 bits, no filter) of the given size with the pixels the function gives.
    public static byte[] Encode(int width, int height, Func<int, int, byte[]> pixel)
    {
        var raw = new MemoryStream();
        for (int y = 0; y < height; y++)
        {
            raw.WriteByte(0);
            for (int x = 0; x < width; x++) raw.Write(pixel(x, y));
        }
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        var header = new MemoryStream();
        header.Write(BigEndian(width));
        header.Write(BigEndian(height));
        header.Write(new byte[] { 8, 6, 0, 0, 0 });
        Chunk(png, "IHDR", header.ToArray());
        var compressed = new MemoryStream();
        using (var z = new ZLibStream(compressed, CompressionLevel.Fastest, true)) raw.WriteTo(z);
        Chunk(png, "IDAT", compressed.ToArray());
        Chunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    static byte[] BigEndian(int value) => new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };

    static void Chunk(Stream png, string type, byte[] data)
    {
        byte[] typed = Encoding.ASCII.GetBytes(type);
        png.Write(BigEndian(data.Length));
        png.Write(typed);
        png.Write(data);
        uint crc = 0xFFFFFFFF;
        foreach (byte b in Concat(typed, data))
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
        png.Write(BigEndian((int)~crc));
    }

    static byte[] Concat(byte[] a, byte[] b)
    {
        var all = new byte[a.Length + b.Length];
        a.CopyTo(all, 0);
        b.CopyTo(all, a.Length);
        return all;
    }
}
