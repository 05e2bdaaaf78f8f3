/*
 * Holds one text string per gamepad button (A, B, X, Y, Start, Back) in public fields that callers
 * set and read directly, with no behaviour beyond construction.
 */
using System;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace PlatformUtil
{
    public class ButtonOverlayData
    {
        public string StrButtonA;
        public string StrButtonB;
        public string StrButtonX;
        public string StrButtonY;
        public string StrButtonStart;
        public string StrButtonBack;

        /// <summary>
        /// Starts every field at String.Empty, so a field that is never assigned reads as an empty
        /// string, not null.
        /// </summary>
        public ButtonOverlayData()
        {
            StrButtonA = String.Empty;
            StrButtonB = String.Empty;
            StrButtonX = String.Empty;
            StrButtonY = String.Empty;
            StrButtonStart = String.Empty;
            StrButtonBack = String.Empty;
        }
    }
}
