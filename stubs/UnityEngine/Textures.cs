// Stand-in for the engine's textures and sprites: Texture, Texture2D (real pixels, PNG/JPEG through Stb) and Sprite.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12,
        ETC_RGB4 = 34, ETC2_RGB = 45, ETC2_RGBA1 = 46, ETC2_RGBA8 = 47
    }

    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    /// <summary>Base of the texture assets: a size, a filter and a wrap mode.</summary>
    public abstract class Texture : Object
    {
        public abstract int width { get; }
        public abstract int height { get; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    /// <summary>
    /// A texture with its pixels in memory, row by row from the bottom-left corner as the engine orders them.
    /// Nothing is drawn, so Apply has no GPU copy to update.
    /// </summary>
    public class Texture2D : Texture
    {
        Color32[] pixels;
        int w, h;

        /// <summary>The blank 4x4 placeholder that Resources.Load gives for a missing texture.</summary>
        internal Texture2D() : this(4, 4)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// mipChain is ignored, so no mip levels are ever built, unlike Unity, which creates a mip
        /// chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Allocate(width, height);
        }

        public TextureFormat format { get; private set; }

        public override int width => w;
        public override int height => h;

        void Allocate(int width, int height)
        {
            w = Math.Max(width, 1);
            h = Math.Max(height, 1);
            pixels = new Color32[w * h];
        }

        public Color GetPixel(int x, int y)
        {
            x = Wrap(x, w);
            y = Wrap(y, h);
            return pixels[y * w + x];
        }

        int Wrap(int i, int size) =>
            wrapMode == TextureWrapMode.Repeat ? ((i % size) + size) % size : Math.Clamp(i, 0, size - 1);

        /// <summary>Samples at normalized coordinates (u, v), blending the four nearest texel centres.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * w - 0.5f, y = v * h - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
            Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
            return Color.Lerp(bottom, top, fy);
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > w || y + blockHeight > h)
            {
                throw new ArgumentException("Texture rectangle is out of bounds");
            }
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    result[j * blockWidth + i] = pixels[(y + j) * w + x + i];
                }
            }
            return result;
        }

        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        /// <summary>
        /// The mip level is ignored, and the whole texture comes back every time, unlike Unity,
        /// which returns the pixels of the requested mip level.
        /// </summary>
        public Color32[] GetPixels32(int miplevel) => GetPixels32();

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < w && y < h)
            {
                pixels[y * w + x] = color;
            }
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < pixels.Length)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = colors[i];
            }
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < pixels.Length)
            {
                throw new ArgumentException("Array size must be at least width*height");
            }
            Array.Copy(colors, pixels, pixels.Length);
        }

        public void Apply()
        {
        }

        /// <summary>Decodes PNG or JPEG bytes into this texture, taking the image's size; false (texture unchanged) if they are not an image.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            ImageResult img;
            try
            {
                img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (img == null || img.Data == null)
            {
                return false;
            }
            // The format is always set to RGBA32 here, unlike Unity, which loads JPG data as RGB24
            // and PNG data as ARGB32.
            format = TextureFormat.RGBA32;
            Allocate(img.Width, img.Height);
            for (int row = 0; row < h; row++)
            {
                int src = (h - 1 - row) * w * 4;
                for (int x = 0; x < w; x++, src += 4)
                {
                    pixels[row * w + x] = new Color32(img.Data[src], img.Data[src + 1], img.Data[src + 2], img.Data[src + 3]);
                }
            }
            return true;
        }

        byte[] TopDownRgba()
        {
            var data = new byte[w * h * 4];
            for (int row = 0; row < h; row++)
            {
                int dst = (h - 1 - row) * w * 4;
                for (int x = 0; x < w; x++, dst += 4)
                {
                    Color32 c = pixels[row * w + x];
                    data[dst] = c.r;
                    data[dst + 1] = c.g;
                    data[dst + 2] = c.b;
                    data[dst + 3] = c.a;
                }
            }
            return data;
        }

        public byte[] EncodeToPNG()
        {
            using var ms = new MemoryStream();
            new ImageWriter().WritePng(TopDownRgba(), w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }

        public byte[] EncodeToJPG() => EncodeToJPG(75);

        public byte[] EncodeToJPG(int quality)
        {
            using var ms = new MemoryStream();
            new ImageWriter().WriteJpg(TopDownRgba(), w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
            return ms.ToArray();
        }
    }

    /// <summary>A rectangle of a texture with a pivot; pixelsPerUnit pixels make one world unit.</summary>
    public sealed class Sprite : Object
    {
        /// <summary>A blank sprite (also the placeholder that Resources.Load gives for a missing one): the whole of a 4x4 texture.</summary>
        public Sprite() : this(new Texture2D(), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f), 100f)
        {
        }

        Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            this.texture = texture;
            this.rect = rect;
            this.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            this.pixelsPerUnit = pixelsPerUnit;
        }

        /// <summary>A sprite over rect of texture; pivot is relative to the rect (0..1).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        /// <summary>
        /// extrude and meshType are ignored, so no mesh is built, unlike Unity, which uses them to
        /// shape the sprite's mesh.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) =>
            Create(texture, rect, pivot, pixelsPerUnit);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null || rect.x < -0.001f || rect.y < -0.001f || rect.xMax > texture.width + 0.001f || rect.yMax > texture.height + 0.001f)
            {
                Debug.LogError("Could not create a sprite: the texture rect " + rect + " lies outside the texture");
                return null;
            }
            return new Sprite(texture, rect, pivot, pixelsPerUnit) { name = "" };
        }

        public Texture2D texture { get; }
        public Rect rect { get; }
        /// <summary>The pivot in pixels from the rect's bottom-left corner.</summary>
        public Vector2 pivot { get; }
        public float pixelsPerUnit { get; }

        public Bounds bounds
        {
            get
            {
                Vector2 size = rect.size / pixelsPerUnit;
                Vector2 centre = (rect.size * 0.5f - pivot) / pixelsPerUnit;
                return new Bounds(centre, new Vector3(size.x, size.y, 0));
            }
        }
    }
}
