using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PlatformUtil;
using PlatformUtil.Menu.Manager;
using PlatformUtil.Menu.Screens;
using Quickball.GameObjects;
using Quickball.GraphicsObjects;
using Quickball.LeagueObjects;

namespace Quickball.Menus
{
    /// <summary>
    /// Screen that shows the playoff bracket of a league and plays its games, opened from the
    /// league home once the 20 weeks are done
    /// </summary>
    public class PlayoffsHomeScreen : MenuScreen
    {
        #region Constants

        /// <summary>
        /// Index 1 is replaced per table by setColumnHeader, so it reads "BQC Seeds" in the second
        /// table.
        /// </summary>
        private static readonly String[] SEED_COLUMN_HEADERS = new string[] { "Seed", "AQC Seeds" };
        private static readonly String[] BRACKET_COLUMN_HEADERS = new string[] { "Game", "Visitor", "Home", "Result" };
        /// <summary>
        /// Indexed by the game index of PlayoffInstance, so the order must follow its constants.
        /// </summary>
        private static readonly String[] GAME_NAMES = new string[] { "AQC Wildcard", "BQC Wildcard",
            "AQC Div Playoff 1", "AQC Div Playoff 2", "BQC Div Playoff 1", "BQC Div Playoff 2",
            "AQC Final", "BQC Final", "Championship" };
        private static readonly Vector2 SCREEN_TITLE_POSITION = new Vector2(100, QuickballGame.TV_SCREEN_BUFFER.Y - 10);
        private static readonly Vector2 CHAMP_LOGO_POSITION = new Vector2(970, 740);
        private static readonly Vector2 CHAMP_TEXT_POSITION = new Vector2(1120, 785);
        private static readonly Color HEADER_COLOR = new Color(64, 64, 128);
        private static readonly Color HIGHLIGHTED_COLOR = new Color(255, 255, 96);
        private static readonly Color PLAYED_COLOR = Color.LightGray;

        #region Column Indices

        private const int COL_SEED = 0;
        private const int COL_SEED_TEAM = 1;

        private const int COL_GAME = 0;
        private const int COL_VISITOR = 1;
        private const int COL_HOME = 2;
        private const int COL_RESULT = 3;

        #endregion

        #region Table Layout

        private const float TABLE_BG_ALPHA = 0.75f;
        private const int AQC_X = 80;
        private const int BRACKET_X = 970;
        private const int AQC_SEEDS_Y = 170;
        private const int BQC_SEEDS_Y = 540;
        private const int BRACKET_Y = 170;
        private const int NEXT_GAME_Y = 914;
        private const int TEAM_NAME_COLUMN_WIDTH = 560;
        private const int GAME_COLUMN_WIDTH = 260;
        private const int TEAM_COLUMN_WIDTH = 150;

        #endregion

        #endregion
        #region Members

        private LeagueInstance _leagueInstance;
        /// <summary>
        /// Indexed by conference: PlayoffInstance.ALPHA_CONFERENCE, then BETA_CONFERENCE.
        /// </summary>
        private TableFrame[] _seedFrames;
        /// <summary>
        /// One row per playoff game, in game index order.
        /// </summary>
        private TableFrame _bracketFrame;
        private MenuEntry _nextGameEntry;
        private String _screenTitle;
        private String _champText;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for the playoffs screen; the league must already be in its playoffs.
        /// </summary>
        /// <param name="leagueInstance"></param>
        public PlayoffsHomeScreen(LeagueInstance leagueInstance)
            : base(String.Empty)
        {
            _screenTitle = String.Empty;
            _champText = String.Empty;
            _leagueInstance = leagueInstance;
            _nextGameEntry = new MenuEntry("***NEXT GAME***");
            _nextGameEntry.Selected += launchNextGame;
            _nextGameEntry.Position = new Vector2(700, NEXT_GAME_Y);

            MenuEntries.Add(_nextGameEntry);

            _overlayData = new ButtonOverlayData();
            _overlayData.StrButtonA = GameResources.PlayNextGame;
            _overlayData.StrButtonB = "Back";
        }

        #endregion

        #region Handle Input

        void launchNextGame(object sender, EventArgs e)
        {
            PlayoffInstance playoffs = _leagueInstance.Playoffs;

            // After the finals the game index stays on the finals, so playing again would replace
            // the champion. The entry is removed on the next refresh, but the screen can take input
            // while the finished game's screen is still transitioning off.
            if (playoffs.Champ != TeamNames.NO_TEAM)
            {
                return;
            }

            LeagueGame nextGame = playoffs.getNextGame();
            LeagueHomeScreen.launchLeagueGame(this, _leagueInstance, nextGame, LeagueHomeScreen.getMatchupString(_leagueInstance, nextGame), true);
        }

        #endregion

        #region Private Member Functions

        private void createTables()
        {
            _seedFrames = new TableFrame[2];
            _seedFrames[PlayoffInstance.ALPHA_CONFERENCE] = new TableFrame(ScreenManager.SpriteBatch, new Point(AQC_X, AQC_SEEDS_Y), TABLE_BG_ALPHA,
                ScreenManager.FontTiny, true, 2, 0);
            _seedFrames[PlayoffInstance.ALPHA_CONFERENCE].setColumnHeaders(SEED_COLUMN_HEADERS);
            _seedFrames[PlayoffInstance.ALPHA_CONFERENCE].setColumnHeader(COL_SEED_TEAM, "AQC Seeds");
            _seedFrames[PlayoffInstance.ALPHA_CONFERENCE].setColumnWidth(COL_SEED_TEAM, TEAM_NAME_COLUMN_WIDTH);
            _seedFrames[PlayoffInstance.ALPHA_CONFERENCE].setHeaderColor(HEADER_COLOR);

            _seedFrames[PlayoffInstance.BETA_CONFERENCE] = new TableFrame(ScreenManager.SpriteBatch, new Point(AQC_X, BQC_SEEDS_Y), TABLE_BG_ALPHA,
                ScreenManager.FontTiny, true, 2, 0);
            _seedFrames[PlayoffInstance.BETA_CONFERENCE].setColumnHeaders(SEED_COLUMN_HEADERS);
            _seedFrames[PlayoffInstance.BETA_CONFERENCE].setColumnHeader(COL_SEED_TEAM, "BQC Seeds");
            _seedFrames[PlayoffInstance.BETA_CONFERENCE].setColumnWidth(COL_SEED_TEAM, TEAM_NAME_COLUMN_WIDTH);
            _seedFrames[PlayoffInstance.BETA_CONFERENCE].setHeaderColor(HEADER_COLOR);

            _bracketFrame = new TableFrame(ScreenManager.SpriteBatch, new Point(BRACKET_X, BRACKET_Y), TABLE_BG_ALPHA,
                ScreenManager.FontTiny, true, 2, 0);
            _bracketFrame.setColumnHeaders(BRACKET_COLUMN_HEADERS);
            _bracketFrame.setColumnWidth(COL_GAME, GAME_COLUMN_WIDTH);
            _bracketFrame.setColumnWidth(COL_VISITOR, TEAM_COLUMN_WIDTH);
            _bracketFrame.setColumnWidth(COL_HOME, TEAM_COLUMN_WIDTH);
            _bracketFrame.setColumnWidth(COL_RESULT, TEAM_COLUMN_WIDTH);
            _bracketFrame.setHeaderColor(HEADER_COLOR);
        }

        /// <summary>
        /// Full team name, with the controlling user in brackets as on the league home screen
        /// </summary>
        private String getTeamNameWithUser(TeamNames team)
        {
            String name = _leagueInstance.League.Teams[(Int32)team].getFullTeamName();
            String controller = _leagueInstance.getUserForTeam(team);

            if (!String.IsNullOrEmpty(controller))
            {
                name += " (" + controller + ")";
            }
            return name;
        }

        /// <summary>
        /// Seed and abbreviation, e.g. "(4) BOS"; a slot still waiting for a winner reads "TBD".
        /// </summary>
        private String getBracketTeamString(TeamNames team)
        {
            if (team == TeamNames.NO_TEAM)
            {
                return "TBD";
            }

            return "(" + _leagueInstance.Playoffs.getSeed(team) + ") " + _leagueInstance.League.Teams[(Int32)team].Abbreviation;
        }

        /// <summary>
        /// An unplayed matchup also holds a 0-0 result, so a game counts as played only once the
        /// game index has passed it, or, for the finals, once there is a champion.
        /// </summary>
        private bool isGamePlayed(int gameIndex)
        {
            PlayoffInstance playoffs = _leagueInstance.Playoffs;

            if (gameIndex == PlayoffInstance.FINALS)
            {
                return playoffs.Champ != TeamNames.NO_TEAM;
            }
            return gameIndex < playoffs.GameIndex;
        }

        private void updateSeeds(int conference)
        {
            for (int seed = 1; seed <= PlayoffInstance.NUM_TEAMS_PER_CONFERENCE; seed++)
            {
                TeamNames team = _leagueInstance.Playoffs.getTeamFromSeed(conference, seed);
                object[] items = new object[2];

                items[COL_SEED] = seed;
                items[COL_SEED_TEAM] = getTeamNameWithUser(team);
                _seedFrames[conference].addData(items);
            }
        }

        private void updateBracket()
        {
            PlayoffInstance playoffs = _leagueInstance.Playoffs;

            for (int i = 0; i < PlayoffInstance.NUM_PLAYOFF_GAMES; i++)
            {
                Matchup matchup = playoffs.getMatchup(i);
                object[] items = new object[4];
                Color color = Color.White;

                items[COL_GAME] = GAME_NAMES[i];
                items[COL_VISITOR] = getBracketTeamString(matchup.VisitingTeam);
                items[COL_HOME] = getBracketTeamString(matchup.HomeTeam);
                items[COL_RESULT] = String.Empty;

                if (isGamePlayed(i))
                {
                    items[COL_RESULT] = matchup.Result.VisitingScore + " - " + matchup.Result.HomeScore;
                    if (matchup.Result.OT)
                    {
                        items[COL_RESULT] += " OT";
                    }
                    color = PLAYED_COLOR;
                }
                else if (i == playoffs.GameIndex)
                {
                    color = HIGHLIGHTED_COLOR;
                    _bracketFrame.SelectedRow = i;
                }

                _bracketFrame.addData(items, color);
            }
        }

        private void updateNextGame()
        {
            PlayoffInstance playoffs = _leagueInstance.Playoffs;

            if (playoffs.Champ != TeamNames.NO_TEAM)
            {
                // No game is left, so the entry goes away (as the main menu drops its unlock
                // entry): a disabled entry would leave this menu with no selectable entry.
                if (MenuEntries.Contains(_nextGameEntry))
                {
                    MenuEntries.Remove(_nextGameEntry);
                    _selectedEntry = Math.Min(_selectedEntry, MenuEntries.Count - 1);
                }
                _overlayData.StrButtonA = String.Empty;
                _champText = "Champions: " + getTeamNameWithUser(playoffs.Champ);
                return;
            }

            String text = "Next Game: " + GAME_NAMES[playoffs.GameIndex] + ", " + LeagueHomeScreen.getMatchupString(_leagueInstance, playoffs.getNextGame());

            // Centres the entry horizontally, as on the league home screen.
            int measure = (int)_nextGameEntry.Font.MeasureString(text).X;
            _nextGameEntry.Position = new Vector2(QuickballGame.DEFAULT_SCREEN_SIZE.X / 2 - (measure / 2), NEXT_GAME_Y);
            _nextGameEntry.Text = text;
        }

        public void updateScreen()
        {
            _screenTitle = "Playoffs: " + _leagueInstance.Name;
            // Tables must exist before the rows are written into them.
            createTables();
            _nextGameEntry.Font = ScreenManager.FontSmall;

            updateSeeds(PlayoffInstance.ALPHA_CONFERENCE);
            updateSeeds(PlayoffInstance.BETA_CONFERENCE);
            updateBracket();

            updateNextGame();
            checkNotifications();
        }

        /// <summary>
        /// The Elite and Legends teams are set UNLOCKED by the playoffs when a user's team wins the
        /// finals; each award is announced once and moves to NOTIFIED, as on the league home screen.
        /// </summary>
        private void checkNotifications()
        {
            // Elite notification
            if (_leagueInstance.Notifications[(Int32)UnlockableTeams.ELITE] == UnlockableNotification.UNLOCKED)
            {
                // Player has just won the championship, team not yet unlocked
                if (!QuickballGame.getInstance().Settings.getBoolSetting(GameResources.GS_UnlockElite))
                {
                    QuickballGame.getInstance().Settings.setBoolSetting(GameResources.GS_UnlockElite, true);
                    ScreenManager.AddScreen(new MessageDialog("For winning the championship, you've unlocked the Elite Team."));
                }

                _leagueInstance.Notifications[(Int32)UnlockableTeams.ELITE] = UnlockableNotification.NOTIFIED;
            }

            // Legends notification
            if (_leagueInstance.Notifications[(Int32)UnlockableTeams.LEGENDS] == UnlockableNotification.UNLOCKED)
            {
                // Player has just won the championship on Superstar, team not yet unlocked
                if (!QuickballGame.getInstance().Settings.getBoolSetting(GameResources.GS_UnlockLegends))
                {
                    QuickballGame.getInstance().Settings.setBoolSetting(GameResources.GS_UnlockLegends, true);
                    ScreenManager.AddScreen(new MessageDialog("For winning the championship on Superstar, you've unlocked the Legends Team."));
                }

                _leagueInstance.Notifications[(Int32)UnlockableTeams.LEGENDS] = UnlockableNotification.NOTIFIED;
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

            // Tables are built lazily on the first draw, since they need the screen manager's
            // sprite batch and fonts.
            if (this._bracketFrame == null)
            {
                updateScreen();
            }

            SpriteBatch spritebatch = ScreenManager.SpriteBatch;

            spritebatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, this._mtxSpriteScale);
            _seedFrames[PlayoffInstance.ALPHA_CONFERENCE].draw(new Point((Int32)(_transitionOffset * 256), 0), TransitionAlpha / 255f);
            _seedFrames[PlayoffInstance.BETA_CONFERENCE].draw(new Point((Int32)(_transitionOffset * 256), 0), TransitionAlpha / 255f);
            _bracketFrame.draw(new Point((Int32)(_transitionOffset * 256), 0), TransitionAlpha / 255f);

            drawText(ScreenManager.SpriteBatch, ScreenManager.Font, _screenTitle,
               SCREEN_TITLE_POSITION, Color.White, true);

            // The champion text is set by updateScreen, so logo and text appear together once the
            // screen has refreshed after the finals.
            if (!String.IsNullOrEmpty(_champText))
            {
                drawSprite(spritebatch, _leagueInstance.League.Teams[(Int32)_leagueInstance.Playoffs.Champ].Logo, CHAMP_LOGO_POSITION, Color.White);
                drawText(ScreenManager.SpriteBatch, ScreenManager.FontSmall, _champText,
                    CHAMP_TEXT_POSITION, HIGHLIGHTED_COLOR, true);
            }
            spritebatch.End();
        }

        /// <summary>
        /// need to refresh the playoffs screen after each game
        /// </summary>
        public override void refreshScreen()
        {
            this.updateScreen();
        }

        #endregion
    }
}
