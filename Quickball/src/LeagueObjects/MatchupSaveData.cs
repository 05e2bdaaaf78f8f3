using System;

namespace Quickball.LeagueObjects
{
    /// <summary>
    /// Holds save data only for a Matchup
    /// </summary>
    public class MatchupSaveData
    {
        /// <summary>
        /// Index of visiting team
        /// </summary>
        public int VisitingTeam;
        /// <summary>
        /// Index of the home team
        /// </summary>
        public int HomeTeam;
        /// <summary>
        /// Game result
        /// </summary>
        public GameResult Result;
        /// <summary>
        /// Winner index (0, visitor, 1 home)
        /// </summary>
        public int WinnerIndex;
    }
}
