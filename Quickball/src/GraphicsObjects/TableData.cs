/*
 * Pairs one table row's cell values with the colour used to draw that row.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using PlatformUtil;
namespace Quickball.GraphicsObjects
{
    public class TableData
    {
        public object[] Data;
        public Color RowColor;
        public TableData(object[] d, Color c)
        {
            this.Data = d;
            this.RowColor = c;
        }
    }
}
