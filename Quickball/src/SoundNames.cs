/*
 * Maps the identifiers the game code uses to the sound asset names passed to sound calls such as
 * playAmbientSound. Ball, for example, plays BALL_HIT_2 on landing, BALL_NET_2 on a goal and
 * BALL_HIT_POST_1 on a post hit. Because these are constants, their values are compiled into each
 * call site.
 */
namespace Quickball {
    public static class SoundNames {
        /// <summary>
        /// The value differs from the identifier here, so lookups use the value, not the name.
        /// </summary>
        public const string CATCH = "CATCH_2";
        public const string WHISTLE = "SINGLE_WHISTLE";
        public const string FALL_1 = "BODY_FALL_DIRT_1";
        public const string FALL_2 = "BODY_FALL_DIRT_2";
        public const string BODY_IMPACT_1 = "BODY_IMPACT_1";
        public const string BALL_NET_1 = "BALL_NET_1";
        public const string BALL_NET_2 = "BALL_NET_2";
        public const string BALL_HIT_1 = "BALL_HIT_1";
        public const string BALL_HIT_2 = "BALL_HIT_2";
        public const string BALL_HIT_3 = "BALL_HIT_3";
        public const string BALL_HIT_4 = "BALL_HIT_4";
        public const string BALL_HIT_POST_1 = "BALL_HIT_POST_1";
        public const string HIT_1 = "HIT_1";
        public const string HIT_2 = "HIT_2";
        public const string HIT_3 = "HIT_3";
        public const string HIT_4 = "HIT_4";
        public const string BUZZ = "BUZZ";
        public const string TWO_BUZZ = "TWO_BUZZ";
        public const string HORN = "HORN";
        public const string HORN_1 = "HORN_1";
        public const string HORN_2 = "HORN_2";
        public const string LOW_BEEP_1 = "LOW_BEEP_1";
        public const string LOW_BEEP_2 = "LOW_BEEP_2";
        public const string LOW_BEEP_3 = "LOW_BEEP_3";
        public const string TWO_TONES_1 = "TWO_TONES_1";
        public const string TWO_TONES_2 = "TWO_TONES_2";
        public const string TWO_TONES_3 = "TWO_TONES_3";
        public const string TWO_TONES_4 = "TWO_TONES_4";
        public const string TWO_TONES_5 = "TWO_TONES_5";
        public const string TWO_TONES_6 = "TWO_TONES_6";
        public const string FUNNY_BEEP = "FUNNY_BEEP";
        public const string THUMP_1 = "THUMP_1";
        public const string SLAP_1 = "SLAP_1";
        public const string CROWD_AMBIENT_2 = "CROWD_AMBIENT_2";
        public const string CROWD_CHEER_1 = "CROWD_CHEER_1";
        /// <summary>
        /// GUITAR_RIFF refers to an asset whose name does not match the identifier. Renaming the
        /// asset means changing this value.
        /// </summary>
        public const string GUITAR_RIFF = "GUITAR_NOTE_FADE";
        /// <summary>
        /// Unlike the other values, BG_MUSIC's value is lowercase, so its lookup depends on that
        /// exact spelling.
        /// </summary>
        public const string BG_MUSIC = "bg_music";
    }
}
