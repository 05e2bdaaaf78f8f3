/*
 * Names the four league divisions, plus SPECIAL for teams outside them.
 */
namespace Quickball.LeagueObjects
{
    public enum Division
    {
        ALPHA_EAST,
        ALPHA_WEST,
        BETA_EAST,
        BETA_WEST,
        SPECIAL
    }
}
