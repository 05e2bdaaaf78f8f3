using System;

namespace Quickball.LeagueObjects
{
    /// <summary>
    /// Holds just save data on playoffs
    /// </summary>
    public class PlayoffSaveData
    {
        /// <summary>
        /// Array of matchup save data
        /// </summary>
        public MatchupSaveData[] Matchups;
        /// <summary>
        /// The index of the next game
        /// </summary>
        public int GameIndex;
        /// <summary>
        /// Teams per seed ranking
        /// </summary>
        public int[] Seeds;  
        /// <summary>
        /// Index of champ
        /// </summary>
        public int Champ;

        /// <summary>
        /// Set the data
        /// </summary>
        /// <param name="pi"></param>
        public void setData(PlayoffInstance pi)
        {
            // Exactly nine matchups, indices 0 to 8, are copied, so pi.getMatchup must accept each
            // of them. Team enums are stored as ints.
            Matchups = new MatchupSaveData[9];
            for (int i = 0; i < Matchups.Length; i++)
            {
                Matchups[i] = new MatchupSaveData();
                Matchup m = pi.getMatchup(i);
                Matchups[i].HomeTeam = (int)m.HomeTeam; 
                Matchups[i].VisitingTeam = (int)m.VisitingTeam; 
                Matchups[i].Result = m.Result; 
                Matchups[i].WinnerIndex = m.WinnerIndex; 
            }
            
            // Two conferences of five seeds are flattened into one array. Conference c, seed s
            // (1-based) lands at c * 5 + s - 1, so conference 1 seed 3 goes to index 7.
            Seeds = new int[10];
            for (int conf = 0; conf < 2; conf++)
            {
                for (int seed = 0; seed < 5; seed++)
                {
                    Seeds[conf * 5 + seed] = (int)pi.getTeamFromSeed(conf, seed + 1);
                }
            }
            GameIndex = pi.GameIndex;
            Champ = (int)pi.Champ;
        }
        /// <summary>
        /// Load the data into a playoff instance
        /// </summary>
        /// <param name="pi"></param>
        public void loadData(ref PlayoffInstance pi)
        {
            pi.loadMatchups(Matchups);
            pi.loadSeeds(Seeds);
            pi.GameIndex = GameIndex;
            // Champ was saved as the int value of a TeamNames and is cast back here.
            pi.Champ = (TeamNames)Champ;
        }
    }
}
