/*
 * Keeps a team's running season record; addResult folds each game's score into the counters, and
 * getTotalPoints turns those counters into standings points.
 */
using Microsoft.Xna.Framework;
using PlatformUtil;
using Quickball.GameObjects;

namespace Quickball.LeagueObjects
{
    /// <summary>
    /// Data object containing symbolically important details about a team's
    /// performance during the season.
    /// </summary>
    public class TeamSeasonStats
    {
        public int Wins;
        public int OTWins;
        public int Losses;
        public int OTLosses;
        public int Ties;
        public int PointsFor;
        public int PointsAgainst;

        public int getTotalPoints()
        {
            // An OT win is also counted in Wins, so it nets 3 points; an OT loss is also counted
            // in Losses and earns 1. Example: 3 wins (1 in OT), 1 OT loss and 1 tie give 12 + 2 -
            // 1 + 1 = 14.
            return Wins * 4 + Ties * 2 - OTWins + OTLosses;
        }

        public void addResult(int ourScore, int opponentScore, bool ot)
        {
            PointsFor += ourScore;
            PointsAgainst += opponentScore;

            if (ourScore > opponentScore)
            {
                Wins++;
                if (ot) OTWins++;
            }
            else if (opponentScore > ourScore)
            {
                Losses++;
                if (ot) OTLosses++;
            }
            else Ties++;
        }
    }   // end TeamSeasonStats class
}
