using System;
using System.IO;

namespace ContentGenerator
{
    /// <summary>
    /// Writes .xnb files in the form MonoGame 3.8's ContentManager reads: uncompressed, platform 'd'
    /// (DesktopGL), format version 5. The body is the list of type readers, the shared resource count,
    /// the primary object and then the shared resources.
    /// </summary>
    public static class Xnb
    {
        public const string Texture2DReader = "Microsoft.Xna.Framework.Content.Texture2DReader, MonoGame.Framework";

        // SurfaceFormat.Color
        const int SurfaceFormatColor = 0;

        /// <summary>
        /// Saves contentDir/assetName.xnb. writeBody writes the primary object (starting with its
        /// 1-based type reader index) and then the shared resources.
        /// </summary>
        public static void Save(string contentDir, string assetName, string[] readers, int sharedResourceCount,
            Action<BinaryWriter> writeBody)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            w.Write7BitEncodedInt(readers.Length);
            foreach (string reader in readers)
            {
                w.Write(reader);
                w.Write(0);             // reader version
            }
            w.Write7BitEncodedInt(sharedResourceCount);
            writeBody(w);
            w.Flush();

            string path = Path.Combine(contentDir, assetName + ".xnb");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (BinaryWriter file = new BinaryWriter(File.Create(path)))
            {
                file.Write(new byte[] { (byte)'X', (byte)'N', (byte)'B', (byte)'d', 5, 0 });
                file.Write((int)(10 + body.Length));
                file.Write(body.ToArray());
            }
        }

        /// <summary>
        /// The data Texture2DReader reads: one mip level of premultiplied RGBA bytes.
        /// </summary>
        public static void WriteTextureData(BinaryWriter w, int width, int height, byte[] rgba)
        {
            w.Write(SurfaceFormatColor);
            w.Write(width);
            w.Write(height);
            w.Write(1);                 // level count
            w.Write(rgba.Length);
            w.Write(rgba);
        }

        /// <summary>
        /// A texture of one colour (premultiplied RGBA).
        /// </summary>
        public static void SaveTexture(string contentDir, string assetName, int width, int height, byte r, byte g, byte b, byte a)
        {
            byte[] rgba = new byte[width * height * 4];
            for (int i = 0; i < rgba.Length; i += 4)
            {
                rgba[i] = r;
                rgba[i + 1] = g;
                rgba[i + 2] = b;
                rgba[i + 3] = a;
            }
            Save(contentDir, assetName, new[] { Texture2DReader }, 0, w =>
            {
                w.Write7BitEncodedInt(1);
                WriteTextureData(w, width, height, rgba);
            });
        }
    }
}
