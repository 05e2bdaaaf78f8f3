/*
 * Runs as a separate game after the main game has crashed, to report the caught exception. Update
 * opens a two-button error message box through the Guide once, and its completion callback either
 * exits or sets displayException. Draw then prints a notice, a contact line and the exception text
 * in the title-safe area. Initialize reuses QuickballGame.GamerServices when it is set and
 * otherwise adds a new GamerServicesComponent, which the Guide calls rely on.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Quickball
{
    /// <summary>
    /// This runs if there's an XNA Exception that needs to be handled
    /// </summary>
    public class ExceptionGame : Game
    {
        // For error handling
        private const string errorTitle = "Unexpected Error";
        private const string errorMessage = "The game had an unexpected error and had to shut down. We're sorry for the inconvenience.";
        /// <summary>
        /// The order matters: the callback treats result 1 as "View Error Details", and index 0 is
        /// passed as the default button.
        /// </summary>
        private static readonly string[] errorButtons = { "Exit to Dashboard", "View Error Details" };
        // For exception handling
        private readonly Exception exception;
        /// <summary>
        /// Set only after BeginShowMessageBox returns without throwing, so Update tries again each
        /// frame while the Guide is visible or the call fails.
        /// </summary>
        private bool shownMessage = false;
        /// <summary>
        /// Written by the message box callback and read by Draw; until it is true, every frame is
        /// plain black.
        /// </summary>
        private bool displayException = false;

        private Microsoft.Xna.Framework.Graphics.SpriteBatch batch;
        Microsoft.Xna.Framework.Graphics.SpriteFont font;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="e">The exception that ended this program</param>
        public ExceptionGame(Exception e)
        {
            // Creating the manager attaches it to this game, so it needs no field; the back buffer
            // is requested at 1280x720.
            Microsoft.Xna.Framework.GraphicsDeviceManager graphics = new Microsoft.Xna.Framework.GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            exception = e;
            this.Content.RootDirectory = "Content";
        }

        protected override void LoadContent()
        {
            batch = new Microsoft.Xna.Framework.Graphics.SpriteBatch(GraphicsDevice);
            // Loaded before the box can be shown, so the font is ready by the time Draw needs it
            // for the details.
            font = Content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("ZyphyteSuperTiny");
        }

        protected override void Initialize()
        {
            // Only one gamer services component is added: a new one when the main game left none,
            // otherwise the existing one after base.Initialize.
            if (QuickballGame.GamerServices == null)
            {
                Components.Add(new GamerServicesComponent(this));
            }
            base.Initialize();
            // re-add the gamer component if it's not null
            if (QuickballGame.GamerServices != null)
            {
                Components.Add(QuickballGame.GamerServices);
            }
        }

        protected override void Update(GameTime gameTime)
        {
            if (!shownMessage)
            {
                // Any exception from the Guide is swallowed so the error game keeps running, and
                // shownMessage stays false so the next Update tries again.
                try
                {
                    // Guide must not be visible to show message box
                    if (!Guide.IsVisible)
                    {
                        // This callback is called when the error messasge is collapsed
                        AsyncCallback handleComplete = result =>
                        {
                            // call the end function
                            int? value = Guide.EndShowMessageBox(result);
                            // if they've chosen to view the details, show them; otherwise exit
                            if (value.HasValue && value.Value == 1)
                            {
                                // Returning here keeps the game running so Draw can show the
                                // details until the player closes it.
                                displayException = true;
                                return;
                            }
                            else
                            {
                                // Any other outcome, including a null result when no button was
                                // chosen, ends the error game.
                                Exit();
                            }
                        };

                        // At this point, the messagebox has not yet been shown.  
                        Guide.BeginShowMessageBox(PlayerIndex.One, errorTitle,
                          errorMessage, errorButtons,
                          0, Microsoft.Xna.Framework.GamerServices.MessageBoxIcon.Error,
                          handleComplete, null);
                        shownMessage = true;
                    }
                }
                catch { }
            }
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Microsoft.Xna.Framework.Color.Black);

            if (displayException)
            {
                // One line height, measured from a sample string; each line of text below moves
                // pos.Y down by this amount.
                int height = (int)font.MeasureString("AAA").Y;
                Microsoft.Xna.Framework.Vector2 pos = new Microsoft.Xna.Framework.Vector2(
                    GraphicsDevice.Viewport.TitleSafeArea.X,
                    GraphicsDevice.Viewport.TitleSafeArea.Y);
                batch.Begin();
                batch.DrawString(font, "Sorry for the crash.  If you don't mind, could you please email the following info to:", pos, Microsoft.Xna.Framework.Color.White);
                
                pos.Y += height;
                batch.DrawString(font, "support@studio.example  (or message Gamertag SampleGamer)", pos, Microsoft.Xna.Framework.Color.Yellow);
                
                pos.Y += height;
                // The full exception text, stack trace included, goes in a single DrawString call
                // and can run onto many lines.
                batch.DrawString(font, exception.ToString(), pos, Microsoft.Xna.Framework.Color.White);
                batch.End();
            }
            base.Draw(gameTime);
        }
    }
}
