// Stand-in for UnityEngine's textures (Texture, Texture2D, RenderTexture, WebCamTexture) (Unity engine): real pixel arrays, PNG in and out, nothing drawn.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        BGRA32 = 14
    }

    public class Texture : Object
    {
        private Color[] _pixels;

        public int width { get; protected set; }
        public int height { get; protected set; }

        internal Color[] Pixels
        {
            get
            {
                if (_pixels == null || _pixels.Length != width * height)
                {
                    _pixels = new Color[width * height];
                }
                return _pixels;
            }
        }

        internal void SetSize(int w, int h)
        {
            width = Math.Max(w, 0);
            height = Math.Max(h, 0);
            _pixels = null;
        }

        internal Color[] ReadBlock(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > width || y + blockHeight > height)
            {
                throw new ArgumentException("Texture block " + x + "," + y + " " + blockWidth + "x" + blockHeight + " is outside " + width + "x" + height);
            }
            Color[] src = Pixels;
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                Array.Copy(src, (y + j) * width + x, block, j * blockWidth, blockWidth);
            }
            return block;
        }

        internal void WriteBlock(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight)
            {
                throw new ArgumentException("Too few pixels for a " + blockWidth + "x" + blockHeight + " block");
            }
            if (x < 0 || y < 0 || x + blockWidth > width || y + blockHeight > height)
            {
                throw new ArgumentException("Texture block " + x + "," + y + " " + blockWidth + "x" + blockHeight + " is outside " + width + "x" + height);
            }
            Color[] dst = Pixels;
            for (int j = 0; j < blockHeight; j++)
            {
                Array.Copy(colors, j * blockWidth, dst, (y + j) * width + x, blockWidth);
            }
        }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        public Texture2D() : this(2, 2)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The mipChain flag is ignored and no mip levels exist, unlike Unity, which builds a mip
        /// chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            SetSize(width, height);
            format = textureFormat;
        }

        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return Pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height)
            {
                return;
            }
            Pixels[y * width + x] = color;
        }

        public Color[] GetPixels()
        {
            return (Color[])Pixels.Clone();
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            return ReadBlock(x, y, blockWidth, blockHeight);
        }

        public void SetPixels(Color[] colors)
        {
            WriteBlock(0, 0, width, height, colors);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            WriteBlock(x, y, blockWidth, blockHeight, colors);
        }

        /// <summary>
        /// Pixels live only in the managed array, so there is nothing to upload and both Apply
        /// overloads do nothing, while Unity copies the pixels to the GPU here.
        /// </summary>
        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            // With no active RenderTexture every copied pixel becomes a default transparent black,
            // where Unity reads from the screen; source pixels outside the active texture are
            // filled the same way.
            RenderTexture from = RenderTexture.active;
            int sx = (int)source.x;
            int sy = (int)source.y;
            int w = (int)source.width;
            int h = (int)source.height;
            Color[] dst = Pixels;
            for (int j = 0; j < h; j++)
            {
                for (int i = 0; i < w; i++)
                {
                    int dx = destX + i;
                    int dy = destY + j;
                    if (dx < 0 || dy < 0 || dx >= width || dy >= height)
                    {
                        continue;
                    }
                    Color c = new Color(0f, 0f, 0f, 0f);
                    int px = sx + i;
                    int py = sy + j;
                    if (from != null && px >= 0 && py >= 0 && px < from.width && py < from.height)
                    {
                        c = from.Pixels[py * from.width + px];
                    }
                    dst[dy * width + dx] = c;
                }
            }
        }

        public bool LoadImage(byte[] data)
        {
            int w;
            int h;
            Color[] decoded;
            if (!ImageCodec.Decode(data, out w, out h, out decoded))
            {
                return false;
            }
            SetSize(w, h);
            if (decoded != null)
            {
                Array.Copy(decoded, Pixels, decoded.Length);
            }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            return ImageCodec.EncodePng(width, height, Pixels);
        }

        // No JPEG encoder in the stand-in: the pixels are written as PNG, which image readers accept.
        public byte[] EncodeToJPG()
        {
            return EncodeToPNG();
        }

        public byte[] EncodeToJPG(int quality)
        {
            return EncodeToPNG();
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public int depth { get; set; }

        public RenderTexture() : this(256, 256, 0)
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            // Nothing renders into this texture: its pixels stay at their default Color values
            // until Fill writes them, and depth is only stored.
            SetSize(width, height);
            this.depth = depth;
        }

        internal void Fill(Color color)
        {
            Color[] px = Pixels;
            for (int i = 0; i < px.Length; i++)
            {
                px[i] = color;
            }
        }
    }

    public struct WebCamDevice
    {
        private readonly string _name;
        private readonly bool _isFrontFacing;

        internal WebCamDevice(string name, bool isFrontFacing)
        {
            _name = name;
            _isFrontFacing = isFrontFacing;
        }

        public string name { get { return _name; } }
        public bool isFrontFacing { get { return _isFrontFacing; } }
    }

    // The device's camera: one front-facing camera that gives a blank 640x480 frame once playing.
    public class WebCamTexture : Texture
    {
        private const int IdleSize = 16;
        private const int FrameWidth = 640;
        private const int FrameHeight = 480;

        public static WebCamDevice[] devices
        {
            get { return new WebCamDevice[] { new WebCamDevice("Front Camera", true) }; }
        }

        public string deviceName { get; set; }
        public bool isPlaying { get; private set; }
        public bool videoVerticallyMirrored { get { return false; } }

        public WebCamTexture() : this(string.Empty)
        {
        }

        public WebCamTexture(string deviceName)
        {
            this.deviceName = deviceName;
            SetSize(IdleSize, IdleSize);
        }

        public void Play()
        {
            // Play ignores deviceName, so any name, including an empty or unknown one, gives the
            // same frame.
            if (width != FrameWidth || height != FrameHeight)
            {
                SetSize(FrameWidth, FrameHeight);
            }
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public Color[] GetPixels()
        {
            return (Color[])Pixels.Clone();
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            return ReadBlock(x, y, blockWidth, blockHeight);
        }
    }

    // PNG written and read for real (8-bit, not interlaced); for JPEG only the size is read.
    internal static class ImageCodec
    {
        private static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private static uint[] _crcTable;

        public static byte[] EncodePng(int width, int height, Color[] pixels)
        {
            byte[] raw = new byte[height * (width * 4 + 1)];
            int o = 0;
            for (int row = height - 1; row >= 0; row--)
            {
                raw[o++] = 0;
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[row * width + x];
                    raw[o++] = ToByte(c.r);
                    raw[o++] = ToByte(c.g);
                    raw[o++] = ToByte(c.b);
                    raw[o++] = ToByte(c.a);
                }
            }

            byte[] compressed;
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZLibStream z = new ZLibStream(ms, CompressionLevel.Optimal, true))
                {
                    z.Write(raw, 0, raw.Length);
                }
                compressed = ms.ToArray();
            }

            byte[] header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;

            using (MemoryStream png = new MemoryStream())
            {
                png.Write(PngSignature, 0, PngSignature.Length);
                WriteChunk(png, "IHDR", header);
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        public static bool Decode(byte[] data, out int width, out int height, out Color[] pixels)
        {
            width = 0;
            height = 0;
            pixels = null;
            if (data == null || data.Length < 8)
            {
                return false;
            }
            if (IsPng(data))
            {
                return DecodePng(data, out width, out height, out pixels);
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                // For JPEG data only the size is read and the pixels stay blank, unlike Unity,
                // which decodes the image.
                return ReadJpegSize(data, out width, out height);
            }
            return false;
        }

        private static bool IsPng(byte[] data)
        {
            for (int i = 0; i < PngSignature.Length; i++)
            {
                if (data[i] != PngSignature[i])
                {
                    return false;
                }
            }
            return true;
        }

        private static bool DecodePng(byte[] data, out int width, out int height, out Color[] pixels)
        {
            width = 0;
            height = 0;
            pixels = null;
            int bitDepth = 0;
            int colorType = 0;
            int interlace = 0;
            byte[] palette = null;
            byte[] paletteAlpha = null;
            MemoryStream idat = new MemoryStream();

            int p = 8;
            while (p + 8 <= data.Length)
            {
                int length = ReadInt(data, p);
                string type = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
                int start = p + 8;
                if (length < 0 || start + length > data.Length)
                {
                    return false;
                }
                if (type == "IHDR")
                {
                    width = ReadInt(data, start);
                    height = ReadInt(data, start + 4);
                    bitDepth = data[start + 8];
                    colorType = data[start + 9];
                    interlace = data[start + 12];
                }
                else if (type == "PLTE")
                {
                    palette = new byte[length];
                    Array.Copy(data, start, palette, 0, length);
                }
                else if (type == "tRNS")
                {
                    paletteAlpha = new byte[length];
                    Array.Copy(data, start, paletteAlpha, 0, length);
                }
                else if (type == "IDAT")
                {
                    idat.Write(data, start, length);
                }
                else if (type == "IEND")
                {
                    break;
                }
                p = start + length + 4;
            }
            if (width <= 0 || height <= 0)
            {
                return false;
            }

            int channels;
            switch (colorType)
            {
                case 0: channels = 1; break;
                case 2: channels = 3; break;
                case 3: channels = 1; break;
                case 4: channels = 2; break;
                case 6: channels = 4; break;
                default: return false;
            }
            if (bitDepth != 8 || interlace != 0)
            {
                // Other layouts keep their size and blank pixels.
                return true;
            }

            int stride = width * channels;
            byte[] raw = new byte[height * stride];
            using (ZLibStream z = new ZLibStream(new MemoryStream(idat.ToArray()), CompressionMode.Decompress))
            {
                byte[] prev = new byte[stride];
                byte[] line = new byte[stride];
                for (int row = 0; row < height; row++)
                {
                    int filter = z.ReadByte();
                    if (filter < 0 || !ReadFully(z, line))
                    {
                        return false;
                    }
                    Unfilter(filter, line, prev, channels);
                    Array.Copy(line, 0, raw, row * stride, stride);
                    byte[] t = prev;
                    prev = line;
                    line = t;
                }
            }

            pixels = new Color[width * height];
            for (int row = 0; row < height; row++)
            {
                int dstRow = height - 1 - row;
                for (int x = 0; x < width; x++)
                {
                    int s = row * stride + x * channels;
                    float r, g, b, a = 1f;
                    switch (colorType)
                    {
                        case 0:
                            r = g = b = raw[s] / 255f;
                            break;
                        case 2:
                            r = raw[s] / 255f; g = raw[s + 1] / 255f; b = raw[s + 2] / 255f;
                            break;
                        case 3:
                            int idx = raw[s];
                            r = palette != null && idx * 3 + 2 < palette.Length ? palette[idx * 3] / 255f : 0f;
                            g = palette != null && idx * 3 + 2 < palette.Length ? palette[idx * 3 + 1] / 255f : 0f;
                            b = palette != null && idx * 3 + 2 < palette.Length ? palette[idx * 3 + 2] / 255f : 0f;
                            a = paletteAlpha != null && idx < paletteAlpha.Length ? paletteAlpha[idx] / 255f : 1f;
                            break;
                        case 4:
                            r = g = b = raw[s] / 255f; a = raw[s + 1] / 255f;
                            break;
                        default:
                            r = raw[s] / 255f; g = raw[s + 1] / 255f; b = raw[s + 2] / 255f; a = raw[s + 3] / 255f;
                            break;
                    }
                    pixels[dstRow * width + x] = new Color(r, g, b, a);
                }
            }
            return true;
        }

        private static void Unfilter(int filter, byte[] line, byte[] prev, int bpp)
        {
            for (int i = 0; i < line.Length; i++)
            {
                int left = i >= bpp ? line[i - bpp] : 0;
                int up = prev[i];
                int upLeft = i >= bpp ? prev[i - bpp] : 0;
                int add;
                switch (filter)
                {
                    case 1: add = left; break;
                    case 2: add = up; break;
                    case 3: add = (left + up) / 2; break;
                    case 4: add = Paeth(left, up, upLeft); break;
                    default: add = 0; break;
                }
                line[i] = (byte)(line[i] + add);
            }
        }

        private static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a);
            int pb = Math.Abs(p - b);
            int pc = Math.Abs(p - c);
            if (pa <= pb && pa <= pc)
            {
                return a;
            }
            return pb <= pc ? b : c;
        }

        private static bool ReadFully(Stream s, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = s.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        private static bool ReadJpegSize(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            int p = 2;
            while (p + 4 <= data.Length)
            {
                if (data[p] != 0xFF)
                {
                    p++;
                    continue;
                }
                int marker = data[p + 1];
                if (marker == 0xFF)
                {
                    p++;
                    continue;
                }
                if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                {
                    p += 2;
                    continue;
                }
                int length = (data[p + 2] << 8) | data[p + 3];
                bool isFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (isFrame && p + 9 <= data.Length)
                {
                    height = (data[p + 5] << 8) | data[p + 6];
                    width = (data[p + 7] << 8) | data[p + 8];
                    return width > 0 && height > 0;
                }
                p += 2 + length;
            }
            return false;
        }

        private static void WriteChunk(Stream s, string type, byte[] body)
        {
            byte[] len = new byte[4];
            WriteInt(len, 0, body.Length);
            s.Write(len, 0, 4);
            byte[] typeAndBody = new byte[4 + body.Length];
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, typeAndBody, 0);
            Array.Copy(body, 0, typeAndBody, 4, body.Length);
            s.Write(typeAndBody, 0, typeAndBody.Length);
            byte[] crc = new byte[4];
            WriteInt(crc, 0, (int)Crc32(typeAndBody));
            s.Write(crc, 0, 4);
        }

        private static uint Crc32(byte[] bytes)
        {
            if (_crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                _crcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in bytes)
            {
                crc = _crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFFu;
        }

        private static byte ToByte(float v)
        {
            return (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
        }

        private static void WriteInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        private static int ReadInt(byte[] b, int at)
        {
            return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
        }
    }
}
