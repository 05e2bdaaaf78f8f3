/*
 * Lists the three results a tutorial check can report.
 */
namespace Quickball.GameObjects
{
    public enum TutorialStepResult
    {
        IN_PROGRESS,
        SUCCESS,
        FAILURE
    }
}
