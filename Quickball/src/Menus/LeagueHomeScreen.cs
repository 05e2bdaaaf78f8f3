/*
 * Shows league standings as four division tables in a 2x2 grid, with a centered next-game menu
 * entry and an on-deck line. Nothing is built in the constructor: the first Draw calls
 * updateScreen, which recreates the tables and sorts each division's six teams. It then fills
 * their rows, and the first user-controlled team becomes the highlighted row. HandleInput moves
 * that highlight between rows and tables, and X and Y open league info or the highlighted team's
 * details. Selecting the entry plays the next scheduled game through launchLeagueGame, or opens
 * the playoffs screen when no season game remains. refreshScreen reruns updateScreen after other
 * screens change league data.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PlatformUtil;
using PlatformUtil.Menu.Manager;
using PlatformUtil.Menu.Screens;
using Quickball.GraphicsObjects;
using Quickball.LeagueObjects;

namespace Quickball.Menus
{
    /// <summary>
    /// Screen that shows the main league start page
    /// </summary>
    public class LeagueHomeScreen : MenuScreen
    {
        #region Constants

        /// <summary>
        /// Column 0 is overwritten with each division's own name in createTables; the padded labels
        /// only line up the stat headers.
        /// </summary>
        private static readonly String[] COLUMN_HEADERS = new string[] { "AQC East", "  W ", "  L ", " T", " Pts", "  PF", "  PA" };
        private static readonly Vector2 ON_DECK_POSITION = new Vector2(840, 950);
        private static readonly Vector2 SCREEN_TITLE_POSITION = new Vector2(100, QuickballGame.TV_SCREEN_BUFFER.Y - 10);
        private static readonly Color HEADER_COLOR = new Color(64, 64, 128);
        private static readonly Color HIGHLIGHTED_COLOR = new Color(255, 255, 96);

        #region Column Indices

        /// <summary>
        /// Indices into each row's item array in updateDivision and into the TableFrame columns;
        /// both must stay in this order.
        /// </summary>
        private const int COL_TEAM = 0;
        private const int COL_WINS = 1;
        private const int COL_LOSSES = 2;
        private const int COL_TIES = 3;
        private const int COL_POINTS = 4;
        private const int COL_PF = 5;
        private const int COL_PA = 6;

        #endregion

        #region Table Layout

        private const float TABLE_BG_ALPHA = 0.75f;
        private const int ROW_HEIGHT = 52;
        private const int AQC_X = 80;
        private const int BQC_X = 970;
        /// <summary>
        /// Frames 0 and 2 use EAST_DIV_Y and frames 1 and 3 use WEST_DIV_Y, so even table indices
        /// are the top row of the grid and odd indices the bottom row.
        /// </summary>
        private const int EAST_DIV_Y = 170;
        private const int WEST_DIV_Y = 540;
        private const int NEXT_GAME_Y = 914;
        private const int FRAME_WIDTH = 800;
        private const int TEAM_NAME_COLUMN_WIDTH = 420;

        #endregion

        #endregion
        #region Members

        private LeagueInstance _leagueInstance;
        private TableFrame[] _frames;
        private MenuEntry _nextGameEntry;
        /// <summary>
        /// Indexed [division, standings position]; row r of table d shows team _teamArrays[d, r],
        /// which is how HandleInput maps a highlighted row back to a team.
        /// </summary>
        private TeamNames[,] _teamArrays;
        private String _onDeckGame;
        private Boolean _playoffs;
        private String _screenTitle;
        /// <summary>
        /// -1 means no table is highlighted yet; updateDivision sets it to the first
        /// user-controlled team's table.
        /// </summary>
        private int _selectedTableIndex;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for season level start screen
        /// </summary>
        /// <param name="leagueInstance"></param>
        public LeagueHomeScreen(LeagueInstance leagueInstance)
            : base(String.Empty)
        {
            _screenTitle = String.Empty;
            _leagueInstance = leagueInstance;
            // Refreshes season stats before anything reads standings; updateScreen repeats this on
            // every rebuild.
            _leagueInstance.League.updateTeamSeasonStats();
            _nextGameEntry = new MenuEntry("***NEXT GAME***");
            _nextGameEntry.Selected += launchNextGame;
            _nextGameEntry.Position = new Vector2(700, NEXT_GAME_Y);
            _playoffs = false;
            // Stays -1 until updateScreen fills the divisions.
            _selectedTableIndex = -1;

            MenuEntries.Add(_nextGameEntry);
            // Four divisions of six teams each, matching the loops in getTeamStandingsOrder and
            // updateDivision.
            _teamArrays = new TeamNames[4, 6];

            _onDeckGame = String.Empty;
            _overlayData = new ButtonOverlayData();
            _overlayData.StrButtonA = GameResources.PlayNextGame;
            _overlayData.StrButtonB = "Main Menu";
            _overlayData.StrButtonX = GameResources.LeagueStats;
            _overlayData.StrButtonY = GameResources.ViewTeamStats;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // Removes screens one at a time until the current one is a MainMenu or a
            // LeagueHomeScreen, dropping intermediate screens such as those left over from a
            // finished game.
            while (!(ScreenManager.CurrentScreen is MainMenu || ScreenManager.CurrentScreen is LeagueHomeScreen))
            {
                ScreenManager.RemoveScreen(ScreenManager.CurrentScreen);
            }
        }

        #endregion

        #region Properties

        private String getTitle()
        {
            if (_leagueInstance.Playoffs != null)
            {
                return "Standings: " + _leagueInstance.Name + " (Playoffs)";
            }
            // Week and game counters are zero-based and shown one-based, with 12 games per week
            // fixed. For example, WeeksCompleted 2 and Game 0 give "(Week 3, Game 1 of 12)".
            return "Standings: " + _leagueInstance.Name + " (Week " + (_leagueInstance.WeeksCompleted + 1) + ", Game " +
                    (_leagueInstance.Game + 1) + " of " + 12 + ")";
        }

        #endregion

        #region Handle Input

        void launchNextGame(object sender, EventArgs e)
        {
            LeagueGame nextGame = getNextLeagueGame();

            // getNextLeagueGame returns null once Playoffs is set, so selecting the entry then
            // opens the playoffs home screen instead of a game.
            if (nextGame == null)
            {
                ScreenManager.AddScreen(new PlayoffsHomeScreen(_leagueInstance));
            }
            else
            {
                launchLeagueGame(this, _leagueInstance, nextGame, getMatchupString(_leagueInstance, nextGame), _playoffs);
            }
        }

        /// <summary>
        /// Plays a league game from the given screen, a season game or a playoff game alike.
        /// </summary>
        internal static void launchLeagueGame(MenuScreen callingScreen, LeagueInstance li, LeagueGame nextGame, String matchup, Boolean playoffs)
        {
            String visitingTeamController = li.getUserForTeam(nextGame.VisitingTeam);
            String homeTeamController = li.getUserForTeam(nextGame.HomeTeam);

            // A team counts as user-controlled when getUserForTeam returns a non-empty name. With
            // no user on either side the game is simulated by AutomatedLeagueGame. Otherwise
            // GameSetupScreen gets one ControlTeam value per controlled side, with NONE filling
            // the second slot when only one side has a user.
            if (String.IsNullOrEmpty(homeTeamController) && String.IsNullOrEmpty(visitingTeamController))
            {
                callingScreen.ScreenManager.AddScreen(new AutomatedLeagueGame(li, callingScreen, nextGame.VisitingTeam, nextGame.HomeTeam, matchup, playoffs));
            }
            else if (!String.IsNullOrEmpty(homeTeamController) && !String.IsNullOrEmpty(visitingTeamController))
            {
                callingScreen.ScreenManager.AddScreen(new GameSetupScreen(li.League, nextGame.VisitingTeam, nextGame.HomeTeam, li, ControlTeam.HOME_TEAM, ControlTeam.VISITING_TEAM, visitingTeamController, homeTeamController));
            }
            else if (!String.IsNullOrEmpty(homeTeamController))
            {
                callingScreen.ScreenManager.AddScreen(new GameSetupScreen(li.League, nextGame.VisitingTeam, nextGame.HomeTeam, li, ControlTeam.HOME_TEAM, ControlTeam.NONE, visitingTeamController, homeTeamController));
            }
            else if (!String.IsNullOrEmpty(visitingTeamController))
            {
                callingScreen.ScreenManager.AddScreen(new GameSetupScreen(li.League, nextGame.VisitingTeam, nextGame.HomeTeam, li, ControlTeam.VISITING_TEAM, ControlTeam.NONE, visitingTeamController, homeTeamController));
            }
        }

        #endregion

        #region Private Member Functions

        private void createTables()
        {
            // Create tables
            _frames = new TableFrame[4];
            // The four frames differ only in position and header: frame 0 is AQC East, 1 is AQC
            // West, 2 is BQC East and 3 is BQC West. updateDivision writes into
            // _frames[(Int32)division], so the Division values must map to these indices.
            _frames[0] = new TableFrame(ScreenManager.SpriteBatch, new Point(AQC_X, EAST_DIV_Y), TABLE_BG_ALPHA,
                ScreenManager.FontTiny, true, 2, 0);
            _frames[0].setColumnHeaders(COLUMN_HEADERS);
            _frames[0].setColumnHeader(0, "AQC East");
            _frames[0].setColumnWidth(COL_TEAM, TEAM_NAME_COLUMN_WIDTH);
            _frames[0].setHeaderColor(HEADER_COLOR);
            // Wins and losses use a WinLossColumnRenderer with two fonts because their cells hold
            // WinLoss values (regular plus OT counts), not plain numbers.
            _frames[0].setRenderer(COL_WINS, new WinLossColumnRenderer(ScreenManager.FontTiny, ScreenManager.FontSuperTiny));
            _frames[0].setRenderer(COL_LOSSES, new WinLossColumnRenderer(ScreenManager.FontTiny, ScreenManager.FontSuperTiny));
            _frames[0].setRenderer(COL_POINTS, new HighlightedColumnRenderer(_frames[0], HIGHLIGHTED_COLOR, COL_POINTS));

            _frames[1] = new TableFrame(ScreenManager.SpriteBatch, new Point(AQC_X, WEST_DIV_Y), TABLE_BG_ALPHA,
                ScreenManager.FontTiny, true, 2, 0);
            _frames[1].setColumnHeaders(COLUMN_HEADERS);
            _frames[1].setColumnHeader(0, "AQC West");
            _frames[1].setColumnWidth(COL_TEAM, TEAM_NAME_COLUMN_WIDTH);
            _frames[1].setHeaderColor(HEADER_COLOR);
            _frames[1].setRenderer(COL_WINS, new WinLossColumnRenderer(ScreenManager.FontTiny, ScreenManager.FontSuperTiny));
            _frames[1].setRenderer(COL_LOSSES, new WinLossColumnRenderer(ScreenManager.FontTiny, ScreenManager.FontSuperTiny));
            _frames[1].setRenderer(COL_POINTS, new HighlightedColumnRenderer(_frames[1], HIGHLIGHTED_COLOR, COL_POINTS));

            _frames[2] = new TableFrame(ScreenManager.SpriteBatch, new Point(BQC_X, EAST_DIV_Y), TABLE_BG_ALPHA,
                ScreenManager.FontTiny, true, 2, 0);
            _frames[2].setColumnHeaders(COLUMN_HEADERS);
            _frames[2].setColumnHeader(0, "BQC East");
            _frames[2].setColumnWidth(COL_TEAM, TEAM_NAME_COLUMN_WIDTH);
            _frames[2].setHeaderColor(HEADER_COLOR);
            _frames[2].setRenderer(COL_WINS, new WinLossColumnRenderer(ScreenManager.FontTiny, ScreenManager.FontSuperTiny));
            _frames[2].setRenderer(COL_LOSSES, new WinLossColumnRenderer(ScreenManager.FontTiny, ScreenManager.FontSuperTiny));
            _frames[2].setRenderer(COL_POINTS, new HighlightedColumnRenderer(_frames[2], HIGHLIGHTED_COLOR, COL_POINTS));

            _frames[3] = new TableFrame(ScreenManager.SpriteBatch, new Point(BQC_X, WEST_DIV_Y), TABLE_BG_ALPHA,
                ScreenManager.FontTiny, true, 2, 0);
            _frames[3].setColumnHeaders(COLUMN_HEADERS);
            _frames[3].setColumnHeader(0, "BQC West");
            _frames[3].setColumnWidth(COL_TEAM, TEAM_NAME_COLUMN_WIDTH);
            _frames[3].setHeaderColor(HEADER_COLOR);
            _frames[3].setRenderer(COL_WINS, new WinLossColumnRenderer(ScreenManager.FontTiny, ScreenManager.FontSuperTiny));
            _frames[3].setRenderer(COL_LOSSES, new WinLossColumnRenderer(ScreenManager.FontTiny, ScreenManager.FontSuperTiny));
            _frames[3].setRenderer(COL_POINTS, new HighlightedColumnRenderer(_frames[3], HIGHLIGHTED_COLOR, COL_POINTS));
        }

        public override void HandleInput(InputProcessor input)
        {
            // When a navigation button is handled, base input and the X/Y checks are skipped for
            // this frame.
            Boolean handled = false;

            if (input.isNewButtonDown(Buttons.LeftThumbstickDown) || input.isNewButtonDown(Buttons.DPadDown))
            {
                // Down
                handled = true;
                // Moving down past a table's last row clears its highlight and moves to the other
                // table in the same conference, at row 0. Even indices go to index+1 and odd
                // indices to index-1, so from the bottom table this wraps to the top one. For
                // example, the last row of table 1 moves to table 0, row 0.
                if (_frames[_selectedTableIndex].SelectedRow >=
                        _frames[_selectedTableIndex].NumRows - 1)
                {
                    _frames[_selectedTableIndex].SelectedRow = -1;
                    if (_selectedTableIndex % 2 == 0)
                    {
                        _selectedTableIndex++;
                    }
                    else
                    {
                        _selectedTableIndex--;
                    }
                    _frames[_selectedTableIndex].SelectedRow = 0;
                }
                else
                {
                    _frames[_selectedTableIndex].SelectedRow =
                        _frames[_selectedTableIndex].SelectedRow + 1;
                }
            }
            else if (input.isNewButtonDown(Buttons.LeftThumbstickUp) || input.isNewButtonDown(Buttons.DPadUp))
            {
                // Up
                handled = true;
                // Moving up from row 0 mirrors the down case: the other table in the same
                // conference gets its last row highlighted. For example, row 0 of table 0 moves to
                // the last row of table 1.
                if (_frames[_selectedTableIndex].SelectedRow == 0)
                {
                    _frames[_selectedTableIndex].SelectedRow = -1;
                    if (_selectedTableIndex % 2 == 0)
                    {
                        _selectedTableIndex++;
                    }
                    else
                    {
                        _selectedTableIndex--;
                    }

                    _frames[_selectedTableIndex].SelectedRow =
                        _frames[_selectedTableIndex].NumRows - 1;
                }
                else
                {
                    _frames[_selectedTableIndex].SelectedRow =
                        _frames[_selectedTableIndex].SelectedRow - 1;
                }
            }
            else if (input.isNewButtonDown(Buttons.LeftThumbstickLeft) || input.isNewButtonDown(Buttons.DPadLeft) ||
                input.isNewButtonDown(Buttons.LeftThumbstickRight) || input.isNewButtonDown(Buttons.DPadRight))
            {
                // Left and right move between conferences in the same grid row, keeping the row:
                // (i + 2) % 4 maps 0 to 2, 1 to 3, 2 to 0 and 3 to 1.
                var selectedRow = _frames[_selectedTableIndex].SelectedRow;
                _frames[_selectedTableIndex].SelectedRow = -1;
                _selectedTableIndex = (_selectedTableIndex + 2) % 4;
                _frames[_selectedTableIndex].SelectedRow = selectedRow;
                handled = true;
            }

            if (handled)
            {
                this.ScreenManager.playAmbientSound("LOW_BEEP_2");
            }
            else
            {
                base.HandleInput(input);


                // Show information on the league (trophies, etc)
                if (input.isNewButtonDown(Buttons.X))
                {
                    this.ScreenManager.playAmbientSound("TWO_TONES_6");
                    this.ScreenManager.AddScreen(new LeagueInfoMenu(_leagueInstance, this));
                }

                if (input.isNewButtonDown(Buttons.Y))
                {
                    this.ScreenManager.playAmbientSound("TWO_TONES_6");
                    // Opens details for the team in the highlighted row, looked up through the
                    // standings order stored for that table.
                    this.ScreenManager.AddScreen(new TeamDetailScreen(_leagueInstance.League, _teamArrays[_selectedTableIndex, _frames[_selectedTableIndex].SelectedRow], _leagueInstance));
                }
            }
        }

        #endregion

        #region Private Member Functions

        /// <summary>
        /// Figures out which section of the teams enum to get teams from based on which division is
        /// being shown
        /// </summary>
        /// <param name="division">the division</param>
        /// <returns>the first team in the enum for a division</returns>
        private TeamNames getFirstTeamInDivision(Division division)
        {
            // Each division's six teams are consecutive TeamNames values starting at the returned
            // team; getTeamStandingsOrder adds 0 through 5 to it.
            switch (division)
            {
                case Division.ALPHA_EAST:
                    return TeamNames.BOSTON;
                case Division.ALPHA_WEST:
                    return TeamNames.CINCINNATI;
                case Division.BETA_EAST:
                    return TeamNames.ATLANTA;
                case Division.BETA_WEST:
                    return TeamNames.CHICAGO;
                case Division.SPECIAL:
                    return TeamNames.ALL_STARS_ONE;
                default:
                    return TeamNames.BOSTON;
            }
        }

        /// <summary>
        /// Gets the next NBA style game for the season, or null
        /// </summary>
        /// <returns>the next NBA style game, or null if there is no next game</returns>
        private LeagueGame getNextLeagueGame()
        {
            if (_leagueInstance.Playoffs != null)
            {
                return null;
            }

            // Week and Game are the current zero-based schedule position.
            return _leagueInstance.League.Schedule.getGame(_leagueInstance.Week, _leagueInstance.Game);
        }

        /// <summary>
        /// Gets the on deck NBA style game
        /// </summary>
        /// <returns>the next NBA style game, or null if there is no ondeck</returns>
        private LeagueGame getOnDeckLeagueGame()
        {
            Int32 onDeckWeek = _leagueInstance.Week;
            Int32 onDeckGame = _leagueInstance.Game + 1;
            // No game of the season follows its last one, so none is on deck then or in the
            // playoffs.
            if (_leagueInstance.Playoffs != null ||
                (_leagueInstance.WeeksCompleted == League.NUM_WEEKS - 1 && onDeckGame >= 12))
            {
                return null;
            }
            // Game 11 is the last of a week: onDeckGame becomes 12 and rolls over to game 0 of
            // NextWeek. In the final week the check above returns null first, because there is no
            // following week.
            if (onDeckGame >= 12)
            {
                onDeckGame = 0;
                onDeckWeek = _leagueInstance.NextWeek;
            }

            return _leagueInstance.League.Schedule.getGame(onDeckWeek, onDeckGame);
        }

        internal static String getMatchupString(LeagueInstance li, LeagueGame game)
        {
            if (game == null)
            {
                return "Playoffs";
            }

            String matchup;
            // Team enum values index League.Teams directly. A user-controlled side gets its
            // controller name in parentheses, producing text of the form "ABC (name) at XYZ".
            String visitingTeam = li.League.Teams[(Int32)game.VisitingTeam].Abbreviation;
            String controller = li.getUserForTeam(game.VisitingTeam);

            if (!String.IsNullOrEmpty(controller))
            {
                visitingTeam += " (" + controller + ")";
            }

            String homeTeam = li.League.Teams[(Int32)game.HomeTeam].Abbreviation;
            controller = li.getUserForTeam(game.HomeTeam);

            if (!String.IsNullOrEmpty(controller))
            {
                homeTeam += " (" + controller + ")";
            }

            matchup = visitingTeam + " at " + homeTeam;

            return matchup;
        }

        private void updateNextGame()
        {
            LeagueGame nextGame = getNextLeagueGame();
            String text;
            if (nextGame != null)
            {
                text = "Next Game: " + getMatchupString(_leagueInstance, nextGame);
            }
            else
            {
                text = "View Playoffs";
            }

            // The entry is centered horizontally: half the default screen width minus half the
            // text width. For example, 400-pixel-wide text starts 200 pixels left of center. The
            // entry's Font must be set before this measurement, which updateScreen does.
            int measure = (int)_nextGameEntry.Font.MeasureString(text).X;
            _nextGameEntry.Position = new Vector2(QuickballGame.DEFAULT_SCREEN_SIZE.X / 2 - (measure / 2), NEXT_GAME_Y);
            _nextGameEntry.Text = text;

            LeagueGame onDeck = getOnDeckLeagueGame();
            if (onDeck != null)
            {
                // When there is no on-deck game the text is empty, so Draw still renders the
                // on-deck line, just with nothing in it.
                _onDeckGame = "On Deck: " + getMatchupString(_leagueInstance, onDeck);
            }
            else
            {
                _onDeckGame = String.Empty;
            }
        }

        /// <summary>
        /// Fills team array with consecutive teams starting at the given team
        /// </summary>
        /// <param name="teams"></param>
        /// <param name="team"></param>
        private void updateTeamArray(TeamNames[] teams, TeamNames team)
        {
            // Fills the given array with team, team+1 and so on, one value per slot.
            for (Int32 i = 0; i < teams.Length; i++)
            {
                teams[i] = (TeamNames)((Int32)team + i);
            }
        }

        /// <summary>
        /// Gets the team standings order
        /// </summary>
        /// <param name="division"></param>
        /// <param name="teamArrays"></param>
        private void getTeamStandingsOrder(Division division, ref TeamNames[,] teamArrays)
        {
            // The six division teams start in enum order and then TeamSorter.sortTeams reorders
            // them. Position 0 of _teamArrays for this division is the team shown in the table's
            // first row.
            var teams = new TeamNames[6];

            TeamNames firstTeamInDivision = getFirstTeamInDivision(division);
            for (int i = 0; i < 6; i++)
            {
                teams[i] = (TeamNames)((Int32)firstTeamInDivision + i);
            }

            TeamSorter.sortTeams(_leagueInstance, ref teams);

            for (Int32 i = 0; i < teams.Length; i++)
            {
                _teamArrays[(Int32)division, i] = teams[i];
            }
        }

        /// <summary>
        /// Updates division
        /// </summary>
        private void updateDivision(Division division)
        {
            Int32 iDivision = (Int32)division;

            // Must run before the row loop, because rows are read from _teamArrays in the order
            // getTeamStandingsOrder just stored.
            getTeamStandingsOrder(division, ref _teamArrays);

            for (var row = 0; row < 6; row++)
            {
                TeamSeasonStats ts = _leagueInstance.League.Teams[(Int32)_teamArrays[(Int32)division, row]].SeasonStats;
                object[] items = new object[7];
                String fullTeamName = _leagueInstance.League.Teams[(Int32)_teamArrays[(Int32)division, row]].getFullTeamName();
                String controller = _leagueInstance.getUserForTeam(_teamArrays[(Int32)division, row]);

                // Divisions are filled from ALPHA_EAST to BETA_WEST and rows top to bottom.
                // Because updateScreen resets _selectedTableIndex to -1, the first user-controlled
                // team found this way gets the initial highlight.
                if (controller != null)
                {
                    fullTeamName += " (" + controller + ")";
                    if (_selectedTableIndex == -1)
                    {
                        _selectedTableIndex = (Int32)division;
                        _frames[_selectedTableIndex].SelectedRow = row;
                    }
                }

                items[COL_TEAM] = fullTeamName;
                // Wins and losses are stored as WinLoss pairs with their OT counts, for the
                // WinLossColumnRenderer set on these columns.
                items[COL_WINS] = new WinLoss(ts.Wins, ts.OTWins);
                items[COL_LOSSES] = new WinLoss(ts.Losses, ts.OTLosses);
                items[COL_TIES] = ts.Ties;
                items[COL_POINTS] = ts.getTotalPoints();
                items[COL_PF] = ts.PointsFor;
                items[COL_PA] = ts.PointsAgainst;
                // Rows are appended in standings order, so a table's row index equals the position
                // used in _teamArrays.
                _frames[iDivision].addData(items);
            }
        }

        public void updateScreen()
        {
            // Clears the selection so updateDivision can choose it again from the refreshed
            // standings.
            _selectedTableIndex = -1;
            _screenTitle = getTitle();
            // Tables are recreated on every refresh, so rows appended by addData do not pile up
            // from earlier refreshes.
            createTables();
            _leagueInstance.League.updateTeamSeasonStats();
            // Set before updateNextGame measures the entry text with this font.
            _nextGameEntry.Font = ScreenManager.FontSmall;

            updateDivision(Division.ALPHA_EAST);
            updateDivision(Division.ALPHA_WEST);
            updateDivision(Division.BETA_EAST);
            updateDivision(Division.BETA_WEST);

            updateNextGame();
            checkNotifications();
        }

        /// <summary>
        /// Each unlock is reported once. An UNLOCKED notification shows its message only if the
        /// matching game setting is still false, sets that setting, and then is marked NOTIFIED
        /// whether or not a message was shown.
        /// </summary>
        private void checkNotifications()
        {
            // Pirates notification
            if (_leagueInstance.Notifications[(Int32)UnlockableTeams.PIRATE] == UnlockableNotification.UNLOCKED)
            {
                // Player has just completed a season, team not yet unlocked
                if (!QuickballGame.getInstance().Settings.getBoolSetting(GameResources.GS_UnlockPirate))
                {
                    QuickballGame.getInstance().Settings.setBoolSetting(GameResources.GS_UnlockPirate, true);
                    ScreenManager.AddScreen(new MessageDialog("For finishing with the fewest points against, you've unlocked the Pirates Team."));
                }

                _leagueInstance.Notifications[(Int32)UnlockableTeams.PIRATE] = UnlockableNotification.NOTIFIED;
            }

            // MWF notification
            if (_leagueInstance.Notifications[(Int32)UnlockableTeams.MWF] == UnlockableNotification.UNLOCKED)
            {
                // Player has just completed a season, team not yet unlocked
                if (!QuickballGame.getInstance().Settings.getBoolSetting(GameResources.GS_UnlockMWF))
                {
                    QuickballGame.getInstance().Settings.setBoolSetting(GameResources.GS_UnlockMWF, true);
                    ScreenManager.AddScreen(new MessageDialog("For finishing with the most points scored, you've unlocked the MWF Team."));
                }

                _leagueInstance.Notifications[(Int32)UnlockableTeams.MWF] = UnlockableNotification.NOTIFIED;
            }
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Calls the draw methods of the screens
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Tables are built on the first Draw rather than in the constructor, because building
            // them needs ScreenManager's sprite batch and fonts, which the constructor never
            // touches.
            if (this._frames == null)
            {
                updateScreen();
            }

            SpriteBatch spritebatch = ScreenManager.SpriteBatch;

            spritebatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, this._mtxSpriteScale);
            // All four tables slide by _transitionOffset * 256 pixels horizontally during screen
            // transitions. TransitionAlpha is divided by 255 to get a 0–1 opacity.
            _frames[0].draw(new Point((Int32)(_transitionOffset * 256), 0), TransitionAlpha / 255f);
            _frames[1].draw(new Point((Int32)(_transitionOffset * 256), 0), TransitionAlpha / 255f);
            _frames[2].draw(new Point((Int32)(_transitionOffset * 256), 0), TransitionAlpha / 255f);
            _frames[3].draw(new Point((Int32)(_transitionOffset * 256), 0), TransitionAlpha / 255f);

            drawText(ScreenManager.SpriteBatch, ScreenManager.Font, _screenTitle,
               SCREEN_TITLE_POSITION, Color.White, true);

            drawText(ScreenManager.SpriteBatch, ScreenManager.FontTiny, _onDeckGame,
                ON_DECK_POSITION, Color.White, true);
            spritebatch.End();
        }

        /// <summary>
        /// need to refresh season screen after certain actions
        /// </summary>
        public override void refreshScreen()
        {
            // Rebuilds all tables, the title, the next-game entry and the notification checks from
            // current league data.
            this.updateScreen();
        }

        #endregion
    }
}
