#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PlatformUtil.Menu.Manager;
#endregion

namespace PlatformUtil.Menu.Screens
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    public class MessageDialog : GameScreen
    {
        string message;
        Texture2D gradientTexture;

        protected Matrix _mtxSpriteScale;   /// Game sprite scale transform matrix

        /// <summary>
        /// Event raised when the user selects ok.
        /// </summary>
        public event EventHandler<EventArgs> Accepted;


        /// <summary>
        /// Event raised when the user cancels the message box.
        /// </summary>
        public event EventHandler<EventArgs> Cancelled;


        /// <summary>
        /// Constructor automatically includes the standard "A=ok, B=cancel"
        /// usage text prompt.
        /// </summary>
        public MessageDialog(string message)
            : this(message, true)
        { }


        /// <summary>
        /// Constructor lets the caller specify whether to include the standard
        /// "A=ok, B=cancel" usage text prompt.
        /// </summary>
        public MessageDialog(string message, bool includeUsageText)
        {
            if (includeUsageText)
            {
                // The usage prompt is appended with no separator, so any spacing or line break
                // before it must come from the resource string itself.
                this.message = message + Resources.MessageBoxUsage;
            }
            else
            {
                this.message = message;
            }

            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }


        /// <summary>
        /// Loads graphics content for this screen. 
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            gradientTexture = content.Load<Texture2D>("gradient");


            // Scale is derived from width alone and reused for Y, so a viewport twice the base
            // width gives s = 2 both ways.
            float s = ScreenManager.GraphicsDevice.Viewport.Width / SystemConstants.BASE_SCREEN_SIZE.X;
            _mtxSpriteScale = Matrix.CreateScale(s, s, 1);
        }

        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        /// <input>
        /// Passes in a single representation of all input
        /// </input>
        public override void HandleInput(InputProcessor input)
        {
            // Like a menu, a message shown on the way back from a match lets the button that
            // ended the match go by.
            if (ScreenManager.IgnoreInput)
            {
                ScreenManager.IgnoreInput = false;
                return;
            }

            // A is tested first, so if A and B are both newly pressed in one frame only Accepted
            // is raised.
            if (input.isNewButtonDown(Buttons.A))
            {
                if (Accepted != null)
                {
                    Accepted(this, EventArgs.Empty);
                }

                // The event is raised before ExitScreen, and the screen exits whether or not
                // anyone handles it.
                ExitScreen();
            }
            else if (input.isNewButtonDown(Buttons.Back) ||
                     input.isNewButtonDown(Buttons.B))
            {
                if (Cancelled != null)
                {
                    Cancelled(this, EventArgs.Empty);
                }
                
                ExitScreen();
            }
        }


        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Center the message text on the base screen, which the sprite scale maps to the viewport.
            Vector2 viewportSize = SystemConstants.BASE_SCREEN_SIZE;
            Vector2 textSize = font.MeasureString(message);
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // The background includes a border somewhat larger than the text itself.
            const int hPad = 32;
            const int vPad = 16;

            // For a 200x40 message at (100, 50) the box is (68, 34, 264, 72), a 32 px border on
            // each side and 16 px above and below.
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - hPad,
                                                          (int)textPosition.Y - vPad,
                                                          (int)textSize.X + hPad * 2,
                                                          (int)textSize.Y + vPad * 2);

            // Fade the popup alpha during transitions.
            Color color = new Color(255, 255, 255, (int)TransitionAlpha);

            // The scale matrix applies to both the background and the text, so the box and message
            // scale together.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);

            spriteBatch.Draw(gradientTexture, backgroundRectangle, color);
            spriteBatch.DrawString(font, message, textPosition, color);

            spriteBatch.End();
        }
    }
}
