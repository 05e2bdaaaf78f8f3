using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PlatformUtil.Menu.Manager;

namespace PlatformUtil.Menu.Screens
{
    /// <summary>
    /// Menu backdrop drawn behind other screens. It stays visible and keeps fading in even while
    /// they cover it.
    /// </summary>
    public class BackgroundScreen : GameScreen
    {
        #region Fields

		protected ContentManager _content;
		protected Texture2D _backgroundTexture;
        protected Matrix _mtxSpriteScale;
        #endregion


        #region Initialization

        
        public BackgroundScreen()
        {
            // Half a second of fade in and half a second of fade out.
            TransitionOnTime = TimeSpan.FromSeconds(   0.5);
            TransitionOffTime = TimeSpan.FromSeconds( 0.5);
        }


        // Loads graphics content for this screen. We use our own local ContentManager
        // to load the background. This allows us to unload it before going from the
        // menus into the game itself, wheras if we used the shared ContentManager
        // provided by the Game class, the content would remain loaded forever.
        public override void LoadContent()
        {
            // Reloading reuses the same manager, so one Unload still releases everything this
            // screen loaded.
            if (_content == null)
                _content = new ContentManager(ScreenManager.Game.Services, "Content");

            _backgroundTexture = _content.Load<Texture2D>("background");

            // Scale comes from width only, so the base aspect ratio is kept. For example, a
            // 1280-wide viewport over a 640-wide base gives scale 2.
            float scale = (float)ScreenManager.GraphicsDevice.Viewport.Width / SystemConstants.BASE_SCREEN_SIZE.X;
            _mtxSpriteScale = Matrix.CreateScale( scale, scale, 1);
        }


        // Unloads graphics content for this screen.
        public override void UnloadContent()
        {
            // Must follow LoadContent, because _content is only created there.
            _content.Unload();
        }

        #endregion


        #region Update and Draw
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passing false keeps this screen from transitioning off when a menu covers it.
            base.Update(gameTime, otherScreenHasFocus, false);
        }


        public override void Draw(GameTime gameTime)
        {
         
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
 
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle rect = new Rectangle( 0,0, (int)SystemConstants.BASE_SCREEN_SIZE.X,(int)SystemConstants.BASE_SCREEN_SIZE.Y);
            // All three channels get the same value, so the texture is darkened rather than
            // tinted.
            byte fade = (byte) ( TransitionAlpha/2 );

            spriteBatch.Begin( SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);

            spriteBatch.Draw(_backgroundTexture, rect, new Color(fade, fade, fade));

            spriteBatch.End();
        }
        #endregion

    }


}
