/*
 * Compass sides of the field, in the order east, north, west, south.
 */
namespace Quickball.FieldObjects {
    public enum Side {
        EAST,
        NORTH,
        WEST,
        SOUTH
    }



}
