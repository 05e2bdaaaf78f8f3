/*
 * Marks whether a substitution moves a player out of the game, into it, or neither.
 */
namespace Quickball.FieldObjects.PlayerObjects
{
    public enum SubAction
    {
        NO_ACTION,
        LEAVE_GAME,
        ENTER_GAME
    }
}
