/*
 * Names the four sides of the field boundary by compass direction.
 */
namespace Quickball.GameObjects
{
    public enum BoundarySide
    {
        NORTH,
        SOUTH,
        EAST,
        WEST
    }
}
