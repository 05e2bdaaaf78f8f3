using System;
using System.Linq;
using System.Collections.Generic;
using Quickball.GameObjects;

namespace Quickball.LeagueObjects
{
    /// <summary>
    /// Orders team lists for standings: points first, then wins, then head-to-head results and
    /// point differential for teams level on points.
    /// </summary>
    public static class TeamSorter
    {
        /// <summary>
        /// Sorts the team array based on wins, head-to-head results, and points differentials.
        /// </summary>
        /// <param name="li">The league instance.</param>
        /// <param name="srcTeams">The teams to sort.</param>
        /// <returns>The sorted team array.</returns>
        public static TeamNames[] sortTeams(LeagueInstance li, ref TeamNames[] srcTeams)
        {
           // Sorts in place; the returned array is the same array that was passed in.
           doBasicSort(li, ref srcTeams); 
           resolveTies(li, ref srcTeams);
           return srcTeams;
        }

        /// <summary>
        /// Given a league instance and a conference value, return the 12 team list with the division leaders and the wild card periods.
        /// </summary>
        public static TeamNames[] sortConference(LeagueInstance li, bool alphaConf)
        {
            // Twelve teams per conference: the two division leaders, then the ten others ranked
            // together.
            TeamNames[] trailingTeams = new TeamNames[10]; //includes the lower division leader
            TeamNames[] divisionLeaders = new TeamNames[2];

            // store the division teams
            TeamNames[] divisionAlpha = new TeamNames[6];
            TeamNames[] divisionBeta = new TeamNames[6];

            for(int i = 0; i < 12; i++)
            {
                TeamNames team = (TeamNames)i;
                if (!alphaConf)
                {
                    // The second conference's teams are the enum values 12 to 23.
                    team += 12;
                }
                if (i < 6)
                {
                    divisionAlpha[i] = team;
                }
                else
                {
                    divisionBeta[i - 6] = team;
                }
            }

            // sort the old division lists
            divisionAlpha = sortTeams(li, ref divisionAlpha);
            divisionBeta = sortTeams(li, ref divisionBeta);
            // copy the division leaders to their proper list and pop them off the old ones
            divisionLeaders[0] = divisionAlpha[0];
            divisionLeaders[1] = divisionBeta[0];
            int trailIndex = 0;
            for (int i = 1; i < divisionAlpha.Length; i++)
            {
                trailingTeams[trailIndex++] = divisionAlpha[i];
            }
            for (int j = 1; j < divisionBeta.Length; j++)
            {
                trailingTeams[trailIndex++] = divisionBeta[j];
            }

            // finally, sort the division/wild card teams
            sortTeams(li, ref divisionLeaders);
            sortTeams(li, ref trailingTeams);

            TeamNames[] combinedTeams = new TeamNames[12];
            combinedTeams[0] = divisionLeaders[0];
            combinedTeams[1] = divisionLeaders[1];

            for (int i = 0; i < trailingTeams.Length; i++)
            {
                combinedTeams[i + 2] = trailingTeams[i];
            }

            return combinedTeams;
        }

        /// <summary>
        /// Compare the two teams overall. 1 indicates team 1 should be ranked higher, 2 indicates team 2 should
        /// be ranked higher, and 0 indicates the two teams tied.
        /// </summary>
        private static CompareResult compareTeams(LeagueInstance li, TeamNames t1, TeamNames t2)
        {
            Team team1 = li.League.Teams[(int)t1];
            Team team2 = li.League.Teams[(int)t2];
            #region Wins-Losses
            // Total points decide first and wins break a points tie; anything equal on both is
            // passed to resolveTies.
            if (team1.SeasonStats.getTotalPoints() > team2.SeasonStats.getTotalPoints())
            {
                return CompareResult.AHEAD;
            }
            else if (team1.SeasonStats.getTotalPoints() < team2.SeasonStats.getTotalPoints())
            {
                return CompareResult.BEHIND;
            }
            else if (team1.SeasonStats.Wins > team2.SeasonStats.Wins)
            {
                return CompareResult.AHEAD;
            }
            else if (team1.SeasonStats.Wins < team2.SeasonStats.Wins)
            {
                return CompareResult.BEHIND;
            }
            #endregion
            return CompareResult.TIED;
        }

        private static void swapTeams(ref TeamNames[] teams, int i1, int i2)
        {
            TeamNames temp = teams[i1];
            teams[i1] = teams[i2];
            teams[i2] = temp;
        }

        /// <summary>
        /// Sort the teams based on normal wins/losses data.
        /// </summary>
        private static void doBasicSort(LeagueInstance li, ref TeamNames[] srcTeams)
        {
            // A bubble sort that swaps only on BEHIND, so it is stable and keeps tied teams in
            // their current order.
            bool sortFinished = true;
            do
            {
                sortFinished = true;
                for (int i = 0; i < srcTeams.Length - 1; i++)
                {
                    CompareResult sortValue = compareTeams(li, srcTeams[i], srcTeams[i + 1]);
                    if (sortValue == CompareResult.BEHIND)
                    {
                        swapTeams(ref srcTeams, i, i + 1);
                        sortFinished = false;
                    }
                }
            } while (!sortFinished);
        }

        /// <summary>
        /// Take any teams found in the team array after a basic sort that are tied and attempt to resolve order
        /// with successive tiebreakers.
        /// </summary>
        private static void resolveTies(LeagueInstance li, ref TeamNames[] srcTeams)
        {
            // Runs are grouped by total points and wins, so only teams level on both are
            // tiebroken again.
            List<TeamNames> currentTeams = null;
            // -1 stands for no previous team, so the first team never matches.
            int prevTeamPoints = -1;
            int startingIndex = -1;
            for (int i = 0; i < srcTeams.Length; i++)
            {
                Team currentT = li.League.Teams[(int)srcTeams[i]];
                int currentPoints = currentT.SeasonStats.getTotalPoints();
                if (currentPoints == prevTeamPoints &&
                    currentT.SeasonStats.Wins == li.League.Teams[(int)srcTeams[i - 1]].SeasonStats.Wins)
                {
                    if (currentTeams == null)
                    {
                        currentTeams = new List<TeamNames>();
                        currentTeams.Add(srcTeams[i - 1]);
                        startingIndex = i - 1;
                    }
                    currentTeams.Add(srcTeams[i]);
                }
                else
                {
                    if (currentTeams != null)
                    {
                        doTiebreaker(li, currentTeams, ref srcTeams, startingIndex);
                    }
                    currentTeams = null;
                    prevTeamPoints = currentPoints;
                }
            }
            // A tied run at the end of the array is never closed by a change in points, so it is
            // handled here.
            if (currentTeams != null)
            {
                doTiebreaker(li, currentTeams, ref srcTeams, startingIndex);
            }
        }

        /// <summary>
        /// Take the list of teams and arrange them in order if the current ordering is inadequate.
        /// </summary>
        private static void doTiebreaker(LeagueInstance li, List<TeamNames> teamBlock, ref TeamNames[] srcTeams, int startingIndex)
        {
            // fill the array with the empty slot marker
            TeamNames[] initialTeams = new TeamNames[teamBlock.Count];
            for (int i = 0; i < initialTeams.Length; i++)
            {
                // ALL_STARS_ONE marks an empty slot, so that team must never be part of a tied
                // block.
                initialTeams[i] = TeamNames.ALL_STARS_ONE;
            }
            // loop through the team block. Add them next to their counterparts in the array
            // if there is a tie, skip to the next game/point differential in seniority
            // when the top one is beaten, slide the array down and copy the competing team into
            // place.
            for (int i = 0; i < teamBlock.Count; i++)
            {
                for (int j = 0; j < teamBlock.Count; j++)
                {
                    // if the slot is empty, put the next team there and jump out
                    if (initialTeams[j] == TeamNames.ALL_STARS_ONE)
                    {
                        // Index i is used here, not j. It works because teams are placed one per
                        // pass, so after i passes the first empty slot is at index i.
                        initialTeams[i] = teamBlock[i];
                        break;
                    }
                    Team competingTeam = li.League.Teams[(int)teamBlock[i]];
                    Team occupyingTeam = li.League.Teams[(int)initialTeams[j]];
                    // Head-to-head records are taken only from games within the tied block; for
                    // example, 3 points vs B and -3 vs C gives a sum of 0.
                    HeadToHeadResult h2h_a = getHeadToHeadResult(li, teamBlock, teamBlock[i]);
                    HeadToHeadResult h2h_b = getHeadToHeadResult(li, teamBlock, initialTeams[j]);
                    CompareResult betterTeamFlag = h2h_a.compare(h2h_b);

                    // if it's tied, compare the game-based overall point differential
                    if (betterTeamFlag == CompareResult.TIED)
                    {
                        if ((competingTeam.SeasonStats.PointsFor - competingTeam.SeasonStats.PointsAgainst) >
                            (occupyingTeam.SeasonStats.PointsFor - occupyingTeam.SeasonStats.PointsAgainst))
                        {
                            betterTeamFlag = CompareResult.AHEAD;
                        }
                        else if ((competingTeam.SeasonStats.PointsFor - competingTeam.SeasonStats.PointsAgainst) <
                            (occupyingTeam.SeasonStats.PointsFor - occupyingTeam.SeasonStats.PointsAgainst))
                        {
                            betterTeamFlag = CompareResult.BEHIND;
                        }
                        else
                        {
                            // Full ties are settled by a coin flip, so the standings order can
                            // change between calls; a new Random is made on each flip.
                            Random r = new Random();
                            if (r.Next(2) == 0)
                            {
                                betterTeamFlag = CompareResult.AHEAD;
                            }
                        }
                    }
                    
                    // the new team won the tiebreaker
                    if (betterTeamFlag == CompareResult.AHEAD)
                    {
                        // A winning team takes slot j and pushes the later teams down one; the
                        // last slot is always empty at that point.
                        slideTeamsDown(ref initialTeams, j);
                        initialTeams[j] = teamBlock[i];
                        break;
                    }
                }
            }

            // finally, copy the teams back into the source array
            for (int i = 0; i < initialTeams.Length; i++)
            {
                // The sorted block is written back starting at startingIndex, replacing the run
                // that was found.
                srcTeams[i + startingIndex] = initialTeams[i];
            }
        }

        /// <summary>
        /// Move the elements in the array down one position.
        /// </summary>
        private static void slideTeamsDown(ref TeamNames[] teams, int startingIndex)
        {
            for (int i = teams.Length - 1; i > startingIndex; i--)
            {
                teams[i] = teams[i - 1];
            }
        }

        /// <summary>
        /// Structure for holding head-to-head results.
        /// </summary>
        private struct HeadToHeadResult
        {
            public int LeaguePointsDifferential;
            public int GamePointsDifferential;

            /// <summary>
            /// Compares league points differential first, then game score differential.
            /// </summary>
            public CompareResult compare(HeadToHeadResult h2h)
            {
                if (LeaguePointsDifferential > h2h.LeaguePointsDifferential)
                {
                    return CompareResult.AHEAD;
                }
                else if (LeaguePointsDifferential < h2h.LeaguePointsDifferential)
                {
                    return CompareResult.BEHIND;
                }
                else if (GamePointsDifferential > h2h.GamePointsDifferential)
                {
                    return CompareResult.AHEAD;
                }
                else if (GamePointsDifferential < h2h.GamePointsDifferential)
                {
                    return CompareResult.BEHIND;
                }
                return CompareResult.TIED;
            }
        }

        /// <summary>
        /// Sum the given team's head-to-head results against all of the other teams in the block.
        /// </summary>
        private static HeadToHeadResult getHeadToHeadResult(LeagueInstance li, List<TeamNames> teamBlock, TeamNames team)
        {
            HeadToHeadResult cumulativeResult = new HeadToHeadResult();

            // Weeks are played in the league's own order, so the i-th week played is
            // getActualWeek(i). The loop includes WeeksCompleted itself, so the week now being
            // played is counted too.
            for (int i = 0; i <= li.WeeksCompleted && i < League.NUM_WEEKS; i++)
            {
                int week = li.getActualWeek(i);
                for (int j = 0; j < 12; j++)
                {
                    LeagueGame lg = li.League.Schedule.getGame(week, j);
                    GameResult res = li.League.SeasonResults.getGame(week, j);
                    // we've run out of season, break
                    if (lg == null || res == null)
                    {
                        // The first game with no schedule entry or no result ends that week's
                        // scan, so later games in the week are skipped.
                        break;
                    }

                    if (lg.HomeTeam == team)
                    {
                        if (teamBlock.Contains(lg.VisitingTeam))
                        {
                            cumulativeResult.LeaguePointsDifferential += res.getHomeTeamPoints() - res.getVisitingTeamPoints();
                            cumulativeResult.GamePointsDifferential += res.HomeScore - res.VisitingScore;
                        }
                    }
                    else if (lg.VisitingTeam == team)
                    {
                        if (teamBlock.Contains(lg.HomeTeam))
                        {
                            cumulativeResult.LeaguePointsDifferential += res.getVisitingTeamPoints() - res.getHomeTeamPoints();
                            cumulativeResult.GamePointsDifferential += res.VisitingScore - res.HomeScore;
                        }
                    }
                }
            }
            return cumulativeResult;
        }
    }
}
