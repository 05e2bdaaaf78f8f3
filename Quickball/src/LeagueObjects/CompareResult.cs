/*
 * Result of comparing one team's standing with another's: ahead, behind, or tied.
 */
namespace Quickball.LeagueObjects
{
    public enum CompareResult
    {
        AHEAD,
        BEHIND,
        TIED
    }
}
