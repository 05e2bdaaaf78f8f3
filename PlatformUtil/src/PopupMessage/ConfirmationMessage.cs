/*
 * Popup box that shows a multi-line message, an A button with the confirm label at the bottom
 * left, and a B button with "Cancel" at the bottom right. The layout figures are computed in
 * loadTextures, after the base textures load, because they depend on the corner sizes.
 * MessageBox.start calls loadTextures, so Draw is only valid after start. Draw lets the base draw
 * the box first and then draws the text and buttons over it in a second batch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PlatformUtil.PopupMessage
{
    public class ConfirmationMessage : MessageBox
    {
        protected static readonly Color SHADER_COLOR = new Color( 0, 0, 0, 160 );

        protected const int DEFAULT_WIDTH = 550;
        protected const int DEFAULT_HEIGHT = 260;

        protected string[] _strMessage;
        protected string _strActionText;

        protected Texture2D _texButtonA;
        protected Texture2D _texButtonB;
        protected int _fontHeight;
        protected int _leftMargin;
        protected int _rightMargin;
        protected int _topMargin;
        protected int _bottomMargin;
        protected int _cancelStringWidth;

        public ConfirmationMessage( Game game, SpriteBatch spriteBatch, SpriteFont font, Vector2 size, Color bgColor, PopupMessageManager manager, string strMessage, string strConfirmAction )
            : base( game, spriteBatch, font, size, bgColor, manager )
        {
            _strActionText = strConfirmAction;
            // Splitting only on '\n' means "a\nb" gives two lines, while any '\r' stays in the
            // text. A null message throws here.
            this._strMessage = strMessage.Split( '\n' );
        }

        /// <summary>
        /// Same as the constructor above but with the default 550×260 size.
        /// </summary>
        public ConfirmationMessage( Game game, SpriteBatch spriteBatch, SpriteFont font, Color bgColor, PopupMessageManager manager, string strMessage, string strConfirmAction )
            : base( game, spriteBatch, font, new Vector2( DEFAULT_WIDTH, DEFAULT_HEIGHT ), bgColor, manager )
        {
            _strActionText = strConfirmAction;
            this._strMessage = strMessage.Split( '\n' );
        }

        protected override void loadTextures()
        {
            _texButtonA = _game.Content.Load<Texture2D>( "sprites/button_a" );
            _texButtonB = _game.Content.Load<Texture2D>( "sprites/button_b" );

            // Load inherited set of textures
            base.loadTextures();

            // Set up the confirm/cancel string dimensions
            Vector2 strDims = _font.MeasureString( "Cancel" );
            // The measured height of "Cancel" serves as the line height both for the stacked
            // message lines and for placing the bottom labels.
            _cancelStringWidth = (int)strDims.X;
            _fontHeight = (int)strDims.Y;

            // The margins are absolute design-screen coordinates just inside the corner textures.
            // A box at (685,410) that is 550 wide, with 20-pixel corners, gives a left margin of
            // 705 and a right margin of 1215.
            _leftMargin = _texCornerUL.Width + _dimensions.X;
            _rightMargin = _dimensions.Right - _texCornerUR.Width;
            _topMargin = _texCornerUL.Height + _dimensions.Y;
            _bottomMargin = _dimensions.Bottom - _texCornerLL.Height;
        }

        public override void Draw( GameTime gameTime )
        {
            base.Draw( gameTime );

            _spriteBatch.Begin( SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale );

            // Line i sits i line-heights below the top margin. Nothing wraps or clips, so a long
            // message runs past the box.
            for ( int i = 0; i < _strMessage.Length; ++i )
                _spriteBatch.DrawString( _font, _strMessage[i], new Vector2( _leftMargin, _topMargin + ( _fontHeight * i ) ), Color.White );

            // The buttons draw at 0.9 scale but are placed by their full size, so each one ends a
            // little above the bottom margin and inside its side margin.
            _spriteBatch.Draw( _texButtonA, new Vector2( _leftMargin, _bottomMargin - _texButtonA.Height ), null, Color.White, 0f, Vector2.Zero, 0.9f, SpriteEffects.None, 0f );
            _spriteBatch.Draw( _texButtonB, new Vector2( _rightMargin - _texButtonB.Width, _bottomMargin - _texButtonB.Height ), null, Color.White, 0f, Vector2.Zero, 0.9f, SpriteEffects.None, 0f );
            // The confirm label starts right after the full A button width.
            _spriteBatch.DrawString( _font, _strActionText, new Vector2( _leftMargin + _texButtonA.Width, _bottomMargin - _fontHeight ), Color.White );
            // "Cancel" is right-aligned so that its right edge meets the left edge of the B
            // button.
            _spriteBatch.DrawString( _font, "Cancel", new Vector2( _rightMargin - _texButtonB.Width - _cancelStringWidth, _bottomMargin - _fontHeight ), Color.White );

            _spriteBatch.End();
        }
    }
}
