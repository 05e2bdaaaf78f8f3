/*
 * Converts between the PlayerIndex enumeration and zero-based integers using two switch-based
 * methods that invert each other for players One to Four.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;

namespace PlatformUtil
{
    public static class PlayerHelper
    {

        /** Convert from a PlayerIndex enumeration to its corresponding int value. **/
        public static int getIntForPlayerIndex(PlayerIndex index)
        {
            switch (index)
            {
                case PlayerIndex.One:
                    return 0;
                case PlayerIndex.Two:
                    return 1;
                case PlayerIndex.Three:
                    return 2;
                case PlayerIndex.Four:
                    return 3;
                // Any unlisted enum value falls back to 0, the same as PlayerIndex.One, so callers
                // cannot tell it from the first player.
                default:
                    return 0;
            }
        }

        /** Convert from an int value to its corresponding PlayerIndex enumeration. **/
        public static PlayerIndex getPlayerIndexForInt(int i)
        {
            switch (i)
            {
                case 0:
                    return PlayerIndex.One;
                case 1:
                    return PlayerIndex.Two;
                case 2:
                    return PlayerIndex.Three;
                case 3:
                    return PlayerIndex.Four;
                // Integers outside 0 to 3, including negatives, map to PlayerIndex.One instead of
                // throwing.
                default:
                    return PlayerIndex.One;
            }
        }

    }
}
