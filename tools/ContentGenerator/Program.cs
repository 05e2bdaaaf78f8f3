using System;
using System.IO;

namespace ContentGenerator
{
    /// <summary>
    /// Writes the game's built content: placeholder textures, SpriteFonts rasterised from DejaVu Sans
    /// (Debian's fonts-dejavu-core), placeholder models and the XACT audio files. Same bytes on every
    /// run. Usage, from the repository root:
    ///
    ///   dotnet run --project tools/ContentGenerator -- Quickball/Content Quickball/Data [fontDir]
    ///
    /// fontDir holds DejaVuSans.ttf and DejaVuSans-Bold.ttf (default: Debian's
    /// /usr/share/fonts/truetype/dejavu). The Data folder gives the team abbreviations (team.txt).
    /// </summary>
    public static class Program
    {
        const string DefaultFontDir = "/usr/share/fonts/truetype/dejavu";

        public static int Main(string[] args)
        {
            if (args.Length < 2 || args.Length > 3)
            {
                Console.Error.WriteLine("usage: ContentGenerator <contentDir> <dataDir> [fontDir]");
                return 2;
            }
            string contentDir = args[0];
            string dataDir = args[1];
            string fontDir = args.Length > 2 ? args[2] : DefaultFontDir;

            Directory.CreateDirectory(contentDir);
            Textures.Write(contentDir, dataDir);
            Fonts.Write(contentDir, fontDir);
            Models.Write(contentDir);
            Audio.Write(contentDir);
            Console.WriteLine("Content written to " + contentDir);
            return 0;
        }
    }
}
