/*
 * Shows a timed popup announcing a score: the box grows out from its center as its alpha rises,
 * and only once fully opaque does it fill in the scoring team's banner, the scorer and assister
 * lines with their running counts, and a Continue prompt when the game is ready to restart.
 * Wording and the statistics shown depend on whether the game instance reports a touchdown or a
 * goal. A frame of corner and edge sprites is drawn last, over everything.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using PlatformUtil;
using PlatformUtil.PopupMessage;
using Quickball.FieldObjects.PlayerObjects;
using Quickball.GameObjects;

namespace Quickball.GraphicsObjects
{
   public class ScoreNotificationBox : TimedMessage
   {
      /// <summary>
      /// Left margin for every text line, measured from the box's current left edge.
      /// </summary>
      protected const float TEXT_X                    = 20f;

      protected GameInstance _gameInstance;
      protected Rectangle _rect;
      protected Point _center;
      protected QuickballGame _quickballGame;
      protected Player _scorer;
      protected Player _assister;

      protected static readonly Vector2 SHADOW_OFFSET = new Vector2(2, 2);

      public ScoreNotificationBox(QuickballGame game, 
                                  GameInstance gameInstance, 
                                  SpriteBatch spriteBatch, 
                                  PopupMessageManager manager,
                                  Rectangle rect,
                                  Player scorer,
                                  Player assister) :
                                  base(game, spriteBatch, manager)
      {
         _gameInstance = gameInstance;
         _rect = rect;
         // Half-size offsets used to keep the shrunken box centered while it animates.
         _center = new Point(_rect.Width / 2, _rect.Height / 2);
         _quickballGame = game;
         _scorer = scorer;
         _assister = assister;
      }

      public override void Draw(GameTime gameTime)
      {
         base.Draw(gameTime);

         int barWidth = _quickballGame.AppSprites.BarNW.Width;

         float alphaRatio = _currentAlpha / _maxAlpha;

         // Position shifts by the unused fraction of the half-size, so the box stays centered: a
         // 400x200 box at (100,50) with alphaRatio 0.5 becomes 200x100 at (200,100).
         Rectangle rect = new Rectangle(_rect.X + (int)((1 - alphaRatio) * _center.X), _rect.Y + (int)((1 - alphaRatio) * _center.Y), (int)(_rect.Width * alphaRatio), (int)(_rect.Height * alphaRatio));
         Color color = new Color(1, 1, 1, _currentAlpha);
         Color shadowColor = new Color(0, 0, 0, _currentAlpha);
         
         _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);
         _spriteBatch.Draw(_quickballGame.AppSprites.Square, rect, new Color(0, 0, 0, _currentAlpha));

         // Exact comparison: text appears only when _currentAlpha equals _maxAlpha, so nothing is
         // written during the fade.
         if (alphaRatio == 1f)
         {
            Vector2 pos;
            Team team = _gameInstance.Teams[_gameInstance.ScoringTeam];

            string str;
            string scoreString = " Goal!";
            string assistString = "Assisted by ";

            if (_gameInstance.ScoreType == ScoreType.TOUCHDOWN)
            {
               scoreString = " Touchdown!";
               assistString = "From ";
            }

            // A 112-pixel team-colored band across the top holds the headline; the player lines
            // start just below it at offsets 114 and 158.
            _spriteBatch.Draw(_quickballGame.AppSprites.Square, 
                              new Rectangle(rect.X, rect.Y, rect.Width, 112),
                              team.PrimaryColor);

            pos = new Vector2(rect.X + TEXT_X, rect.Y + 10);
            str = team.Name + scoreString;
            // The shadow copy is drawn first, shifted by SHADOW_OFFSET, so the colored text lands
            // on top of it.
            _spriteBatch.DrawString(_quickballGame.MenuFont, str, pos + SHADOW_OFFSET, shadowColor);
            _spriteBatch.DrawString(_quickballGame.MenuFont, str, pos, team.SecondaryColor);

            pos = new Vector2(rect.X + TEXT_X, rect.Y + 114);
            int num = 0;
            // A null scorer is reported as an own goal, and then no assist line is drawn at all.
            if (_scorer != null)
            {
               // The parenthesized number is the scorer's running touchdown or goal count from the
               // game stats.
               if (_gameInstance.ScoreType == ScoreType.TOUCHDOWN)
                  num = _scorer.Info.GameStats.Touchdowns;
               else
                  num = _scorer.Info.GameStats.Goals;

               str = string.Format("Scored by #{0} {1} ({2}).", _scorer.Info.Number, _scorer.Info.getFullName(), num);
            }
            else
               str = "Own goal.";

            _spriteBatch.DrawString(_quickballGame.MenuFontSmall, str, pos + SHADOW_OFFSET, shadowColor);
            _spriteBatch.DrawString(_quickballGame.MenuFontSmall, str, pos, color);

            if (_scorer != null)
            {
               if (_assister != null)
               {
                  // Assisters are credited with touchdown passes for a touchdown and with assists
                  // otherwise; assistString has already switched to "From " for touchdowns.
                  if (_gameInstance.ScoreType == ScoreType.TOUCHDOWN)
                     num = _assister.Info.GameStats.TDPasses;
                  else
                     num = _assister.Info.GameStats.Assists;

                  str = string.Format(assistString + "#{0} {1} ({2}).", _assister.Info.Number, _assister.Info.getFullName(), num);
                  pos = new Vector2(rect.X + TEXT_X, rect.Y + 158);
               }
               else
               {
                  pos = new Vector2(rect.X + TEXT_X, rect.Y + 158);
                  str = "Unassisted.";
               }
               _spriteBatch.DrawString(_quickballGame.MenuFontSmall, str, pos + SHADOW_OFFSET, shadowColor);
               _spriteBatch.DrawString(_quickballGame.MenuFontSmall, str, pos, color);
            }

            // The prompt waits for both the restart flag and completed substitutions.
            if (_gameInstance.RestartReady && _gameInstance.isSubbingCompleted())
            {
               // The A button sits in the bottom-right corner, inset by the frame width plus 4
               // pixels, and the label is measured so that it ends where the button begins.
               pos = new Vector2(rect.X + rect.Width - _quickballGame.AppSprites.ButtonA.Width - barWidth - 4,
                                 rect.Y + rect.Height - _quickballGame.AppSprites.ButtonA.Height - barWidth - 4);
               _spriteBatch.Draw(_quickballGame.AppSprites.ButtonA, pos, Color.White);
               str = "Continue ";
               pos.X -= _quickballGame.MenuFontSmall.MeasureString(str).X;
               _spriteBatch.DrawString(_quickballGame.MenuFontSmall, str, pos + SHADOW_OFFSET, Color.Black);
               _spriteBatch.DrawString(_quickballGame.MenuFontSmall, str, pos, Color.White);
            }
         }

         // Every corner and edge is sized from BarNW's width, and because the frame is drawn after
         // the contents it overlaps their edges; the edge pieces stretch to fill the space between
         // corners.
         _spriteBatch.Draw(_quickballGame.AppSprites.BarNW, new Vector2(rect.X, rect.Y), color);
         _spriteBatch.Draw(_quickballGame.AppSprites.BarNE, new Vector2(rect.X + rect.Width - barWidth, rect.Y), color);
         _spriteBatch.Draw(_quickballGame.AppSprites.BarSW, new Vector2(rect.X, rect.Y + rect.Height - barWidth), color);
         _spriteBatch.Draw(_quickballGame.AppSprites.BarSE, new Vector2(rect.X + rect.Width - barWidth, rect.Y + rect.Height - barWidth), color);
         _spriteBatch.Draw(_quickballGame.AppSprites.BarVert, new Rectangle(rect.X, rect.Y + barWidth, barWidth, rect.Height - 2 * barWidth), color);
         _spriteBatch.Draw(_quickballGame.AppSprites.BarVert, new Rectangle(rect.X + rect.Width - barWidth, rect.Y + barWidth, barWidth, rect.Height - 2 * barWidth), color);
         _spriteBatch.Draw(_quickballGame.AppSprites.BarHoriz, new Rectangle(rect.X + barWidth, rect.Y, rect.Width - 2 * barWidth, barWidth), color);
         _spriteBatch.Draw(_quickballGame.AppSprites.BarHoriz, new Rectangle(rect.X + barWidth, rect.Y + rect.Height - barWidth, rect.Width - 2 * barWidth, barWidth), color);
         _spriteBatch.End();
      }
   }
}
