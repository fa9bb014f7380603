// Stand-in of the Unity engine: the JPEG writer behind Texture2D.EncodeToJPG. Baseline JPEG, YCbCr without
// subsampling, one flat quantisation table scaled by the quality, and fixed-length Huffman codes (valid, if not small).
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Writes a baseline JPEG from Unity-ordered pixels: the header segments first, then each 8x8
    /// block, starting at the image's top-left, split into Y, Cb and Cr, each transformed, divided
    /// by one quantisation step and Huffman-coded.
    /// </summary>
    internal static class JpegEncoder
    {
        static readonly int[] zigzag = MakeZigzag();

        static int[] MakeZigzag()
        {
            var order = new int[64];
            int i = 0;
            for (int s = 0; s < 15; s++)
                for (int k = 0; k <= s; k++)
                {
                    int r = s % 2 == 0 ? s - k : k, c = s - r;
                    if (r < 8 && c < 8) order[i++] = r * 8 + c;
                }
            return order;
        }

        // pixels: rows from the bottom, as Unity's textures are.
        internal static byte[] Encode(Color[] pixels, int width, int height, int quality)
        {
            quality = Mathf.Clamp(quality, 1, 100);
            int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
            // Every coefficient is divided by this one step: quality 75 gives scale 50 and q =
            // (16*50+50)/100 = 8, and quality 10 gives scale 500 and q = 80.
            int q = Mathf.Clamp((16 * scale + 50) / 100, 1, 255);
            var ms = new MemoryStream();
            void Marker(int m, byte[] body) { ms.WriteByte(0xFF); ms.WriteByte((byte)m); ms.WriteByte((byte)((body.Length + 2) >> 8)); ms.WriteByte((byte)(body.Length + 2)); ms.Write(body, 0, body.Length); }

            ms.WriteByte(0xFF); ms.WriteByte(0xD8);
            Marker(0xE0, new byte[] { (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
            var dqt = new byte[65];
            for (int i = 1; i < 65; i++) dqt[i] = (byte)q;
            Marker(0xDB, dqt);
            Marker(0xC0, new byte[] { 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3, 1, 0x11, 0, 2, 0x11, 0, 3, 0x11, 0 });
            // DC: categories 0..11, each a 4-bit code. AC: EOB, ZRL and run/size 0..15 x 1..10, each an 8-bit code.
            var acSymbols = new byte[162];
            acSymbols[0] = 0x00; acSymbols[1] = 0xF0;
            for (int run = 0, n = 2; run < 16; run++) for (int size = 1; size <= 10; size++) acSymbols[n++] = (byte)(run << 4 | size);
            var acCode = new int[256];
            for (int i = 0; i < acSymbols.Length; i++) acCode[acSymbols[i]] = i;
            var dht = new MemoryStream();
            dht.WriteByte(0x00); for (int l = 1; l <= 16; l++) dht.WriteByte((byte)(l == 4 ? 12 : 0)); for (int s = 0; s < 12; s++) dht.WriteByte((byte)s);
            dht.WriteByte(0x10); for (int l = 1; l <= 16; l++) dht.WriteByte((byte)(l == 8 ? 162 : 0)); dht.Write(acSymbols, 0, acSymbols.Length);
            Marker(0xC4, dht.ToArray());
            Marker(0xDA, new byte[] { 3, 1, 0x00, 2, 0x00, 3, 0x00, 0, 63, 0 });

            int bitBuffer = 0, bitCount = 0;
            void Bits(int value, int count)
            {
                for (int i = count - 1; i >= 0; i--)
                {
                    bitBuffer = bitBuffer << 1 | (value >> i & 1);
                    if (++bitCount == 8) { ms.WriteByte((byte)bitBuffer); if (bitBuffer == 0xFF) ms.WriteByte(0); bitBuffer = 0; bitCount = 0; }
                }
            }
            int Category(int v) { v = Math.Abs(v); int c = 0; while (v > 0) { c++; v >>= 1; } return c; }
            void Value(int v, int cat) { Bits(v < 0 ? v + (1 << cat) - 1 : v, cat); }

            var prevDc = new int[3];
            var block = new float[64];
            var coef = new int[64];
            for (int by = 0; by < height; by += 8)
                for (int bx = 0; bx < width; bx += 8)
                    for (int comp = 0; comp < 3; comp++)
                    {
                        for (int y = 0; y < 8; y++)
                            for (int x = 0; x < 8; x++)
                            {
                                // Blocks that run past the right or top edge repeat the last
                                // column or row, and py flips the row so that blocks start at the
                                // image's top.
                                int px = Math.Min(bx + x, width - 1), py = height - 1 - Math.Min(by + y, height - 1);
                                var c = pixels[py * width + px];
                                float r = Mathf.Clamp01(c.r) * 255f, g = Mathf.Clamp01(c.g) * 255f, b = Mathf.Clamp01(c.b) * 255f;
                                block[y * 8 + x] = comp == 0 ? 0.299f * r + 0.587f * g + 0.114f * b - 128f
                                    : comp == 1 ? -0.168736f * r - 0.331264f * g + 0.5f * b : 0.5f * r - 0.418688f * g - 0.081312f * b;
                            }
                        for (int v = 0; v < 8; v++)
                            for (int u = 0; u < 8; u++)
                            {
                                double sum = 0;
                                for (int y = 0; y < 8; y++)
                                    for (int x = 0; x < 8; x++)
                                        sum += block[y * 8 + x] * Math.Cos((2 * x + 1) * u * Math.PI / 16) * Math.Cos((2 * y + 1) * v * Math.PI / 16);
                                double cu = u == 0 ? Math.Sqrt(0.5) : 1, cv = v == 0 ? Math.Sqrt(0.5) : 1;
                                coef[v * 8 + u] = (int)Math.Round(0.25 * cu * cv * sum / q);
                            }
                        int dc = coef[0], diff = dc - prevDc[comp], cat = Category(diff);
                        prevDc[comp] = dc;
                        Bits(cat, 4);
                        Value(diff, cat);
                        int zeros = 0;
                        for (int k = 1; k < 64; k++)
                        {
                            int a = coef[zigzag[k]];
                            if (a == 0) { zeros++; continue; }
                            while (zeros >= 16) { Bits(acCode[0xF0], 8); zeros -= 16; }
                            int size = Category(a);
                            Bits(acCode[zeros << 4 | size], 8);
                            Value(a, size);
                            zeros = 0;
                        }
                        if (zeros > 0) Bits(acCode[0x00], 8);
                    }
            if (bitCount > 0) Bits(0x7F, 8 - bitCount);
            ms.WriteByte(0xFF); ms.WriteByte(0xD9);
            return ms.ToArray();
        }
    }
}
