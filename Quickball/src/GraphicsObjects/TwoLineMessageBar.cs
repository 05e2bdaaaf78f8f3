/*
 * Adds two lines of shadowed text to a sliding message bar, whose position and animation come from
 * the MessageBar base, which is drawn first.
 */
using PlatformUtil;
using PlatformUtil.PopupMessage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Quickball.GraphicsObjects
{
   public class TwoLineMessageBar : MessageBar
   {
      private const int ROW_HEIGHT = 50;
      /// <summary>
      /// Bars other than RIGHT indent their text by this many pixels; RIGHT bars start at the bar's
      /// current X with no indent.
      /// </summary>
      private const int X_OFFSET = 80;
      private const int Y_OFFSET = 24;

      private string _strMsgLine1;
      private string _strMsgLine2;
      private Color _color;

      public TwoLineMessageBar(QuickballGame game, 
                               SpriteBatch spriteBatch, 
                               PopupMessageManager manager,
                               MessageBarType type, 
                               int y, 
                               int width,
                               string strMsgLine1,
                               string strMsgLine2,
                               Color color): base(game, spriteBatch, manager, type, y, width)
      {
         _strMsgLine1 = strMsgLine1;
         _strMsgLine2 = strMsgLine2;
         _color = color;
      }

      public override void Draw(GameTime gameTime)
      {
         base.Draw(gameTime);

         int x_off = X_OFFSET;
         if (_type == MessageBarType.RIGHT)
            x_off = 0;

         // Text follows the bar's current animated position, so it slides in and out with the bar.
         Vector2 pos = new Vector2(_currentX + x_off, _currentY + Y_OFFSET);         
         _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);
         // Each line draws a black shadow at the game's shared shadow offset before the colored
         // text, so the text sits on top.
         _quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFontSmall, _strMsgLine1, pos + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
         _quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFontSmall, _strMsgLine1, pos, _color);

         // The second line sits one 50-pixel row below the first.
         pos.Y += ROW_HEIGHT;
         _quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFontSmall, _strMsgLine2, pos + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
         _quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFontSmall, _strMsgLine2, pos, _color);

         _spriteBatch.End();
      }
   }
}
