/*
 * Maps each animation name constant to its length through one lazily created shared instance. The
 * private constructor fills the table, getInstance creates it on first use, and getAnimLength
 * looks up a length by name, returning -1 for names it does not know.
 */
using System;
using System.Collections.Generic;

namespace Quickball.FieldObjects.PlayerObjects
{
    public class AnimationDictionary
    {
        /// <summary>
        /// Stays null until the first getInstance call creates the table.
        /// </summary>
        private static AnimationDictionary _instance;
        /// <summary>
        /// Keyed by the ANIM_ string values below; the values are the lengths looked up by
        /// getAnimLength.
        /// </summary>
        private Dictionary<string, int> _animLengthDict;

        /// <summary>
        /// These string values are the dictionary keys, so callers should pass the constants rather
        /// than literal strings.
        /// </summary>
        public const string ANIM_RUN = "run";
        public const string ANIM_JOG = "jog";
        public const string ANIM_IDLE = "idle";
        public const string ANIM_CUT_LEFT = "cut_left";
        public const string ANIM_CUT_RIGHT = "cut_right";
        public const string ANIM_PICKUP = "pickup";
        public const string ANIM_QUICK_THROW = "quick_throw";
        public const string ANIM_SHOOT = "shoot";
        public const string ANIM_SHOOT_FINAL = "shoot_final";
        public const string ANIM_IDLE_CATCH = "idle_catch";
        public const string ANIM_RUN_CATCH_RIGHT = "run_catch_right";
        public const string ANIM_RUN_CATCH_LEFT = "run_catch_left";
        public const string ANIM_HIT_RIGHT = "hit_right";
        public const string ANIM_HIT_LEFT = "hit_left";
        public const string ANIM_STUMBLE = "stumble";
        public const string ANIM_FALL_BACK = "fall_back";
        public const string ANIM_FALL_FORWARD = "fall_forward";
        public const string ANIM_STANDING_JUMP = "standing_jump";
        public const string ANIM_STANDING_JUMP_LAND = "standing_jump_land";
        public const string ANIM_GOALIE_READY = "goalie_ready";
        public const string ANIM_GOALIE_SHUFFLE_LEFT = "goalie_shuffle_left";
        public const string ANIM_GOALIE_SHUFFLE_RIGHT = "goalie_shuffle_right";
        public const string ANIM_GOALIE_SAVE_HL = "goalie_save_hl";
        public const string ANIM_GOALIE_SAVE_HR = "goalie_save_hr";
        public const string ANIM_GOALIE_SAVE_LL = "goalie_save_ll";
        public const string ANIM_GOALIE_SAVE_LR = "goalie_save_lr";
        public const string ANIM_GOALIE_SAVE_5H = "goalie_save_5h";
        public const string ANIM_IDLE_HANDOFF = "idle_handoff";
        public const string ANIM_RUN_HANDOFF = "run_handoff";
        public const string ANIM_RUN_SHOOT = "run_shoot";

        private AnimationDictionary()
        {
            _animLengthDict = new Dictionary<string, int>(29);
            // Dictionary.Add throws on a duplicate key, so every constant must have a distinct
            // value and be added only once.
            _animLengthDict.Add(ANIM_RUN, 16);
            _animLengthDict.Add(ANIM_JOG, 32);
            _animLengthDict.Add(ANIM_IDLE, 24);
            _animLengthDict.Add(ANIM_CUT_LEFT, 16);
            _animLengthDict.Add(ANIM_CUT_RIGHT, 16);
            _animLengthDict.Add(ANIM_PICKUP, 16);
            _animLengthDict.Add(ANIM_QUICK_THROW, 8);
            _animLengthDict.Add(ANIM_SHOOT, 9);
            _animLengthDict.Add(ANIM_SHOOT_FINAL, 14);
            _animLengthDict.Add(ANIM_IDLE_CATCH, 12);
            _animLengthDict.Add(ANIM_RUN_CATCH_RIGHT, 16);
            _animLengthDict.Add(ANIM_RUN_CATCH_LEFT, 16);
            _animLengthDict.Add(ANIM_HIT_RIGHT, 12);
            _animLengthDict.Add(ANIM_HIT_LEFT, 12);
            _animLengthDict.Add(ANIM_STUMBLE, 16);
            _animLengthDict.Add(ANIM_FALL_BACK, 40);
            _animLengthDict.Add(ANIM_FALL_FORWARD, 40);
            _animLengthDict.Add(ANIM_STANDING_JUMP, 10);
            _animLengthDict.Add(ANIM_STANDING_JUMP_LAND, 8);
            _animLengthDict.Add(ANIM_GOALIE_READY, 24);
            _animLengthDict.Add(ANIM_GOALIE_SHUFFLE_LEFT, 16);
            _animLengthDict.Add(ANIM_GOALIE_SHUFFLE_RIGHT, 16);
            _animLengthDict.Add(ANIM_GOALIE_SAVE_HL, 20);
            _animLengthDict.Add(ANIM_GOALIE_SAVE_HR, 20);
            _animLengthDict.Add(ANIM_GOALIE_SAVE_LL, 20);
            _animLengthDict.Add(ANIM_GOALIE_SAVE_LR, 20);
            _animLengthDict.Add(ANIM_GOALIE_SAVE_5H, 20);
            _animLengthDict.Add(ANIM_IDLE_HANDOFF, 12);
            _animLengthDict.Add(ANIM_RUN_HANDOFF, 16);
            _animLengthDict.Add(ANIM_RUN_SHOOT, 16);
        }

        /// <summary>
        /// Returns the dictionary instance.
        /// </summary>
        public static AnimationDictionary getInstance()
        {
            // The first call builds and fills the table; every later call returns that same
            // object.
            if (_instance == null)
            {
                _instance = new AnimationDictionary();
            }
            return _instance;
        }

        /// <summary>
        /// Returns the length of the animation.
        /// </summary>
        public int getAnimLength(String strAnimName)
        {
            int theAnimLength;

            // TryGetValue avoids an exception for unknown names; a null name still throws
            // ArgumentNullException, as Dictionary does for null keys.
            if (_animLengthDict.TryGetValue(strAnimName, out theAnimLength))
                return theAnimLength;
            // -1 means the name is not in the table, so callers must check for it before using the
            // result as a length.
            return -1;
        }
    }
}
