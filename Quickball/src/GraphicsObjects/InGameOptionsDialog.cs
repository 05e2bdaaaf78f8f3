/*
 * Shows an in-game options popup that fades in through its TimedMessage base and is driven by one
 * controller. Its rows are the sound and crowd volume sliders, then a difficulty row, then
 * Controls and Quit Game. The difficulty row appears only when the game is neither a league game
 * nor two humans. processInput moves the cursor, edits the settings in place and opens the
 * controller or quit boxes. Draw lays the rows out on the same grid, so the highlight bar lines up
 * with the selected row. Closing with B hands the chosen difficulty to the game instance before
 * the fade-out starts.
 */
using Quickball;
using PlatformUtil;
using PlatformUtil.PopupMessage;
using PlatformUtil.Settings;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PlatformUtil.Menu.Screens;

using Quickball.GameObjects;
using Quickball.FieldObjects;
using Quickball.AI;

namespace Quickball.GraphicsObjects
{
    public class InGameOptionsDialog : TimedMessage
    {
        /// <summary>
        /// These serve both as indexes into _settings and as row numbers, since the first rows of
        /// the dialog are these settings in the same order.
        /// </summary>
        protected const int SOUND_VOLUME_SETTING = 0;
        protected const int CROWD_VOLUME_SETTING = 1;
        protected const int AI_SKILL_SETTING = 2;

        protected const int SHOW_CONTROLLER = 3;

        protected static readonly Vector2 SHADOW_OFFSET = new Vector2(2, 2);

        /// <summary>
        /// Base cursor colour; Draw scales each channel by a time-based percentage.
        /// </summary>
        protected static readonly Color CURSOR_COLOR = new Color(0.65f, 0.78f, 0.91f);

        protected const int SLIDER_Y_OFFSET = 4;

        protected const int SLIDER_BAR_WIDTH = 200;
        protected const int SLIDER_BAR_HEIGHT = 50;
        protected const int SLIDER_BUTTON_WIDTH = 50;
        protected const int SLIDER_BAR_X = 320;

        /// <summary>
        /// Rows start TOP_SETTING_Y below the dialog's top and are ROW_HEIGHT apart, for both the
        /// labels and the cursor bar.
        /// </summary>
        protected const int ROW_HEIGHT = 50;
        protected const int TEXT_X = 20;
        protected const int TITLE_Y = 6;
        protected const int TOP_SETTING_Y = 120;

        protected const float BG_ALPHA = 1;

        protected Rectangle _rect;
        protected Point _center;
        protected DialogBox _frame;
        protected QuickballGame _quickballGame;
        protected PlayerIndex _index;
        protected int _numSettings;
        protected int _selected;
        protected int _aiTeam;
        protected GameSetting[] _settings;
        protected bool _bCantChangeDifficulty;

        public InGameOptionsDialog(QuickballGame game, SpriteBatch spriteBatch, PopupMessageManager manager, Rectangle rect, PlayerIndex index) : base(game, spriteBatch, manager)
        {
            _rect = rect;
            // Half the width and height, measured within the rectangle rather than on screen.
            _center = new Point(_rect.Width/2, _rect.Height/2);
            _quickballGame = game;
            _index = index;

            _frame = new DialogBox(spriteBatch, rect, BG_ALPHA, true);

            // League games and two-human games lock the difficulty, which drops the difficulty row
            // and leaves four rows instead of five.
            _bCantChangeDifficulty = (_quickballGame.GameInstance.isLeagueGame() || _quickballGame.GameInstance.isGameTwoHumans());
            _aiTeam = 0;

            _numSettings = _bCantChangeDifficulty ? 4 : 5;

            // Only the value rows get entries. The last two slots, for Controls and Quit Game,
            // stay null and are never read, because every use of _settings is guarded by _selected
            // < _numSettings - 2 or by the difficulty flag.
            _settings = new GameSetting[_numSettings];

            _settings[0] = _quickballGame.Settings.getSetting(GameResources.GS_SoundEffectsVolume);
            _settings[1] = _quickballGame.Settings.getSetting(GameResources.GS_CrowdVolume);

            _selected = 0;

            if (!_bCantChangeDifficulty)
            {
                // Difficulty applies to team 1 when that team is all AI, otherwise to team 0; the
                // B handler passes this index to updateAISkill.
                if (_quickballGame.GameInstance.isTeamAllAI(1))
                    _aiTeam = 1;
                
                _settings[AI_SKILL_SETTING] = _quickballGame.Settings.getSetting(GameResources.GS_AISkill);
            }
        }

        /// <summary>
        /// Reads only fresh presses from the dialog's own controller. The branches are exclusive,
        /// so at most one action is handled per call. A beep plays afterwards if the cursor moved
        /// or a value changed.
        /// </summary>
        public void processInput(InputProcessor input)
        {
            bool bBeepOnExit = false;
            if (input.isNewButtonDown(_index, Buttons.DPadDown) ||
                input.isNewButtonDown(_index, Buttons.LeftThumbstickDown))
            {
                bBeepOnExit = true;
                _selected++;
                // Wraps around: with five rows, moving down from row 4 returns to row 0, and
                // moving up from row 0 goes to row 4.
                if (_selected >= _numSettings) _selected = 0;
            }
            else if (input.isNewButtonDown(_index, Buttons.DPadUp) ||
                input.isNewButtonDown(_index, Buttons.LeftThumbstickUp))
            {
                bBeepOnExit = true;
                _selected--;
                if (_selected < 0 ) _selected = _numSettings - 1;
            }
            else if (input.isNewButtonDown(_index, Buttons.DPadLeft) ||
                input.isNewButtonDown(_index, Buttons.LeftThumbstickLeft))
            {
                // Only value rows react; on the Controls and Quit rows, left does nothing.
                if (_selected < _numSettings - 2)
                {
                    GameSetting pSetting = _settings[_selected];
                    // Rows below AI_SKILL_SETTING are volume floats stepped by 0.1; the difficulty
                    // row is an integer stepped by one.
                    if (_selected < AI_SKILL_SETTING)
                    {
                        float tstep = 0.1f;
                        float val = pSetting.getFloatValue();
                        // Lowering stops once the value is zero or below.
                        if (val > 0)
                        {
                            val -= tstep;
                            pSetting.setFloatValue(val);
                            bBeepOnExit = true;
                        }
                    }
                    else
                    {
                        pSetting.setIntValue(pSetting.getIntValue() -1);
                        bBeepOnExit = true;
                    }
                }
            }
            else if ((input.isNewButtonDown(_index, Buttons.DPadRight) ||
                input.isNewButtonDown(_index, Buttons.LeftThumbstickRight) ||
                input.isNewButtonDown(_index, Buttons.A)) &&
                _selected < _numSettings - 2)
            {
                // A on a value row also raises that value, so A reaches the Controls and Quit
                // branches below only on those two rows.
                GameSetting pSetting = _settings[_selected];
                if (_selected < AI_SKILL_SETTING)
                {
                    float tstep = 0.1f;
                    float val = pSetting.getFloatValue();
                    // The value rises only while it is at least one full step below the maximum,
                    // so it never passes getFloatMax. With a maximum of 1, a value of 0.85 becomes
                    // 0.95 and then stops.
                    if (val < pSetting.getFloatMax() - tstep)
                    {
                        val += tstep;
                        pSetting.setFloatValue(val);
                        bBeepOnExit = true;
                    }
                }
                else
                {
                    pSetting.setIntValue(pSetting.getIntValue() + 1);
                    bBeepOnExit = true;
                }
            }
            else if (input.isNewButtonDown(_index, Buttons.A) &&
                _selected == _numSettings - 2)
            {
                // Reached only by A on the row before last, which is Controls in both layouts.
                _quickballGame.GameInstance.showControllerBox();
            }
            else if (input.isNewButtonDown(_index, Buttons.A) &&
                _selected == _numSettings - 1)
            {
                _quickballGame.GameInstance.showQuitBox();
            }
            else if(input.isNewButtonDown(_index, Buttons.B) &&
                !_quickballGame.GameInstance.IsQuitBoxUp)
            {
                // B is ignored while the quit box is up. The difficulty is applied only when the
                // dialog closes, not each time it is changed, and the fade-out starts after that.
                _quickballGame.playAmbientSound("TWO_TONES_6");

                if (!_bCantChangeDifficulty)
                {
                    // The setting's integer is cast straight to AgentSkill, so its values must
                    // line up with that enum.
                    _quickballGame.GameInstance.updateAISkill(_aiTeam, (AgentSkill)_settings[AI_SKILL_SETTING].getIntValue());
                }
                base.startFadeOut();
            }

            if (bBeepOnExit)
                _quickballGame.playAmbientSound("LOW_BEEP_2");



        }

        /// <summary>
        /// Draws the frame on every call but the rows only once fully faded in, all inside one
        /// SpriteBatch pass scaled by _mtxSpriteScale.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
 	        base.Draw(gameTime);

            int width = _quickballGame.AppSprites.BarNW.Width;

            // Fade progress, from 0 to 1.
            float alpha = _currentAlpha/_maxAlpha;
            int x = (int)((1 - alpha) * _center.X);
            int y = (int)((1 - alpha) * _center.Y);
            Rectangle rect = new Rectangle(_rect.X + x, _rect.Y + y, (int)( _rect.Width * alpha), (int)( _rect.Height * alpha));

            Color foregroundColor = new Color(1, 1, 1, _currentAlpha);
            Color shadowColor = new Color(0, 0, 0, _currentAlpha);

            _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, this._mtxSpriteScale);

            _frame.draw();

			
            // Exact equality: the contents appear only when _currentAlpha has reached _maxAlpha.
            if (alpha == 1)
			{
				Texture2D sliderBarTexture = MenuSettingSlider.getSliderBarTexture(_quickballGame);
				Texture2D sliderButtonTexture = MenuSettingSlider.getSliderButtonTexture(_quickballGame);
				
				// Each channel of CURSOR_COLOR is scaled by the TimeHelper percentage for a 600
				// interval, so the bar's brightness follows that percentage.
				float pct = TimeHelper.getIntervalPct(600L);
				Color cursorColor = new Color(CURSOR_COLOR.R / 255f * pct, CURSOR_COLOR.G / 255f * pct, CURSOR_COLOR.B / 255f * pct);
				// The row band sits at TOP_SETTING_Y + _selected * ROW_HEIGHT + 4. For row 2 that
				// is 224 below the dialog top, level with the label drawn at 120 + 2 * 50.
				_spriteBatch.Draw(_quickballGame.AppSprites.Square, new Rectangle(_rect.X + 2, _rect.Y + TOP_SETTING_Y + _selected * ROW_HEIGHT + 4, _rect.Width - 4, ROW_HEIGHT), cursorColor);
              
                Vector2 stringPos = new Vector2(TEXT_X + _rect.X, TITLE_Y + _rect.Y);
                // Each label is drawn twice, black shifted by -2,-2 and then white on top, giving
                // a shadow.
                _spriteBatch.DrawString(_quickballGame.MenuFont, "Options", stringPos - SHADOW_OFFSET, Color.Black);
                _spriteBatch.DrawString(_quickballGame.MenuFont, "Options", stringPos, Color.White);

				stringPos = new Vector2(TEXT_X + _rect.X, TOP_SETTING_Y + _rect.Y);
				_spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Sound FX Volume:", stringPos - SHADOW_OFFSET, Color.Black);
				_spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Sound FX Volume:", stringPos, Color.White);

				// draw slider bar
				_spriteBatch.Draw(
					sliderBarTexture,
					new Rectangle(_rect.X + SLIDER_BAR_X,
									(int)stringPos.Y + SLIDER_Y_OFFSET,
									SLIDER_BAR_WIDTH,
									ROW_HEIGHT),
					Color.White);


				// draw slider button
				int sliderXPosition = _rect.X + SLIDER_BAR_X + (int)(_settings[SOUND_VOLUME_SETTING].getFloatValue() * (float)SLIDER_BAR_WIDTH );
				// The knob's left edge is the bar start plus the value times the bar width, so a
				// volume of 0.5 puts it 100 pixels in.
				_spriteBatch.Draw(sliderButtonTexture, 
					new Rectangle(sliderXPosition,
									(int)stringPos.Y + SLIDER_Y_OFFSET,
									SLIDER_BUTTON_WIDTH,
									ROW_HEIGHT), 
					Color.White);

				// Moves to the next row; this layout must keep the same row order as _settings and
				// the input handling.
				stringPos.Y += ROW_HEIGHT;

				_spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Crowd Volume:", stringPos - SHADOW_OFFSET, Color.Black);
				_spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Crowd Volume:", stringPos, Color.White);

				_spriteBatch.Draw(
					sliderBarTexture,
					new Rectangle(_rect.X + SLIDER_BAR_X,
									(int)stringPos.Y + SLIDER_Y_OFFSET,
									SLIDER_BAR_WIDTH,
									ROW_HEIGHT),
					Color.White);


				// draw slider button
				sliderXPosition = _rect.X + SLIDER_BAR_X + (int)(_settings[CROWD_VOLUME_SETTING].getFloatValue() * (float)SLIDER_BAR_WIDTH);
				_spriteBatch.Draw(sliderButtonTexture,
					new Rectangle(sliderXPosition,
									(int)stringPos.Y + SLIDER_Y_OFFSET,
									SLIDER_BUTTON_WIDTH,
									ROW_HEIGHT),
					Color.White);

				stringPos.Y += ROW_HEIGHT;

                // When difficulty is locked this row is skipped, which moves Controls and Quit
                // Game up one row and matches the shorter _numSettings.
                if (!_bCantChangeDifficulty)
                {
                    // The setting's integer is used as an index into its list of names.
                    string difficultyString = "Difficulty: " + _settings[AI_SKILL_SETTING].IntValueNames[_settings[AI_SKILL_SETTING].getIntValue()];
                    _spriteBatch.DrawString(_quickballGame.MenuFontSmall, difficultyString, stringPos - SHADOW_OFFSET, Color.Black);
                    _spriteBatch.DrawString(_quickballGame.MenuFontSmall, difficultyString, stringPos, Color.White);
                    stringPos.Y += ROW_HEIGHT;
                }

                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Controls", stringPos - SHADOW_OFFSET, Color.Black);
                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Controls", stringPos, Color.White);
                stringPos.Y += ROW_HEIGHT;

                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Quit Game", stringPos - SHADOW_OFFSET, Color.Black);
                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Quit Game", stringPos, Color.White);

                Texture2D Bbutton = _quickballGame.AppSprites.ButtonB;
                // The B prompt sits in the bottom-right corner, inset 6 pixels, with the Close
                // label 100 pixels to its left.
                Vector2 bpos = new Vector2(_rect.X + _rect.Width - Bbutton.Width - 6, _rect.Y + _rect.Height - Bbutton.Height - 6);
                _spriteBatch.Draw(Bbutton, bpos, Color.White);

                bpos.X -= 100;
                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Close", bpos - SHADOW_OFFSET, Color.Black);
                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Close", bpos, Color.White);
            }

            _spriteBatch.End();
        }
    }
}
