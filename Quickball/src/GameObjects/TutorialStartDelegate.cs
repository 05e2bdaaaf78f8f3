/*
 * Describes a parameterless start callback that returns a bool.
 */
namespace Quickball.GameObjects
{
    public delegate bool TutorialStartDelegate();
}
