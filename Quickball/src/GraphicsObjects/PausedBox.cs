/*
 * Draws the pause menu popup inside a rectangle passed in by the caller, growing from its centre
 * as the timed popup's alpha fraction rises. Each frame it fills a translucent black background.
 * Only at full alpha does it add the title and a column of controller button icons beside a
 * matching column of command labels. Which entries appear depends on whether a tutorial is running
 * and whether substitutions are allowed. A border of corner, side and edge sprites is drawn last
 * so it lies on top of the contents.
 */
using PlatformUtil;
using PlatformUtil.PopupMessage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Quickball.GameObjects;
using Quickball.FieldObjects.PlayerObjects;
using Microsoft.Xna.Framework.Audio;

namespace Quickball.GraphicsObjects
{
  public class PausedBox : TimedMessage
  {
    protected static readonly Vector2 SHADOW_OFFSET = new Vector2(2.0f, 2.0f);

    protected Rectangle _rect;
    /// <summary>
    /// Half the rectangle's size, relative to its corner; Draw scales it to keep the growing box
    /// centred.
    /// </summary>
    protected Point _center;
    protected QuickballGame _quickballGame;

    protected const int TEXT_X = 20;
    protected const int BUTTON_TEXT_Y = 120;
    protected const int BUTTON_TEXT_HEIGHT = 48;
    /// <summary>
    /// Gap from each button icon to its label, which sit on the same Y.
    /// </summary>
    protected const int COMMAND_X_OFFSET = 58;
    protected const string TEXT = "Game paused";

    public PausedBox( QuickballGame game, SpriteBatch spriteBatch, PopupMessageManager manager, Rectangle rect )
      : base( game, spriteBatch, manager )
    {
      _rect = rect;
      _center = new Point( _rect.Width / 2, _rect.Height / 2 );
      _quickballGame = game;
    }

    public override void Draw( GameTime gameTime )
    {
      base.Draw( gameTime );

      // determine scaling factor.
      int barWidth = _quickballGame.AppSprites.BarNW.Width;
      // For example, at a fraction of 0.5 a 400×300 rectangle is drawn 200×150, moved in by 100
      // and 75 so that its centre stays fixed.
      float alphaFrac = _currentAlpha / _maxAlpha;
      Rectangle drawRect = new Rectangle(
        _rect.X + (int) ( ( 1.0f - alphaFrac ) * _center.X ),
        _rect.Y + (int) ( ( 1.0f - alphaFrac ) * _center.Y ),
        (int) ( _rect.Width * alphaFrac ),
        (int) ( _rect.Height * alphaFrac ) );

      // These colours take _currentAlpha itself as the alpha component, while the geometry above
      // uses the fraction.
      Color defaultColor = new Color( 1.0f, 1.0f, 1.0f, _currentAlpha );
      Color shadowedColor = new Color( 0.0f, 0.0f, 0.0f, _currentAlpha );

      _spriteBatch.Begin( SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale );

      // draw background
      _spriteBatch.Draw( _quickballGame.AppSprites.Square, drawRect, new Color( 0.0f, 0.0f, 0.0f, _currentAlpha * 0.8f ) );

      // Exact equality: the text and icons appear only once the animation has fully finished.
      if ( alphaFrac == 1.0f )
      {
        // draw pause title
        Vector2 textDrawPos = new Vector2( drawRect.X + TEXT_X, drawRect.Y + 10 );
        // A black copy offset by SHADOW_OFFSET is drawn first, so the white text on top shows a
        // shadow down and to the right.
        _spriteBatch.DrawString( _quickballGame.MenuFont, TEXT, textDrawPos + SHADOW_OFFSET, shadowedColor );
        _spriteBatch.DrawString( _quickballGame.MenuFont, TEXT, textDrawPos, defaultColor );

        // draw buttons
        
        textDrawPos = new Vector2( drawRect.X + TEXT_X, drawRect.Y + BUTTON_TEXT_Y );
        _spriteBatch.Draw( _quickballGame.AppSprites.ButtonA, textDrawPos, Color.White );
        // Outside a tutorial the icons are A, B, then X only when substitution is allowed, then Y;
        // during a tutorial they are A and X only.
        if ( _quickballGame.GameInstance.TutorialState == TutorialState.NONE )
        {
          textDrawPos.Y += BUTTON_TEXT_HEIGHT;
          _spriteBatch.Draw( _quickballGame.AppSprites.ButtonB, textDrawPos, Color.White );

          if ( _quickballGame.GameInstance.isSubbingAllowed() )
          {
            textDrawPos.Y += BUTTON_TEXT_HEIGHT;
            _spriteBatch.Draw( _quickballGame.AppSprites.ButtonX, textDrawPos, Color.White );
          }
          
          textDrawPos.Y += BUTTON_TEXT_HEIGHT;
          _spriteBatch.Draw( _quickballGame.AppSprites.ButtonY, textDrawPos, Color.White );
        }
        else
        {
          textDrawPos.Y += BUTTON_TEXT_HEIGHT;
          _spriteBatch.Draw( _quickballGame.AppSprites.ButtonX, textDrawPos, Color.White );
        }
        
        // Labels restart at BUTTON_TEXT_Y and repeat the icon pass's branching. Each label must be
        // added in the same order and under the same conditions, or labels will sit beside the
        // wrong buttons.
        textDrawPos = new Vector2( drawRect.X + TEXT_X + COMMAND_X_OFFSET, drawRect.Y + BUTTON_TEXT_Y );
        _spriteBatch.DrawString( _quickballGame.MenuFontSmall, "Resume game", textDrawPos + SHADOW_OFFSET, Color.Black );
        _spriteBatch.DrawString( _quickballGame.MenuFontSmall, "Resume game", textDrawPos, Color.White );
        
        if ( _quickballGame.GameInstance.TutorialState == TutorialState.NONE )
        {
          textDrawPos.Y += BUTTON_TEXT_HEIGHT;
          _spriteBatch.DrawString( _quickballGame.MenuFontSmall, "Options/Quit game", textDrawPos + SHADOW_OFFSET, Color.Black );
          _spriteBatch.DrawString( _quickballGame.MenuFontSmall, "Options/Quit game", textDrawPos, Color.White );

          if ( _quickballGame.GameInstance.isSubbingAllowed() )
          {
            textDrawPos.Y += BUTTON_TEXT_HEIGHT;
            _spriteBatch.DrawString( _quickballGame.MenuFontSmall, "Substitutes", textDrawPos + SHADOW_OFFSET, Color.Black );
            _spriteBatch.DrawString( _quickballGame.MenuFontSmall, "Substitutes", textDrawPos, Color.White );
          }
          
          textDrawPos.Y += BUTTON_TEXT_HEIGHT;
          _spriteBatch.DrawString( _quickballGame.MenuFontSmall, "View game stats", textDrawPos + SHADOW_OFFSET, Color.Black );
          _spriteBatch.DrawString( _quickballGame.MenuFontSmall, "View game stats", textDrawPos, Color.White );
        }
        else
        {
          textDrawPos.Y += BUTTON_TEXT_HEIGHT;
          _spriteBatch.DrawString( _quickballGame.MenuFontSmall, "Quit tutorial", textDrawPos + SHADOW_OFFSET, Color.Black );
          _spriteBatch.DrawString( _quickballGame.MenuFontSmall, "Quit tutorial", textDrawPos, Color.White );
        }
      }

      // draw corners
      _spriteBatch.Draw( _quickballGame.AppSprites.BarNW, new Vector2( drawRect.X, drawRect.Y ), defaultColor );
      // Every corner and edge thickness uses BarNW's width as its size in both directions, so all
      // bar sprites are expected to match it.
      _spriteBatch.Draw( _quickballGame.AppSprites.BarNE, new Vector2( drawRect.X + drawRect.Width - barWidth, drawRect.Y ), defaultColor );
      _spriteBatch.Draw( _quickballGame.AppSprites.BarSW, new Vector2( drawRect.X, drawRect.Y + drawRect.Height - barWidth ), defaultColor );
      _spriteBatch.Draw( _quickballGame.AppSprites.BarSE, new Vector2( drawRect.X + drawRect.Width - barWidth, drawRect.Y + drawRect.Height - barWidth ), defaultColor );

      // draw sides
      _spriteBatch.Draw( _quickballGame.AppSprites.BarVert, new Rectangle( drawRect.X, drawRect.Y + barWidth, barWidth, drawRect.Height - 2 * barWidth ), defaultColor );
      // The sides stretch between the corners. For example, a drawRect 300 high with a 16-pixel
      // bar gives sides 268 high, starting at Y+16.
      _spriteBatch.Draw( _quickballGame.AppSprites.BarVert, new Rectangle( drawRect.X + drawRect.Width - barWidth, drawRect.Y + barWidth, barWidth, drawRect.Height - 2 * barWidth ), defaultColor );

      // draw top and bottom
      _spriteBatch.Draw( _quickballGame.AppSprites.BarHoriz, new Rectangle( drawRect.X + barWidth, drawRect.Y, drawRect.Width - 2 * barWidth, barWidth ), defaultColor );
      // The top and bottom edges likewise span the width minus both corners.
      _spriteBatch.Draw( _quickballGame.AppSprites.BarHoriz, new Rectangle( drawRect.X + barWidth, drawRect.Y + drawRect.Height - barWidth, drawRect.Width - 2 * barWidth, barWidth ), defaultColor );

      _spriteBatch.End();
    }
  }
}
