/*
 * Lists every team, numbered from 0 in order, followed by a count and a no-team marker.
 */
namespace Quickball.LeagueObjects
{
    public enum TeamNames
    {
        BOSTON,
        BUFFALO,
        CLEVELAND,
        MIAMI,
        PHILADELPHIA,
        WASHINGTON,
        CINCINNATI,
        DETROIT,
        HOUSTON,
        LOS_ANGELES,
        ST_LOUIS,
        SAN_FRANCISCO,
        ATLANTA,
        DALLAS,
        MONTREAL,
        NEW_YORK,
        PITTSBURGH,
        TORONTO,
        CHICAGO,
        KANSAS_CITY,
        MINNESOTA,
        PHOENIX,
        SAN_ANTONIO,
        SAN_DIEGO,
        ALL_STARS_ONE,
        ALL_STARS_TWO,
        ELITE,
        PIRATE_SHIP,
        MWF,
        LEGENDS,
        /// <summary>
        /// Equals 30, the number of teams from BOSTON at 0 through LEGENDS at 29.
        /// </summary>
        NUM_TEAMS,
        /// <summary>
        /// Comes after the count, so its value of 31 lies outside the range of real teams.
        /// </summary>
        NO_TEAM
    }
}
