/*
 * Describes a callback that runs when a tutorial step fails and receives the failure message as
 * text.
 */
namespace Quickball.GameObjects
{
    public delegate void TutorialFailureDelegate(string message);
}
