/*
 * Draws a three-piece banner: a left cap, a stretched centre and a right cap. The banner slides
 * into view in step with the fade level kept by the TimedMessage base class. Each Draw lets the
 * base draw first, then takes the ratio of current to maximum alpha as slide progress. Depending
 * on the bar type, the banner rises from the bottom centre or slides in from the left or right
 * screen edge. The computed bar position and centre width are stored in protected fields so
 * subclasses can place their own content on the bar after calling this Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using PlatformUtil;
using Quickball;
using Quickball.GameObjects;
using PlatformUtil.PopupMessage;

namespace Quickball.GraphicsObjects
{
    /// <summary>
    /// Class used to draw message bars for information like subs waiting or downed players.
    /// </summary>
    public class MessageBar : TimedMessage
    {

        protected static readonly Vector2 SHADOW_OFFSET = new Vector2( 2, 2 );

        /// <summary>
        /// Target row for a FULL bar; LEFT and RIGHT bars sit on this row for the whole animation.
        /// </summary>
        protected int _yPosition;
        protected int _width;
        /// <summary>
        /// Recomputed on every Draw and only meaningful after it; subclasses read these to position
        /// text.
        /// </summary>
        protected int _currentX;
        protected int _currentY;
        protected int _centerPieceWidth;

        /// <summary>
        /// Chooses the layout branch in Draw; a type other than FULL, LEFT or RIGHT draws nothing
        /// between Begin and End.
        /// </summary>
        protected MessageBarType _type;

        protected QuickballGame _quickballGame;
        protected GameInstance _gi;

        /// <summary>
        /// Defaults to the standard message-bar pieces from AppSprites; setAltTextures replaces
        /// them.
        /// </summary>
        protected Texture2D _leftTexture, _rightTexture, _centerTexture;


        /// <summary>
        /// Initializes a new instance of the <see cref="MessageBar"/> class.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="spriteBatch">The sprite batch.</param>
        /// <param name="manager">The manager.</param>
        /// <param name="y">The Y offset</param>
        /// <param name="width">The width.</param>
        public MessageBar( QuickballGame game, SpriteBatch spriteBatch, PopupMessageManager manager,
            MessageBarType type, int y, int width ) : base( game, spriteBatch, manager )
        {
            _quickballGame = game;
            _gi = _quickballGame.GameInstance;
            
            _type = type;
            _yPosition = y;
            _width = width;

            _centerTexture = _quickballGame.AppSprites.MessageBarCenter;
            _leftTexture = _quickballGame.AppSprites.MessageBarLeft;
            _rightTexture = _quickballGame.AppSprites.MessageBarRight;
        }


        /// <summary>
        /// Must run after the base constructor, which sets the default pieces, and before the first
        /// Draw, because Draw reads cap width and bar height from whichever textures are current.
        /// </summary>
        protected void setAltTextures( Texture2D left, Texture2D center, Texture2D right )
        {
            _leftTexture = left;
            _centerTexture = center;
            _rightTexture = right;
        }



        /// <summary>
        /// Allows the game component to draw itself.
        /// </summary>
        /// <param name="gameTime">Time passed since the last call to Draw.</param>
        public override void Draw( GameTime gameTime )
        {
            base.Draw( gameTime );

            // The left cap's width is used as the cap width at both ends. Bar height comes from
            // the centre texture only.
            int tx = _leftTexture.Width;
            int ty = _centerTexture.Height;

            _spriteBatch.Begin( SpriteSortMode.Deferred,
                                        BlendState.AlphaBlend,
                                        null, null, null, null,
                                        _mtxSpriteScale );

            // Slide progress, where reaching _maxAlpha means fully in place.
            float ratio = _currentAlpha / _maxAlpha;

            if ( _type == MessageBarType.FULL )
            {
                int maxY = (int)QuickballGame.DEFAULT_SCREEN_SIZE.Y;
                // Moves the bar up from the screen's bottom edge to _yPosition. For example, with
                // maxY 720, _yPosition 600 and ratio 0.5, this gives 720 - 60 = 660.
                _currentY = maxY - (int)( ( maxY - _yPosition ) * ratio );

                // The centre fills the width left after both caps, and the bar is horizontally
                // centred.
                _centerPieceWidth = _width - tx * 2;
                _currentX = (int)QuickballGame.DEFAULT_SCREEN_SIZE.X / 2 - _width / 2;

                _spriteBatch.Draw( _leftTexture, new Vector2( _currentX, _currentY ),
                    Color.White );


                _spriteBatch.Draw( _centerTexture, new Rectangle( _currentX + tx,
                    _currentY,
                    _centerPieceWidth, ty ), Color.White );


                _spriteBatch.Draw( _rightTexture, new Vector2(
                    _currentX + tx + _centerPieceWidth,
                    _currentY ), Color.White );

            }
            else if ( _type == MessageBarType.LEFT )
            {
                _currentY = _yPosition;
                // Only the centre and right cap are drawn, with the centre starting at screen x 0.
                // With width 450, a 20-pixel cap and ratio 1, theX is 430 and the right cap ends
                // at 450. At ratio 0.5, theX is 205.
                int theX = (int)( (float)_width * ratio ) - tx;
                _centerPieceWidth = theX;
                // Equals width*ratio - width: the bar's virtual left edge, 0 when fully shown and
                // negative while sliding.
                _currentX = theX - _width + tx;


                _spriteBatch.Draw( _centerTexture, new Rectangle( 0,
                    _currentY,
                    _centerPieceWidth,
                    ty ), Color.White );


                _spriteBatch.Draw( _rightTexture, new Vector2( theX, _currentY ),
                    Color.White );
            }
            else if ( _type == MessageBarType.RIGHT )
            {
                _currentY = _yPosition;
                // Mirror of LEFT: the left cap starts width*ratio pixels from the right screen
                // edge, and the centre runs from after the cap to the screen edge. No right cap is
                // drawn.
                int theX = (int)( QuickballGame.DEFAULT_SCREEN_SIZE.X - (float)_width * ratio );
                _currentX = theX + tx;
                _centerPieceWidth = (int)QuickballGame.DEFAULT_SCREEN_SIZE.X - _currentX;


                _spriteBatch.Draw( _leftTexture, new Vector2( theX, _currentY ),
                    Color.White );

                _spriteBatch.Draw( _centerTexture, new Rectangle(
                        _currentX,
                        _currentY,
                        _centerPieceWidth,
                        ty ), Color.White );

            }
            _spriteBatch.End();
        }

    }
}
