/*
 * Picks a team's play style on a scale from attack to defend, or none.
 */
namespace Quickball.GameObjects
{
    public enum Strategy
    {
        ATTACK,
        NORMAL,
        DEFEND,
        NONE
    }
}
