/*
 * Names the kind of score, with NONE for a play that scored nothing.
 */
namespace Quickball.GameObjects
{
    public enum ScoreType
    {
        NONE,
        GOAL,
        THREE,
        TOUCHDOWN
    }
}
