// Stand-in of the Unity engine: Texture2D holding its pixels. Nothing is rendered here, so pixels read from the screen are black. Plain replacement so the game's code runs here.
using System;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        Color[] pixels;

        Texture2D() : this(0, 0) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[Math.Max(0, width) * Math.Max(0, height)];
        }

        public Color GetPixel(int x, int y)
        {
            if (width == 0 || height == 0) return Color.clear;
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return pixels[y * width + x];
        }

        // Copies the region of the screen (or RenderTexture.active); nothing is drawn there, so the pixels are black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    if (destX + x < width && destY + y < height) pixels[(destY + y) * width + destX + x] = Color.black;
        }

        public void Apply() { }

        public byte[] EncodeToJPG(int quality) { return JpegEncoder.Encode(pixels, width, height, quality); }
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }

        public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font(fontname); }

        // The names of the font files in the system's font folders.
        public static string[] GetOSInstalledFontNames()
        {
            var names = new System.Collections.Generic.SortedSet<string>();
            foreach (var dir in new[] { Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "/usr/share/fonts", "/usr/local/share/fonts", "/Library/Fonts", "/System/Library/Fonts" })
                if (!string.IsNullOrEmpty(dir) && System.IO.Directory.Exists(dir))
                    foreach (var f in System.IO.Directory.EnumerateFiles(dir, "*", System.IO.SearchOption.AllDirectories))
                        if (f.EndsWith(".ttf", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".otf", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".ttc", StringComparison.OrdinalIgnoreCase))
                            names.Add(System.IO.Path.GetFileNameWithoutExtension(f));
            var result = new string[names.Count];
            names.CopyTo(result);
            return result;
        }
    }
}
