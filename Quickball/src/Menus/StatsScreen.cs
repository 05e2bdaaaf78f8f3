/*
 * Shows a ten-row leaderboard for one stat category, either for one team or for the whole league.
 * The constructor resets the category setting and adds a menu entry for it. The table is built on
 * the first Draw, where initTable lays out the columns and calls updateTable. updateTable reads
 * the current category, gathers a PlayerStatRecord per player, orders them with getSortedList and
 * writes the top ten rows. HandleInput calls updateTable again after any left or right press, so
 * the table follows the category.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PlatformUtil;
using PlatformUtil.Menu.Screens;
using PlatformUtil.Settings;
using Quickball.GraphicsObjects;
using Quickball.FieldObjects.PlayerObjects;
using Quickball.GameObjects;
using Quickball.LeagueObjects;

namespace Quickball.Menus
{
    /// <summary>
    /// Pairs a player with their team and the single stat value being ranked, so the sorted list
    /// can still show the team abbreviation.
    /// </summary>
    public class PlayerStatRecord
    {
        /// <summary>
        /// Shallow info with game stats
        /// </summary>
        public PlayerInfo Info;
        /// <summary>
        /// Team the player is currently on
        /// </summary>
        public Team Team;
        public int Stat;

        public PlayerStatRecord( PlayerInfo info, Team team, int stat )
        {
            Info = info;
            Stat = stat;
            Team = team;
        }
    }

    /// <summary>
    /// Displays game stats for either a single team or the entire league
    /// </summary>
    public class StatsScreen : MenuScreen
    {
        private static readonly Point TABLE_POSITION = new Point( 200, 300 );
        private static readonly String[] COLUMN_HEADERS_SINGLE_TEAM = new String[] { "", "Player Name", "Stat" };
        private static readonly String[] COLUMN_HEADERS_LEAGUE = new String[] { "", "Player Name", "Team", "Stat" };

        /// <summary>
        /// Category names are compared against the selected setting's value name in updateTable; a
        /// name that matches none of these leaves every stat at 0.
        /// </summary>
        public const String STAT_CATEGORY_POINTS = "Points";
        public const String STAT_CATEGORY_GOALS = "Goals";
        public const String STAT_CATEGORY_ASSISTS = "Assists";
        public const String STAT_CATEGORY_TOUCHDOWNS = "TDs";
        public const String STAT_CATEGORY_TD_PASSES = "TD Passes";
        public const String STAT_CATEGORY_THREES = "Threes";
        public const String STAT_CATEGORY_HITS = "Hits";
        public const String STAT_CATEGORY_SHOTS = "Shots";

        /// <summary>
        /// Column indices; the stat column is 2 in the single-team layout and 3 in the league
        /// layout, which adds a Team column.
        /// </summary>
        const int COL_NUMBER = 0;
        const int COL_NAME = 1;
        const int COL_TEAM = 2;
        const int COL_STAT_SINGLE_TEAM = 2;
        const int COL_STAT_LEAGUE = 3;

        /// <summary>
        /// Used both as the number of table rows and as the number of players read from each team.
        /// </summary>
        const int NUM_ROWS = 10;
        const int NUMBER_COL_WIDTH = 40;
        const int PLAYER_NAME_COL_WIDTH = 400;
        const int STAT_COL_WIDTH = 155;

        TableFrame _table;
        /// <summary>
        /// -1 selects the league-wide view; any other value indexes League.Teams.
        /// </summary>
        int _teamIndex;

        LeagueInstance _li;
        SettingsLibrary _settings;

        public StatsScreen( LeagueInstance li, int teamIndex )
            : base( "" )
        {
            _settings = QuickballGame.getInstance().Settings;
            // Resets the category to its first option each time the screen is created, before the
            // menu entry reads that setting.
            _settings.setIntSetting(GameResources.GS_StatType, 0);

            _li = li;

            MenuSetting statType = new MenuSetting("Category", 
                _settings.getSetting(GameResources.GS_StatType), 1f, false);
            statType.Position = new Vector2(200, 220);
            this.MenuEntries.Add(statType);

            if (teamIndex == -1)
                base.Title = "LEAGUE LEADERS";
            else
                base.Title = li.League.Teams[teamIndex].Name.ToUpper() + " STATS";

            _teamIndex = teamIndex;

            _overlayData = new ButtonOverlayData();
            _overlayData.StrButtonB = "Back";
        }

        /// <summary>
        /// Rows are seeded with the header strings only as placeholders so the table has NUM_ROWS
        /// rows; updateTable overwrites them before the first draw.
        /// </summary>
        public void initTable()
        {
            _table = new TableFrame( ScreenManager.SpriteBatch, TABLE_POSITION, 0.6f,
                ScreenManager.FontTiny, true, 2, 2 );

            if (_teamIndex == -1)   // team is -1 for League lists
            {
                _table.setColumnHeaders( COLUMN_HEADERS_LEAGUE );
                _table.setColumnWidth( 3, STAT_COL_WIDTH );
                _table.RightJustifyHeader[3] = true;

                for (int i = 0; i < NUM_ROWS; i++)
                    _table.addData(COLUMN_HEADERS_LEAGUE);
            }
            else
            {
                _table.setColumnHeaders( COLUMN_HEADERS_SINGLE_TEAM );
                _table.setColumnWidth( 2, STAT_COL_WIDTH );
                _table.RightJustifyHeader[2] = true;

                for (int i = 0; i < NUM_ROWS; i++)
                    _table.addData(COLUMN_HEADERS_SINGLE_TEAM);
            }   // end check for header column size

            _table.setColumnWidth(0, NUMBER_COL_WIDTH);
            _table.setColumnWidth(1, PLAYER_NAME_COL_WIDTH);

            _table.setHeaderColor(TableFrame.DEFAULT_HEADER_COLOR);
            updateTable();
        }

        /// <summary>
        /// Insertion sort into descending order: each record goes before the first one with a
        /// strictly smaller stat, otherwise at the end, so equal stats keep their input order.
        /// Example: stats 5, 7, 5 give [5], then [7, 5], then [7, 5, 5] with the first 5 ahead.
        /// </summary>
        private List<PlayerStatRecord> getSortedList(List<PlayerStatRecord> allPlayers)
        {
            List<PlayerStatRecord> sortedPlayers = new List<PlayerStatRecord>(0);
            for (int i = 0; i < allPlayers.Count; i++)
            {
                bool inserted = false;
                for (int j = 0; j < sortedPlayers.Count; j++)
                {
                    if (allPlayers[i].Stat > sortedPlayers[j].Stat)
                    {
                        sortedPlayers.Insert( j, allPlayers[i] );
                        inserted = true;
                        break;
                    }
                }   // end inner for loop

                if (!inserted) sortedPlayers.Add( allPlayers[i] );

            }   // end outer for loop, sorting all players

            return sortedPlayers;
        }

        public void updateTable()
        {
            // The category is identified by the display name of the setting's current integer
            // value, not by the integer itself.
            GameSetting myStatType = _settings.getSetting(GameResources.GS_StatType);
            String type = myStatType.IntValueNames[myStatType.getIntValue()];
            List<PlayerStatRecord> allPlayers = new List<PlayerStatRecord>();

            int teamStart, teamEnd;
            // The league view scans teams 0 through 23; the single-team view scans only the chosen
            // team.
            if (_teamIndex == -1)
            {
                teamStart = 0;
                teamEnd = 24;
                _table.setColumnHeader( 3, type);
            }
            else
            {
                teamStart = _teamIndex;
                teamEnd = _teamIndex + 1;
                _table.setColumnHeader( 2, type);
            }

            for (int i = teamStart; i < teamEnd; i++)
            {
                for (int j = 0; j < NUM_ROWS; j++)
                {
                    int stat = 0;
                    if (type == STAT_CATEGORY_POINTS)
                        stat = _li.League.Teams[i].Players[j].SeasonStats.getTotalPoints();
                    else if( type == STAT_CATEGORY_GOALS )
                        stat = _li.League.Teams[i].Players[j].SeasonStats.Goals;
                    else if( type == STAT_CATEGORY_ASSISTS )
                        stat = _li.League.Teams[i].Players[j].SeasonStats.Assists;
                    else if( type == STAT_CATEGORY_TOUCHDOWNS )
                        stat = _li.League.Teams[i].Players[j].SeasonStats.Touchdowns;
                    else if( type == STAT_CATEGORY_TD_PASSES )
                        stat = _li.League.Teams[i].Players[j].SeasonStats.TDPasses;
                    else if( type == STAT_CATEGORY_THREES )
                        stat = _li.League.Teams[i].Players[j].SeasonStats.Threes;
                    else if( type == STAT_CATEGORY_HITS )
                        stat = _li.League.Teams[i].Players[j].SeasonStats.Hits;
                    else if( type == STAT_CATEGORY_SHOTS )
                        stat = _li.League.Teams[i].Players[j].SeasonStats.ShotsTaken;

                    // One record is made per player read, so the league view builds 24 × 10 = 240
                    // records and the team view builds 10.
                    allPlayers.Add(new PlayerStatRecord( _li.League.Teams[i].Players[j],
                        _li.League.Teams[i], stat ));
                }   // end inner for-loop, adding each player

            }   // end outer for loop, adding all players to array

            List<PlayerStatRecord> sortedPlayers = getSortedList( allPlayers );

            // Only the first NUM_ROWS sorted records are shown; the team view has exactly that
            // many records.
            for (int i = 0; i < NUM_ROWS; i++)
            {
                PlayerInfo info = sortedPlayers[i].Info;
                String name = info.getFullName();

                // Rank labels read 1. through 10.; tied stats still get distinct ranks in sorted
                // order.
                String strPos = ( i + 1 ).ToString() + ".";

                if (_teamIndex == -1)
                    _table.setData(i, strPos, name, sortedPlayers[i].Team.Abbreviation, sortedPlayers[i].Stat);
                else
                    _table.setData(i, strPos, name, sortedPlayers[i].Stat);
            }   // end for loop
        }

        public override void HandleInput( InputProcessor input )
        {
            base.HandleInput( input );

            // Left or right presses rebuild the table after base.HandleInput has run, so a
            // category change made through the menu entry is read by updateTable.
            if (input.isNewButtonDown(Buttons.LeftThumbstickLeft) || input.isNewButtonDown(Buttons.LeftThumbstickRight) ||
                input.isNewButtonDown(Buttons.DPadLeft) || input.isNewButtonDown(Buttons.DPadRight))
            {
                updateTable();
            }
        }

        public override void Draw( GameTime gameTime )
        {
            base.Draw( gameTime );

            SpriteBatch batch = ScreenManager.SpriteBatch;

            // The table is built lazily on the first Draw, using ScreenManager's sprite batch and
            // tiny font.
            if (_table == null)
            {
                initTable();
            }

            batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);

            // The table slides horizontally with the screen transition (offset × 256 pixels) and
            // fades with TransitionAlpha scaled from 0–255 to 0–1.
            _table.draw( new Point( (int)(_transitionOffset * 256f), 0),
                TransitionAlpha / 255f );

            batch.End();
        }
    }
}
