/*
 * Shows the popup between periods and at the end of the game. The frame is drawn on every call,
 * but text and buttons appear only once the fade reaches full alpha. At game end the box is 180
 * pixels taller and holds a winner banner, a line score with one column per period plus Total, and
 * Exit and stats prompts. Otherwise it names the period just ended, notes the side switch, and
 * offers Continue once the game can restart and substitutions are done. Layout uses fixed pixel
 * offsets from the box corner, pushed down by the added height.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using PlatformUtil;
using PlatformUtil.PopupMessage;
using KiloWatt.Base.Graphics;
using Quickball.GameObjects;

namespace Quickball.GraphicsObjects
{
    public class EndOfPeriodBox : TimedMessage
    {
        protected const int TEXT_X = 20;
        protected const int TEXT_Y = 20;
        /// <summary>
        /// Row pitch shared by the button prompts and the line score rows.
        /// </summary>
        protected const int BUTTON_TEXT_HEIGHT = 48; // goes up by 48 a line
        protected const int COMMAND_X_OFFSET = 58;
        protected const int BUTTON_TEXT_Y = 164;
        /// <summary>
        /// Extra height that makes room for the line score at game end.
        /// </summary>
        protected const int ENDGAME_AUGMENT_HEIGHT = 180;

        protected const int LINESCORE_X_OFFSET = 100;
        protected const int LINESCORE_Y_OFFSET = 90;
        protected const int PERIOD_COLUMN_WIDTH = 80;

        protected Rectangle _rect;
        protected Point _center;
        protected QuickballGame _quickballGame;
        protected GameInstance _gi;
        protected int _augment;

        protected DialogBox _frame;

        protected static readonly Vector2 SHADOW_OFFSET = new Vector2(2, 2);

        public EndOfPeriodBox(QuickballGame game, SpriteBatch spriteBatch, PopupMessageManager manager, Rectangle rect)
            : base(game, spriteBatch, manager)
        {
            _rect = rect;
            _quickballGame = game;
            _gi = _quickballGame.GameInstance;
            // The state is read once here, so the box size stays fixed for the popup's life even
            // though Draw checks the state again on each call.
            if (_gi.State == GameState.END_GAME)
            {
                _augment = ENDGAME_AUGMENT_HEIGHT;
            }
            else
            {
                _augment = 0;
            }
            // Half the added height goes above the box to keep it centred: a box 200 high at Y 100
            // becomes 380 high at Y 10.
            _rect.Height += _augment;
            _rect.Y -= _augment / 2;
            _center = new Point(_rect.Width / 2, _rect.Height / 2);

            _frame = new DialogBox(spriteBatch, _rect, 0.5f, false);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            Color lightColor = new Color(1.0f, 1.0f, 1.0f, _currentAlpha);
            Color graphicsColor = new Color(0.0f, 0.0f, 0.0f, _currentAlpha);

            // _mtxSpriteScale transforms every sprite in this batch, so all the offsets below are
            // in layout units before scaling.
            _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);

            _frame.draw();

            float percentAlpha = _currentAlpha / _maxAlpha;
            // Text only appears when alpha is exactly at its maximum, so nothing but the frame
            // shows while fading.
            if (percentAlpha == 1.0f)
            {
                Vector2 vPos;
                string text;
                Color primaryColor;
                Color secondaryColor;

                vPos = new Vector2(_rect.X + TEXT_X, _rect.Y + TEXT_Y);
                if (_gi.State == GameState.END_GAME)
                {
                    // Team 1 wins on a higher score and team 0 on a lower one; equal scores are
                    // shown as a tie in black and white.
                    if (_gi.Teams[1].Score > _gi.Teams[0].Score)
                    {
                        text = _gi.Teams[1].Name + " win!";
                        primaryColor = _gi.Teams[1].PrimaryColor;
                        secondaryColor = _gi.Teams[1].SecondaryColor;
                    }
                    else if (_gi.Teams[1].Score < _gi.Teams[0].Score)
                    {
                        text = _gi.Teams[0].Name + " win!";
                        primaryColor = _gi.Teams[0].PrimaryColor;
                        secondaryColor = _gi.Teams[0].SecondaryColor;
                    }
                    else
                    {
                        text = "The game is a tie.";
                        primaryColor = Color.Black;
                        secondaryColor = Color.White;
                    }

                    // Banner 96 pixels tall, inset 16 from the sides and top, filled with the
                    // winner's primary colour converted from bytes to 0–1 floats and given the
                    // current alpha.
                    _spriteBatch.Draw(_quickballGame.AppSprites.Square, new Rectangle(_rect.X + 16, _rect.Y + 16, _rect.Width - 32, 96),
                        new Color((float)primaryColor.R / (float)255, (float)primaryColor.G / (float)255, (float)primaryColor.B / (float)255, _currentAlpha));
                }
                else
                {
                    // Names the period before _gi.Period as the one that has ended.
                    text = "End of " + GameInstance.getPeriodString(_gi.Period - 1) + " period.";
                    secondaryColor = Color.White;
                }
                // Each string is drawn twice, black at a 2-pixel offset and then in colour on top,
                // for a drop shadow.
                _spriteBatch.DrawString(_quickballGame.MenuFont, text, vPos + SHADOW_OFFSET, Color.Black);
                _spriteBatch.DrawString(_quickballGame.MenuFont, text, vPos, secondaryColor);

                // The Y button sits one row below the main command row, beside the 'View game
                // stats' text drawn last.
                vPos = new Vector2(_rect.X + 20, _rect.Y + BUTTON_TEXT_Y + BUTTON_TEXT_HEIGHT + _augment);
                _spriteBatch.Draw(_quickballGame.AppSprites.ButtonY, vPos, Color.White);

                if (_gi.State == GameState.END_GAME)
                {
                    Color lineColor = _gi.Teams[0].SecondaryColor;
                    // The header row of period labels is at Y + 48 + 90 = Y + 138, and the team
                    // abbreviations start one row below it.
                    vPos = new Vector2(_rect.X + 20 + LINESCORE_X_OFFSET, _rect.Y + BUTTON_TEXT_HEIGHT + LINESCORE_Y_OFFSET + BUTTON_TEXT_HEIGHT);
                    text = _gi.Teams[0].Abbreviation;
                    StringHelper.drawShadowedString(text, _spriteBatch, _quickballGame.MenuFontSmall, vPos, Color.White);
                    vPos.Y += BUTTON_TEXT_HEIGHT;
                    lineColor = _gi.Teams[1].SecondaryColor;
                    text = _gi.Teams[1].Abbreviation;
                    StringHelper.drawShadowedString(text, _spriteBatch, _quickballGame.MenuFontSmall, vPos, Color.White);

                    int periodCount;
                    // Period p gets a column at X + 120 + p * 80, so period 1 lands at X + 200 and
                    // period 2 at X + 280; scores read PeriodScore at p - 1.
                    for (periodCount = 1; periodCount <= _gi.Period; periodCount++)
                    {
                        vPos = new Vector2(_rect.X + 20 + LINESCORE_X_OFFSET + (periodCount * PERIOD_COLUMN_WIDTH), _rect.Y + BUTTON_TEXT_HEIGHT + LINESCORE_Y_OFFSET);
                        text = GameInstance.getPeriodString(periodCount);
                        StringHelper.drawShadowedString(text, _spriteBatch, _quickballGame.MenuFontSmall, vPos, Color.White);
                        vPos.Y += BUTTON_TEXT_HEIGHT;
                        text = StringHelper.getFormattedInt(_gi.Teams[0].PeriodScore[periodCount - 1], 3, true);
                        StringHelper.drawShadowedString(text, _spriteBatch, _quickballGame.MenuFontSmall, vPos, Color.White);
                        vPos.Y += BUTTON_TEXT_HEIGHT;
                        text = StringHelper.getFormattedInt(_gi.Teams[1].PeriodScore[periodCount - 1], 3, true);
                        StringHelper.drawShadowedString(text, _spriteBatch, _quickballGame.MenuFontSmall, vPos, Color.White);
                    }
                    // After the loop periodCount is Period + 1, so Total takes the next column:
                    // with 4 periods it sits at X + 520.
                    vPos = new Vector2(_rect.X + 20 + LINESCORE_X_OFFSET + (periodCount * PERIOD_COLUMN_WIDTH), _rect.Y + BUTTON_TEXT_HEIGHT + LINESCORE_Y_OFFSET);
                    text = "Total";
                    StringHelper.drawShadowedString(text, _spriteBatch, _quickballGame.MenuFontSmall, vPos, Color.Yellow);
                    vPos.Y += BUTTON_TEXT_HEIGHT;
                    text = StringHelper.getFormattedInt(_gi.Teams[0].Score, 3, true);
                    StringHelper.drawShadowedString(text, _spriteBatch, _quickballGame.MenuFontSmall, vPos, Color.Yellow);
                    vPos.Y += BUTTON_TEXT_HEIGHT;
                    text = StringHelper.getFormattedInt(_gi.Teams[1].Score, 3, true);
                    StringHelper.drawShadowedString(text, _spriteBatch, _quickballGame.MenuFontSmall, vPos, Color.Yellow);

                    // Exit goes on the main command row, moved down by the added height.
                    vPos = new Vector2(_rect.X + 20, _rect.Y + BUTTON_TEXT_Y + _augment);
                    _spriteBatch.Draw(_quickballGame.AppSprites.ButtonB, vPos, Color.White);
                    vPos = new Vector2(_rect.X + 20 + COMMAND_X_OFFSET, _rect.Y + BUTTON_TEXT_Y + _augment);
                    _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Exit game", vPos + SHADOW_OFFSET, Color.Black);
                    _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Exit game", vPos, Color.White);

                }
                else
                {
                    vPos = new Vector2(_rect.X + 20, _rect.Y + 20 + 88);
                    _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Teams Switch Sides", vPos + SHADOW_OFFSET, Color.Black);
                    _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Teams Switch Sides", vPos, Color.White);

                    // Continue is offered only when the game reports it can restart and
                    // substitutions have finished.
                    if (_gi.RestartReady && _gi.isSubbingCompleted())
                    {
                        vPos = new Vector2(_rect.X + 20, _rect.Y + BUTTON_TEXT_Y + _augment);
                        _spriteBatch.Draw(_quickballGame.AppSprites.ButtonA, vPos, Color.White);
                        vPos = new Vector2(_rect.X + 20 + COMMAND_X_OFFSET, _rect.Y + BUTTON_TEXT_Y + _augment);
                        _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Continue", vPos + SHADOW_OFFSET, Color.Black);
                        _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Continue", vPos, Color.White);
                    }
                }

                // Drawn in both cases, one row under the main command and level with the Y button.
                vPos = new Vector2(_rect.X + 20 + COMMAND_X_OFFSET, _rect.Y + BUTTON_TEXT_Y + BUTTON_TEXT_HEIGHT + _augment);
                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "View game stats", vPos + SHADOW_OFFSET, Color.Black);
                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "View game stats", vPos, Color.White);


            }

            _spriteBatch.End();

        }
    }
}
