/*
 * Describes a parameterless callback that runs when a tutorial step succeeds.
 */
namespace Quickball.GameObjects
{
    public delegate void TutorialSuccessDelegate();
}
