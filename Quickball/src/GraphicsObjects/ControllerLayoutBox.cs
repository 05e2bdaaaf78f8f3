/*
 * Shows a popup with an offense and a defense controller diagram, labels and a Close hint, on top
 * of TimedMessage's fade. The constructor fixes the box rectangle and its DialogBox frame; Draw
 * runs the base drawing, opens its own sprite batch, draws the frame every time, and adds diagrams
 * and text only once the fade alpha reaches its maximum.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quickball.LeagueObjects;
using PlatformUtil.PopupMessage;

namespace Quickball.GraphicsObjects
{
    /// <summary>
    /// Shows the controller layout for offense and defense.
    /// </summary>
    public class ControllerLayoutBox : TimedMessage
    {
        protected const int TEXT_X = 20;
        protected const int TEXT_Y = 20;
        protected const int BUTTON_SIZE = 48;
        protected const int COMMAND_X_OFFSET = 58;
        protected const int BUTTON_TEXT_Y = 164;
        protected const int ENDGAME_AUGMENT_HEIGHT = 180;
        protected const int LINESCORE_X_OFFSET = 100;
        protected const int LINESCORE_Y_OFFSET = 90;
        protected const int PERIOD_COLUMN_WIDTH = 80;

        /// <summary>
        /// Text is drawn twice: a black copy shifted by this offset, then the white copy on top,
        /// giving a drop shadow.
        /// </summary>
        protected static readonly Vector2 SHADOW_OFFSET = new Vector2(2, 2);

        /// <summary>
        /// These positions are absolute in layout space and do not move with _rect.
        /// </summary>
        static readonly Vector2 GRAPHIC_POSITION_OFFENSE = new Vector2(150, 350);
        static readonly Vector2 GRAPHIC_POSITION_DEFENSE = new Vector2(1020, 350);
        static readonly Vector2 LABEL_POSITION_OFFENSE = new Vector2(350, 250);
        static readonly Vector2 LABEL_POSITION_DEFENSE = new Vector2(1320, 250);
        static readonly Vector2 LABEL_POSITION_TITLE = new Vector2(840, 150);

        protected Rectangle _rect;
        protected Point _center;

        protected QuickballGame _quickballGame;
        protected DialogBox _frame;

        public ControllerLayoutBox(QuickballGame game, SpriteBatch spriteBatch, PlatformUtil.PopupMessage.PopupMessageManager manager)
            : base(game, spriteBatch, manager)
        {
            // The box sits at (100, 100) with size 1740 by 824, so it spans x 100 to 1840 and y
            // 100 to 924; _center is relative to the box, here (870, 412).
            _rect = new Rectangle(LINESCORE_X_OFFSET, LINESCORE_X_OFFSET,
                                              1740, 824);
            _quickballGame = game;
            _center.X = _rect.Width / 2;
            _center.Y = _rect.Height / 2;

            _frame = new DialogBox(spriteBatch, _rect, 1.0f, false);
        }


        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            Color fgColor = new Color(1.0f, 1.0f, 1.0f, _currentAlpha);
            Color shadowColor = new Color(0.0f, 0.0f, 0.0f, _currentAlpha);


            // Drawing uses the _mtxSpriteScale transform, so all coordinates here are in that
            // unscaled layout space; every draw below must stay between this Begin and the End at
            // the close of the method.
            _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);

            _frame.draw();

            // The contents appear only when _currentAlpha equals _maxAlpha exactly; for example
            // 0.5 of a maximum 1.0 gives 0.5, so only the frame is drawn mid-fade.
            float curAlpha = _currentAlpha / _maxAlpha;
            if (curAlpha == 1)
            {
                // Close message
                Vector2 btnTitlePos = new Vector2(_rect.X + _rect.Width - 170, _rect.Y + _rect.Height - 72);
                // With the box above, the A glyph lands at (1670, 852) and the Close label 58
                // units further right, at x 1728.
                _spriteBatch.Draw(_quickballGame.AppSprites.ButtonA, btnTitlePos, Color.White);
                btnTitlePos.X += COMMAND_X_OFFSET;

                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Close", btnTitlePos + SHADOW_OFFSET, Color.Black);
                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Close", btnTitlePos, Color.White);

                Menus.MenuSprites mSprites = QuickballGame.getInstance().MenuSprites;

                Vector2 pos = new Vector2(GRAPHIC_POSITION_OFFENSE.X, GRAPHIC_POSITION_OFFENSE.Y);
                _spriteBatch.Draw(mSprites.ControllerLayoutOffense, pos, Color.White);

                pos = new Vector2(GRAPHIC_POSITION_DEFENSE.X, GRAPHIC_POSITION_DEFENSE.Y);
                _spriteBatch.Draw(mSprites.ControllerLayoutDefense, pos, Color.White);

                pos = new Vector2(LABEL_POSITION_TITLE.X, LABEL_POSITION_TITLE.Y);
                _spriteBatch.DrawString(_quickballGame.MenuFont, "Controls", pos, new Color(255, 255, 128));

                pos = new Vector2(LABEL_POSITION_OFFENSE.X, LABEL_POSITION_OFFENSE.Y);
                _spriteBatch.DrawString(_quickballGame.MenuFont, "Offense", pos, Color.White);

                pos = new Vector2(LABEL_POSITION_DEFENSE.X, LABEL_POSITION_DEFENSE.Y);
                _spriteBatch.DrawString(_quickballGame.MenuFont, "Defense", pos, Color.White);

            }

            _spriteBatch.End();
        }
    }
}
