/*
 * Describes a parameterless check that returns whether a tutorial step is still in progress,
 * succeeded, or failed.
 */
namespace Quickball.GameObjects
{
    public delegate TutorialStepResult TutorialCheckDelegate();
}
