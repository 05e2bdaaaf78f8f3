/*
 * Holds a league's game results and the saved form of a whole league. GameResult keeps one game's
 * scores and overtime flag and turns them into standings points. SeasonResults stores a 20-week by
 * 12-game grid of results and converts it to and from the flat 240-element array that
 * LeagueSaveData keeps. LeagueSaveData.setData pulls team and player season stats, team strengths,
 * results, league settings, notifications and playoff state out of a LeagueInstance. loadData
 * writes the same values back into an existing LeagueInstance and decides whether to rebuild its
 * playoffs.
 */
using System.Xml.Serialization;

using PlatformUtil;
using Quickball.AI;
using Quickball.FieldObjects.PlayerObjects;
using Quickball.GameObjects;
using Quickball.Menus;
using Quickball.GraphicsObjects;

namespace Quickball.LeagueObjects
{
    /// <summary>
    /// The results of a single game in a league
    /// Stores scores and if OT happened
    /// Makes pretty calculations on the winners
    /// </summary>
    public class GameResult
    {
        public int VisitingScore;
        public int HomeScore;
        /// <summary>
        /// Changes the points only for a decided game; a tie scores the same with or without it.
        /// </summary>
        public bool OT;

        /// <summary>
        /// Public fields plus a parameterless constructor let XmlSerializer, imported here, rebuild
        /// instances.
        /// </summary>
        public GameResult() { }

        public GameResult(int vs, int hs, bool ot)
        {
            this.VisitingScore = vs;
            this.HomeScore = hs;
            this.OT = ot;
        }

        /// <summary>
        /// Home standings points: 4 for a regulation win, 3 for an overtime win, 2 for a tie, 1 for
        /// an overtime loss and 0 for a regulation loss. Together with getVisitingTeamPoints the
        /// sum is always 4; e.g. a 5-3 home win in overtime gives home 3 and visitor 1.
        /// </summary>
        public int getHomeTeamPoints()
        {
            if (this.HomeScore > this.VisitingScore)
            {
                if (this.OT)
                {
                    return 3; //Overtime win (1/1)
                }
                else
                {
                    return 4; //Full win (2/2)
                }
            }
            else if (this.HomeScore < this.VisitingScore)
            {
                if (this.OT)
                {
                    return 1; //Overtime loss (0/1)
                }
                else
                {
                    return 0; //Full loss (0/2)
                }
            }
            else //tie, no OT
            {
                // Equal scores return 2 even when OT is true.
                return 2; //split (1/1)
            }
        }

        /// <summary>
        /// Mirror of getHomeTeamPoints from the visitor's side, with the same point values.
        /// </summary>
        public int getVisitingTeamPoints()
        {
            if (this.VisitingScore > this.HomeScore)
            {
                if (this.OT)
                {
                    return 3; //Overtime win (1/1)
                }
                else
                {
                    return 4; //Full win (2/2)
                }
            }
            else if (this.VisitingScore < this.HomeScore)
            {
                if (this.OT)
                {
                    return 1; //Overtime loss (0/1)
                }
                else
                {
                    return 0; //Full loss (0/2)
                }
            }
            else // ties, no ot
            {
                return 2; //split (1/1)
            }
        }
    }

    /// <summary>
    /// Represents a single season of results for the league
    /// 240 possible results (20 weeks * 12 games)
    /// </summary>
    public class SeasonResults
    {
        //20 weeks, 12 games per week (7+6+6+5 = 24 teams /2 pairings per week = 12)
        private GameResult[,] _results;

        public SeasonResults()
        {
            // Slots start null, so an unplayed game reads back as null from getGame.
            this._results = new GameResult[20, 12];
        }

        /// <summary>
        /// Weeks 20 and later give null, but a negative week or a game outside 0–11 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public GameResult getGame(int week, int game)
        {
            if (week >= 20)
                return null;
            return this._results[week, game];
        }

        /// <summary>
        /// Replaces any earlier result in the slot; the away score comes first, matching
        /// GameResult's visiting-then-home constructor order.
        /// </summary>
        public void setGame(int week, int game, int awayScore, int homeScore, bool ot)
        {
            this._results[week, game] = new GameResult(awayScore, homeScore, ot);
        }

        /// <summary>
        /// Flattens row by row with index = week * 12 + game; e.g. week 3, game 5 lands at 41. Null
        /// slots stay null.
        /// </summary>
        public GameResult[] getSingleArray()
        {
            GameResult[] array = new GameResult[240];
            for (int i=0; i<20; i++)
            {
                for (int j=0; j<12; j++)
                {
                    array[i * 12 + j] = this._results[i, j];
                }
            }
            return array;
        }

        /// <summary>
        /// Inverse of getSingleArray; the array must hold at least 240 entries, and a null array
        /// throws NullReferenceException.
        /// </summary>
        public void setFromSingleArray(GameResult[] array)
        {
            for (int i = 0; i < 20; i++)
            {
                for (int j = 0; j < 12; j++)
                {
                    this._results[i, j] = array[i * 12 + j];
                }
            }
        }
    }

    /// <summary>
    /// Snapshot of a league held entirely in public fields: setData fills it from a LeagueInstance
    /// and loadData pours it back.
    /// </summary>
    public class LeagueSaveData
    {
        //League
        public string Name;
        public int Players;
        public int PeriodLength;
        public int AISkill;
        public LeaguePlayer[] LeaguePlayers;

        //Schedule generating stuff
        public int WeekIndex;
        public int[] WeekMappings;
        public int WeeksCompleted;
        public int Game;
        public int StartingWeek;

        //Stuff related to teams
        public TeamSaveData[] TeamData;

        //Season results
        public GameResult[] SeasonResults;

        //Playoffs
        public bool InPlayoffs;
        public PlayoffSaveData Playoffs;
        public int[] Notifications;

        public LeagueSaveData() { }

        public void setData(LeagueInstance li)
        {
            // --- Team Data ---
            this.TeamData = new TeamSaveData[24];
            // Assumes li.League holds 24 teams with at least 10 players each; anything smaller
            // makes the indexing throw.
            for (int i = 0; i < 24; i++)
            {
                this.TeamData[i] = new TeamSaveData();
                this.TeamData[i].SeasonStats = li.League.Teams[i].SeasonStats;
                this.TeamData[i].PlayerStats = new PlayerStatistics[10];
                for (int p = 0; p < 10; p++)
                {
                    this.TeamData[i].PlayerStats[p] = li.League.Teams[i].Players[p].SeasonStats;
                }
                this.TeamData[i].StrengthOffset = li.TeamStrengths[i];
            }

            // --- Season  Results ---
            this.SeasonResults = li.League.SeasonResults.getSingleArray();

            // --- League Settings ---
            this.Players = li.NumPlayers;
            // Arrays such as LeaguePlayers and WeekMappings are assigned, not copied, so the
            // snapshot shares them with li.
            this.LeaguePlayers = li.Players;
            this.Name = li.Name;
            this.PeriodLength = li.PeriodLength;
            // Stored as the integer value of the enum and cast back to AgentSkill in loadData.
            this.AISkill = (int)li.AISkill;
            this.WeekIndex = li.WeekIndex;
            this.WeeksCompleted = li.WeeksCompleted;
            this.StartingWeek = li.StartingWeek;
            this.Game = li.Game;
            this.WeekMappings = li.WeekMappings;

            // Fixed at 6 slots: if li.Notifications is longer, the loop throws
            // IndexOutOfRangeException, and if it is shorter, the remaining slots stay 0.
            this.Notifications = new int[6];
            for (int i = 0; i < li.Notifications.Length; i++)
            {
                this.Notifications[i] = (int)li.Notifications[i];
            }

            // --- Playoffs? ---
            this.Playoffs = new PlayoffSaveData();
            // A PlayoffSaveData is always created, but it is filled and InPlayoffs set only when
            // li has playoffs; otherwise InPlayoffs keeps its existing value, which is false on a
            // new object.
            if (li.Playoffs != null)
            {
                this.InPlayoffs = true;
                this.Playoffs.setData(li.Playoffs);
            }            

        }

        /// <summary>
        /// Writes into an existing li rather than building one, so li.League must already hold 24
        /// teams of 10 players for the stats to land on.
        /// </summary>
        public void loadData(ref LeagueInstance li)
        {
            // --- Team Data ---
            li.TeamStrengths = new float[24];
            for (int i = 0; i < 24; i++)
            {
                li.League.Teams[i].SeasonStats = this.TeamData[i].SeasonStats;
                for (int p = 0; p < 10; p++)
                {
                    li.League.Teams[i].Players[p].SeasonStats = this.TeamData[i].PlayerStats[p];
                }
                li.TeamStrengths[i] = this.TeamData[i].StrengthOffset;
            }

            // --- Season  Results ---
            li.League.SeasonResults = new SeasonResults();
            // The grid is replaced by a fresh SeasonResults filled from the flat array, which must
            // have at least 240 entries.
            li.League.SeasonResults.setFromSingleArray(this.SeasonResults);

            // --- League Settings ---
            li.NumPlayers = this.Players;
            li.Players = this.LeaguePlayers;
            li.Name = this.Name;
            li.PeriodLength = this.PeriodLength;
            li.AISkill = (AgentSkill)this.AISkill;
            li.WeekMappings = this.WeekMappings;
            li.WeekIndex = this.WeekIndex;
            li.WeeksCompleted = this.WeeksCompleted;
            li.StartingWeek = this.StartingWeek;
            li.Game = this.Game;

            // With no saved notifications, a zero-filled array of li's length is used, so each
            // notification becomes the enum member numbered 0; a saved array shorter than
            // li.Notifications makes the loop throw.
            if (this.Notifications == null)
            {
                this.Notifications = new int[li.Notifications.Length];
            }
            for (int i = 0; i < li.Notifications.Length; i++)
            {
                li.Notifications[i] = (UnlockableNotification)this.Notifications[i];
            }

            // --- Playoffs ---
            if (this.InPlayoffs || this.WeeksCompleted >= 20)
            {
                // Reached when the save says it is in the playoffs or when all 20 regular-season
                // weeks are complete; with no saved playoff data, the new PlayoffInstance keeps
                // the state its constructor gives it.
                PlayoffInstance pi = new PlayoffInstance(li);
                if (this.Playoffs != null)
                {
                    this.Playoffs.loadData(ref pi);
                }
                li.Playoffs = pi;
            }
            else
            {
                // Otherwise any playoffs already attached to li are cleared.
                li.Playoffs = null;
            }

        }


    }
}
