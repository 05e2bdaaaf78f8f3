/*
 * Picks which team a player controls: visiting, home, or none.
 */
namespace Quickball.Menus
{
    public enum ControlTeam
    {
        VISITING_TEAM,
        HOME_TEAM,
        NONE
    }
}
