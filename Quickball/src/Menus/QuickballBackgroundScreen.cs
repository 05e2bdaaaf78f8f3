/*
 * Extends the base background screen with a title image. LoadContent loads both the background and
 * the title texture, and Draw overlays the title at a set position, dimmed with the screen
 * transition.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using PlatformUtil.Menu.Screens;

namespace Quickball.Menus
{
    public class QuickballBackgroundScreen : BackgroundScreen
    {
        protected String _strTextureFilename;
        protected String _strTitleFilename;
        protected Texture2D _titleTexture;
        protected Vector2 _titlePosition;

        public QuickballBackgroundScreen(String strFilename, String strTitleFilename, Vector2 titlePosition) : base()
        {
            _strTextureFilename = strFilename;
            _strTitleFilename = strTitleFilename;
            _titlePosition = titlePosition;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            // base.LoadContent runs first, before _content is used here to load both textures by
            // file name.
            _backgroundTexture = _content.Load<Texture2D>(_strTextureFilename);
            _titleTexture = _content.Load<Texture2D>(_strTitleFilename);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            SpriteBatch spritebatch = this.ScreenManager.SpriteBatch;
            spritebatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);
            // Halving TransitionAlpha keeps the title at most half brightness. Example: 255 gives
            // grey 127, and 0 gives black.
            byte fade = (byte)(this.TransitionAlpha / 2);
            spritebatch.Draw(_titleTexture, _titlePosition, new Color(fade, fade, fade));
            spritebatch.End();
        }
    }
}
