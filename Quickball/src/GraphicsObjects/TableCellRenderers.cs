/*
 * Supplies two ITableCellRenderer implementations for table cells. One draws a win count with an
 * optional smaller, dimmed overtime count beside it, each with a black drop shadow. The other
 * hands drawing back to its TableFrame with a fixed column and color.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quickball.Menus;

namespace Quickball.GraphicsObjects
{
  /// <summary>
  /// Cell value for the win column: a count plus an overtime count.
  /// </summary>
  public class WinLoss
  {
    public int Count;
    public int OTCount;
    public WinLoss(int c, int ot)
    {
      Count = c;
      OTCount = ot;
    }
  }

  public class WinLossColumnRenderer : ITableCellRenderer
  {
    const int SMALL_FONT_Y_OFFSET = 8;
    const int OT_X_OFFSET = 33;
    const float DIM_COLOR_FACTOR = 0.5f;
    static readonly Vector2 SHADOW_OFFSET = new Vector2(2, 2);
    private SpriteFont _font;
    private SpriteFont _fontSmall;

    public WinLossColumnRenderer(SpriteFont font, SpriteFont smallFont)
    {
      _font = font;
      _fontSmall = smallFont;
    }

    public void drawCell(SpriteBatch spriteBatch, Object value, Rectangle rect, Color color)
    {
      // The cell value must be a WinLoss; any other type makes this cast throw.
      WinLoss winLoss = (WinLoss)value;
      String winStr = winLoss.Count.ToString();
      String otStr = String.Empty;
      // With no overtime results, an empty string is still drawn, which shows nothing.
      if (winLoss.OTCount > 0)
        otStr = "(" + winLoss.OTCount + ")";

      // Draw wins
      int winStrSize = (int)_font.MeasureString(winStr).X;
      // Wins are right-aligned to end OT_X_OFFSET pixels left of the cell's right edge; e.g. X
      // 100, width 200 and text 20 wide give x = 247.
      Vector2 pos = new Vector2(rect.X+rect.Width-OT_X_OFFSET-winStrSize, rect.Y+2);
      spriteBatch.DrawString(_font, winStr, pos+SHADOW_OFFSET, Color.Black);
      spriteBatch.DrawString(_font, winStr, pos, color);

      // Draw OTs in smaller font
      Color otColor = new Color((byte)(color.R * DIM_COLOR_FACTOR), (byte)(color.G * DIM_COLOR_FACTOR), (byte)(color.B * DIM_COLOR_FACTOR));
      // The overtime text uses each color channel halved (200 becomes 100). It starts one pixel
      // past the win text's right edge and sits SMALL_FONT_Y_OFFSET lower to suit the smaller
      // font.
      pos = new Vector2(rect.X+rect.Width-OT_X_OFFSET+1, rect.Y+SMALL_FONT_Y_OFFSET);
      spriteBatch.DrawString(_fontSmall, otStr, pos+SHADOW_OFFSET, Color.Black);
      spriteBatch.DrawString(_fontSmall, otStr, pos, otColor);

    }
  }

  public class HighlightedColumnRenderer : ITableCellRenderer
  {
    private TableFrame _table;
    private Color _color;
    private int _columnIndex;
    public HighlightedColumnRenderer(TableFrame table, Color color, int columnIndex)
    {
      _columnIndex = columnIndex;
      _table = table;
      _color = color;
    }

    /// <summary>
    /// Ignores the color passed in and draws with the column index and color fixed at construction.
    /// </summary>
    public void drawCell(SpriteBatch spriteBatch, Object value, Rectangle rect, Color color)
    {
      _table.drawCellText(_columnIndex, new Vector2(rect.X, rect.Y), value, _color);
    }
  }
}
