/*
 * Names why play stopped, with NONE when there is no stoppage.
 */
namespace Quickball.GameObjects
{
    public enum StoppageType
    {
        NONE,
        OUT_OF_BOUNDS,
        CREASE_VIOLATION,
        DELAY_OF_GAME,
        SHOT_CLOCK_VIOLATION
    }
}
