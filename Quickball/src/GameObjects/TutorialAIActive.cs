/*
 * Says which team or teams the AI controls in a tutorial: none, visiting, home, or both.
 */
namespace Quickball.GameObjects
{
    public enum TutorialAIActive
    {
        NONE,
        VISITING,
        HOME,
        BOTH
    }
}
