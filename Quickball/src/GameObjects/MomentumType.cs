/*
 * Names the events that can shift momentum: hits, shots, goals, and touchdowns.
 */
namespace Quickball.GameObjects
{
    public enum MomentumType
    {
        HIT,
        SHOT,
        GOAL,
        TOUCHDOWN
    }
}
