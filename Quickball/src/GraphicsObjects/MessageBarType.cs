/*
 * Chooses whether a message bar spans the full width or one side.
 */
namespace Quickball.GraphicsObjects
{
    public enum MessageBarType
    {
        FULL,
        LEFT,
        RIGHT
    }
}
