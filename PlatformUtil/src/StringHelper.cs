/*
 * Small XNA text helpers: a null-or-empty check, a two-pass shadowed draw, and fixed-width int
 * formatting built one digit at a time.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PlatformUtil
{
    public static class StringHelper
    {

        private static readonly Vector2 SHADOW_OFFSET = new Vector2(2, 2);
        private static readonly Color SHADOW_COLOR = Color.Black;

        public static bool isEmpty(string str)
        {
            return str == null || str.Length == 0;
        }

        public static void drawShadowedString(string str, SpriteBatch spriteBatch, SpriteFont font, Vector2 position, Color color)
        {
            // The black copy is drawn first, two pixels down and right, so the colored text drawn
            // second sits on top.
            spriteBatch.DrawString(font, str, position + SHADOW_OFFSET, SHADOW_COLOR);
            spriteBatch.DrawString(font, str, position, color);
        }

        public static string getFormattedInt(int number, int places, bool spacePad)
        {
            char[] output = new char[places];
            int index = 0;
            bool highestDigitFound = false;

            for (int i = places; i > 0; i--)
            {
                int currPlaceValue = (int)Math.Pow(10, i);
                // Picks the digit for place i: for 42 with places 3, i=3 gives (42%1000)/100=0,
                // i=2 gives 4 and i=1 gives 2, so the result is "042", or " 42" with space
                // padding.
                int digit = (number % currPlaceValue) / (currPlaceValue / 10);
                if (spacePad && (!highestDigitFound) && (digit == 0))
                {
                    output[index++] = ' ';
                }
                else
                {
                    if (digit > 0)
                    {
                        highestDigitFound = true;
                    }
                    output[index++] = (char)('0' + digit);
                }
            }
            if (number == 0)
            {
                if (spacePad)
                {
                    // With space padding, zero turns every place into a space, so the last place
                    // is reset to '0': 0 with places 3 gives "  0".
                    output[index - 1] = '0';
                }
            }
            return new String(output);
        }

        

    }

}
