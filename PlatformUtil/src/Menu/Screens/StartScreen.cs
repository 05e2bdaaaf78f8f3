/*
 * Title screen that shows a fixed prompt over an optional full-screen background. HandleInput
 * waits for InputProcessor.checkInitialization to report true, then calls doInitialization, which
 * by default leaves the screen through the inherited OnCancel. Draw paints the prompt twice, a
 * black copy and a grey copy shifted by SHADOW_OFFSET, inside its own sprite batch scaled by the
 * base class matrix.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PlatformUtil.GUI;

namespace PlatformUtil.Menu.Screens
{
    public class StartScreen : MenuScreen
    {
        protected const string MESSAGE = "Press START to begin.";

        protected Texture2D _background;
        protected Vector2 _messagePosition;
        protected SpriteFont _font;

        public StartScreen( Texture2D bg, SpriteFont font, Vector2 messagePosition )
            :
            base( string.Empty )
        {
            _messagePosition = messagePosition;
            _background = bg;
            _font = font;
        }

        public StartScreen( SpriteFont font, Vector2 messagePosition )
            :
            base( string.Empty )
        {
            _messagePosition = messagePosition;
            _background = null;
            _font = font;
        }

        /// <summary>
        /// Centres the prompt horizontally on the design screen and takes the height as given. With
        /// a base width of 1920 and a prompt 400 wide, x = 960 - 200 = 760.
        /// </summary>
        public StartScreen( Texture2D bg, SpriteFont font, int messageHeight )
            :
            base( string.Empty )
        {
            _messagePosition = new Vector2( ( SystemConstants.BASE_SCREEN_SIZE.X / 2 ) - ( font.MeasureString( MESSAGE ).X / 2 ), messageHeight );
            _background = bg;
            _font = font;
        }

        public override void HandleInput( InputProcessor input )
        {
            if ( input.checkInitialization() )
                doInitialization();
        }

        /// <summary>
        /// Virtual hook that subclasses can override to set things up before the screen leaves; by
        /// default it only calls OnCancel.
        /// </summary>
        public virtual void doInitialization()
        {
            OnCancel();
        }

        public override void Draw( GameTime gameTime )
        {
            // The background screen should be drawn at full opacity
            byte colorTuneDown = (byte)( TransitionAlpha / 2 + 127 );
            // The grey brightens with TransitionAlpha: at 255 it is 254 and at 0 it is 127, so the
            // front copy never turns darker than mid grey.
            Color tuneDownColor = new Color( colorTuneDown, colorTuneDown, colorTuneDown );

            // _mtxSpriteScale maps design-screen coordinates onto the real viewport, so positions
            // here are in BASE_SCREEN_SIZE units.
            ScreenManager.SpriteBatch.Begin( SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale );

            if ( _background != null )
                ScreenManager.SpriteBatch.Draw( _background, new Rectangle( 0, 0, (int)SystemConstants.BASE_SCREEN_SIZE.X, (int)SystemConstants.BASE_SCREEN_SIZE.Y ), Color.White );

            // Draw the message box text.
            ScreenManager.SpriteBatch.DrawString( _font, MESSAGE, _messagePosition, Color.Black );
            // This copy is drawn after the black one, so it sits on top, and the black copy shows
            // only where SHADOW_OFFSET moves the two apart.
            ScreenManager.SpriteBatch.DrawString( _font, MESSAGE, _messagePosition - SHADOW_OFFSET, tuneDownColor );

            ScreenManager.SpriteBatch.End();

            // base.Draw runs after End, so anything the base class draws stays outside this batch.
            base.Draw( gameTime );
        }
    }
}
