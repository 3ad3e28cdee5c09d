// Stand-in for the Unity engine: Texture, Texture2D and RenderTexture (pixels kept in memory; nothing is drawn).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum RenderTextureFormat { Default = 7 }
    public enum RenderTextureReadWrite { Linear = 1 }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        internal Color[] m_Pixels = new Color[0];

        public int width => m_Width;
        public int height => m_Height;

        internal void Allocate(int w, int h) { m_Width = w; m_Height = h; m_Pixels = new Color[w * h]; }

        /// <summary>Pixels scaled (nearest) to the given size.</summary>
        internal Color[] Sample(int w, int h)
        {
            var r = new Color[w * h];
            if (m_Width == 0 || m_Height == 0) return r;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    r[y * w + x] = m_Pixels[y * m_Height / h * m_Width + x * m_Width / w];
            return r;
        }
    }

    public class Texture2D : Texture
    {
        byte[] m_Encoded;

        public Texture2D(int width, int height) => Allocate(width, height);

        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) { m_Pixels[y * m_Width + x] = c; m_Encoded = null; } }
        /// <summary>
        /// SetPixel already stores the pixels, so this does nothing; in Unity, Apply uploads the
        /// pixels to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>Copies a rectangle of the active render texture into this texture at (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Texture src = RenderTexture.active;
            // With no active render texture, nothing is copied; in Unity, a null
            // RenderTexture.active means the screen is read.
            if (src == null) return;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    if (sx < src.m_Width && sy < src.m_Height) SetPixel(destX + x, destY + y, src.m_Pixels[sy * src.m_Width + sx]);
                }
        }

        /// <summary>Keeps the file bytes; takes the size from a PNG or JPEG header (pixels stay blank).</summary>
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        /// <summary>
        /// markNonReadable is ignored, so the texture stays readable; in Unity, true frees the
        /// texture's CPU copy after upload.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (!ImageSize(data, out int w, out int h)) return false;
            Allocate(w, h);
            m_Encoded = data;
            return true;
        }

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 8 < d.Length;)
            {
                if (d[i] != 0xFF) { i++; continue; }
                int m = d[i + 1];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = d[i + 5] << 8 | d[i + 6];
                    w = d[i + 7] << 8 | d[i + 8];
                    return true;
                }
                i += 2 + (d[i + 2] << 8 | d[i + 3]);
            }
            return false;
        }

        /// <summary>The loaded file's bytes if unchanged since, else the pixels written as an RGBA PNG.</summary>
        public byte[] EncodeToPNG()
        {
            if (m_Encoded != null && m_Encoded[0] == 0x89) return (byte[])m_Encoded.Clone();
            var raw = new MemoryStream();
            for (int y = m_Height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    raw.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            Chunk(png, "IHDR", new[] { (byte)(m_Width >> 24), (byte)(m_Width >> 16), (byte)(m_Width >> 8), (byte)m_Width,
                (byte)(m_Height >> 24), (byte)(m_Height >> 16), (byte)(m_Height >> 8), (byte)m_Height, (byte)8, (byte)6, (byte)0, (byte)0, (byte)0 });
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            data.CopyTo(body, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            crc ^= 0xFFFFFFFF;
            void Int(uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
            Int((uint)data.Length);
            s.Write(body, 0, body.Length);
            Int(crc);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        /// <summary>
        /// The depth argument is ignored; only the colour pixels are allocated.
        /// </summary>
        public RenderTexture(int width, int height, int depth) => Allocate(width, height);

        /// <summary>
        /// Each call makes a new texture, and format and readWrite are ignored; Unity reuses
        /// temporary textures from a pool, and ReleaseTemporary, which is empty here, returns them
        /// to that pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) =>
            new RenderTexture(width, height, depthBuffer);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }
}
