// Stand-in for the Unity engine: textures (Texture, Texture2D) kept as Color arrays in memory.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;
using ReadComponents = StbImageSharp.ColorComponents;
using WriteComponents = StbImageWriteSharp.ColorComponents;

namespace UnityEngine
{
    /// <summary>Pixel formats the game names; the stand-in always keeps float colours.</summary>
    public enum TextureFormat
    {
        ARGB32 = 5,
        RGBA32 = 4,
    }

    /// <summary>
    /// Base of every texture: a width, a height and the pixels as Color values, rows from the bottom
    /// (y = 0) to the top (y = height - 1), index x + y * width.
    /// </summary>
    public class Texture : Object
    {
        private int m_Width;
        private int m_Height;
        private Color[] m_Pixels;

        protected Texture()
        {
        }

        /// <summary>Width in pixels; only a RenderTexture may be resized this way.</summary>
        public virtual int width
        {
            get { return m_Width; }
            set { throw new NotSupportedException("Texture.width cannot be set on " + GetType().Name); }
        }

        /// <summary>Height in pixels; only a RenderTexture may be resized this way.</summary>
        public virtual int height
        {
            get { return m_Height; }
            set { throw new NotSupportedException("Texture.height cannot be set on " + GetType().Name); }
        }

        /// <summary>The pixel array (allocated clear on first use), rows bottom to top.</summary>
        internal Color[] Pixels
        {
            get
            {
                if (m_Pixels == null)
                {
                    m_Pixels = new Color[m_Width * m_Height];
                }
                return m_Pixels;
            }
        }

        /// <summary>Sets the size and replaces the pixels (null: clear pixels allocated on first use).</summary>
        internal void SetStorage(int w, int h, Color[] pixels)
        {
            if (w < 0 || h < 0)
            {
                throw new ArgumentException("Texture size must not be negative: " + w + "x" + h);
            }
            m_Width = w;
            m_Height = h;
            m_Pixels = pixels;
        }

        /// <summary>Frees the pixel array; it is allocated clear again when next used.</summary>
        internal void DropPixels()
        {
            m_Pixels = null;
        }

        /// <summary>The pixel at (x, y), coordinates wrapped around (Unity's default Repeat mode).</summary>
        internal Color PixelRepeat(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0)
            {
                return Color.clear;
            }
            x = ((x % m_Width) + m_Width) % m_Width;
            y = ((y % m_Height) + m_Height) % m_Height;
            return Pixels[x + y * m_Width];
        }

        /// <summary>
        /// Bilinear sample at normalised (u, v), pixel centres at (i + 0.5) / size, edges clamped.
        /// </summary>
        internal Color SampleBilinear(float u, float v)
        {
            if (m_Width == 0 || m_Height == 0)
            {
                return Color.clear;
            }
            float fx = u * m_Width - 0.5f;
            float fy = v * m_Height - 0.5f;
            int x0 = (int)Math.Floor(fx);
            int y0 = (int)Math.Floor(fy);
            float tx = fx - x0;
            float ty = fy - y0;
            Color c00 = PixelClamp(x0, y0);
            Color c10 = PixelClamp(x0 + 1, y0);
            Color c01 = PixelClamp(x0, y0 + 1);
            Color c11 = PixelClamp(x0 + 1, y0 + 1);
            return Color.Lerp(Color.Lerp(c00, c10, tx), Color.Lerp(c01, c11, tx), ty);
        }

        private Color PixelClamp(int x, int y)
        {
            x = Math.Clamp(x, 0, m_Width - 1);
            y = Math.Clamp(y, 0, m_Height - 1);
            return Pixels[x + y * m_Width];
        }

        /// <summary>
        /// Copies this texture's pixels into dst scaled to dst's size: an exact copy at equal size,
        /// bilinear otherwise.
        /// </summary>
        internal void CopyScaledTo(Texture dst)
        {
            int w = dst.width;
            int h = dst.height;
            Color[] to = dst.Pixels;
            if (w == m_Width && h == m_Height)
            {
                Array.Copy(Pixels, to, to.Length);
                return;
            }
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    to[x + y * w] = SampleBilinear((x + 0.5f) / w, (y + 0.5f) / h);
                }
            }
        }

        /// <summary>A copy keeps its own pixel array (used by Object.Instantiate).</summary>
        protected internal override Object CloneObject()
        {
            Texture copy = (Texture)base.CloneObject();
            copy.m_Pixels = m_Pixels == null ? null : (Color[])m_Pixels.Clone();
            return copy;
        }
    }

    /// <summary>
    /// A texture the game reads and writes pixel by pixel; the pixels live in memory as Color values
    /// (not quantised to bytes), rows bottom to top. A new texture is fully transparent.
    /// </summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            SetStorage(width, height, null);
        }

        /// <summary>The pixel at (x, y); coordinates outside the texture wrap around (Repeat).</summary>
        public Color GetPixel(int x, int y)
        {
            return PixelRepeat(x, y);
        }

        /// <summary>Bilinear sample at normalised coordinates (u, v), edges clamped.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            return SampleBilinear(u, v);
        }

        /// <summary>Sets one pixel; a point outside the texture is ignored.</summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height)
            {
                return;
            }
            Pixels[x + y * width] = color;
        }

        /// <summary>A copy of every pixel, rows bottom to top.</summary>
        public Color[] GetPixels()
        {
            return (Color[])Pixels.Clone();
        }

        /// <summary>A copy of the block starting at (x, y), rows bottom to top.</summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > width || y + blockHeight > height)
            {
                throw new ArgumentException("Texture2D.GetPixels: the block is outside the texture");
            }
            Color[] result = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
            {
                Array.Copy(Pixels, x + (y + row) * width, result, row * blockWidth, blockWidth);
            }
            return result;
        }

        /// <summary>Replaces every pixel; the array needs at least width * height entries.</summary>
        public void SetPixels(Color[] colors)
        {
            int count = width * height;
            if (colors == null || colors.Length < count)
            {
                throw new ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data available in the source array");
            }
            Array.Copy(colors, Pixels, count);
        }

        /// <summary>Uploads to the GPU in Unity; nothing to do here.</summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }

        /// <summary>Changes the size; the pixels become transparent (Unity leaves them undefined).</summary>
        public bool Resize(int width, int height)
        {
            SetStorage(width, height, null);
            return true;
        }

        /// <summary>
        /// Copies the rectangle source of RenderTexture.active into this texture with its
        /// bottom-left corner at (destX, destY); pixels falling outside either are skipped. With
        /// no active render texture (the screen, which is not drawn) nothing is copied.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            RenderTexture from = RenderTexture.active;
            if (from == null)
            {
                return;
            }
            int sx = (int)source.x;
            int sy = (int)source.y;
            int sw = (int)source.width;
            int sh = (int)source.height;
            Color[] src = from.Pixels;
            Color[] dst = Pixels;
            for (int row = 0; row < sh; row++)
            {
                int fy = sy + row;
                int ty = destY + row;
                if (fy < 0 || fy >= from.height || ty < 0 || ty >= height)
                {
                    continue;
                }
                for (int col = 0; col < sw; col++)
                {
                    int fx = sx + col;
                    int tx = destX + col;
                    if (fx < 0 || fx >= from.width || tx < 0 || tx >= width)
                    {
                        continue;
                    }
                    dst[tx + ty * width] = src[fx + fy * from.width];
                }
            }
        }

        /// <summary>
        /// PNG bytes (8-bit RGBA); the top row y = height - 1 is the PNG's first row.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            int w = width;
            int h = height;
            Color[] pixels = Pixels;
            byte[] data = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
            {
                int from = (h - 1 - y) * w;
                int to = y * w * 4;
                for (int x = 0; x < w; x++)
                {
                    Color c = pixels[from + x];
                    int i = to + x * 4;
                    data[i] = ToByte(c.r);
                    data[i + 1] = ToByte(c.g);
                    data[i + 2] = ToByte(c.b);
                    data[i + 3] = ToByte(c.a);
                }
            }
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WritePng(data, w, h, WriteComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Decodes PNG or JPEG bytes into this texture, which takes the image's size; the image's
        /// top row becomes y = height - 1. False (texture unchanged) when the bytes are no image.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, ReadComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (image == null || image.Data == null)
            {
                return false;
            }
            int w = image.Width;
            int h = image.Height;
            Color[] pixels = new Color[w * h];
            for (int y = 0; y < h; y++)
            {
                int from = (h - 1 - y) * w * 4;
                for (int x = 0; x < w; x++)
                {
                    int i = from + x * 4;
                    pixels[x + y * w] = new Color(image.Data[i] / 255f, image.Data[i + 1] / 255f, image.Data[i + 2] / 255f, image.Data[i + 3] / 255f);
                }
            }
            SetStorage(w, h, pixels);
            return true;
        }

        private static byte ToByte(float v)
        {
            return (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
        }
    }
}
