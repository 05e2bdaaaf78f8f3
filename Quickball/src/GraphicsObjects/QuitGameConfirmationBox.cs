/*
 * Shows a quit-game confirmation as a timed popup message. The constructor builds a
 * ConfirmationDialogBox from the given rectangle, and each Draw runs the base TimedMessage drawing
 * first, then draws that box in its own sprite batch pass using the inherited scale matrix.
 */
using PlatformUtil;
using PlatformUtil.Menu.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PlatformUtil.PopupMessage;

namespace Quickball.GraphicsObjects
{
    /// <summary>
    /// Class that represents a message box
    /// </summary>
    public class QuitGameConfirmationBox : TimedMessage
    {
        #region Members

        protected Rectangle _rect;
        protected Point _center;
        protected ConfirmationDialogBox _box;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public QuitGameConfirmationBox(QuickballGame game, SpriteBatch spriteBatch, PopupMessageManager manager, 
            Rectangle rect)
            : base(game, spriteBatch, manager)
        {
            _rect = rect;
            // Rectangle is a struct, so the box gets its own copy of the bounds; assigning _rect
            // later does not move the dialog.
            _box = new ConfirmationDialogBox(spriteBatch, _rect, 1f, GameResources.QuitGameConfirmationMessage, "Quit", true);
        }

        #endregion

        #region Drawing

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // The box gets a separate Begin/End pass with alpha blending, and its coordinates are
            // transformed by _mtxSpriteScale.
            _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);
            _box.draw();
            _spriteBatch.End();
        }

        #endregion
    }
}
