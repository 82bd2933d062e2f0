// Stands in for the game server's wire format: reply envelopes, dates, and the placeholder PNG images with their MD5.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace GameServer
{
    /// <summary>A request the server refuses: answered as {"status_code":code,"message":...} with that HTTP status.</summary>
    public sealed class Refusal : Exception
    {
        public int Code { get; }

        public Refusal(int code, string message) : base(message)
        {
            Code = code;
        }
    }

    public static class Wire
    {
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>{"status_code":200,"data":[e0,e1,...]}: each element an entity object (JsonAbstractDataArray).</summary>
        public static object Data(params object[] elements) => new { status_code = 200, data = elements };

        /// <summary>{"status_code":200,"data":[{"item":[...]},...]}: one item list per element (Json*DataArray).</summary>
        public static object Items(params IEnumerable<object>[] lists) =>
            new { status_code = 200, data = lists.Select(l => new { item = l.ToArray() }).ToArray() };

        public static object Error(int code, string message) => new { status_code = code, message };

        /// <summary>ISO-8601 UTC with whole seconds, e.g. "2026-12-14T10:00:00Z".</summary>
        public static string Time(DateTime utc) => utc.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");

        public static string Md5(byte[] bytes) => Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant();

        /// <summary>A plain RGB PNG of one colour, taken from the key so that different images differ.</summary>
        public static byte[] Png(int width, int height, string key)
        {
            byte[] h = MD5.HashData(Encoding.UTF8.GetBytes(key));
            byte[] rgb = { (byte)(128 + h[0] / 2), (byte)(128 + h[1] / 2), (byte)(128 + h[2] / 2) };
            byte[] raw = new byte[(width * 3 + 1) * height];
            for (int y = 0; y < height; y++)
            {
                int row = y * (width * 3 + 1);
                for (int x = 0; x < width; x++)
                {
                    Array.Copy(rgb, 0, raw, row + 1 + x * 3, 3);
                }
            }
            var zipped = new MemoryStream();
            using (var z = new ZLibStream(zipped, CompressionLevel.Optimal, true))
            {
                z.Write(raw);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BigEndian(ihdr, 0, width);
            BigEndian(ihdr, 4, height);
            ihdr[8] = 8;
            ihdr[9] = 2;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", zipped.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] body)
        {
            var head = new byte[4];
            BigEndian(head, 0, body.Length);
            s.Write(head);
            byte[] typeAndBody = Encoding.ASCII.GetBytes(type).Concat(body).ToArray();
            s.Write(typeAndBody);
            BigEndian(head, 0, (int)Crc32(typeAndBody));
            s.Write(head);
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static uint Crc32(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }
    }
}
