/*
 * Groups one team's saved data: season stats, per-player stats, and a strength offset.
 */
using Quickball.FieldObjects.PlayerObjects;

namespace Quickball.LeagueObjects
{
    public struct TeamSaveData
    {
        public TeamSeasonStats SeasonStats;
        /// <summary>
        /// This is an array reference, so copies of the struct share the same array.
        /// </summary>
        public PlayerStatistics[] PlayerStats;
        public float StrengthOffset;
    }
}
