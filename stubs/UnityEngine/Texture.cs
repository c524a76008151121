// Stands in for the engine's Texture and Texture2D: a pixel array (row 0 at the bottom, as the engine has it),
// PNG/JPEG decoding with StbImageSharp and PNG encoding with StbImageWriteSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5 }

    public class Texture : Object
    {
        protected int w, h;
        public virtual int width => w;
        public virtual int height => h;
    }

    public class Texture2D : Texture
    {
        Color[] px;

        public Texture2D(int width, int height) { Resize(width, height); }
        /// <summary>
        /// The format and mipmap flags are ignored, and every texture holds floating-point Color
        /// pixels whatever format is asked for.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

        void Resize(int width, int height)
        {
            w = Math.Max(0, width); h = Math.Max(0, height);
            px = new Color[w * h];
            for (int i = 0; i < px.Length; i++) px[i] = new Color(1, 1, 1, 1);
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < w && y < h) px[y * w + x] = color;
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > w || y + blockHeight > h)
                throw new ArgumentException("Texture2D.GetPixels: block out of bounds");
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(px, (y + j) * w + x, r, j * blockWidth, blockWidth);
            return r;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < px.Length) throw new ArgumentException("Texture2D.SetPixels: array size mismatch");
            Array.Copy(colors, px, px.Length);
        }

        // Pixels live in memory only, so there is nothing to upload.
        public void Apply(bool updateMipmaps) { }
        /// <summary>
        /// makeNoLongerReadable is ignored, so pixels stay readable. In the engine, passing true
        /// makes later GetPixels calls fail.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public bool LoadImage(byte[] data)
        {
            // On data that cannot be decoded, this returns false and leaves the size and pixels
            // untouched. The engine also returns false but replaces the texture with a small
            // placeholder image.
            if (data == null || data.Length == 0) return false;
            ImageResult img;
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null) return false;
            Resize(img.Width, img.Height);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int s = ((h - 1 - y) * w + x) * 4;
                    px[y * w + x] = new Color(img.Data[s] / 255f, img.Data[s + 1] / 255f, img.Data[s + 2] / 255f, img.Data[s + 3] / 255f);
                }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            var raw = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color c = px[y * w + x];
                    int d = ((h - 1 - y) * w + x) * 4;
                    raw[d] = B(c.r); raw[d + 1] = B(c.g); raw[d + 2] = B(c.b); raw[d + 3] = B(c.a);
                }
            using (var ms = new MemoryStream())
            {
                new ImageWriter().WritePng(raw, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }

        static byte B(float v) => (byte)Math.Round(Math.Min(Math.Max(v, 0f), 1f) * 255f);
    }
}
