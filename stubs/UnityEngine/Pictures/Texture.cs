// Stand-in of Unity's Texture, Texture2D and TextureFormat: pixels kept in memory (rows bottom-up as in
// Unity), JPEG/PNG through SkiaSharp.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        int m_Width, m_Height;
        TextureFormat m_Format;
        byte[] m_Data;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// mipChain is ignored in this stub: only one pixel level is ever stored, unlike Unity,
        /// which allocates a mip chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            m_Format = textureFormat;
            m_Data = new byte[width * height * BytesPerPixel(textureFormat)];
        }

        public override int width { get => m_Width; set => throw new UnityException("Can't set width of a Texture2D"); }
        public override int height { get => m_Height; set => throw new UnityException("Can't set height of a Texture2D"); }
        public TextureFormat format => m_Format;

        static int BytesPerPixel(TextureFormat f) => f == TextureFormat.RGB24 ? 3 : 4;

        public void LoadRawTextureData(byte[] data)
        {
            if (data == null || data.Length != m_Data.Length)
                throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            Buffer.BlockCopy(data, 0, m_Data, 0, data.Length);
        }


        /// <summary>
        /// All three Apply overloads do nothing here, because pixels are read straight from the
        /// in-memory array; makeNoLongerReadable is ignored too, so GetPixels32 keeps working where
        /// Unity would throw.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        // As Unity: takes the picture's size; a PNG becomes RGBA32, a JPEG RGB24. False when not a picture.
        public bool LoadImage(byte[] data)
        {
            byte[] rgba = Codec.Decode(data, out int w, out int h, out bool isPng);
            if (rgba == null) return false;
            m_Width = w;
            m_Height = h;
            m_Format = isPng ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            m_Data = isPng ? rgba : FromRgba(rgba, TextureFormat.RGB24);
            return true;
        }

        public byte[] EncodeToJPG() => EncodeToJPG(75);
        public byte[] EncodeToJPG(int quality) => Codec.EncodeJpg(ToRgba(), m_Width, m_Height, quality);

        public Color32[] GetPixels32()
        {
            int bpp = BytesPerPixel(m_Format);
            var pixels = new Color32[m_Width * m_Height];
            for (int i = 0, o = 0; i < pixels.Length; i++, o += bpp)
                pixels[i] = new Color32(m_Data[o], m_Data[o + 1], m_Data[o + 2], bpp == 4 ? m_Data[o + 3] : (byte)255);
            return pixels;
        }

        public void SetPixels32(Color32[] colors)
        {
            // An array longer than width*height is refused here, while Unity, as the message says,
            // needs only at least width*height.
            if (colors == null || colors.Length != m_Width * m_Height)
                throw new ArgumentException("Array size must be at least width*height");
            int bpp = BytesPerPixel(m_Format);
            for (int i = 0, o = 0; i < colors.Length; i++, o += bpp)
            {
                m_Data[o] = colors[i].r;
                m_Data[o + 1] = colors[i].g;
                m_Data[o + 2] = colors[i].b;
                if (bpp == 4) m_Data[o + 3] = colors[i].a;
            }
        }

        byte[] ToRgba()
        {
            if (m_Format == TextureFormat.RGBA32) return m_Data;
            var rgba = new byte[m_Width * m_Height * 4];
            for (int i = 0, o = 0; o < rgba.Length; i += 3, o += 4)
            {
                rgba[o] = m_Data[i]; rgba[o + 1] = m_Data[i + 1]; rgba[o + 2] = m_Data[i + 2]; rgba[o + 3] = 255;
            }
            return rgba;
        }

        static byte[] FromRgba(byte[] rgba, TextureFormat format)
        {
            if (format == TextureFormat.RGBA32) return rgba;
            var rgb = new byte[rgba.Length / 4 * 3];
            for (int i = 0, o = 0; i < rgba.Length; i += 4, o += 3)
            {
                rgb[o] = rgba[i]; rgb[o + 1] = rgba[i + 1]; rgb[o + 2] = rgba[i + 2];
            }
            return rgb;
        }
    }
}
