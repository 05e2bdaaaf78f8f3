/*
 * Drives a team-picking menu drawn as a 6-column by 5-row grid of 30 team logos: in exhibition
 * mode two teams are picked, and in league mode one team is picked per league player. HandleInput
 * moves a cursor index through the grid and skips teams that are already taken or locked. It
 * records picks in order in _selectedTeams, with _currentTeamIndex counting them, and switches to
 * READY once every slot is filled. Each cursor change calls updateTable, which refreshes the
 * attribute table or the unlock caption that Draw shows. Start then hands the picks to the game
 * setup screen, or to the league home screen after a save.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using PlatformUtil;
using PlatformUtil.GUI;
using PlatformUtil.Menu;
using PlatformUtil.Menu.Screens;
using PlatformUtil.Menu.Manager;
using PlatformUtil.PopupMessage;
using PlatformUtil.Settings;
using Quickball.GraphicsObjects;
using Quickball.LeagueObjects;
using Quickball.GameObjects;
using Quickball.FieldObjects.PlayerObjects;

namespace Quickball.Menus
{
    public class TeamSelectScreen : MenuScreen
    {
        /// <summary>
        /// Exhibition picks exactly two teams with per-slot cursor colours; league picks one team
        /// per league player, and in league mode the grid cells from index 24 up always count as
        /// locked.
        /// </summary>
        enum SelectMode
        {
            EXHIBITION,
            LEAGUE
        }

        /// <summary>
        /// SELECTING while any slot in _selectedTeams is still open; READY once all are filled,
        /// which hides the cursor and enables Start.
        /// </summary>
        enum SelectState
        {
            SELECTING,
            READY
        }

        /// <summary>
        /// Top-left corner of the logo grid; cell i is drawn at this point plus (i % 6, i / 6)
        /// times LOGO_SIZE, so cell 13 sits at (200 + 132, 260 + 264) = (332, 524).
        /// </summary>
        static readonly Vector2 TEAM_TABLE_POSITION = new Vector2(200f, 260f);

        /// <summary>
        /// Edge length of one grid cell; the frame's 792 width and 660 height in Draw equal 6 and 5
        /// cells of this size.
        /// </summary>
        private const int LOGO_SIZE = 132;
        /// <summary>
        /// Thickness of each of the four cursor bars, and also the grid index where the six
        /// lockable teams begin, so 24 through 29 are the unlock-gated cells.
        /// </summary>
        private const int CURSOR_BAR_SIZE = 24;
        private const int ATTRIBUTE_BAR_WIDTH = 256;
        /// <summary>
        /// Left edge shared by the attribute table, the unlock caption and the team name banner, to
        /// the right of the grid.
        /// </summary>
        private const int TABLE_X = 1200;
        private const int CAPTAIN_LABEL_Y = 800;
        private const int CAPTAIN_VALUE_Y = 850;

        /// <summary>
        /// Row indices into _table, matching the order in which initializeTable adds the attribute
        /// rows.
        /// </summary>
        private const int ROW_SPEED = 0;
        private const int ROW_QUICKNESS = 1;
        private const int ROW_PASS_ACC = 2;
        private const int ROW_SHOT_ACC = 3;
        private const int ROW_SHOT_POWER = 4;
        private const int ROW_HANDS = 5;
        private const int ROW_JUMP = 6;
        private const int ROW_POWER = 7;
        private const int ROW_TOUGHNESS = 8;
        private const int ROW_STAMINA = 9;
        private const int ROW_GOALIE = 10;

        /// <summary>
        /// League picks all share this colour, because there each slot is a league player rather
        /// than a visiting or home side.
        /// </summary>
        static readonly Color LEAGUE_SELECT_CURSOR_COLOR = new Color(192, 172, 0);
        /// <summary>
        /// Indexed by selection slot: entry 0 marks the visiting team and entry 1 the home team,
        /// both in the highlights and in the header text.
        /// </summary>
        public static readonly Color[] EXH_SELECT_CURSOR_COLOR = new Color[] { new Color(255, 48, 72), new Color(96, 192, 255) };

        /// <summary>
        /// Indexed by grid index minus 24, so team 27 shows entry 3; the order must match the
        /// unlock-setting checks in isTeamLocked.
        /// </summary>
        static readonly string[] UNLOCK_DESCRIPTIONS = new string[] { 
            "To unlock this team, win by 20 points or more in a 5 minute game on \"Good\" difficulty or harder.", 
            "To unlock this team, win a game and hold your opponent to under 13 points in a 5 minute game on \"Good\" difficulty or harder.",
            "To unlock this team, win the championship in a league on \"Average\" difficulty or harder.",
            "To unlock this team, be the highest scoring team in the league on \"Good\" difficulty or harder.",
            "To unlock this team, allow the fewest points in the league on \"Good\" difficulty or harder.",
            "To unlock this team, win the championship on \"Superstar\" difficulty."
        };

        private const string STR_SELECT_TEAM = "Select Team";
        private const string STR_CANCEL = "Cancel";
        private const string STR_DESELECT_TEAM = "Deselect Team";
        private const string STR_TEAM_DETAIL = "Team Detail";

        private League _league;
        private LeagueInstance _leagueInstance;
        private SelectMode _mode;
        private SelectState _state;

        /// <summary>
        /// Number of picks needed before READY; this is also the length of _selectedTeams.
        /// </summary>
        private int _teamsToSelect;
        /// <summary>
        /// Count of teams picked so far, and the slot the next pick goes into; only entries below
        /// this index in _selectedTeams are meaningful.
        /// </summary>
        private int _currentTeamIndex;
        /// <summary>
        /// Grid cell under the cursor, always kept within 0 to 29 by the wrap logic in HandleInput
        /// and getFirstFreeTeam.
        /// </summary>
        private TeamNames _currentTeam;
        private TeamNames[] _selectedTeams;

        private const float FRAME_BG_ALPHA = 0.30f;
        private DialogBox _frame;
        private TableFrame _table;
        private SettingsLibrary _settings;
        private MultiLineCaption _caption;

        /// <summary>
        /// A null leagueInstance selects exhibition mode with two slots; otherwise one slot per
        /// league player is needed, and picks are written back into that instance.
        /// </summary>
        public TeamSelectScreen(League league, LeagueInstance leagueInstance)
            : base(GameResources.SelectTeams)
        {
            if (leagueInstance == null)
            {
                _mode = SelectMode.EXHIBITION;
                _teamsToSelect = 2;
            }
            else
            {
                _mode = SelectMode.LEAGUE;
                _leagueInstance = leagueInstance;
                _teamsToSelect = _leagueInstance.NumPlayers;
            }

            _settings = QuickballGame.getInstance().Settings;

            _league = league;
            initialize();

            _overlayData = new ButtonOverlayData();
            _overlayData.StrButtonA = STR_SELECT_TEAM;
            _overlayData.StrButtonB = STR_CANCEL;
            _overlayData.StrButtonX = STR_DESELECT_TEAM;
            _overlayData.StrButtonY = STR_TEAM_DETAIL;
            _titlePosition = new Vector2(190f, 54f); 
        }

        /// <summary>
        /// Sets league mode with an explicit slot count but stores no LeagueInstance, and uses
        /// shorter Select and Back labels without X, Y or Start labels.
        /// </summary>
        public TeamSelectScreen(League league, int teams) : base(GameResources.SelectTeams)
        {
            _mode = SelectMode.LEAGUE;
            _teamsToSelect = teams;
            _league = league;
            initialize();

            _overlayData = new ButtonOverlayData();
            _overlayData.StrButtonA = "Select";
            _overlayData.StrButtonB = "Back";
        }

        //resets variables so the screen can be used again
        private void initialize()
        {
            // The cursor restarts on BOSTON and the array is reallocated to _teamsToSelect, which
            // must already be set; both constructors do that before calling here.
            _currentTeamIndex = 0;
            _currentTeam = TeamNames.BOSTON;
            _selectedTeams = new TeamNames[_teamsToSelect];
            _state = SelectState.SELECTING;
        }

        /// <summary>
        /// Covers the same area as the attribute table; Draw shows it in place of the table when
        /// the cursor is on a locked team.
        /// </summary>
        private void initializeCaption()
        {
            _caption = new MultiLineCaption(ScreenManager.Game, ScreenManager.SpriteBatch,
                new Rectangle(TABLE_X, (int)TEAM_TABLE_POSITION.Y - 16, 500, 650),
                ScreenManager.FontSmall, string.Empty, true);
        }

        /// <summary>
        /// Column 0 holds the row labels and column 1 holds a float value drawn as a bar by
        /// AttributeBarRenderer.
        /// </summary>
        private void initializeTable()
        {
            _table = new TableFrame(ScreenManager.SpriteBatch, new Point(TABLE_X, (int)TEAM_TABLE_POSITION.Y - 16),
                1.0f, ScreenManager.FontTiny, true, 2, 0);

            _table.setNumColumns(2);
            // Sized to "Toughness", the widest label, plus two pixels, so no label in column 0 is
            // clipped.
            _table.setColumnWidth(0, (int)ScreenManager.FontTiny.MeasureString("Toughness").X + 2);
            _table.setColumnWidth(1, ATTRIBUTE_BAR_WIDTH);

            _table.addData(new object[] { "Speed", 0.0f });
            _table.addData(new object[] { "Quickness", 0.0f });
            _table.addData(new object[] { "Passing", 0.0f });
            _table.addData(new object[] { "Shot Acc.", 0.0f });
            _table.addData(new object[] { "Shot Pwr.", 0.0f });
            _table.addData(new object[] { "Hands", 0.0f });
            _table.addData(new object[] { "Jump", 0.0f });
            _table.addData(new object[] { "Power", 0.0f });
            _table.addData(new object[] { "Toughness", 0.0f });
            _table.addData(new object[] { "Stamina", 0.0f });
            _table.addData(new object[] { "Goalie", 0.0f });

            _table.setRenderer(1, new AttributeBarRenderer());
            // The rows start at 0 and are filled immediately from the team under the cursor.
            updateTable();
        }

        private void launchKeyboardInputDialog()
        {
            // Opens the on-screen keyboard for whichever controller last pressed a button; the
            // reply arrives later in updateLeaguePlayerName.
            Guide.BeginShowKeyboardInput(ScreenManager.InputProcessor.LastButtonPressPlayer, GameResources.EnterPlayerName, GameResources.PlayerNameLimit, string.Empty,
                                         new AsyncCallback(updateLeaguePlayerName), "GetLeaguePlayerName");
        }

        /// <summary>
        /// Runs after HandleInput has already stored the pick and advanced _currentTeamIndex, so
        /// the slot whose name is being set is _currentTeamIndex - 1.
        /// </summary>
        private void updateLeaguePlayerName(IAsyncResult result)
        {
            string strName = Guide.EndShowKeyboardInput(result);

            // don't set the player's name if there are too many characters or an illegal word
            // or if nothing was entered
            bool isLegal = QuickballGame.getInstance().checkString(strName);

            // Names longer than 8 characters, empty or null input, or text rejected by checkString
            // all undo the pick instead of storing a name.
            if (string.IsNullOrEmpty(strName) || strName.Length > 8 || !isLegal)
            {
                // wait for the keyboard to close
                while (Guide.IsVisible) { }

                // deselect the team so the user can choose another team
                deselectTeam();
            }
            else
            {
                // Example: if the first player pressed A, _currentTeamIndex is now 1, so slot 0
                // gets the name together with _selectedTeams[0].
                int index = _currentTeamIndex - 1;
                _leagueInstance.setLeaguePlayer(index, strName, _selectedTeams[index]);
            }
        }

        /// <summary>
        /// Rebuilds the button labels each frame from state: locked cells lose the A and Y labels,
        /// READY swaps them for a Start label that says "Game!" or "Season!", and X shows only when
        /// there is a pick to undo.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // update the overlay with the appropriate button commands
            if (_state == SelectState.SELECTING)
            {
                _overlayData.StrButtonStart = string.Empty;

                if (isTeamLocked((int)_currentTeam))
                {
                    _overlayData.StrButtonY = string.Empty;
                    _overlayData.StrButtonA = string.Empty;
                }
                else
                {
                    _overlayData.StrButtonY = STR_TEAM_DETAIL;
                    _overlayData.StrButtonA = STR_SELECT_TEAM;
                }
            }
            else if (_state == SelectState.READY)
            {
                _overlayData.StrButtonA = string.Empty;
                _overlayData.StrButtonY = string.Empty;
                _overlayData.StrButtonStart = "Start " + (_mode == SelectMode.EXHIBITION ? "Game!" : "Season!");
            }

            if (_currentTeamIndex == 0)
                _overlayData.StrButtonX = string.Empty;
            else
                _overlayData.StrButtonX = STR_DESELECT_TEAM;
        }

        /// <summary>
        /// Cursor movement wraps within the current row or column, and a move that lands on a taken
        /// or league-locked cell continues in the same direction via getFirstFreeTeam. A, X, Y and
        /// B are checked as one chain, so only the first of them pressed is handled per frame;
        /// Start is checked separately and acts only in READY.
        /// </summary>
        public override void HandleInput(InputProcessor input)
        {
            bool updateRequired = false;
            if (_state == SelectState.SELECTING)
            {
                // left and right cursor movement
                if (input.isNewButtonDown(Buttons.DPadRight) || input.isNewButtonDown(Buttons.LeftThumbstickRight))
                {
                    ScreenManager.playAmbientSound("LOW_BEEP_2");

                    // Column 5 wraps back to column 0 of the same row, so index 11 goes to 6
                    // instead of spilling into the next row.
                    if ((int)_currentTeam % 6 == 5)
                        _currentTeam = (TeamNames)((int)_currentTeam - 5);
                    else
                        _currentTeam = (TeamNames)((int)_currentTeam + 1);

                    // The search continues rightward across the full 0–29 range, so if the rest of
                    // the row is taken it can move on to the next row.
                    if (isTeamSelected(_currentTeam))
                        _currentTeam = getFirstFreeTeam(_currentTeam, 1);

                    updateRequired = true;
                }
                else if (input.isNewButtonDown(Buttons.DPadLeft) || input.isNewButtonDown(Buttons.LeftThumbstickLeft))
                {
                    ScreenManager.playAmbientSound("LOW_BEEP_2");

                    // Column 0 wraps to column 5 of the same row, so index 12 moves to 17.
                    if ((int)_currentTeam % 6 == 0)
                        _currentTeam = (TeamNames)((int)_currentTeam + 5);
                    else
                        _currentTeam = (TeamNames)((int)_currentTeam - 1);

                    if (isTeamSelected(_currentTeam))
                        _currentTeam = getFirstFreeTeam(_currentTeam, -1);

                    updateRequired = true;
                }

                // up and down cursor movement
                if (input.isNewButtonDown(Buttons.DPadDown) || input.isNewButtonDown(Buttons.LeftThumbstickDown))
                {
                    ScreenManager.playAmbientSound("LOW_BEEP_2");

                    // Row 4 wraps to row 0 in the same column, so index 27 moves to 3.
                    if ((int)_currentTeam / 6 == 4)
                        _currentTeam = (TeamNames)((int)_currentTeam - 24);
                    else
                        _currentTeam = (TeamNames)((int)_currentTeam + 6);

                    if (isTeamSelected(_currentTeam))
                        _currentTeam = getFirstFreeTeam(_currentTeam, 6);

                    updateRequired = true;
                }
                else if (input.isNewButtonDown(Buttons.DPadUp) || input.isNewButtonDown(Buttons.LeftThumbstickUp))
                {
                    ScreenManager.playAmbientSound("LOW_BEEP_2");

                    // Row 0 wraps to row 4 in the same column, so index 2 moves to 26.
                    if ((int)_currentTeam / 6 == 0)
                        _currentTeam = (TeamNames)((int)_currentTeam + 24);
                    else
                        _currentTeam = (TeamNames)((int)_currentTeam - 6);

                    if (isTeamSelected(_currentTeam))
                        _currentTeam = getFirstFreeTeam(_currentTeam, -6);

                    updateRequired = true;
                }

                if (updateRequired)
                    updateTable();
            }

            // choose the team
            if (input.isNewButtonDown(Buttons.A) && _state == SelectState.SELECTING)
            {
                // Locked cells ignore A entirely, so no sound is played and no slot is filled.
                if (!isTeamLocked((int)_currentTeam))
                {
                    if (_mode == SelectMode.LEAGUE)
                    {
                        // A league player with no stored name is asked for one through the
                        // keyboard; otherwise the existing name is kept and paired with the new
                        // team right away.
                        LeaguePlayer player = _leagueInstance.Players[_currentTeamIndex];
                        if (player.Name == null)
                            launchKeyboardInputDialog();
                        else
                        {
                            int index = _currentTeamIndex;
                            _leagueInstance.setLeaguePlayer(index, player.Name, _currentTeam);
                        }
                    }
                    ScreenManager.playAmbientSound("TWO_TONES_4");

                    // Stores the pick and advances the slot count in one step; the keyboard
                    // callback and Draw both rely on the count being one past the last stored
                    // pick.
                    _selectedTeams[_currentTeamIndex++] = _currentTeam;
                    if (_currentTeamIndex == _teamsToSelect)
                    {
                        _state = SelectState.READY;
                        showPressStartMessage();
                    }
                    // The just-picked team now counts as selected, so this moves the cursor to the
                    // next free cell to the right, wrapping at 30.
                    _currentTeam = getFirstFreeTeam(_currentTeam, 1);
                    updateTable();
                }
            }
            // cancel
            else if (input.isNewButtonDown(Buttons.X))
            {
                deselectTeam();
            }
            // team detail screen
            else if (input.isNewButtonDown(Buttons.Y))
            {
                if (!isTeamLocked((int)_currentTeam) && _state == SelectState.SELECTING)
                {
                    ScreenManager.playAmbientSound(ScreenManager.MenuSoundSelect);

                    TeamDetailScreen detailScreen = new TeamDetailScreen(_league, _currentTeam, null);
                    ScreenManager.AddScreen(detailScreen);
                }
            }
            // cancel
            else if (input.isNewButtonDown(Buttons.B))
            {
                doCancel(null, EventArgs.Empty);
            }

            // proceed to game setup
            if (_state == SelectState.READY && input.isNewButtonDown(Buttons.Start))
            {
                ScreenManager.playAmbientSound(ScreenManager.MenuSoundSelect);

                // In exhibition mode, slot 0 is the team shown as visiting and slot 1 the team
                // shown as home, passed in that order.
                if (_mode == SelectMode.EXHIBITION)
                {
                    GameSetupScreen gameSetupScreen = new GameSetupScreen(_league, _selectedTeams[0], _selectedTeams[1], null, 
                                                                          ControlTeam.NONE, ControlTeam.NONE, string.Empty, string.Empty);
                    ScreenManager.AddScreen(gameSetupScreen);
                }
                else if (_mode == SelectMode.LEAGUE)
                {
                    // The league screen is pushed first, and the league is then saved through the
                    // game's storage routine.
                    ScreenManager.AddScreen(new LeagueHomeScreen(_leagueInstance));
                    QuickballGame.getInstance().doStorageOperation(_leagueInstance.saveLeague, true);
                }
            }
        }

        //removes the last team the user selected
        private void deselectTeam()
        {
            // Does nothing when no picks exist; otherwise the cursor returns to the removed team
            // so it can be re-picked or moved away from.
            if (_currentTeamIndex > 0)
            {
                ScreenManager.playAmbientSound("FUNNY_BEEP");

                _currentTeamIndex--;
                _currentTeam = _selectedTeams[_currentTeamIndex];
                _state = SelectState.SELECTING;
                // Clears the Start label directly on the shared overlay, since undoing a pick from
                // READY makes Start invalid at once.
                ScreenManager.ButtonOverlay.StrButtonStart = string.Empty;
                updateTable();
            }
        }

        //sets up the attribute table for the chosen team
        private void updateTable()
        {
            // Reads team stats by grid index, so _league.Teams must hold at least 30 entries in
            // grid order.
            Team team = _league.Teams[(int)_currentTeam];

            _table.setData(1, ROW_SPEED, team.getTeamSpeed());
            _table.setData(1, ROW_QUICKNESS, team.getTeamQuickness());
            _table.setData(1, ROW_PASS_ACC, team.getTeamPassAcc());
            _table.setData(1, ROW_SHOT_ACC, team.getTeamShotAcc());
            _table.setData(1, ROW_SHOT_POWER, team.getTeamShotPower());
            _table.setData(1, ROW_HANDS, team.getTeamHands());
            _table.setData(1, ROW_JUMP, team.getTeamJump());
            _table.setData(1, ROW_POWER, team.getTeamPower());
            _table.setData(1, ROW_TOUGHNESS, team.getTeamToughness());
            _table.setData(1, ROW_STAMINA, team.getTeamStamina());
            _table.setData(1, ROW_GOALIE, team.getGoalieSkill());

            // Any cell from 24 up loads its unlock text, whether or not it is currently locked;
            // Draw shows the caption only while the cell is locked.
            if (_currentTeam >= (TeamNames)CURSOR_BAR_SIZE) // locked team, display unlock message
            {
                int selectedTeam = (int)_currentTeam - CURSOR_BAR_SIZE; 
                _caption.Text = UNLOCK_DESCRIPTIONS[selectedTeam];
            }
        }

        /// <summary>
        /// A cell counts as taken if an earlier slot holds it; in league mode the lockable cells
        /// also count as taken, so the cursor never stops on them.
        /// </summary>
        private bool isTeamSelected(TeamNames team) 
        {
            if (isTeamLocked((int)team) && _mode == SelectMode.LEAGUE)
                return true;

            // Only the first _currentTeamIndex entries are compared, so stale values left by
            // deselectTeam are ignored.
            for (int i = 0; i < _currentTeamIndex; i++)
                if (_selectedTeams[i] == team)
                    return true;

            return false; 
        }

        //increments the team until the first "free" team is found, factoring in rollover
        private TeamNames getFirstFreeTeam(TeamNames start, int increment)
        {
            // Returns start unchanged if it is already free.
            TeamNames newTeam = start;
            int tries = 0;
            while (isTeamSelected(newTeam))
            {
                newTeam = (TeamNames)((int)newTeam + increment);
                tries++;
                // For vertical steps, four moves cover the other cells of a five-cell column, so
                // the search then shifts one column right. Example: from 6 with step 6 it visits
                // 12, 18, 24 and then 30, which becomes 31 and wraps to 1.
                if (tries >= 4 && Math.Abs(increment) >= 6)
                {
                    newTeam = (TeamNames)((int)newTeam + 1);
                    tries = 0;
                }

                // Wraps into 0–29 after each step, so the search can run past either end of the
                // grid.
                if ((int)newTeam >= 30)
                    newTeam = (TeamNames)((int)newTeam - 30);
                else if ((int)newTeam < 0)
                    newTeam = (TeamNames)((int)newTeam + 30);
            }

            return newTeam;
        }

        /// <summary>
        /// Shaped as an event handler so it can be passed where one is expected; HandleInput calls
        /// it directly with null arguments.
        /// </summary>
        private void doCancel(object obj, EventArgs args)
        {
            ScreenManager.playAmbientSound(ScreenManager.MenuSoundCancel);
            OnCancel();
            ScreenManager.ButtonOverlay.setMessages(StandardMessages.SELECT_BACK);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            SpriteBatch sb = ScreenManager.SpriteBatch;
            AppSprites A = QuickballGame.getInstance().AppSprites;
            MenuSprites M = QuickballGame.getInstance().MenuSprites;

            // The frame spans the division labels plus the 6×5 logo area; it and the table and
            // caption are built on the first Draw, and updateTable writes into the table and
            // caption, so they must exist before it runs.
            if (_frame == null)
                _frame = new DialogBox(ScreenManager.SpriteBatch,
                                       new Rectangle((int)TEAM_TABLE_POSITION.X - M.DivisionLabelAE.Width, (int)TEAM_TABLE_POSITION.Y, 792 + M.DivisionLabelAE.Width, 660),
                                       FRAME_BG_ALPHA, true);

            if (_table == null)
                initializeTable();

            if (_caption == null)
                initializeCaption();

            // All drawing goes through one batch scaled by the screen's sprite matrix, so the
            // coordinates below are in the fixed layout space.
            sb.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);
            // The frame slides sideways with the screen transition, by _transitionOffset times 256
            // pixels, and fades with TransitionAlpha.
            _frame.draw(new Point((int)(_transitionOffset * ATTRIBUTE_BAR_WIDTH), 0), TransitionAlpha / 255.0f);

            Vector2 position;
            Color c;
            float alpha;

            // Each picked cell gets a full-cell highlight in its slot colour that pulses on an 800
            // ms cycle, slower than the cursor's.
            for (int i = 0; i < _currentTeamIndex; i++)
            {
                Color cursorColor;
                if (_mode == SelectMode.LEAGUE)
                    cursorColor = LEAGUE_SELECT_CURSOR_COLOR;
                else
                    cursorColor = EXH_SELECT_CURSOR_COLOR[i];

                alpha = TimeHelper.getIntervalPct(800) * 0.6f;
                // Each channel is multiplied by alpha as well as the alpha value itself; for
                // example, alpha 0.3 turns the league gold (192,172,0) into about (0.23, 0.20, 0,
                // 0.3).
                c = new Color((cursorColor.R / 255.0f) * alpha, (cursorColor.G / 255.0f) * alpha, (cursorColor.B / 255.0f) * alpha, alpha);

                position = TEAM_TABLE_POSITION + new Vector2((int)_selectedTeams[i] % 6 * LOGO_SIZE, (int)_selectedTeams[i] / 6 * LOGO_SIZE);
                drawSprite(sb, A.Square, new Rectangle((int)position.X, (int)position.Y, LOGO_SIZE, LOGO_SIZE), c);
            }

            // Locked cells show the generic locked image instead of the team logo, so the special
            // teams stay hidden until they are unlocked.
            for (int i = 0; i < 30; i++)
            {
                position = TEAM_TABLE_POSITION + new Vector2(i % 6 * LOGO_SIZE, i / 6 * LOGO_SIZE);

                if (isTeamLocked(i))
                    drawSprite(sb, M.TeamLocked, position, Color.White);
                else
                    drawSprite(sb, _league.Teams[i].Logo, position, Color.White);
            }

            // One division label per grid row, drawn to the left of the grid and stepping down by
            // one cell height each time.
            position = TEAM_TABLE_POSITION + new Vector2(-M.DivisionLabelAE.Width, 0f);
            drawSprite(sb, M.DivisionLabelAE, position, Color.White);
            position.Y += LOGO_SIZE;
            drawSprite(sb, M.DivisionLabelAW, position, Color.White);
            position.Y += LOGO_SIZE;
            drawSprite(sb, M.DivisionLabelBE, position, Color.White);
            position.Y += LOGO_SIZE;
            drawSprite(sb, M.DivisionLabelBW, position, Color.White);
            position.Y += LOGO_SIZE;
            drawSprite(sb, M.DivisionLabelSpecial, position, Color.White);

            // The cursor is four bars forming a hollow square frame: top and bottom span the full
            // cell, and the two sides fill the height between them. It pulses on a 500 ms cycle
            // and fades with the transition.
            if (_state == SelectState.SELECTING)
            {
                Color cursorColor;
                if (_mode == SelectMode.LEAGUE)
                    cursorColor = LEAGUE_SELECT_CURSOR_COLOR;
                else
                    cursorColor = EXH_SELECT_CURSOR_COLOR[_currentTeamIndex];

                alpha = TimeHelper.getIntervalPct(500) * 0.6f * TransitionAlpha / 255.0f;
                c = new Color((cursorColor.R / 255.0f) * alpha, (cursorColor.G / 255.0f) * alpha, (cursorColor.B / 255.0f) * alpha, alpha);

                position = TEAM_TABLE_POSITION + new Vector2((int)_currentTeam % 6 * LOGO_SIZE, (int)_currentTeam / 6 * LOGO_SIZE);

                drawSprite(sb, A.Square, new Rectangle((int)position.X, (int)position.Y, LOGO_SIZE, CURSOR_BAR_SIZE), c);
                drawSprite(sb, A.Square, new Rectangle((int)position.X, (int)position.Y + LOGO_SIZE - CURSOR_BAR_SIZE, LOGO_SIZE, CURSOR_BAR_SIZE), c);
                drawSprite(sb, A.Square, new Rectangle((int)position.X, (int)position.Y + CURSOR_BAR_SIZE, CURSOR_BAR_SIZE, LOGO_SIZE - 2 * CURSOR_BAR_SIZE), c);
                drawSprite(sb, A.Square, new Rectangle((int)position.X + LOGO_SIZE - CURSOR_BAR_SIZE, (int)position.Y + CURSOR_BAR_SIZE, CURSOR_BAR_SIZE, LOGO_SIZE - 2 * CURSOR_BAR_SIZE), c);
            }

            if (_mode == SelectMode.EXHIBITION)
            {
                drawText(sb, ScreenManager.FontSmall, GameResources.VisitingTeam, new Vector2(TEAM_TABLE_POSITION.X, 136f), Color.White, true);
                // While slot 0 is open, the visiting line follows the cursor; after that it shows
                // the stored pick.
                TeamNames team = (_currentTeamIndex == 0 ? _currentTeam : _selectedTeams[0]);
                string str = _league.Teams[(int)team].getFullTeamName();
                if (isTeamLocked((int)team))
                    str = "???";
                drawText(sb, ScreenManager.FontSmall, str, new Vector2(444f, 136f), EXH_SELECT_CURSOR_COLOR[0], true);

                drawText(sb, ScreenManager.FontSmall, GameResources.HomeTeam, new Vector2(TEAM_TABLE_POSITION.X, 136f + 48f), Color.White, true);
                // The home line appears only once the visiting team is picked, following the
                // cursor until slot 1 is filled.
                if (_currentTeamIndex > 0)
                {
                    team = (_currentTeamIndex == 1 ? _currentTeam : _selectedTeams[1]);
                    str = _league.Teams[(int)team].getFullTeamName();
                    if (isTeamLocked((int)team))
                        str = "???";
                    drawText(sb, ScreenManager.FontSmall, str, new Vector2(444f, 136f + 48f), EXH_SELECT_CURSOR_COLOR[1], true);
                }
            }

            // Shows the team banner, attribute bars and captain for an unlocked cell, or the
            // unlock description for a locked one.
            if (_state == SelectState.SELECTING)
            {
                if (!isTeamLocked((int)_currentTeam))
                {
                    drawSprite(sb, A.Square, new Rectangle(TABLE_X, (int)TEAM_TABLE_POSITION.Y - 70, ATTRIBUTE_BAR_WIDTH + 180, 54),
                               _league.Teams[(int)_currentTeam].PrimaryColor);

                    drawText(sb, ScreenManager.FontSmall, _league.Teams[(int)_currentTeam].getFullTeamName(),
                             new Vector2(TABLE_X + 4, (int)TEAM_TABLE_POSITION.Y - 70), _league.Teams[(int)_currentTeam].SecondaryColor, true);

                    drawTeamAttributes();

                    drawText(sb, ScreenManager.FontSmall, "Captain:", new Vector2(TABLE_X, CAPTAIN_LABEL_Y), Color.White, true);
                    PlayerInfo captain = _league.Teams[(int)_currentTeam].getCaptain();
                    // Forms a label such as "#12 First Last (POS)" from the captain's number, full
                    // name and base position.
                    string strCaptainLabel = "#" + captain.Number + " " + captain.getFullName() + " (" + Player.getPositionString(captain.BasePosition) + ")";
                    drawText(sb, ScreenManager.FontSmall, strCaptainLabel, new Vector2(TABLE_X, CAPTAIN_VALUE_Y), Color.White, true);
                }
                else
                {
                    _caption.draw();
                }
            }

            // Shows each league player's name over the logo they picked, on a dark box the size of
            // the text.
            if (_mode == SelectMode.LEAGUE)
            {
                for (int i = 0; i < _currentTeamIndex; i++)
                {
                    string strName = _leagueInstance.Players[i].Name;
                    // Names the small font cannot render are skipped, so the logo stays visible
                    // without a label.
                    if (!string.IsNullOrEmpty(strName) && QuickballGame.getInstance().checkStringFont(ScreenManager.FontSmall, strName))
                    {
                        // Half the text size is subtracted from the cell centre, 66 pixels from
                        // the cell corner, so the name is centred in the cell.
                        Vector2 nameSize = ScreenManager.FontSmall.MeasureString(strName) / 2.0f;
                        position = TEAM_TABLE_POSITION + new Vector2((int)_selectedTeams[i] % 6 * LOGO_SIZE + (LOGO_SIZE / 2 - nameSize.X),
                                                                     (int)_selectedTeams[i] / 6 * LOGO_SIZE + (LOGO_SIZE / 2 - nameSize.Y));

                        Vector2 size = ScreenManager.FontSmall.MeasureString(strName);
                        Rectangle rect = new Rectangle((int)position.X, (int)position.Y, (int)size.X, (int)size.Y);
                        drawSprite(sb, A.Square, rect, new Color(FRAME_BG_ALPHA, FRAME_BG_ALPHA, FRAME_BG_ALPHA, 0.86f));
                        drawText(sb, ScreenManager.FontSmall, strName, position, Color.White, true);
                    }
                }
            }

            sb.End();
        }

        /// <summary>
        /// Shows a large fading "Press Start!" popup once the last slot is filled.
        /// </summary>
        private void showPressStartMessage()
        {
            string STR_PRESS_START = "Press Start!";
            QuickballGame game = QuickballGame.getInstance();
            TextOnlyMessage message = new TextOnlyMessage(game, ScreenManager.SpriteBatch, game.FontHuge, ScreenManager.PopupMessageManager);

            Vector2 size = game.FontHuge.MeasureString(STR_PRESS_START);

            message.Text = STR_PRESS_START;
            // Centred vertically on the default screen height, at a fixed x to the right of the
            // grid.
            message.Position = new Vector2(1080f, QuickballGame.DEFAULT_SCREEN_SIZE.Y / 2.0f - size.Y / 2.0f);
            message.MaxAlpha = 0.6f;
            message.setTimes(0, 200, 1000, 1000);
            message.Color = Color.White.ToVector3();
            message.start();
        }

        /// <summary>
        /// Cells below 24 are always open; in league mode every cell from 24 up is locked; in
        /// exhibition mode cells 24 to 28 each check their own unlock setting, and any higher index
        /// checks the legends setting.
        /// </summary>
        private bool isTeamLocked(int team)
        {
            if (team < CURSOR_BAR_SIZE)
                return false;

            if (_mode == SelectMode.LEAGUE)
                return true;

            if (team == CURSOR_BAR_SIZE)
                return !_settings.getBoolSetting(GameResources.GS_UnlockAAS);
            else if (team == CURSOR_BAR_SIZE + 1)
                return !_settings.getBoolSetting(GameResources.GS_UnlockBAS);
            else if (team == CURSOR_BAR_SIZE + 2)
                return !_settings.getBoolSetting(GameResources.GS_UnlockElite);
            else if (team == CURSOR_BAR_SIZE + 3)
                return !_settings.getBoolSetting(GameResources.GS_UnlockPirate);
            else if (team == CURSOR_BAR_SIZE + 4)
                return !_settings.getBoolSetting(GameResources.GS_UnlockMWF);
            else
                return !_settings.getBoolSetting(GameResources.GS_UnlockLegends);
        }

        /// <summary>
        /// Draws the table with the same transition slide and fade as the frame, so both move
        /// together.
        /// </summary>
        private void drawTeamAttributes()
        {
            _table.draw(new Point((int)(_transitionOffset * ATTRIBUTE_BAR_WIDTH), 0), TransitionAlpha / 255.0f);
        }
    }
}
