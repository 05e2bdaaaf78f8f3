/*
 * Word-wraps a block of text to the width of the control's rectangle and draws it line by line,
 * with an optional black drop shadow. The constructor turns CRLF into LF, takes the line height
 * from the font, and computes the break positions. Setting Text recomputes them. setupLineBreaks
 * records character indices in _lineBreaks and then replaces each newline with a space. draw
 * slices the text between consecutive indices, trims each slice, and draws it one line height
 * below the previous one.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using PlatformUtil.GUI;

namespace PlatformUtil.GUI
{
    public class MultiLineCaption : GUIControl
    {
        /// <summary>
        /// The shadow copy is drawn this many pixels right of and below the text.
        /// </summary>
        protected const int SHADOW_OFFSET = 3;


        protected string _text;
        protected SpriteFont _font;
        protected bool _showShadow;
        /// <summary>
        /// Ascending indices into _text where each line ends; draw uses them as slice boundaries.
        /// </summary>
        protected List<int> _lineBreaks;

        protected int _lineHeight;
        public int LineHeight
        {
            get { return _lineHeight; }
            set { _lineHeight = value; }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                setupLineBreaks();
            }
        }


        public MultiLineCaption(
            Game game, 
            SpriteBatch sb, 
            Rectangle rect, 
            SpriteFont font, 
            string text, 
            bool showShadow ) : base( game, sb, rect )
        {
            _text = text.Replace( "\r\n", "\n" );
            _font = font;
            _showShadow = showShadow;

            // Every line is spaced by the height of this sample string, not by the height of its
            // own text.
            _lineHeight = (int)_font.MeasureString( "Test" ).Y;

            setupLineBreaks();
        }

        /// <summary>
        /// Measures the slice from the last break up to, but not including, character i. When that
        /// slice is wider than the rectangle, it breaks at the last space seen since that break, or
        /// at i if there was none, and rewinds i so scanning resumes after the break. Example with
        /// 20px characters, width 100 and "aa bb cc": at i=6 the slice "aa bb " is 120 wide, so the
        /// break goes at the space at 5. draw then shows "aa bb" and "cc".
        /// </summary>
        protected void setupLineBreaks()
        {
            int lastSpace = 0;
            int lastLineBreak = 0;

            _lineBreaks = new List<int>();

            for ( int i = 0; i < _text.Length; i++ )
            {
                string textLine = _text.Substring( lastLineBreak, i - lastLineBreak );
                int lineWidth = (int)_font.MeasureString( textLine ).X;

                if ( _text[i] == ' ' ) { lastSpace = i; }
                // A newline ends the line at its own index; the space it later becomes is trimmed
                // when drawn.
                if ( _text[i] == '\n' )
                {
                    lastSpace = i;
                    lastLineBreak = i;
                    _lineBreaks.Add( i );
                }
                else if ( lineWidth > _rect.Width )
                {
                    // A word wider than the line gets broken where it overflows
                    if ( lastSpace <= lastLineBreak ) { lastSpace = i; }
                    // The new line's slice begins at the space itself, which the Trim in draw
                    // removes.
                    i = lastSpace;
                    lastLineBreak = lastSpace;
                    _lineBreaks.Add( lastSpace );
                }
            }

            // Remove all \n chars and replace with blank spaces
            _text = _text.Replace( '\n', ' ' );
        }

        /// <summary>
        /// Draw the GUI object to the screen
        /// </summary>
        /// <param name="">Location offset when drawing</param>
        public void draw()
        {
            draw( Point.Zero );
        }
        /// <summary>
        /// Draws one line per break and then the remainder, so n breaks give n+1 lines, starting at
        /// the rectangle's X and Y shifted by offset. It calls no Begin or End, so it must run
        /// inside a batch the caller has opened on _spriteBatch.
        /// </summary>
        public override void draw( Point offset )
        {
            int i = 0;

            int currLineOffset = _rect.Y + offset.Y;
            Rectangle destRect = _rect;
            destRect.X += offset.X; destRect.Y += offset.Y;

            for ( int s = 0; s < _lineBreaks.Count; s++ )
            {
                int j = _lineBreaks[s];
                string line = _text.Substring( i, j - i ).Trim();

                // Draw Shadow version of text
                if ( _showShadow )
                {
                    // The shadow goes first so the white text is drawn on top of it.
                    _spriteBatch.DrawString(
                        _font,
                        line,
                        new Vector2( destRect.X + SHADOW_OFFSET, currLineOffset + SHADOW_OFFSET ),
                        Color.Black );
                }

                // Draw all the text on this line
                _spriteBatch.DrawString( 
                    _font, 
                    line,
                    new Vector2( (float)destRect.X, (float)currLineOffset ),
                    Color.White );

                currLineOffset += _lineHeight;

                i = j; // Go to next line
            }

            // Draw whatever's left
            string lastLine = _text.Substring( i ).Trim();

            // Draw Shadow version of text
            if ( _showShadow )
            {
                _spriteBatch.DrawString(
                    _font,
                    lastLine,
                    new Vector2( destRect.X + SHADOW_OFFSET, currLineOffset + SHADOW_OFFSET ),
                    Color.Black );
            }

            _spriteBatch.DrawString(
                _font,
                lastLine,
                new Vector2( (float)destRect.X, (float)currLineOffset ),
                Color.White );
        }
    }


}
