/*
 * Holds one scheduled game: the visiting and home teams, a winner index (0 visitor, 1 home) and a
 * GameResult that the constructor always creates empty, so Result is never null.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using PlatformUtil;

namespace Quickball.LeagueObjects
{
    public class Matchup
    {
        public TeamNames VisitingTeam;
        public TeamNames HomeTeam;
        public GameResult Result;
        /// <summary>
        /// 0 -> VisitingTeam, 1 -> HomeTeam
        /// </summary>
        public int WinnerIndex;

        public Matchup( TeamNames visitor, TeamNames home, int winnerIndex )
        {
            VisitingTeam = visitor;
            HomeTeam = home;
            WinnerIndex = winnerIndex;
            Result = new GameResult();
        }
    }
}
