/*
 * Lists the phases of a game, from intro through stats.
 */
namespace Quickball.GameObjects
{
    public enum GameState
    {
        INTRO,
        SURGE_LINEUP,
        IN_GAME,
        INTERMISSION,
        END_GAME,
        STOPPAGE,
        SCORE,
        STATS
    }
}
