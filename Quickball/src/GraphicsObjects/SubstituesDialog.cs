/*
 * Shows a popup in which one controller rearranges a team's lineup. The lineup has an on-field
 * column of four positions and an available column of up to five players, and the result is either
 * passed to the running game or dropped. The constructor fills _playerInfos from the game's
 * current state. processInput moves a cursor and picks and swaps entries in that array. Draw
 * renders the same array each frame once the fade-in is complete. Nothing reaches the game until A
 * hands the whole array to setNewPlayers, and the Y command rebuilds the array from the roster as
 * either the starters or the second string.
 */
using System;
using Quickball;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quickball.GameObjects;
using Quickball.FieldObjects.PlayerObjects;
using PlatformUtil;
using PlatformUtil.PopupMessage;
using Microsoft.Xna.Framework.Input;

namespace Quickball.GraphicsObjects
{
    public class SubstituesDialog : TimedMessage
    {
        /// <summary>
        /// Every label is drawn twice: in black at this offset, then in its own colour on top,
        /// which gives a drop shadow.
        /// </summary>
        protected static readonly Vector2 SHADOW_OFFSET = new Vector2(2, 2);
        /// <summary>
        /// These are the highlight colours per column, red for on-field and green for available;
        /// Draw also uses them as the text colour of the currently picked player.
        /// </summary>
        protected static readonly Color IN_GAME_CURSOR_COLOR = new Color(255, 0, 0);
        protected static readonly Color SUBS_CURSOR_COLOR = new Color(0, 255, 0);

        protected const float BEEP_VOLUME = 0.6f;

        /// <summary>
        /// The stamina bar texture is stretched vertically by this factor, while its width is
        /// cropped rather than scaled.
        /// </summary>
        protected const float STAMINA_BAR_HEIGHT_FACTOR = 3.0f;
        protected const int STAMINA_BAR_X_OFFSET = 20;
        protected const int STAMINA_BAR_Y_OFFSET = 15;
        protected const int TEXT_X = 4;
        protected const int COL1_NAME_X_OFFSET = 66;
        protected const int TEXT_Y = 4;

        protected const int IN_GAME_X = TEXT_X;
        /// <summary>
        /// This is the left edge of the available column relative to the dialog and also the width
        /// of the on-field highlight, so the two highlights meet at this x.
        /// </summary>
        protected const int SUBS_X = 768;

        /// <summary>
        /// These are the x positions of the four command icons along the bottom row; each label
        /// starts ROW_HEIGHT + TEXT_X pixels right of its icon.
        /// </summary>
        protected const int STARTERS_ICON_X = 560;
        protected const int SELECT_ICON_X = 920;
        protected const int ACCEPT_ICON_X = 1120;
        protected const int CANCEL_ICON_X = 1320;
        protected const int ROW_HEIGHT = 48;

        protected const int COMMAND_X_OFFSET = TEXT_X;
        protected const int COMMAND_Y_OFFSET = 6;

        /// <summary>
        /// These are the dialog bounds; every drawing position is an offset from their X and Y.
        /// </summary>
        protected Rectangle _rect;
        protected Point _center;

        protected QuickballGame _quickballGame;
        /// <summary>
        /// Only presses from this controller are read.
        /// </summary>
        protected PlayerIndex _index;
        protected int _team;

        /// <summary>
        /// This is the row under the cursor in the current column: 0 to 3 on the field, 0 to 4 in
        /// the available column.
        /// </summary>
        protected int _cursorIndex;
        protected bool _inGameColumn;

        /// <summary>
        /// These fields hold the pending pick for X: the column (true means on-field, as with
        /// _inGameColumn), the row and the player; a null _selectedInfo means nothing is picked.
        /// </summary>
        protected bool _selectedColumn;
        /// <summary>
        /// True when roster slots 1 to 4 are all on the field; it decides what Y does and which
        /// label it shows.
        /// </summary>
        protected bool _startersInGame;
        protected int _selectedIndex;
        protected PlayerInfo _selectedInfo;

        /// <summary>
        /// Entries [0, 0..3] are the on-field players in position order, and no shown code writes
        /// [0, 4]; entries [1, 0..4] are the available players.
        /// </summary>
        protected PlayerInfo[,] _playerInfos;

        protected DialogBox _frame;

        public SubstituesDialog(QuickballGame game, SpriteBatch spriteBatch, PopupMessageManager manager,
            Rectangle rect, int team, PlayerIndex index) : base(game, spriteBatch, manager)
        {
            _rect = rect;
            _center = new Point(_rect.Width / 2, _rect.Height / 2);
            _quickballGame = game;
            _team = team;
            _index = index;
            _cursorIndex = 0;
            _inGameColumn = true;
            _selectedInfo = null;
            _frame = new DialogBox(spriteBatch, rect, 1.0f, true);
            _playerInfos = new PlayerInfo[2, 5];

            // This must run after _team and _quickballGame are set, since it reads the roster and
            // the on-field state through them.
            fillPlayerInfos();
        }

        /// <summary>
        /// Walks roster slots 1 to 9 (slot 0 is never read) and appends each player not currently
        /// on the field to the available column. It clears _startersInGame when any of slots 1 to 4
        /// is among them. The on-field column then comes from the game's current players at
        /// positions 1 to 4, not from the roster. When those four are among slots 1 to 9, the other
        /// five fill the available column exactly.
        /// </summary>
        private void fillPlayerInfos()
        {
            _startersInGame = true;
            int inGameCounter = 0;
            int subsCounter = 0;

            for (int i = 1; i < 10; i++)
            {
                PlayerInfo player = _quickballGame.GameInstance.Teams[_team].Players[i];
                if (!_quickballGame.GameInstance.isPlayerInGame(player, _team))
                {
                    _playerInfos[1, subsCounter++] = player;
                    if (i < 5)
                    {
                        _startersInGame = false;
                    }
                }
            }

            for (int i = 1; i < 5; i++)
            {
                _playerInfos[0, inGameCounter++] = _quickballGame.GameInstance.getPlayer(_team, i).Info;
            }
        }

        /// <summary>
        /// Handles one call's new presses. Movement is one else-if chain and B/A/Y another, so only
        /// one action from each group runs. X is checked separately, so it can act in the same call
        /// after a cursor move, using the moved cursor.
        /// </summary>
        public void processInput(InputProcessor input)
        {
            if (input.isNewButtonDown(_index, Buttons.LeftThumbstickRight) ||
                input.isNewButtonDown(_index, Buttons.DPadRight))
            {
                if (_inGameColumn)
                {
                    _quickballGame.playAmbientSound("LOW_BEEP_2", BEEP_VOLUME);
                }
                _inGameColumn = false;
            }
            else if (input.isNewButtonDown(_index, Buttons.LeftThumbstickLeft) ||
                input.isNewButtonDown(_index, Buttons.DPadLeft))
            {
                if (!_inGameColumn)
                {
                    _quickballGame.playAmbientSound("LOW_BEEP_2", BEEP_VOLUME);
                }
                // The on-field column has only rows 0 to 3, so a cursor on row 4 of the available
                // column is pulled back to 3 when it crosses over.
                if (_cursorIndex > 3)
                {
                    _cursorIndex = 3;
                }
                _inGameColumn = true;
            }
            else if (input.isNewButtonDown(_index, Buttons.LeftThumbstickUp) ||
                input.isNewButtonDown(_index, Buttons.DPadUp))
            {
                if (_cursorIndex > 0)
                {
                    _quickballGame.playAmbientSound("LOW_BEEP_2", BEEP_VOLUME);
                    _cursorIndex--;
                }
            }
            else if (input.isNewButtonDown(_index, Buttons.LeftThumbstickDown) ||
                input.isNewButtonDown(_index, Buttons.DPadDown))
            {
                int upperBound = (_inGameColumn) ? 3 : 4;
                if (_cursorIndex < upperBound)
                {
                    _quickballGame.playAmbientSound("LOW_BEEP_2", BEEP_VOLUME);
                    _cursorIndex++;
                }
            }

            // Cancelling only fades out; nothing from _playerInfos is passed to the game.
            if (input.isNewButtonDown(_index, Buttons.B))
            {
                _quickballGame.playAmbientSound("TWO_TONES_5");
                startFadeOut();
            }
            else if (input.isNewButtonDown(_index, Buttons.A))
            {
                //Call subs in the game object
                _quickballGame.GameInstance.setNewPlayers(_playerInfos, _team);
                _quickballGame.playAmbientSound("TWO_TONES_6");
                startFadeOut();
            }
            else if (input.isNewButtonDown(_index, Buttons.Y))
            {
                _quickballGame.playAmbientSound("TWO_TONES_4", BEEP_VOLUME);
                // Y rebuilds the lineup below, so a remembered row and column would no longer
                // point at the picked player.
                _selectedInfo = null;
                if (_startersInGame)
                {
                    put2ndStringInLineup();
                }
                else
                {
                    putStartersInLineup();
                }
            }

            // X works in two presses. The first remembers the entry under the cursor. The second
            // either cancels the pick (same player) or swaps the two entries.
            if (input.isNewButtonDown(_index, Buttons.X))
            {
                int columnToProcess = (_inGameColumn) ? 0 : 1;

                if (_selectedInfo == null)
                {
                    _selectedInfo = _playerInfos[columnToProcess, _cursorIndex];
                    _selectedIndex = _cursorIndex;
                    _selectedColumn = _inGameColumn;
                    _quickballGame.playAmbientSound("TWO_TONES_4", BEEP_VOLUME);
                }
                else
                {
                    // This is a reference comparison, so pressing X on the picked player again
                    // cancels the pick.
                    if (_selectedInfo == _playerInfos[columnToProcess, _cursorIndex])
                    {
                        _selectedInfo = null;
                    }
                    else
                    {
                        //Check first that the player selected syncs right up
                        bool selectInGame = _quickballGame.GameInstance.isPlayerInGame(_selectedInfo, _team);
                        // A swap is allowed when the picked player is on the field in the running
                        // game, or when the cursor is in the on-field column. The check is made
                        // against the game, not against _playerInfos. So if a player who is
                        // available in the game is picked and the cursor then rests on another
                        // available row, the swap is refused, the pick stays and an error beep
                        // plays.
                        if (selectInGame || _inGameColumn)
                        {
                            PlayerInfo temp = _playerInfos[columnToProcess, _cursorIndex];

                            _playerInfos[columnToProcess, _cursorIndex] = _selectedInfo;
                            // The displaced entry goes to the picked player's remembered slot, so
                            // the two trade places even when both are in the same column.
                            _playerInfos[(_selectedColumn) ? 0 : 1, _selectedIndex] = temp;
                            _quickballGame.playAmbientSound("TWO_TONES_4", BEEP_VOLUME);

                            _selectedInfo = null;
                        }
                        else
                        {
                            _quickballGame.playAmbientSound("FUNNY_BEEP", BEEP_VOLUME);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the frame on every call, but the title, cursor, commands and lists only at full
        /// alpha, so only the box shows while fading.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // This is 1.0 only at full opacity; at any other value the content block below is
            // skipped.
            float scaleFactor = _currentAlpha / _maxAlpha;

            _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);

            _frame.draw();

            if (scaleFactor == 1.0f)
            {
                
                Vector2 textLoc = new Vector2(_rect.X + TEXT_X, _rect.Y + TEXT_Y);
                String titleText = "Substitute Players - " + _quickballGame.GameInstance.Teams[_team].City;
                _spriteBatch.DrawString(_quickballGame.MenuFont, titleText, textLoc + SHADOW_OFFSET, Color.Black);
                _spriteBatch.DrawString(_quickballGame.MenuFont, titleText, textLoc, Color.White);

                // The column headers sit two rows below the title, and the player rows start one
                // row below the headers.
                textLoc.Y += ROW_HEIGHT * 2;
                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "On Field", textLoc + SHADOW_OFFSET, Color.Black);
                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "On Field", textLoc, Color.Yellow);
                textLoc.X = _rect.X + SUBS_X;
                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Available", textLoc + SHADOW_OFFSET, Color.Black);
                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Available", textLoc, Color.Yellow);
                textLoc.Y += ROW_HEIGHT;

                // Each column keeps its own y, since both lists are drawn in one loop and can hold
                // different numbers of entries.
                int inGameYLoc = (int)textLoc.Y;
                int subsYLoc = (int)textLoc.Y;

                Color color;
                // The cursor pulses: its RGB and its alpha (at 60% of the factor) are scaled by
                // this value from TimeHelper with an interval argument of 600.
                float colorMult = TimeHelper.getIntervalPct(600);

                if (_inGameColumn)
                {
                    color = IN_GAME_CURSOR_COLOR;
                    color = new Color((float)color.R / 255.0f * colorMult,
                        (float)IN_GAME_CURSOR_COLOR.G / 255.0f * colorMult,
                        (float)IN_GAME_CURSOR_COLOR.B / 255.0f * colorMult,
                        colorMult * 0.6f);

                    // The row's top is the first list row, plus _cursorIndex rows, plus 4 pixels.
                    _spriteBatch.Draw(_quickballGame.AppSprites.Square, new Rectangle(_rect.X,
                        (int)textLoc.Y + _cursorIndex * ROW_HEIGHT + 4,
                        SUBS_X, ROW_HEIGHT), color);
                }
                else
                {
                    color = SUBS_CURSOR_COLOR;
                    color = new Color((float)color.R / 255.0f * colorMult,
                        (float)SUBS_CURSOR_COLOR.G / 255.0f * colorMult,
                        (float)SUBS_CURSOR_COLOR.B / 255.0f * colorMult,
                        colorMult * 0.6f);

                    // The available highlight runs from SUBS_X to the dialog's right edge.
                    _spriteBatch.Draw(_quickballGame.AppSprites.Square, new Rectangle(_rect.X + SUBS_X,
                        (int)textLoc.Y + _cursorIndex * ROW_HEIGHT + 4,
                        _rect.Width - SUBS_X, ROW_HEIGHT), color);
                }

                //Draw command text
                _spriteBatch.Draw(_quickballGame.AppSprites.ButtonY,
                    new Vector2(_rect.X + STARTERS_ICON_X,
                        _rect.Y + _rect.Height - ROW_HEIGHT - COMMAND_Y_OFFSET), Color.White);
                _spriteBatch.Draw(_quickballGame.AppSprites.ButtonX,
                    new Vector2(_rect.X + SELECT_ICON_X,
                        _rect.Y + _rect.Height - ROW_HEIGHT - COMMAND_Y_OFFSET), Color.White);
                _spriteBatch.Draw(_quickballGame.AppSprites.ButtonA,
                    new Vector2(_rect.X + ACCEPT_ICON_X,
                        _rect.Y + _rect.Height - ROW_HEIGHT - COMMAND_Y_OFFSET), Color.White);
                _spriteBatch.Draw(_quickballGame.AppSprites.ButtonB,
                    new Vector2(_rect.X + CANCEL_ICON_X,
                        _rect.Y + _rect.Height - ROW_HEIGHT - COMMAND_Y_OFFSET), Color.White);

                // Every icon and label shares one baseline: ROW_HEIGHT plus COMMAND_Y_OFFSET above
                // the dialog's bottom edge.
                textLoc = new Vector2(_rect.X + STARTERS_ICON_X + ROW_HEIGHT + TEXT_X,
                        _rect.Y + _rect.Height - ROW_HEIGHT - COMMAND_Y_OFFSET);

                // The label names what Y will do next, the second string when the starters are on
                // the field and the starters otherwise.
                String commandText = (_startersInGame) ? "Insert 2nd String" : "Insert Starters";
                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, commandText,
                    textLoc + SHADOW_OFFSET, Color.Black);
                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, commandText,
                    textLoc, Color.White);

                // The label reads Switch while a pick is pending, matching the second X press in
                // processInput.
                commandText = "Select";
                if (_selectedInfo != null)
                {
                    commandText = "Switch";
                }
                textLoc = new Vector2(_rect.X + SELECT_ICON_X + ROW_HEIGHT + TEXT_X,
                        _rect.Y + _rect.Height - ROW_HEIGHT - COMMAND_Y_OFFSET);
                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, commandText,
                    textLoc + SHADOW_OFFSET, Color.Black);
                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, commandText,
                    textLoc, Color.White);

                textLoc = new Vector2(_rect.X + ACCEPT_ICON_X + ROW_HEIGHT + TEXT_X,
                        _rect.Y + _rect.Height - ROW_HEIGHT - COMMAND_Y_OFFSET);
                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Accept",
                    textLoc + SHADOW_OFFSET, Color.Black);
                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Accept",
                    textLoc, Color.White);

                textLoc = new Vector2(_rect.X + CANCEL_ICON_X + ROW_HEIGHT + TEXT_X,
                        _rect.Y + _rect.Height - ROW_HEIGHT - COMMAND_Y_OFFSET);
                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Cancel",
                    textLoc + SHADOW_OFFSET, Color.Black);
                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, "Cancel",
                    textLoc, Color.White);


                // A null entry gets no row, so the next non-null player in that column takes the
                // following y.
                for (int column = 0; column < 2; column++)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        PlayerInfo player = _playerInfos[column, i];
                        if (player != null)
                        {
                            //Text
                            int totalInches = (int)player.Attributes.Height;
                            // Height is held in inches, so 75 gives 75 / 12 = 6 feet and 75 % 12 =
                            // 3 inches, shown as 6'-3".
                            int feet = totalInches / 12;
                            int inches = totalInches % 12;
                            String text = "#" + player.Number + " " + player.getFullName() +
                                "  (" + feet + "'-" + inches + "\", " + player.Attributes.Weight + ")";
                            // The text is measured so that the stamina bar can start
                            // STAMINA_BAR_X_OFFSET past its end.
                            int width = (int)_quickballGame.MenuFontSmall.MeasureString(text).X;

                            //Color
                            if (column == 0)
                            {                            
                                color = Color.White;
                                // The picked player is tinted with its column's cursor colour.
                                if (player == _selectedInfo)
                                {
                                    color = IN_GAME_CURSOR_COLOR;
                                }

                                textLoc = new Vector2(_rect.X + IN_GAME_X, inGameYLoc);
                                // Row i is labelled as position i + 1, the same numbering
                                // fillPlayerInfos uses with getPlayer.
                                _spriteBatch.DrawString(_quickballGame.MenuFontSmall,
                                    Player.getPositionString(i + 1) + ":", textLoc + SHADOW_OFFSET, Color.Black);
                                _spriteBatch.DrawString(_quickballGame.MenuFontSmall,
                                    Player.getPositionString(i + 1) + ":", textLoc, color);
                                textLoc = new Vector2(_rect.X + IN_GAME_X + COL1_NAME_X_OFFSET, inGameYLoc);
                                _spriteBatch.DrawString(_quickballGame.MenuFontSmall,
                                    text, textLoc + SHADOW_OFFSET, Color.Black);
                                _spriteBatch.DrawString(_quickballGame.MenuFontSmall,
                                    text, textLoc, color);

                                inGameYLoc += ROW_HEIGHT;                             
                            }
                            else
                            {
                                color = Color.White;
                                if (player == _selectedInfo)
                                {
                                    color = SUBS_CURSOR_COLOR;
                                }

                                textLoc = new Vector2(_rect.X + SUBS_X, subsYLoc);
                                _spriteBatch.DrawString(_quickballGame.MenuFontSmall,
                                    text, textLoc + SHADOW_OFFSET, Color.Black);
                                _spriteBatch.DrawString(_quickballGame.MenuFontSmall, text, textLoc, color);
                                subsYLoc += ROW_HEIGHT;                            
                            }


                            //Stamina Bar
                            drawStaminaBar(player, new Vector2(textLoc.X + width + STAMINA_BAR_X_OFFSET, 
                                textLoc.Y + STAMINA_BAR_Y_OFFSET));
                        }
                    }
                }
            }

            _spriteBatch.End();
        }

        /// <summary>
        /// Draws a background 2 pixels larger on the left and top, as wide as its own texture and
        /// as tall as the stretched bar plus 4, then draws the bar over it. The source rectangle
        /// cuts the bar to Stamina times its texture width instead of squeezing it. For example,
        /// with a 100-pixel texture and Stamina 0.5, the left 50 pixels show, stretched
        /// STAMINA_BAR_HEIGHT_FACTOR times vertically. The sprites come from
        /// QuickballGame.getInstance(), not from _quickballGame.
        /// </summary>
        private void drawStaminaBar(PlayerInfo player, Vector2 position)
        {
            GameSprites sprites = QuickballGame.getInstance().GameInstance.Sprites;

            Rectangle rect = new Rectangle((int)position.X - 2, (int)position.Y - 2, sprites.StaminaBackground.Width,
                (int)((float)sprites.StaminaBar.Height * STAMINA_BAR_HEIGHT_FACTOR + 4.0f));
            _spriteBatch.Draw(sprites.StaminaBackground, rect, Color.White);

            rect = new Rectangle((int)position.X, (int)position.Y,
                (int)((float)sprites.StaminaBar.Width * player.Stamina),
                (int)((float)sprites.StaminaBar.Height * STAMINA_BAR_HEIGHT_FACTOR));
            _spriteBatch.Draw(sprites.StaminaBar, rect, new Rectangle(0, 0, rect.Width, sprites.StaminaBar.Height),
                Color.White);
        }

        /// <summary>
        /// Roster slots 1 to 4 fill on-field rows 0 to 3 and slots 5 to 9 fill available rows 0 to
        /// 4, replacing every entry in both columns.
        /// </summary>
        private void putStartersInLineup()
        {
            for (int i = 1; i < 10; i++)
            {
                if (i < 5)
                {
                    _playerInfos[0, i - 1] = _quickballGame.GameInstance.Teams[_team].Players[i];
                }
                else
                {
                    _playerInfos[1, i - 5] = _quickballGame.GameInstance.Teams[_team].Players[i];
                }
            }
            _startersInGame = true;
        }

        /// <summary>
        /// Puts each of roster slots 5 to 9 on the field at its SubPosition (1 to 4, stored as rows
        /// 0 to 3), first come first served. Slots 1 to 4, and any reserve whose position is
        /// already taken, go to the available column in roster order. For example, if slots 5 and 6
        /// both have SubPosition 2, slot 5 takes row 1 and slot 6 is listed as available. A
        /// position that no reserve claims keeps whatever entry its row already held.
        /// </summary>
        private void put2ndStringInLineup()
        {
            int subsCounter = 0;
            bool[] playersForPositions = { false, false, false, false };

            for (int i = 0; i < 4; i++)
            {
                playersForPositions[i] = false;
            }

            for (int i = 1; i < 10; i++)
            {
                // SubPosition is read for every slot, including 1 to 4, and used as an index, so
                // it must lie in 1 to 4 for all of them.
                int position = _quickballGame.GameInstance.Teams[_team].Players[i].SubPosition - 1;
                if (i >= 5 && !playersForPositions[position])
                {
                    _playerInfos[0, position] = _quickballGame.GameInstance.Teams[_team].Players[i];
                    playersForPositions[position] = true;
                }
                else
                {
                    _playerInfos[1, subsCounter++] = _quickballGame.GameInstance.Teams[_team].Players[i];
                }
            }

            _startersInGame = false;
        }
    }
}
