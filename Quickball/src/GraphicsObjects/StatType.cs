/*
 * Names the player statistics that can be shown, from goals to save percentage.
 */
namespace Quickball.GraphicsObjects
{
    public enum StatType
    {
        GOALS,
        ASSISTS,
        TOUCHDOWNS,
        TD_PASSES,
        POINTS,
        HITS,
        BEEN_HIT,
        SHOTS,
        SAVE_PCT
    }
}
