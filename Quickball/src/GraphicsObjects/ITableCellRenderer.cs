/*
 * Contract for drawing one table cell through an XNA SpriteBatch: the value is typed as object, so
 * each implementation decides how to show it inside the given rectangle and color.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quickball.GraphicsObjects
{
    public interface ITableCellRenderer
    {
        void drawCell(SpriteBatch spriteBatch, object value, Rectangle rect, Color color);
    }
}
