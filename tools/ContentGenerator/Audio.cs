using System;
using System.IO;
using System.Text;

namespace ContentGenerator
{
    /// <summary>
    /// Writes the three XACT files the game loads (global settings, sound bank, in-memory wave bank),
    /// laid out as MonoGame's AudioEngine, SoundBank and WaveBank read them. Every cue the game plays
    /// is the same short silent wave. The public cue-instance variable "Volume" (0..1) drives a
    /// volume RPC curve, so the value the game sets really scales the sound.
    /// </summary>
    public static class Audio
    {
        /// <summary>
        /// Every cue name the game plays: the values in SoundNames.cs, which also cover every literal
        /// passed to GetCue, playAmbientSound and setSoundNames.
        /// </summary>
        static readonly string[] CueNames =
        {
            "CATCH_2", "SINGLE_WHISTLE", "BODY_FALL_DIRT_1", "BODY_FALL_DIRT_2", "BODY_IMPACT_1",
            "BALL_NET_1", "BALL_NET_2", "BALL_HIT_1", "BALL_HIT_2", "BALL_HIT_3", "BALL_HIT_4",
            "BALL_HIT_POST_1", "HIT_1", "HIT_2", "HIT_3", "HIT_4", "BUZZ", "TWO_BUZZ", "HORN", "HORN_1",
            "HORN_2", "LOW_BEEP_1", "LOW_BEEP_2", "LOW_BEEP_3", "TWO_TONES_1", "TWO_TONES_2",
            "TWO_TONES_3", "TWO_TONES_4", "TWO_TONES_5", "TWO_TONES_6", "FUNNY_BEEP", "THUMP_1",
            "SLAP_1", "CROWD_AMBIENT_2", "CROWD_CHEER_1", "GUITAR_NOTE_FADE", "bg_music",
        };

        /// <summary>
        /// Cues that play until the game stops them (menu music, crowd during a match).
        /// </summary>
        static readonly string[] LoopedCueNames = { "bg_music", "CROWD_AMBIENT_2" };

        const string SoundBankName = "Sound Bank";
        const string WaveBankName = "Wave Bank";
        const int SampleRate = 22050;
        const int SampleCount = 2205;           // 0.1 s, mono, 16-bit
        const byte ZeroDecibels = 180;          // XACT's volume byte for 0 dB (gain 1)
        const byte LoopForever = 255;

        public static void Write(string contentDir)
        {
            string dir = Path.Combine(contentDir, "audio");
            Directory.CreateDirectory(dir);
            uint volumeCurveOffset;
            File.WriteAllBytes(Path.Combine(dir, "QuickballAudio.xgs"), GlobalSettings(out volumeCurveOffset));
            File.WriteAllBytes(Path.Combine(dir, "Sound Bank.xsb"), SoundBank(volumeCurveOffset));
            File.WriteAllBytes(Path.Combine(dir, "Wave Bank.xwb"), WaveBank());
        }

        /// <summary>
        /// One category, the cue variable "Volume" and the RPC curve mapping it to the sound's volume.
        /// </summary>
        static byte[] GlobalSettings(out uint volumeCurveOffset)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            w.Write(Encoding.ASCII.GetBytes("XGSF"));
            w.Write((ushort)0);     // tool version
            w.Write((ushort)42);    // format version
            w.Write((ushort)0);     // crc (not checked)
            w.Write(0UL);           // last modified: zero, so every run writes the same bytes
            w.Write((byte)1);       // platform
            w.Write((ushort)1);     // categories
            w.Write((ushort)1);     // variables
            w.Write((ushort)0);
            w.Write((ushort)0);
            w.Write((ushort)1);     // RPC curves
            w.Write((ushort)0);     // DSP presets
            w.Write((ushort)0);     // DSP parameters
            // Offsets: categories, variables, ?, category name index, ?, variable name index,
            // category names, variable names, RPC curves, DSP presets, DSP parameters.
            long table = stream.Position;
            w.Write(new byte[11 * 4]);

            PatchOffset(w, table, 0);
            w.Write((byte)255);     // max instances: no limit
            w.Write((ushort)0);     // fade in, ms
            w.Write((ushort)0);     // fade out, ms
            w.Write((byte)0);       // crossfade type, instance behaviour
            w.Write((ushort)0xFFFF); // parent: none
            w.Write(ZeroDecibels);
            w.Write((byte)2);       // public

            PatchOffset(w, table, 1);
            w.Write((byte)(1 | 4)); // public, cue instance (not global)
            w.Write(1f);            // initial
            w.Write(0f);            // min
            w.Write(1f);            // max

            PatchOffset(w, table, 6);
            w.Write(Encoding.ASCII.GetBytes("Default\0"));
            PatchOffset(w, table, 7);
            w.Write(Encoding.ASCII.GetBytes("Volume\0"));

            // Volume 0..1 to decibels (hundredths), 20 log10(v): exact at 0 and at 1, 1/2, 1/4, ...
            // 1/1024; MonoGame interpolates linearly in decibels between the points. The 11 taken off
            // cancels the three 0 dB volume bytes (category, sound, clip), each read as +0.035 dB.
            PatchOffset(w, table, 8);
            volumeCurveOffset = (uint)stream.Position;
            w.Write((ushort)0);     // variable 0, Volume
            w.Write((byte)12);      // points
            w.Write((ushort)0);     // parameter: volume
            WriteCurvePoint(w, 0f, -9600f);
            for (int i = 10; i >= 0; i--)
            {
                double v = Math.Pow(2, -i);
                WriteCurvePoint(w, (float)v, (float)Math.Round(2000 * Math.Log10(v)) - 11);
            }
            return stream.ToArray();
        }

        static void WriteCurvePoint(BinaryWriter w, float position, float value)
        {
            w.Write(position);
            w.Write(value);
            w.Write((byte)0);       // linear
        }

        /// <summary>
        /// One simple cue per name, each pointing at one of two sounds (played once, or looped) that
        /// play wave 0 of the wave bank.
        /// </summary>
        static byte[] SoundBank(uint volumeCurveOffset)
        {
            byte[] cueNames = Encoding.ASCII.GetBytes(string.Join("\0", CueNames) + "\0");

            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            w.Write(Encoding.ASCII.GetBytes("SDBK"));
            w.Write((ushort)0);     // tool version
            w.Write((ushort)43);    // format version
            w.Write((ushort)0);     // crc (not checked)
            w.Write(0UL);           // last modified
            w.Write((byte)1);       // platform
            w.Write((ushort)CueNames.Length); // simple cues
            w.Write((ushort)0);     // complex cues
            w.Write((ushort)0);
            w.Write((ushort)CueNames.Length); // all cues
            w.Write((byte)1);       // wave banks
            w.Write((ushort)2);     // sounds
            w.Write((ushort)cueNames.Length);
            w.Write((ushort)0);
            // Offsets: simple cues, complex cues, cue names, ?, variation tables, ?, wave bank
            // names, cue name hash table, cue name hash values, sounds. Unused ones stay -1.
            long table = stream.Position;
            for (int i = 0; i < 10; i++)
            {
                w.Write(uint.MaxValue);
            }
            w.Write(FixedName(SoundBankName));

            PatchOffset(w, table, 6);
            w.Write(FixedName(WaveBankName));
            PatchOffset(w, table, 2);
            w.Write(cueNames);

            PatchOffset(w, table, 9);
            uint onceSound = WriteSound(w, volumeCurveOffset, 0);
            uint loopedSound = WriteSound(w, volumeCurveOffset, LoopForever);

            PatchOffset(w, table, 0);
            foreach (string name in CueNames)
            {
                w.Write((byte)4);   // flags
                w.Write(Array.IndexOf(LoopedCueNames, name) >= 0 ? loopedSound : onceSound);
            }
            return stream.ToArray();
        }

        /// <summary>
        /// A complex sound (one clip with one play-wave event) that uses the Volume curve.
        /// </summary>
        static uint WriteSound(BinaryWriter w, uint volumeCurveOffset, byte loopCount)
        {
            uint at = (uint)w.BaseStream.Position;
            w.Write((byte)(1 | 2)); // complex, has RPC curves
            w.Write((ushort)0);     // category 0
            w.Write(ZeroDecibels);
            w.Write((short)0);      // pitch
            w.Write((byte)0);       // priority
            w.Write((ushort)0);
            w.Write((byte)1);       // clips
            w.Write((ushort)7);     // RPC block length: this, count, one offset
            w.Write((byte)1);
            w.Write(volumeCurveOffset);

            w.Write(ZeroDecibels);  // clip volume
            w.Write((uint)w.BaseStream.Position + 8); // its events follow this clip
            w.Write((ushort)0);     // filter off
            w.Write((ushort)0);     // filter frequency

            w.Write((byte)1);       // events
            w.Write(1u);            // event type 1 (play wave) at time 0
            w.Write((ushort)0);     // random offset
            w.Write((byte)0);
            w.Write((byte)0);
            w.Write((ushort)0);     // track 0
            w.Write((byte)0);       // wave bank 0
            w.Write(loopCount);
            w.Write((ushort)0);     // pan angle
            w.Write((ushort)0);     // pan arc
            return at;
        }

        /// <summary>
        /// An in-memory wave bank holding one wave: 0.1 s of mono 16-bit PCM silence.
        /// </summary>
        static byte[] WaveBank()
        {
            int dataLength = SampleCount * 2;
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            w.Write(Encoding.ASCII.GetBytes("WBND"));
            w.Write(46);            // version
            w.Write(44);            // header version
            // Segments (offset, length): bank data, entry metadata, seek tables, entry names, wave data.
            long table = stream.Position;
            w.Write(new byte[5 * 8]);

            PatchSegment(w, table, 0, 96);
            w.Write(0);             // flags: in-memory, no names
            w.Write(1);             // entries
            w.Write(FixedName(WaveBankName));
            w.Write(24);            // metadata size per entry
            w.Write(0);             // name size per entry
            w.Write(4);             // alignment
            w.Write(0);             // compact format (unused)
            w.Write(0UL);           // build time

            PatchSegment(w, table, 1, 24);
            w.Write(SampleCount << 4); // duration in samples, flags 0
            w.Write(1u << 2 | (uint)SampleRate << 5 | 2u << 23 | 1u << 31); // PCM, 1 channel, rate, block align 2, 16-bit
            w.Write(0);             // data offset
            w.Write(dataLength);
            w.Write(0);             // loop start
            w.Write(0);             // loop length

            PatchSegment(w, table, 2, 0);
            PatchSegment(w, table, 4, dataLength);
            w.Write(new byte[dataLength]);
            return stream.ToArray();
        }

        static byte[] FixedName(string name)
        {
            byte[] bytes = new byte[64];
            Encoding.ASCII.GetBytes(name, 0, name.Length, bytes, 0);
            return bytes;
        }

        /// <summary>
        /// Stores the current position as entry <paramref name="index"/> of the offset table at
        /// <paramref name="table"/>.
        /// </summary>
        static void PatchOffset(BinaryWriter w, long table, int index)
        {
            long position = w.BaseStream.Position;
            w.BaseStream.Position = table + index * 4;
            w.Write((uint)position);
            w.BaseStream.Position = position;
        }

        static void PatchSegment(BinaryWriter w, long table, int index, int length)
        {
            long position = w.BaseStream.Position;
            w.BaseStream.Position = table + index * 8;
            w.Write((int)position);
            w.Write(length);
            w.BaseStream.Position = position;
        }
    }
}
