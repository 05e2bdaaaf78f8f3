/*
 * Names the two league conferences, plus SPECIAL for teams outside them.
 */
namespace Quickball.LeagueObjects
{
    public enum Conference
    {
        ONE,
        TWO,
        SPECIAL
    }
}
