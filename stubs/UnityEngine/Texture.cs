// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture (Unity engine): nothing is drawn;
// a Texture2D keeps its pixels in memory so that reading back what was written works.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Texture : Object
    {
        protected int texWidth;
        protected int texHeight;

        public virtual int width { get { return texWidth; } set { texWidth = value; } }
        public virtual int height { get { return texHeight; } set { texHeight = value; } }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        Texture2D pixelsOwner;

        // A copy made by Instantiate shares the pixel array until it first writes to it.
        void OwnPixels()
        {
            if (pixelsOwner == this)
                return;
            pixels = (Color[])pixels.Clone();
            pixelsOwner = this;
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The mipmap argument is ignored, so no mip levels are kept; Unity builds a mip chain when
        /// it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            texWidth = width;
            texHeight = height;
            this.format = format;
            pixels = new Color[Math.Max(0, width * height)];
            pixelsOwner = this;
        }

        public TextureFormat format { get; private set; }

        public Color GetPixel(int x, int y)
        {
            if (pixels.Length == 0)
                return new Color(0f, 0f, 0f, 0f);
            x = Mathf.Clamp(x, 0, texWidth - 1);
            y = Mathf.Clamp(y, 0, texHeight - 1);
            return pixels[y * texWidth + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= texWidth || y >= texHeight)
                return;
            OwnPixels();
            pixels[y * texWidth + x] = color;
        }

        public Color GetPixelBilinear(float u, float v)
        {
            if (pixels.Length == 0)
                return new Color(0f, 0f, 0f, 0f);
            float fx = u * texWidth - 0.5f;
            float fy = v * texHeight - 0.5f;
            int x0 = Mathf.FloorToInt(fx);
            int y0 = Mathf.FloorToInt(fy);
            float tx = fx - x0;
            float ty = fy - y0;
            Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.Lerp(bottom, top, ty);
        }

        /// <summary>
        /// Empty in this stub, because reads and EncodeToPNG use the in-memory array and SetPixel
        /// results show without it; Unity uploads the changed pixels to the GPU here.
        /// </summary>
        public void Apply()
        {
        }

        // No JPEG encoder here: the pixels are handed out losslessly in the PNG format.
        public byte[] EncodeToJPG()
        {
            return EncodeToPNG();
        }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = texHeight - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < texWidth; x++)
                {
                    Color32 c = ToColor32(pixels[y * texWidth + x]);
                    raw.WriteByte(c.r);
                    raw.WriteByte(c.g);
                    raw.WriteByte(c.b);
                    raw.WriteByte(c.a);
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true))
                raw.WriteTo(zs);

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            WriteInt(header, 0, texWidth);
            WriteInt(header, 4, texHeight);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", z.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static Color32 ToColor32(Color c)
        {
            return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        }

        static byte ToByte(float f)
        {
            return (byte)Mathf.Clamp((int)Math.Round(f * 255f), 0, 255);
        }

        static void WriteInt(byte[] b, int at, int value)
        {
            b[at] = (byte)(value >> 24);
            b[at + 1] = (byte)(value >> 16);
            b[at + 2] = (byte)(value >> 8);
            b[at + 3] = (byte)value;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            WriteInt(head, 0, data.Length);
            for (int i = 0; i < 4; i++)
                head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8; i++)
                crc = Crc(crc, head[i]);
            foreach (byte b in data)
                crc = Crc(crc, b);
            var tail = new byte[4];
            WriteInt(tail, 0, (int)(crc ^ 0xFFFFFFFFu));
            s.Write(tail, 0, 4);
        }

        static uint Crc(uint crc, byte b)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
                crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            return crc;
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// Only stored in this stub; in Unity, setting it makes this texture the render target and
        /// the source for ReadPixels.
        /// </summary>
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            texWidth = width;
            texHeight = height;
            this.depth = depth;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        bool created;

        /// <summary>
        /// Only sets a flag and always returns true; Unity allocates the GPU surface here.
        /// </summary>
        public bool Create()
        {
            created = true;
            return true;
        }

        public void Release()
        {
            created = false;
        }
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        DXT1 = 10,
        DXT5 = 12,
        RGBA4444 = 13,
        BGRA32 = 14
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7
    }
}
