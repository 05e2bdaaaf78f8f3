/*
 * Describes a parameterless setup callback that runs for a tutorial step and returns nothing.
 */
namespace Quickball.GameObjects
{
    public delegate void TutorialSetupDelegate();
}
