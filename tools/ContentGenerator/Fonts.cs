/*
 * Rasterises each printable ASCII character of a TrueType file with StbTrueTypeSharp, packs the
 * glyph bitmaps left to right into rows of a fixed-width atlas, and saves the atlas with per-glyph
 * rectangles, cropping and kerning as an XNB SpriteFont through Xnb.Save. Write calls Save once
 * per asset, and each call reads and measures the font file again. The lists built in Save's
 * single loop stay index-aligned with the characters FirstChar..LastChar, which is the order the
 * reader pairs them in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using StbTrueTypeSharp;

namespace ContentGenerator
{
    /// <summary>
    /// SpriteFonts rasterised from DejaVu Sans: characters 32..126, '?' as the default character.
    /// Each glyph is stored as its tight bitmap: Kerning is (left bearing, bitmap width, right
    /// bearing), so the three add up to the advance; Cropping places the bitmap below the line top.
    /// The atlas is white with premultiplied alpha.
    /// </summary>
    public static class Fonts
    {
        const string Regular = "DejaVuSans.ttf";
        const string Bold = "DejaVuSans-Bold.ttf";
        const char FirstChar = ' ';
        const char LastChar = '~';
        const char DefaultChar = '?';
        const int Padding = 1;

        /// <summary>
        /// The type ids written in Save's payload are one-based positions in this list (1
        /// SpriteFontReader, 2 Texture2DReader, 3 List&lt;Rectangle&gt;, 5 List&lt;char&gt;, 7
        /// List&lt;Vector3&gt;), so reordering or inserting entries shifts every id.
        /// </summary>
        static readonly string[] Readers =
        {
            "Microsoft.Xna.Framework.Content.SpriteFontReader, MonoGame.Framework",
            Xnb.Texture2DReader,
            "Microsoft.Xna.Framework.Content.ListReader`1[[Microsoft.Xna.Framework.Rectangle, MonoGame.Framework]], MonoGame.Framework",
            "Microsoft.Xna.Framework.Content.RectangleReader, MonoGame.Framework",
            "Microsoft.Xna.Framework.Content.ListReader`1[[System.Char, mscorlib]], MonoGame.Framework",
            "Microsoft.Xna.Framework.Content.CharReader, MonoGame.Framework",
            "Microsoft.Xna.Framework.Content.ListReader`1[[Microsoft.Xna.Framework.Vector3, MonoGame.Framework]], MonoGame.Framework",
            "Microsoft.Xna.Framework.Content.Vector3Reader, MonoGame.Framework",
        };

        /// <summary>
        /// Sizes are the em size in pixels, for the game's 1920x1080 layout.
        /// </summary>
        public static void Write(string contentDir, string fontDir)
        {
            Save(contentDir, "Tahoma", fontDir, Regular, 26);
            Save(contentDir, "Font", fontDir, Regular, 22);
            Save(contentDir, "Huge", fontDir, Bold, 96);
            Save(contentDir, "Lettering", fontDir, Bold, 64);
            Save(contentDir, "Scoreboard", fontDir, Bold, 24);
            Save(contentDir, "Zyphyte", fontDir, Regular, 52);
            Save(contentDir, "ZyphyteSmall", fontDir, Regular, 34);
            Save(contentDir, "ZyphyteTiny", fontDir, Regular, 22);
            Save(contentDir, "ZyphyteSuperTiny", fontDir, Regular, 17);
            Save(contentDir, "menufont", fontDir, Regular, 44);
            Save(contentDir, "menufontSmall", fontDir, Regular, 30);
            Save(contentDir, "menufontTitle", fontDir, Bold, 64);
        }

        static unsafe void Save(string contentDir, string assetName, string fontDir, string fontFile, int pixelSize)
        {
            StbTrueType.stbtt_fontinfo font = StbTrueType.CreateFont(File.ReadAllBytes(Path.Combine(fontDir, fontFile)), 0);
            float scale = StbTrueType.stbtt_ScaleForMappingEmToPixels(font, pixelSize);
            int ascent, descent, lineGap;
            StbTrueType.stbtt_GetFontVMetrics(font, &ascent, &descent, &lineGap);
            // stbtt gives descent as a negative number, so ascent - descent + lineGap is the full
            // line height; baseline is the distance from the line top down to the baseline.
            int baseline = (int)Math.Round(ascent * scale);
            int lineSpacing = (int)Math.Round((ascent - descent + lineGap) * scale);

            int count = LastChar - FirstChar + 1;
            // Under 48 px the atlas is 512 wide, otherwise 1024; its height is set later by how
            // many rows the glyphs fill.
            int atlasWidth = pixelSize < 48 ? 512 : 1024;
            List<byte[]> bitmaps = new List<byte[]>();
            List<int[]> glyphs = new List<int[]>();          // x, y, width, height in the atlas
            List<int[]> cropping = new List<int[]>();
            List<float[]> kerning = new List<float[]>();
            int penX = Padding, penY = Padding, rowHeight = 0;

            for (int c = FirstChar; c <= LastChar; c++)
            {
                int advance, leftBearing, x0, y0, x1, y1;
                StbTrueType.stbtt_GetCodepointHMetrics(font, c, &advance, &leftBearing);
                StbTrueType.stbtt_GetCodepointBitmapBox(font, c, scale, scale, &x0, &y0, &x1, &y1);
                int width = x1 - x0;
                int height = y1 - y0;

                // Keeps at least one byte so blank glyphs still have a bitmap; the copy loop reads
                // none of it because their width and height end up 0.
                byte[] bitmap = new byte[Math.Max(width * height, 1)];
                if (width > 0 && height > 0)
                {
                    fixed (byte* output = bitmap)
                    {
                        StbTrueType.stbtt_MakeCodepointBitmap(font, output, width, height, width, scale, scale, c);
                    }
                }
                else
                {
                    // A blank glyph such as space gets a zero-size rectangle; y0 = -baseline makes
                    // its cropping Y come out 0, and x0 = 0 puts the whole advance into the right
                    // bearing.
                    width = 0;
                    height = 0;
                    x0 = 0;
                    y0 = -baseline;
                }

                // Wraps to a new row below the tallest glyph of the current row when this glyph
                // plus its padding would cross the edge; with width 512, penX 500 and a 12-wide
                // glyph, 500 + 12 + 1 = 513 wraps.
                if (penX + width + Padding > atlasWidth)
                {
                    penX = Padding;
                    penY += rowHeight + Padding;
                    rowHeight = 0;
                }
                bitmaps.Add(bitmap);
                glyphs.Add(new[] { penX, penY, width, height });
                // y0 is negative above the baseline, so baseline + y0 is the bitmap's top measured
                // from the line top; baseline 21 with y0 -16 gives 5.
                cropping.Add(new[] { 0, baseline + y0, width, height });
                // The right bearing is whatever remains of the scaled advance: advance*scale 12.5,
                // x0 1 and width 10 give 1.5, so the three parts add back to 12.5.
                kerning.Add(new[] { (float)x0, (float)width, advance * scale - x0 - width });
                penX += width + Padding;
                rowHeight = Math.Max(rowHeight, height);
            }

            // Includes the last, still open row and its bottom padding.
            int atlasHeight = penY + rowHeight + Padding;
            byte[] rgba = new byte[atlasWidth * atlasHeight * 4];
            for (int i = 0; i < count; i++)
            {
                int[] g = glyphs[i];
                for (int y = 0; y < g[3]; y++)
                {
                    for (int x = 0; x < g[2]; x++)
                    {
                        byte alpha = bitmaps[i][y * g[2] + x];
                        int p = ((g[1] + y) * atlasWidth + g[0] + x) * 4;
                        // White with premultiplied alpha means every channel equals the coverage
                        // value.
                        rgba[p] = rgba[p + 1] = rgba[p + 2] = rgba[p + 3] = alpha;
                    }
                }
            }

            // Fields follow SpriteFontReader's order: texture, glyph rectangles, cropping,
            // characters, line spacing, spacing, kerning, then the default character.
            Xnb.Save(contentDir, assetName, Readers, 0, w =>
            {
                w.Write7BitEncodedInt(1);                    // SpriteFontReader
                w.Write7BitEncodedInt(2);                    // Texture2DReader
                Xnb.WriteTextureData(w, atlasWidth, atlasHeight, rgba);
                WriteRectangles(w, glyphs);
                WriteRectangles(w, cropping);
                w.Write7BitEncodedInt(5);                    // List<char>
                // The same count heads the characters and the kerning list, and both follow the
                // loop's character order.
                w.Write(count);
                for (int c = FirstChar; c <= LastChar; c++)
                {
                    w.Write((char)c);
                }
                w.Write(lineSpacing);
                w.Write(0f);                                 // spacing
                w.Write7BitEncodedInt(7);                    // List<Vector3>
                w.Write(count);
                foreach (float[] k in kerning)
                {
                    w.Write(k[0]);
                    w.Write(k[1]);
                    w.Write(k[2]);
                }
                // True marks that a default character follows.
                w.Write(true);
                w.Write(DefaultChar);
            });
        }

        /// <summary>
        /// Writes the List&lt;Rectangle&gt; reader id, the count, then X, Y, width and height of
        /// each entry.
        /// </summary>
        static void WriteRectangles(BinaryWriter w, List<int[]> rectangles)
        {
            w.Write7BitEncodedInt(3);                        // List<Rectangle>
            w.Write(rectangles.Count);
            foreach (int[] r in rectangles)
            {
                w.Write(r[0]);
                w.Write(r[1]);
                w.Write(r[2]);
                w.Write(r[3]);
            }
        }
    }
}
