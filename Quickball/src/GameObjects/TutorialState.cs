/*
 * Names the tutorial mode: none, gameplay, or scoring.
 */
namespace Quickball.GameObjects
{
    public enum TutorialState
    {
        NONE,
        GAMEPLAY,
        SCORING
    }
}
