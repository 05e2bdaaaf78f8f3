/*
 * Shows a modal popup that asks the player to confirm an action and reports the answer through the
 * Accepted and Cancelled events. HandleInput treats a new press of the chosen accept button (X or
 * A) as acceptance, and Back or B as cancellation; either one raises its event before the screen
 * exits. Draw builds the dialog box lazily on its first call, sized from the measured message text
 * and centred on the default screen size, then dims the screens below and draws the box under a
 * scale matrix computed at the same time.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PlatformUtil;
using PlatformUtil.Menu.Screens;
using Quickball.GraphicsObjects;

namespace Quickball.Menus
{
    public class ConfirmationDialog : MenuScreen
    {
        #region Constants

        #endregion

        #region Member Variables

        private string _message;
        private string _acceptCommand;
        private ConfirmationDialogBox _box;
        /// <summary>
        /// Accept button chosen in the constructor; the box is also told whether it is X so it can
        /// show the matching prompt.
        /// </summary>
        private Buttons _acceptButton;
        #endregion

        #region Events

        public event EventHandler<EventArgs> Accepted;
        public event EventHandler<EventArgs> Cancelled;
        #endregion

        #region Constructors

        public ConfirmationDialog(string strMessage, string strAcceptCommand, bool bUseXButton)
            : base(string.Empty)
        {
            _message = strMessage;
            _acceptCommand = strAcceptCommand;
            // Passing true makes X the accept button, which leaves A free for the screen
            // underneath.
            _acceptButton = bUseXButton?Buttons.X:Buttons.A;

            // Marks the screen as a popup so the screens beneath it are still drawn, which Draw
            // then darkens.
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }
        #endregion

        #region Methods

        public override void HandleInput(InputProcessor input)
        {
            // Accept is checked first, so if it and B are newly pressed in the same frame only
            // Accepted is raised.
            if (input.isNewButtonDown(_acceptButton))
            {
                // Handlers run before ExitScreen, so they can still add screens or change state
                // while this dialog is open.
                if (Accepted != null)
                    Accepted(this, EventArgs.Empty);

                ExitScreen();
            }
            else if (input.isNewButtonDown(Buttons.Back) || input.isNewButtonDown(Buttons.B))
            {
                if (Cancelled != null)
                    Cancelled(this, EventArgs.Empty);

                ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = QuickballGame.getInstance().MenuFontSmall;
            // Built on first draw because it needs the font measurement and the viewport; the
            // scale matrix is computed only here, so a later viewport change does not update it.
            if (_box == null)
            {
                // Pads the message's measured size by 92 pixels each way, plus 64 more in height
                // for the button prompt; for example a 400x30 message gives a 492x186 box.
                int x = (int)font.MeasureString(_message).X + 92;
                int y = (int)font.MeasureString(_message).Y + 92 + 64;
                // Scales from the base layout width to the real viewport width, applied equally on
                // X and Y.
                float fScale = ScreenManager.GraphicsDevice.Viewport.Width / SystemConstants.BASE_SCREEN_SIZE.X;
                _mtxSpriteScale = Matrix.CreateScale(fScale, fScale, 1);
                _box = new ConfirmationDialogBox(ScreenManager.SpriteBatch, new Rectangle(
                    (int)QuickballGame.DEFAULT_SCREEN_SIZE.X / 2 - x / 2,
                    (int)QuickballGame.DEFAULT_SCREEN_SIZE.Y / 2 - y / 2,
                    x, y), 1.0f, _message, _acceptCommand, _acceptButton==Buttons.X);
            }
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);
            

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                null, null, null, null, _mtxSpriteScale);
            _box.draw();
            spriteBatch.End();
        }
        #endregion
    }
}
