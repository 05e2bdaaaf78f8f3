/*
 * Draws a table cell as a horizontal bar: a cropped section of the AttributeBar sprite, whose
 * width follows a ratio value of up to 1.0.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quickball.GraphicsObjects
{
	public class AttributeBarRenderer : ITableCellRenderer
	{	
		private AppSprites _sprites;

		public AttributeBarRenderer()
		{
			_sprites = QuickballGame.getInstance().AppSprites;
		}

		public void drawCell(SpriteBatch spriteBatch, object value, Rectangle rect, Color color)
		{
			// value must be a boxed float. Unboxing any other type throws InvalidCastException.
			float percentRating = System.Math.Min((float)value, 1.0f); // Ratio should not be more than 1.0
			
			// The texture is cropped, not squashed. At 0.6 with a 200-pixel sprite, the source is
			// 120 pixels wide and the destination is 60% of the cell width.
			Rectangle sourceRect = new Rectangle(0, 0, (int)(_sprites.AttributeBar.Width * percentRating), _sprites.AttributeBar.Height);
			Rectangle destRect = rect;
			destRect.Width = (int)(destRect.Width * percentRating);
			spriteBatch.Draw(_sprites.AttributeBar, destRect, sourceRect, color);
		}
	}
}
