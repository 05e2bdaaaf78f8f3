/*
 * Start screen that slides a title graphic from a start position to an end position over
 * FADE_IN_TIME milliseconds on top of the base start screen. The first Update records the start
 * time and starts the music, using -1 as the "not yet started" marker; Draw then places the title
 * on the straight line between the two positions according to the elapsed time. Content loading
 * adds the title texture, and initialization also makes sure the game has begun setting up its
 * settings.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PlatformUtil;
using PlatformUtil.Menu.Manager;
using PlatformUtil.Menu.Screens;

namespace Quickball.Menus
{
    public class QuickballStartScreen : StartScreen
    {
        #region Constants
        /// <summary>
        /// Length of the title slide in milliseconds.
        /// </summary>
        protected const long FADE_IN_TIME = 500;
        #endregion

        #region Member Variables
        protected Texture2D _titleGraphic;
        protected Vector2 _titleStartPosition;
        protected Vector2 _titleEndPosition;
        /// <summary>
        /// System time in milliseconds when the slide began, or -1 before the first Update.
        /// </summary>
        protected long _startTime;
        #endregion

        #region Constructors
        public QuickballStartScreen(Texture2D bg, SpriteFont font, int messageHeight,
            Vector2 titleStartPosition, Vector2 titleEndPosition)
            : base(bg, font, messageHeight)
        {
            _titleStartPosition = titleStartPosition;
            _titleEndPosition = titleEndPosition;
            _startTime = -1;
            _overlayData = new ButtonOverlayData();
            // Blank button hints, so no A or B prompt is shown on this screen.
            _overlayData.StrButtonA = string.Empty;
            _overlayData.StrButtonB = string.Empty;
        }
        #endregion

        #region Methods

        #region Initialization
        public override void LoadContent()
        {
            // Loads the title texture before the base content loading runs.
            _titleGraphic = ScreenManager.Game.Content.Load<Texture2D>("sprites/menu/quickball_title");
            base.LoadContent();
        }

        public override void doInitialization()
        {
            base.doInitialization();
            
            // make sure game has started initializing
            QuickballGame.getInstance().initGameSettings();
        }
        #endregion

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Runs once: the -1 marker is replaced on the first update, so the music starts only
            // one time.
            if (_startTime == -1)
            {
                _startTime = TimeHelper.getElapsedSystemMillis();
                QuickballGame.getInstance().startMusic();
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            Vector2 vOffset = _titleEndPosition - _titleStartPosition;
            long lElapsed = TimeHelper.getElapsedSystemMillis() - _startTime;
            // Fraction of the slide done, capped at 1; for example 250 ms gives 0.5, halfway
            // between the two positions.
            float fPct = MathHelper.Min((float)lElapsed / FADE_IN_TIME, 1.0f);
            vOffset *= fPct;
            // The base screen is drawn first so the title sits on top of it.
            base.Draw(gameTime);

            ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                null, null, null, null, _mtxSpriteScale);
            ScreenManager.SpriteBatch.Draw(_titleGraphic, _titleStartPosition + vOffset, Color.White);
            ScreenManager.SpriteBatch.End();
        }
        #endregion
    }
}
