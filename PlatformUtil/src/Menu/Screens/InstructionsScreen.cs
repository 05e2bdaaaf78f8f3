/*
 * Shows a multi-page instructions screen whose text is split into pages that the player flips
 * between with the D-pad or left stick, each flip sliding the old page out and the new one in. The
 * constructor builds one InstructionsPage per '$'-separated chunk of text, all sharing the same
 * font, text area and background frame, and addImage lets callers attach pictures to a given page.
 * HandleInput starts a slide by recording the start time from the system stopwatch and moving
 * _currentPage at once. Draw works out the slide position from the time since then and ends the
 * slide itself once it completes. B or Back leaves the screen.
 */
using Microsoft.Xna.Framework;
using PlatformUtil;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PlatformUtil.Menu;
using PlatformUtil.PopupMessage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlatformUtil.Menu.Screens
{
    /// <summary>
    /// A picture-filled, intructions page.
    /// </summary>
    public class InstructionsScreen : MenuScreen
    {
        /// <summary>
        /// Length of a page slide in milliseconds; ARROW_OFFSET is the horizontal inset of the page
        /// arrows from the screen edges, in pixels.
        /// </summary>
        private const long TRANSITION_TIME = 300;
        private const long ARROW_OFFSET = 100;

        /// <summary>
        /// Static, so the arrow textures are loaded once by the first Draw and shared by every
        /// instructions screen.
        /// </summary>
        protected static Texture2D s_leftArrow;
        protected static Texture2D s_rightArrow;

        protected List<InstructionsPage> _pages;
        protected GUI.GUIFrame _backgroundFrame;

        protected int _currentPage;
        protected long _transitionTime;
        /// <summary>
        /// NONE when idle; LEFT or RIGHT while a slide is playing, during which further page turns
        /// are ignored.
        /// </summary>
        protected PageDirection _pageDir;

        public InstructionsScreen(
            Game game,
            SpriteBatch spriteBatch,
            SpriteFont font,
            string strTitle,
            string strText,
            Rectangle textRect,
            GUI.GUIFrame backgroundFrame)
            : base(strTitle)
        {
            // Text without any '$' yields a single page; consecutive separators produce empty
            // pages.
            string[] pageData = strText.Split('$');
            _pages = new List<InstructionsPage>(pageData.Length);
            _backgroundFrame = backgroundFrame;
            for (int i = 0; i < pageData.Length; i++)
            {
                _pages.Add(new InstructionsPage(game, this, font, pageData[i],
                    textRect, backgroundFrame.Rect, _backgroundFrame));
            }

            _currentPage = 0;
            _pageDir = PageDirection.NONE;

            // initialize the button overlay data
            _overlayData = new ButtonOverlayData();
            _overlayData.StrButtonB = "Back";
        }

        public void addImage(int iPage, Texture2D image, Rectangle rect)
        {
            // Rejects page indexes outside the list with InvalidOperationException, naming the
            // index and the page count.
            if (iPage < 0 || iPage >= _pages.Count)
            {
                throw new InvalidOperationException(
                    "Page index number: " + iPage +
                    "; total pages: " + _pages.Count);
            }

            _pages[iPage].addImage(image, rect);
        }

        public override void HandleInput(InputProcessor input)
        {
            // A page turn is taken only when a neighbouring page exists and no slide is in
            // progress; _currentPage already points at the new page while the slide plays.
            if ((input.isNewButtonDown(Buttons.DPadLeft) || input.isNewButtonDown(Buttons.LeftThumbstickLeft))
                && _currentPage > 0 && _pageDir == PageDirection.NONE)
            {
                // allow for page transition
                _pageDir = PageDirection.LEFT;
                _transitionTime = TimeHelper.getElapsedSystemMillis();
                _currentPage--;
                ScreenManager.playAmbientSound(ScreenManager.MenuSoundSetting);
            }
            else if (input.isNewButtonDown(Buttons.DPadRight) || input.isNewButtonDown(Buttons.LeftThumbstickRight))
            {
                if (_currentPage < _pages.Count - 1 && _pageDir == PageDirection.NONE)
                {
                    _pageDir = PageDirection.RIGHT;
                    _transitionTime = TimeHelper.getElapsedSystemMillis();
                    _currentPage++;
                    ScreenManager.playAmbientSound(ScreenManager.MenuSoundSetting);
                }
            }

            if (input.isNewButtonDown(Buttons.B) || input.isNewButtonDown(Buttons.Back))
            {
                ScreenManager.playAmbientSound(ScreenManager.MenuSoundCancel);
                OnCancel();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            int width = (int)SystemConstants.BASE_SCREEN_SIZE.X;
            int height = (int)SystemConstants.BASE_SCREEN_SIZE.Y;
            // Horizontal shift from the screen's own transition, added to every page and arrow
            // position so everything moves with the screen.
            int offset = (int)(_transitionOffset * TRANSITION_ON_FACTOR);

            if (s_leftArrow == null)
            {
                s_leftArrow = ScreenManager.Game.Content.Load<Texture2D>("sprites/arrow_left");
            }

            if (s_rightArrow == null)
            {
                s_rightArrow = ScreenManager.Game.Content.Load<Texture2D>("sprites/arrow_right");
            }

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);
            if (_pageDir != PageDirection.NONE)
            {
                // Square root of the elapsed fraction, so the slide moves fast at first and slows
                // near the end: 75 of 300 ms gives sqrt(0.25) = 0.5, which is halfway.
                float scale = (float)Math.Sqrt((TimeHelper.getElapsedSystemMillis() - _transitionTime) / (float)TRANSITION_TIME);

                // Once the full time has passed the slide is clamped and ended here; with _pageDir
                // now NONE the branches below are skipped and the page is drawn at rest.
                if (scale > 1.0f)
                {
                    scale = 1.0f;
                    _pageDir = PageDirection.NONE;
                    _transitionTime = -1;
                }

                int shift = 0;
                if (_pageDir == PageDirection.RIGHT)
                {
                    // Turning right, the new page enters from the right: at scale 0.5 on a
                    // 1280-wide screen shift is 640, so the previous page sits at -640 and the
                    // current one at 640.
                    shift = width - (int)(scale * width);
                    _pages[_currentPage - 1].draw(new Point(-width + shift + offset, 0));
                }
                else if (_pageDir == PageDirection.LEFT)
                {
                    // Turning left mirrors this: the page being left, now at _currentPage + 1,
                    // moves out to the right while the new one comes in from the left.
                    shift = -width + (int)(scale * width);
                    _pages[_currentPage + 1].draw(new Point(width + shift + offset, 0));
                }

                _pages[_currentPage].draw(new Point(shift + offset, 0));
            }
            else
            {
                _pages[_currentPage].draw(new Point(offset, 0));

                // draw left + right arrows
                int yArrow = height / 2 - s_leftArrow.Height / 2;

                // Arrows are drawn only when no slide is playing, and only toward pages that
                // exist, vertically centered on the base screen height.
                if (_currentPage > 0)
                {
                    spriteBatch.Draw(s_leftArrow, new Vector2(ARROW_OFFSET + offset, yArrow), Color.White);
                }

                if (_currentPage < _pages.Count - 1)
                {
                    spriteBatch.Draw(s_rightArrow,
                        new Vector2(width - ARROW_OFFSET - s_rightArrow.Width + offset, yArrow), Color.White);
                }
            }

            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}
