/*
 * Holds one season's playoff bracket: five seeded teams per conference and nine games, played in
 * index order from the two wild-card games up to the finals. The constructor seeds both
 * conferences from the league standings and links each game to the one its winner enters.
 * addResult records each score, moves the winner into that next game and advances _gameIndex,
 * which getNextGame reads. loadSeeds and loadMatchups replace the seeded state with saved data.
 */
using Quickball.AI;

namespace Quickball.LeagueObjects
{
    public class PlayoffInstance
    {
        /// <summary>
        /// These are the seed slots within a conference, best first: two division champions, then
        /// three wild cards. getSeed and getTeamFromSeed use 1-based numbers, so slot 0 is seed 1.
        /// </summary>
        public const int DIV_CHAMP_1 = 0;
        public const int DIV_CHAMP_2 = 1;
        public const int WILD_CARD_1 = 2;
        public const int WILD_CARD_2 = 3;
        public const int WILD_CARD_3 = 4;
        public const int NUM_TEAMS_PER_CONFERENCE = 5;

        /// <summary>
        /// These game indices are also the play order, so both wild-card games come before any
        /// division playoff, and both conference finals come before FINALS.
        /// </summary>
        public const int AQC_WILDCARD = 0;
        public const int BQC_WILDCARD = 1;
        public const int AQC_DIV_PLAYOFF_1 = 2;
        public const int AQC_DIV_PLAYOFF_2 = 3;
        public const int BQC_DIV_PLAYOFF_1 = 4;
        public const int BQC_DIV_PLAYOFF_2 = 5;
        public const int AQC_CHAMP_GAME = 6;
        public const int BQC_CHAMP_GAME = 7;
        public const int FINALS = 8;
        public const int NUM_PLAYOFF_GAMES = 9;

        public const int ALPHA_CONFERENCE = 0;
        public const int BETA_CONFERENCE = 1;

        private LeagueInstance _li;
        private Matchup[] _matchups;
        private int _gameIndex;
        private TeamNames[,] _seeds; //[conference][seed #]
        /// <summary>
        /// This stays NO_TEAM until the finals result is added.
        /// </summary>
        private TeamNames _champ;

        public PlayoffInstance(LeagueInstance li)
        {
            _li = li;
            _gameIndex = 0;
            _matchups = new Matchup[NUM_PLAYOFF_GAMES];
            _seeds = new TeamNames[2, NUM_TEAMS_PER_CONFERENCE];
            _champ = TeamNames.NO_TEAM;

            for (int conf = 0; conf < 2; conf++)
            {
                // Standings are taken best first, and only the top five of each conference are
                // seeded.
                TeamNames[] arrStandings = TeamSorter.sortConference(_li, conf == ALPHA_CONFERENCE);
                for (int i = 0; i < NUM_TEAMS_PER_CONFERENCE; i++)
                    _seeds[conf, i] = arrStandings[i];
            }

            // Seed 5 visits seed 4, and the winner joins the first division playoff, where seed 1
            // already hosts and the visiting slot is left open.
            _matchups[AQC_WILDCARD] = new Matchup(_seeds[ALPHA_CONFERENCE, WILD_CARD_3],
                _seeds[ALPHA_CONFERENCE, WILD_CARD_2], AQC_DIV_PLAYOFF_1);
            _matchups[BQC_WILDCARD] = new Matchup(_seeds[BETA_CONFERENCE, WILD_CARD_3],
                _seeds[BETA_CONFERENCE, WILD_CARD_2], BQC_DIV_PLAYOFF_1);
            _matchups[AQC_DIV_PLAYOFF_1] = new Matchup(TeamNames.NO_TEAM,
                _seeds[ALPHA_CONFERENCE, DIV_CHAMP_1], AQC_CHAMP_GAME);
            _matchups[BQC_DIV_PLAYOFF_1] = new Matchup(TeamNames.NO_TEAM,
                _seeds[BETA_CONFERENCE, DIV_CHAMP_1], BQC_CHAMP_GAME);
            // Seed 3 visits seed 2, with no earlier round.
            _matchups[AQC_DIV_PLAYOFF_2] = new Matchup(_seeds[ALPHA_CONFERENCE, WILD_CARD_1],
                _seeds[ALPHA_CONFERENCE, DIV_CHAMP_2], AQC_CHAMP_GAME);
            _matchups[BQC_DIV_PLAYOFF_2] = new Matchup(_seeds[BETA_CONFERENCE, WILD_CARD_1],
                _seeds[BETA_CONFERENCE, DIV_CHAMP_2], BQC_CHAMP_GAME);
            // Both conference-final slots start empty and fill as winners arrive; FINALS names
            // itself as its own next game.
            _matchups[AQC_CHAMP_GAME] = new Matchup(TeamNames.NO_TEAM, TeamNames.NO_TEAM, FINALS);
            _matchups[BQC_CHAMP_GAME] = new Matchup(TeamNames.NO_TEAM, TeamNames.NO_TEAM, FINALS);
            _matchups[FINALS] = new Matchup(TeamNames.NO_TEAM, TeamNames.NO_TEAM, FINALS);
        }

        public int GameIndex
        {
            get { return _gameIndex; }
            set { _gameIndex = value; }
        }

        public TeamNames Champ
        {
            get { return _champ; }
            set { _champ = value; }
        }

        public Matchup getMatchup(int gameIndex)
        {
            return _matchups[gameIndex];
        }

        public TeamNames getTeamFromSeed(int conference, int seed)
        {
            return _seeds[conference, seed - 1];
        }

        /// <summary>
        /// Searches both conferences and returns the 1-based seed of the first match, or -1 when
        /// the team was not seeded.
        /// </summary>
        public int getSeed(TeamNames teamName)
        {
            for (int conf = 0; conf < 2; conf++)
            {
                for (int seed = 0; seed < 5; seed++)
                {
                    if (_seeds[conf, seed] == teamName)
                    {
                        return seed + 1;
                    }
                }
            }
            return -1;
        }

        public LeagueGame getNextGame()
        {
            return new LeagueGame(-1, _matchups[_gameIndex].VisitingTeam, _matchups[_gameIndex].HomeTeam, _gameIndex);
        }

        /// <summary>
        /// Records the score of the game at _gameIndex; a tie counts as a home win, because only a
        /// strictly higher visiting score picks the visitor.
        /// </summary>
        public void addResult(int visitingScore, int homeScore, bool ot)
        {
            Matchup thisMatchup = _matchups[_gameIndex];
            thisMatchup.Result = new GameResult(visitingScore, homeScore, ot);
            TeamNames winner = (visitingScore > homeScore) ? thisMatchup.VisitingTeam : thisMatchup.HomeTeam;

            //Check if the game the user won was the Finals
            if (_gameIndex == FINALS)
            {
                // The finals end the bracket, so _gameIndex is not advanced past FINALS.
                _champ = winner;
                checkLegendsUnlock();
            }
            else
            {
                //Put winner into its next game appropriately

                Matchup winnerGame = _matchups[thisMatchup.WinnerIndex];

                //Winner is the first team to come back into this next game
                if (winnerGame.VisitingTeam == TeamNames.NO_TEAM &&
                    winnerGame.HomeTeam == TeamNames.NO_TEAM)
                {
                    //If current game is one of the conference finals
                    if (thisMatchup.WinnerIndex == FINALS)
                    {
                        //THIS LINE WILL NOT WORK IF WE CHANGE WHICH MATCHUPS
                        //POINT TO WHICH OTHER MATCHUPS!!!!
                        if (_gameIndex == BQC_CHAMP_GAME)
                        {
                            // Going into the finals, the Beta champion visits and the Alpha
                            // champion hosts, in whichever order they arrive.
                            winnerGame = new Matchup(winner, TeamNames.NO_TEAM,
                                getWinnerIndex(thisMatchup.WinnerIndex));
                        }
                        else
                        {
                            winnerGame = new Matchup(TeamNames.NO_TEAM, winner,
                                getWinnerIndex(thisMatchup.WinnerIndex));
                        }
                    }
                    else
                    {
                        // Elsewhere the first arrival keeps its side, as visitor if it won as
                        // visitor and as host otherwise. The game is rebuilt with getWinnerIndex
                        // of its own index; for example, game 2's winner rebuilds game 6 with
                        // FINALS as its next game.
                        if (visitingScore > homeScore)
                        {
                            winnerGame = new Matchup(winner, TeamNames.NO_TEAM,
                                getWinnerIndex(thisMatchup.WinnerIndex));
                        }
                        else
                        {
                            winnerGame = new Matchup(TeamNames.NO_TEAM, winner,
                                getWinnerIndex(thisMatchup.WinnerIndex));
                        }
                    }
                    // The rebuilt matchup replaces the array entry.
                    _matchups[thisMatchup.WinnerIndex] = winnerGame;
                }
                else //Winner is the second team to come back
                {
                    TeamNames otherTeam = (winnerGame.VisitingTeam == TeamNames.NO_TEAM)
                        ? winnerGame.HomeTeam : winnerGame.VisitingTeam;
                    // Lower seed numbers are better, and the worse seed visits. For example, the
                    // wild-card winner (seed 4 or 5) meets seed 1, and since 1 < 4 it visits. If
                    // seed 4 wins game 2 and seed 2 then wins game 3, 4 < 2 is false, so seed 2
                    // hosts.
                    int otherSeed = getSeed(otherTeam);
                    int winnerSeed = getSeed(winner);

                    if (thisMatchup.WinnerIndex == FINALS)
                    {
                        //THIS LINE WILL NOT WORK IF WE CHANGE WHICH MATCHUPS
                        //POINT TO WHICH OTHER MATCHUPS!!!!
                        if (_gameIndex == BQC_CHAMP_GAME)
                        {
                            winnerGame.VisitingTeam = winner;
                        }
                        else
                        {
                            winnerGame.HomeTeam = winner;
                        }
                    }
                    else if (otherSeed < winnerSeed) //Worse seeds visit home stadium
                    {
                        winnerGame.VisitingTeam = winner;
                    }
                    else
                    {
                        winnerGame.HomeTeam = winner;
                    }
                }
                // Each result other than the finals moves _gameIndex forward by exactly one.
                _gameIndex++;
            }
        }

        private void checkLegendsUnlock()
        {
            // Unlocks need a single-player league whose user owns the champion. AVERAGE or higher
            // opens slot 2, and only SUPERSTAR opens slot 5.
            if (_li.NumPlayers == 1 && _li.getUserForTeam(_champ) != null)
            {
                if (_li.MinAISkill >= AgentSkill.AVERAGE)
                {
                    _li.Notifications[2] =
                        UnlockableNotification.UNLOCKED;
                }
                if (_li.MinAISkill == AgentSkill.SUPERSTAR)
                {
                    _li.Notifications[5] =
                        UnlockableNotification.UNLOCKED;
                }
            }
        }

        /// <summary>
        /// Rebuilds all nine games from saved data, casting stored ints back to TeamNames and
        /// copying each Result; the array must hold at least NUM_PLAYOFF_GAMES entries. _gameIndex
        /// and _champ are left unchanged.
        /// </summary>
        public void loadMatchups(MatchupSaveData[] matchups)
        {
            _matchups = new Matchup[NUM_PLAYOFF_GAMES];
            for (int i = 0; i < NUM_PLAYOFF_GAMES; i++)
            {
                _matchups[i] = new Matchup((TeamNames)matchups[i].VisitingTeam,
                    (TeamNames)matchups[i].HomeTeam, matchups[i].WinnerIndex);
                _matchups[i].Result = matchups[i].Result;
            }
        }

        /// <summary>
        /// The flat array is ordered by conference first, entry conf * 5 + slot, so Beta's seed 3
        /// (slot 2) is entry 7; at least ten entries are needed.
        /// </summary>
        public void loadSeeds(int[] seeds)
        {
            _seeds = new TeamNames[2, NUM_TEAMS_PER_CONFERENCE];
            for (int conf = 0; conf < 2; conf++)
            {
                for (int seed = 0; seed < NUM_TEAMS_PER_CONFERENCE; seed++)
                {
                    _seeds[conf, seed] = (TeamNames)seeds[conf * NUM_TEAMS_PER_CONFERENCE + seed];
                }
            }
        }

        /// <summary>
        /// Maps a game index to the game its winner enters, repeating the links set in the
        /// constructor; any other index, which includes both conference finals and FINALS, maps to
        /// FINALS.
        /// </summary>
        private int getWinnerIndex(int index)
        {
            if (index == AQC_WILDCARD)
            {
                return AQC_DIV_PLAYOFF_1;
            }
            else if (index == BQC_WILDCARD)
            {
                return BQC_DIV_PLAYOFF_1;
            }
            else if (index == AQC_DIV_PLAYOFF_1 || index == AQC_DIV_PLAYOFF_2)
            {
                return AQC_CHAMP_GAME;
            }
            else if (index == BQC_DIV_PLAYOFF_1 || index == BQC_DIV_PLAYOFF_2)
            {
                return BQC_CHAMP_GAME;
            }
            else //Conference Champs
            {
                return FINALS;
            }
        }
    }
}
