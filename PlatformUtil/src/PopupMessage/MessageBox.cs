/*
 * Draws a centred popup box whose size is fixed at construction and whose textures load in start.
 * Draw first lets TimedMessage paint its screen overlay, then draws four corners, four edge bars
 * and a centre fill in one sprite batch. A rectangle called cornerBox collects its position and
 * size while the bars are laid out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PlatformUtil.PopupMessage
{
    /// <summary>
    /// Box centred on the design screen, built from four corner textures, four edge bars and a
    /// centre fill, all tinted with _bgColor.
    /// </summary>
    public class MessageBox : TimedMessage
    {
        /// <summary>
        /// Position and size on the design screen, set once by setupDimensions.
        /// </summary>
        protected Rectangle _dimensions;
        protected Color _bgColor;

        protected SpriteFont _font;
        protected Texture2D _texCornerUL;
        protected Texture2D _texCornerUR;
        protected Texture2D _texCornerLL;
        protected Texture2D _texCornerLR;
        protected Texture2D _blackBox;

        public MessageBox( Game game, SpriteBatch spriteBatch, SpriteFont font, Vector2 size, Color bgColor, PopupMessageManager manager )
            : base( game, spriteBatch, manager )
        {
            _font = font;
            _bgColor = bgColor;
            _manager = manager;
            setupDimensions( size );
        }

        /// <summary>
        /// Placed on the 1920×1080 design screen that the sprite matrix scales: size 550×260 sits
        /// at (685,410).
        /// </summary>
        private void setupDimensions( Vector2 size )
        {
            // Set up the dimensions
            _dimensions.X = (int)( ( SystemConstants.BASE_SCREEN_SIZE.X / 2 ) - ( size.X / 2f ) );
            _dimensions.Y = (int)( ( SystemConstants.BASE_SCREEN_SIZE.Y / 2 ) - ( size.Y / 2f ) );
            // The float size is truncated, and so is the centred position, so an odd width such as
            // 551 starts at 684.5, which becomes 684.
            _dimensions.Width = (int)size.X;
            _dimensions.Height = (int)size.Y;
        }
        
        /// <summary>
        /// Subclasses override this to load more and call the base; ConfirmationMessage reads the
        /// corner textures only after that call returns.
        /// </summary>
        protected virtual void loadTextures()
        {
            _texCornerUL = _game.Content.Load<Texture2D>( "sprites/upper_left_corner_shader" );
            _texCornerUR = _game.Content.Load<Texture2D>( "sprites/upper_right_corner_shader" );
            _texCornerLL = _game.Content.Load<Texture2D>( "sprites/lower_left_corner_shader" );
            _texCornerLR = _game.Content.Load<Texture2D>( "sprites/lower_right_corner_shader" );
            _blackBox = _game.Content.Load<Texture2D>( "sprites/black_box" );
        }

        public override void start()
        {
            // Textures stay null until start, so Draw before start fails. Loading before
            // base.start means they are ready before the message joins the manager's list.
            loadTextures();
            base.start();
        }

        public override void Draw( GameTime gameTime )
        {
            base.Draw( gameTime );

            Rectangle box = new Rectangle();
            Rectangle cornerBox = new Rectangle();

            _spriteBatch.Begin( SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale );

            _spriteBatch.Draw( _texCornerUL, new Vector2( _dimensions.X, _dimensions.Y ), _bgColor );
            _spriteBatch.Draw( _texCornerUR, new Vector2( _dimensions.Right - _texCornerUR.Width, _dimensions.Y ), _bgColor );
            _spriteBatch.Draw( _texCornerLL, new Vector2( _dimensions.X, _dimensions.Bottom - _texCornerLL.Height ), _bgColor );
            _spriteBatch.Draw( _texCornerLR, new Vector2( _dimensions.Right - _texCornerUR.Width, _dimensions.Bottom - _texCornerLL.Height ), _bgColor );

            // The top bar spans the gap between the two upper corners. With width 550 and 20-wide
            // corners, it starts 20 in and is 510 wide.
            box.X = _dimensions.X + _texCornerUL.Width;
            box.Y = _dimensions.Y;
            box.Width = _dimensions.Width - _texCornerUL.Width - _texCornerUR.Width;
            box.Height = _texCornerUL.Height;

            // cornerBox takes its Y and width from the top bar here, and later its X and height
            // from the left bar, which gives the centre region between all four bars.
            cornerBox.Y = box.Bottom;
            cornerBox.Width = box.Width;

            _spriteBatch.Draw( _blackBox, box, _bgColor ); // Top bar box

            // The bottom bar mirrors the top one, placed against the lower edge.
            box.X = _dimensions.X + _texCornerUL.Width;
            box.Y = _dimensions.Bottom - _texCornerLL.Height;
            box.Width = _dimensions.Width - _texCornerUL.Width - _texCornerUR.Width;
            box.Height = _texCornerUL.Height;

            _spriteBatch.Draw( _blackBox, box, _bgColor ); // Lower bar box

            // The left bar fills the height between the upper-left and lower-left corners.
            box.X = _dimensions.X;
            box.Y = _dimensions.Y + _texCornerUL.Height;
            box.Width = _texCornerUL.Width;
            box.Height = _dimensions.Height - _texCornerUL.Height - _texCornerLL.Height;

            cornerBox.X = box.Right;
            cornerBox.Height = box.Height;

            _spriteBatch.Draw( _blackBox, box, _bgColor ); // Left bar box

            // The right bar fills the same height along the right edge.
            box.X = _dimensions.Right - _texCornerUR.Width;
            box.Y = _dimensions.Y + _texCornerUL.Height;
            box.Width = _texCornerUL.Width;
            box.Height = _dimensions.Height - _texCornerUL.Height - _texCornerLL.Height;

            _spriteBatch.Draw( _blackBox, box, _bgColor ); // Right bar box

            // With a 550×260 box at (685,410) and 20×20 corners, the fill covers (705,430) at
            // 510×220.
            _spriteBatch.Draw( _blackBox, cornerBox, _bgColor ); // Corner filler box

            _spriteBatch.End();
        }
    }
}
