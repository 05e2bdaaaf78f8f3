/*
 * Shows one team's profile: a colored name bar with logo and division, an attribute table, the
 * current player's details, a captain portrait and a synopsis. _currentPlayer steps from -1 (the
 * team as a whole) through 9 with left and right input. Each step calls updateTable to relabel and
 * refill the table, so the input bounds and the arrows drawn in Draw must stay in step. The table,
 * captain box and synopsis caption are created on the first Draw. When a LeagueInstance is given,
 * Y opens a StatsScreen for this team, and backing out refreshes a LeagueHomeScreen left showing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PlatformUtil;
using Quickball.GameObjects;
using Quickball.FieldObjects.PlayerObjects;
using Quickball.GraphicsObjects;
using Quickball.LeagueObjects;
using InputProcessor = PlatformUtil.InputProcessor;
using MenuScreen = PlatformUtil.Menu.Screens.MenuScreen;

namespace Quickball.Menus
{
    /// <summary>
    /// Displays an overview of a team and statistics
    /// </summary>
    public class TeamDetailScreen : MenuScreen
    {
        private const int ATTRIBUTE_BAR_WIDTH = 256;
        private const int NAME_BAR_WIDTH = 740;
        private const float FRAME_BG_ALPHA = 0.3f;
        private const int TEXT_X = 200;
        private const int TEAM_NAME_Y = 200;
        /// <summary>
        /// The table and the captain box share TABLE_X; the captain portrait sits at
        /// CAPTAIN_PICTURE_Y, below the table.
        /// </summary>
        private const int TABLE_X = 1000;
        private const int TABLE_Y = 200;
        private const int PLAYER_NAME_Y_OFFSET = 60;
        private const int SUMMARY_LABEL_Y = 550;
        private const int SUMMARY_Y = 580;
        private const int SUMMARY_WIDTH = 680;
        private const int SUMMARY_HEIGHT = 350;
        private const int CAPTAIN_PICTURE_Y = 740;
        private const int CAPTAIN_NAME_X = 1200;
        private const int CAPTAIN_ROW_HEIGHT = 48;

        /// <summary>
        /// Row indices follow the order in which rows are added in initializeTable; row 10 is the
        /// goalie skill row in the team view.
        /// </summary>
        const int ROW_SPEED = 0;
        const int ROW_QUICKNESS = 1;
        const int ROW_PASS_ACC = 2;
        const int ROW_SHOT_ACC = 3;
        const int ROW_SHOT_POWER = 4;
        const int ROW_HANDS = 5;
        const int ROW_JUMP = 6;
        const int ROW_POWER = 7;
        const int ROW_TOUGHNESS = 8;
        const int ROW_STAMINA = 9;
        const int ROW_GOALIE = 10;

        League _league;
        Team _team;
        TeamNames _teamIndex;
        /// <summary>
        /// -1 shows team aggregates, 0 the goalie layout and 1 to 9 the other players' attributes;
        /// the value also indexes _team.Players.
        /// </summary>
        int _currentPlayer;  // -1 = team

        TableFrame _table;
        DialogBox _box;

        LeagueObjects.LeagueInstance _li;
        PlatformUtil.GUI.MultiLineCaption _teamSummary;

        /// <summary>
        /// team is used both to index League.Teams and, cast to int, as the StatsScreen team index.
        /// </summary>
        public TeamDetailScreen(League league, TeamNames team, LeagueObjects.LeagueInstance li)
            : base(GameResources.TeamDetail)
        {
            _league = league;
            _teamIndex = team;
            _team = _league.Teams[(int)team];
            _li = li;

            initialize();

            _overlayData = new ButtonOverlayData();
            _overlayData.StrButtonB = "Back";
            if (_li != null)
            {
                _overlayData.StrButtonY = "Player Stats";
            }
        }

        private void initialize()
        {
            // Starts on the team view.
            _currentPlayer = -1;
        }

        private void initializeTable()
        {
            // Column 0 holds labels and is sized to the width of "Toughness" plus 2 pixels; column
            // 1 holds float values drawn by AttributeBarRenderer within ATTRIBUTE_BAR_WIDTH.
            _table = new TableFrame(ScreenManager.SpriteBatch, new Point(TABLE_X, TABLE_Y), FRAME_BG_ALPHA,
                ScreenManager.FontTiny, true, 2, 0);
            _table.setNumColumns(2);
            _table.setColumnWidth(0, (int)ScreenManager.FontTiny.MeasureString("Toughness").X + 2);
            _table.setColumnWidth(1, ATTRIBUTE_BAR_WIDTH);

            // Eleven rows whose order must match the ROW_ constants and the row indices used in
            // updateTable; the 0f values are placeholders that updateTable fills.
            _table.addData("Speed", 0f);
            _table.addData("Quickness", 0f);
            _table.addData("Passing", 0f);
            _table.addData("Shot Acc.", 0f);
            _table.addData("Shot Pwr.", 0f);
            _table.addData("Hands", 0f);
            _table.addData("Jump", 0f);
            _table.addData("Power", 0f);
            _table.addData("Toughness", 0f);
            _table.addData("Stamina", 0f);
            _table.addData("Goalie", 0f);
            _table.setRenderer(1, new AttributeBarRenderer());

            updateTable();

            // The box is the captain texture plus 16 pixels of margin on each side, matching the
            // +16 offset where Draw places the portrait.
            _box = new DialogBox(ScreenManager.SpriteBatch,
                new Rectangle(TABLE_X, CAPTAIN_PICTURE_Y, _team.Captain.Width + 32, _team.Captain.Height + 32),
                0.1f, false);
        }

        /// <summary>
        /// Any division not listed returns an empty string, so the division line is blank.
        /// </summary>
        private static string getDivisionString(Division division)
        {
            switch (division)
            {
                case Division.ALPHA_EAST:
                    return "Alpha Conference East";
                case Division.ALPHA_WEST:
                    return "Alpha Conference West";
                case Division.BETA_EAST:
                    return "Beta Conference East";
                case Division.BETA_WEST:
                    return "Beta Conference West";
                case Division.SPECIAL:
                    return "Hidden Division";
            }
            return String.Empty;
        }

        private void updateTable()
        {
            // The goalie view relabels the rows with goalie attributes; row 4 is labeled Rebounds
            // but shows HandsFactor, and rows 8 to 10 are blanked with empty labels and 0f.
            if (_currentPlayer == 0) // Goalie
            {
                _table.setData(0, 0, "Reaction");
                _table.setData(0, 1, "Agility");
                _table.setData(0, 2, "Save High");
                _table.setData(0, 3, "Save Low");
                _table.setData(0, 4, "Rebounds"); // 5
                _table.setData(0, 5, "Jump");
                _table.setData(0, 6, "Pass Acc.");
                _table.setData(0, 7, "Speed");
                _table.setData(0, 8, String.Empty);
                _table.setData(0, 9, String.Empty); // 10
                _table.setData(0, ROW_GOALIE, String.Empty);

                _table.setData(1, 0, _team.Players[_currentPlayer].Attributes.ReactionTimeFactor);
                _table.setData(1, 1, _team.Players[_currentPlayer].Attributes.QuicknessFactor);
                _table.setData(1, 2, _team.Players[_currentPlayer].Attributes.SaveHighFactor);
                _table.setData(1, 3, _team.Players[_currentPlayer].Attributes.SaveLowFactor);
                _table.setData(1, 4, _team.Players[_currentPlayer].Attributes.HandsFactor);
                _table.setData(1, 5, _team.Players[_currentPlayer].Attributes.JumpFactor);
                _table.setData(1, 6, _team.Players[_currentPlayer].Attributes.PassAccFactor);
                _table.setData(1, 7, _team.Players[_currentPlayer].Attributes.SpeedFactor);
                _table.setData(1, 8, 0f);
                _table.setData(1, 9, 0f);   // 10
                _table.setData(1, ROW_GOALIE, 0f);

                // Returns early so the labels below are not written over the goalie ones.
                return;
            }   // end currentPlayer == 0

            // Labels for rows 0 to 9 are rewritten on every call because the goalie view replaces
            // them.
            _table.setData(0, 0, "Speed");
            _table.setData(0, 1, "Quickness");
            _table.setData(0, 2, "Passing.");
            _table.setData(0, 3, "Shot Acc.");
            _table.setData(0, 4, "Shot Pwr."); // 5
            _table.setData(0, 5, "Hands");
            _table.setData(0, 6, "Jump");
            _table.setData(0, 7, "Power");
            _table.setData(0, 8, "Toughness");
            _table.setData(0, 9, "Stamina"); // 10

            if (_currentPlayer == -1)   // Team
            {
                // Only the team view uses row 10, showing the team's goalie skill.
                _table.setData(0, ROW_GOALIE, "Goalie");
                _table.setData(1, 0, _team.getTeamSpeed());
                _table.setData(1, 1, _team.getTeamQuickness());
                _table.setData(1, 2, _team.getTeamPassAcc());
                _table.setData(1, 3, _team.getTeamShotAcc());
                _table.setData(1, 4, _team.getTeamShotPower());  // 5
                _table.setData(1, 5, _team.getTeamHands());
                _table.setData(1, 6, _team.getTeamJump());
                _table.setData(1, 7, _team.getTeamPower());
                _table.setData(1, 8, _team.getTeamToughness());
                _table.setData(1, 9, _team.getTeamStamina());   // 10
                _table.setData(1, ROW_GOALIE, _team.getGoalieSkill());
            }
            else // specific player
            {
                // A player's row 10 is emptied so the goalie skill bar does not linger from the
                // team view.
                _table.setData(0, ROW_GOALIE, String.Empty);
                _table.setData(1, 0, _team.Players[_currentPlayer].Attributes.SpeedFactor);
                _table.setData(1, 1, _team.Players[_currentPlayer].Attributes.QuicknessFactor);
                _table.setData(1, 2, _team.Players[_currentPlayer].Attributes.PassAccFactor);
                _table.setData(1, 3, _team.Players[_currentPlayer].Attributes.ShotAccFactor);
                _table.setData(1, 4, _team.Players[_currentPlayer].Attributes.ShotPowerFactor);   // 5
                _table.setData(1, 5, _team.Players[_currentPlayer].Attributes.HandsFactor);
                _table.setData(1, 6, _team.Players[_currentPlayer].Attributes.JumpFactor);
                _table.setData(1, 7, _team.Players[_currentPlayer].Attributes.PowerFactor);
                _table.setData(1, 8, _team.Players[_currentPlayer].Attributes.ToughnessFactor);
                _table.setData(1, 9, _team.Players[_currentPlayer].Attributes.StaminaFactor);   // 10
                _table.setData(1, ROW_GOALIE, 0f);
            }   // end -> accessing attributes depending on index of player
        }

        public override void HandleInput( InputProcessor input )
        {
            // Set only when the index actually moves, so the sound and the refresh are skipped at
            // either end.
            bool shouldUpdate = false;

            // The else-if chain handles at most one action per call, with left taking precedence
            // over right, B and Y.
            if (input.isNewButtonDown(Buttons.DPadLeft) || input.isNewButtonDown(Buttons.LeftThumbstickLeft))
            {
                // The bounds -1 to 9 match the arrow visibility checks in Draw.
                if (_currentPlayer > -1)
                {
                    _currentPlayer--;
                    shouldUpdate = true;
                }
            }
            else if (input.isNewButtonDown(Buttons.DPadRight) || input.isNewButtonDown(Buttons.LeftThumbstickRight))
            {
                if (_currentPlayer < 9)
                {
                    _currentPlayer++;
                    shouldUpdate = true;
                }
            }
            else if (input.isNewButtonDown(Buttons.B))
            {
                doCancel();
            }
            else if (input.isNewButtonDown(Buttons.Y) && _li != null)
            {
                // Pushes a single-team StatsScreen; TeamNames is cast to int to index League.Teams
                // there.
                ScreenManager.AddScreen(new StatsScreen(_li, (int)_teamIndex));
                ScreenManager.playAmbientSound("TWO_TONES_6");
            }

            if (shouldUpdate)
            {
                ScreenManager.playAmbientSound("LOW_BEEP_2");
                updateTable();
            }
        }

        /// <summary>
        /// Plays the cancel sound and cancels this screen, then, in league mode, refreshes the
        /// LeagueHomeScreen if it is now the current screen; the check comes after OnCancel so it
        /// sees the screen left showing.
        /// </summary>
        private void doCancel()
        {
            ScreenManager.playAmbientSound(ScreenManager.MenuSoundCancel);
            OnCancel();

            if (_li != null && ScreenManager.CurrentScreen is LeagueHomeScreen)
                (ScreenManager.CurrentScreen as LeagueHomeScreen).updateScreen();
        }

        public override void Draw( GameTime gameTime )
        {
            SpriteBatch batch = ScreenManager.SpriteBatch;
            AppSprites appSprites = QuickballGame.getInstance().AppSprites;
            MenuSprites menuSprites = QuickballGame.getInstance().MenuSprites;

            base.Draw(gameTime);

            // On the first draw, ScreenManager resources are used to build the table, captain box
            // and synopsis, and the overlay's Y label is set to Team Stats.
            if (_table == null)
            {
                if (_li != null)
                    ScreenManager.ButtonOverlay.StrButtonY = "Team Stats";

                initializeTable();
                _teamSummary = new PlatformUtil.GUI.MultiLineCaption(QuickballGame.getInstance(), batch,
                    new Rectangle(TEXT_X, SUMMARY_Y, SUMMARY_WIDTH, SUMMARY_HEIGHT), ScreenManager.FontTiny,
                    _team.Synopsis, true);
            }

            batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);

            // The table shifts by the transition offset × 256 and fades with TransitionAlpha
            // scaled to 0–1.
            _table.draw(new Point((int)(_transitionOffset * 256f), 0), base.TransitionAlpha/255f);

            // The name bar is 740 × 88 in the team's primary color; the logo sits under its right
            // end, and the division text sits 12 pixels below it.
            Rectangle nameRect = new Rectangle( TEXT_X, TEAM_NAME_Y, NAME_BAR_WIDTH, 88 );
            drawSprite(batch, appSprites.Square, nameRect, _team.PrimaryColor);
            drawText(batch, ScreenManager.Font, _team.getFullTeamName(),
                new Vector2(TEXT_X + 4, TEAM_NAME_Y), _team.SecondaryColor, true);
            drawSprite(batch, _team.Logo, new Vector2(nameRect.X + nameRect.Width - _team.Logo.Width,
                nameRect.Y + nameRect.Height), Color.White);
            drawText( batch, ScreenManager.FontSmall, getDivisionString( _team.Division ),
                new Vector2( TEXT_X, nameRect.Y + nameRect.Height + 12 ), Color.White, true );

            // Arrow brightness is 0.4 plus 0.6 times getIntervalPct(600), so for a fraction from 0
            // to 1 it pulses between 0.4 and 1.0.
            float bright = (TimeHelper.getIntervalPct(600) * 0.6f) + 0.4f;
            Color arrowColor = new Color(bright, bright, bright, 1f);
            // The left arrow is shown only when a lower index exists.
            if (_currentPlayer > -1)
                drawSprite(batch, menuSprites.ArrowLeft, 
                    new Vector2(TEXT_X - menuSprites.ArrowRight.Width, nameRect.Y + nameRect.Height + 
                        PLAYER_NAME_Y_OFFSET + 64), arrowColor );
            // The right arrow is shown only while _currentPlayer is below 9.
            if (_currentPlayer < 9)
                drawSprite(batch, menuSprites.ArrowRight, 
                    new Vector2(TEXT_X + NAME_BAR_WIDTH, nameRect.Y + nameRect.Height + 
                        PLAYER_NAME_Y_OFFSET + 64), arrowColor );

            drawText(batch, ScreenManager.FontSmall, "Current Player: ", new Vector2(TEXT_X, nameRect.Y + nameRect.Height +
                PLAYER_NAME_Y_OFFSET), Color.White, true);
            if (_currentPlayer > -1)
            {
                PlayerInfo player = _team.Players[_currentPlayer];

                // The position text comes from the roster index rather than from the player
                // record.
                drawText(batch, ScreenManager.FontSmall, Player.getPositionString(_currentPlayer) +
                    " #" + player.Number + " " + player.getFullName(), new Vector2(TEXT_X,
                    nameRect.Y + nameRect.Height + PLAYER_NAME_Y_OFFSET + 44), Color.White, true);

                // Height is held in inches; for example, 75 gives 75 / 12 = 6 feet and 75 % 12 = 3
                // inches, drawn as 6'-3".
                int feet = (int)player.Attributes.Height / 12;
                int inches = ((int)player.Attributes.Height) % 12;

                drawText(batch, ScreenManager.FontSmall, 
                    "Height: " + feet + "'-" + inches + "\"   Weight: " + player.Attributes.Weight + " lbs.",
                    new Vector2(TEXT_X, nameRect.Y + nameRect.Height + PLAYER_NAME_Y_OFFSET + 88), Color.White, true);

                // The Captain label is drawn only for the selected player; the captain box below
                // always shows the team captain.
                if (player.Captain)
                {
                    drawText(batch, ScreenManager.FontSmall, "Captain",
                    new Vector2(TEXT_X, nameRect.Y + nameRect.Height + PLAYER_NAME_Y_OFFSET + 132), Color.White, true);
                }
            }
            else drawText(batch, ScreenManager.FontSmall, "Team",
                new Vector2(TEXT_X, nameRect.Y + nameRect.Height + PLAYER_NAME_Y_OFFSET + 44), Color.White, true);

            drawText(batch, ScreenManager.FontTiny, "Synopsis:",
                new Vector2(TEXT_X, SUMMARY_LABEL_Y), Color.White, true);

            _box.draw(new Point((int)(_transitionOffset * 256), 0), 1f);
            // The portrait is offset 16 pixels into the box, inside its 16-pixel margin.
            drawSprite(batch, _team.Captain, new Vector2(TABLE_X + 16, CAPTAIN_PICTURE_Y + 16), Color.White);
            drawText(batch, ScreenManager.FontSmall, "Captain:",
                new Vector2(CAPTAIN_NAME_X, CAPTAIN_PICTURE_Y), Color.White, true);
            // The name comes from getCaptain(), while the portrait uses the Captain texture.
            drawText(batch, ScreenManager.FontSmall, _team.getCaptain().getFullName(),
                new Vector2(CAPTAIN_NAME_X, CAPTAIN_PICTURE_Y + CAPTAIN_ROW_HEIGHT),
                Color.White, true);

            // The synopsis caption also slides with the transition offset but is drawn without an
            // alpha argument.
            _teamSummary.draw(new Point((int)(_transitionOffset * 256f), 0));

            batch.End();
        }
    }
}
