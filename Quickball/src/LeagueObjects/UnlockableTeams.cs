/*
 * Lists the teams that can be unlocked, numbered from 0, with a final count.
 */
namespace Quickball.LeagueObjects
{
    public enum UnlockableTeams
    {
        ALPHA_ALL_STARS = 0,
        BETA_ALL_STARS,
        ELITE,
        PIRATE,
        MWF,
        LEGENDS,

        /// <summary>
        /// Equals 6, the number of unlockable teams above it.
        /// </summary>
        NUM_UNLOCKABLES
    }
}
