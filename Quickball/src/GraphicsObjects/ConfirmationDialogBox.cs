/*
 * Draws a dialog box with a message at the top left and two command prompts along the bottom
 * right: a B button labelled Cancel and an accept button labelled with the caller's command. The
 * constructor measures the accept text once and places the accept prompt from that width. Each
 * call to draw lets the base class draw the box first, then layers icons and shadowed text over
 * it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quickball.GraphicsObjects
{
    public class ConfirmationDialogBox : DialogBox
    {
        public const int MESSAGE_MARGIN = 46; //standard message margin from dialog boundary
        public const int ROW_HEIGHT = 64;
        /// <summary>
        /// Integer division gives -64 / 6 = -10, so each label starts ROW_HEIGHT - 10 = 54 px right
        /// of its icon.
        /// </summary>
        protected const int COMMAND_X_OFFSET = -ROW_HEIGHT / 6;
        protected const int COMMAND_Y_OFFSET = 6;
        protected const int CANCEL_ICON_X = 200;
        protected const int ACCEPT_ICON_X_OFFSET = 80;

        protected static readonly Vector2 SHADOW_OFFSET = new Vector2(2, 2);

        private string _message;
        private string _acceptCommand;

        private bool _useXButton;

        private int _acceptIconX;

        public ConfirmationDialogBox(SpriteBatch spriteBatch, Rectangle rect, float alpha, string strMessage, string strAcceptCommand, bool bUseXButton)
            : base(spriteBatch, rect, alpha, false)
        {
            _message = strMessage;
            _acceptCommand = strAcceptCommand;
            _useXButton = bUseXButton;

            // The accept icon's distance from the right edge is the accept text's width plus 280.
            // Example: 100 px of text gives 100 + 80 + 200 = 380, so the accept icon sits 180 px
            // left of the Cancel icon. That leaves room for the accept label between the two
            // icons.
            _acceptIconX = (int)QuickballGame.getInstance().MenuFontSmall.MeasureString(_acceptCommand).X + ACCEPT_ICON_X_OFFSET + CANCEL_ICON_X;
        }

        public override void draw(Rectangle rect, Point offset, float alpha)
        {
            // The base box is drawn first so the icons and text added below appear on top of it.
            base.draw(rect, offset, alpha);

            // Both icons share one row that starts ROW_HEIGHT + COMMAND_Y_OFFSET = 70 px above the
            // bottom edge.
            _spriteBatch.Draw(QuickballGame.getInstance().AppSprites.ButtonB, new Vector2(_rect.X + _rect.Width - CANCEL_ICON_X, _rect.Y + _rect.Height - ROW_HEIGHT - COMMAND_Y_OFFSET), Color.White);
            // The X button is used when the constructor flag is set, otherwise the A button.
            _spriteBatch.Draw(_useXButton ? QuickballGame.getInstance().AppSprites.ButtonX : QuickballGame.getInstance().AppSprites.ButtonA, new Vector2(_rect.X + _rect.Width - _acceptIconX, _rect.Y + _rect.Height - ROW_HEIGHT - COMMAND_Y_OFFSET), Color.White);

            Vector2 drawPos = new Vector2(_rect.X + _rect.Width - CANCEL_ICON_X + ROW_HEIGHT + COMMAND_X_OFFSET, _rect.Y + _rect.Height - ROW_HEIGHT - COMMAND_Y_OFFSET);
            // Each string is drawn twice: black shifted by SHADOW_OFFSET, then white in place.
            // This gives a 2 px drop shadow.
            _spriteBatch.DrawString(QuickballGame.getInstance().MenuFontSmall, "Cancel", drawPos + SHADOW_OFFSET, Color.Black);
            _spriteBatch.DrawString(QuickballGame.getInstance().MenuFontSmall, "Cancel", drawPos, Color.White);

            drawPos = new Vector2(_rect.X + _rect.Width - _acceptIconX + ROW_HEIGHT + COMMAND_X_OFFSET, _rect.Y + _rect.Height - ROW_HEIGHT - COMMAND_Y_OFFSET);
            _spriteBatch.DrawString(QuickballGame.getInstance().MenuFontSmall, _acceptCommand, drawPos + SHADOW_OFFSET, Color.Black);
            _spriteBatch.DrawString(QuickballGame.getInstance().MenuFontSmall, _acceptCommand, drawPos, Color.White);

            drawPos = new Vector2(_rect.X + MESSAGE_MARGIN, _rect.Y + MESSAGE_MARGIN);
            _spriteBatch.DrawString(QuickballGame.getInstance().MenuFontSmall, _message, drawPos + SHADOW_OFFSET, Color.Black);
            _spriteBatch.DrawString(QuickballGame.getInstance().MenuFontSmall, _message, drawPos, Color.White);
        }
    }
}
