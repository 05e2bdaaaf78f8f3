/*
 * Draws a popup table of per-player game stats for both teams on top of the timed-popup base,
 * whose alpha drives a grow-from-centre animation. The constructor picks one of two layouts from
 * the game's substitution option. With substitutions it uses ten player rows in the tiny font with
 * 28-pixel rows; without them it uses five rows in the small font with 50-pixel rows and a wider
 * name indent. It then sizes the box by insetting the default screen size. Draw scales the dialog
 * frame by the alpha fraction, shows the team tables only once that fraction is exactly one, and
 * draws the close prompt on every frame.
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
  public class GameStatsBox : TimedMessage
  {
    /// <summary>
    /// Read on every Draw for the substitution option, both teams, their scores and each player's
    /// GameStats, so the table always shows live values.
    /// </summary>
    protected GameInstance _gameInstance;
    protected Rectangle _rect;
    /// <summary>
    /// Half the box's width and height, an offset from the box's own corner rather than a screen
    /// point; Draw scales it to keep the growing frame centred on the full box.
    /// </summary>
    protected Point _center;
    protected QuickballGame _quickballGame;
    
    /// <summary>
    /// Number of player rows per team; Team.Players indices 0 to _numPlayers - 1 are read, so each
    /// team must hold at least this many players.
    /// </summary>
    protected int _numPlayers;
    protected int _rowHeight;
    protected int _nameX;

    protected SpriteFont _font;
    protected DialogBox _frame;

    protected const int LATERAL_SCREEN_OFFSET = 300;
    protected const int VERTICAL_SCREEN_OFFSET = 164;
    protected const int VERTICAL_SCREEN_OFFSET_NOSUB = 150;
    protected const int TEAM_NAME_NOX_WIDTH = 300;

    protected const int TEXT_X = 20;

    protected const int NAME_X = 90;
    protected const int NAME_X_NOSUB = 160;
    /// <summary>
    /// Column X values are offsets from the box's left edge; player stat values are right-aligned
    /// so they end COLUMN_X_OFFSET pixels past these positions.
    /// </summary>
    protected const int COL_GOAL_X = 512;
    protected const int COL_ASSIST_X = 592;
    protected const int COL_TD_X = 674;
    protected const int COL_TD_PASS_X = 760;
    protected const int COL_PTS_X = 840;
    protected const int COL_HITS_X = 920;
    protected const int COL_SHOTS_X = 1000;
    /// <summary>
    /// Used only on the goalie row, which replaces the stat columns with a saves fraction and a
    /// save percentage.
    /// </summary>
    protected const int COL_SAVE_X = 520;
    protected const int COL_PCT_X = 800;

    protected const int COLUMN_X_OFFSET = 40;
    protected const int ROW_HEIGHT = 28;
    protected const int ROW_HEIGHT_NOSUB = 50;

    protected static readonly Vector2 SHADOW_OFFSET = new Vector2( 2.0f, 2.0f );
    protected static readonly Color ALT_ROW_COLOR = new Color( 0.18f, 0.18f, 0.24f, 0.8f ); 

    public GameStatsBox( QuickballGame game, GameInstance gameInstance, SpriteBatch spriteBatch, PopupMessageManager manager )
      : base( game, spriteBatch, manager )
    {
      _gameInstance = gameInstance;
      _quickballGame = game;

      int verticalOffset;
      if ( _gameInstance.Options.Substitutions )
      {
        _font = _quickballGame.MenuFontTiny;
        _numPlayers = 10;
        _rowHeight = ROW_HEIGHT;
        _nameX = NAME_X;
        verticalOffset = VERTICAL_SCREEN_OFFSET;
      }
      else
      {
        _font = _quickballGame.MenuFontSmall;
        _numPlayers = 5;
        _rowHeight = ROW_HEIGHT_NOSUB;
        _nameX = NAME_X_NOSUB;
        verticalOffset = VERTICAL_SCREEN_OFFSET_NOSUB;
      }

      // The box is inset by LATERAL_SCREEN_OFFSET on the left and right and by verticalOffset on
      // the top and bottom of DEFAULT_SCREEN_SIZE, in the coordinates that Draw passes through
      // _mtxSpriteScale.
      _rect = new Rectangle( LATERAL_SCREEN_OFFSET, verticalOffset, (int) ( QuickballGame.DEFAULT_SCREEN_SIZE.X - ( 2 * LATERAL_SCREEN_OFFSET ) ), (int) ( QuickballGame.DEFAULT_SCREEN_SIZE.Y - ( 2 * verticalOffset ) ) );
      _center = new Point( _rect.Width / 2, _rect.Height / 2 );

      _frame = new DialogBox( spriteBatch, _rect, 1.0f, false );
    }

    public override void Draw( GameTime gameTime )
    {
      base.Draw( gameTime );

      // Paired with the End at the bottom of Draw; every draw in between is transformed by
      // _mtxSpriteScale.
      _spriteBatch.Begin( SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale );

      // determine scaling factor.
      float alpha = _currentAlpha / _maxAlpha;
      int yDrawOffset = _rect.Y + 16;
      int xDrawOffset = _rect.X + 16;
      // Shrinks the frame about the box centre. For example, at alpha 0.5 on a box 600 wide, X
      // moves in by 0.5 * 300 = 150 and the width becomes 300, so the frame spans X+150 to X+450
      // around the same centre.
      Rectangle drawRect = new Rectangle(
        _rect.X + (int) ( ( 1.0f - alpha ) * _center.X ),
        _rect.Y + (int) ( ( 1.0f - alpha ) * _center.Y ),
        (int) ( _rect.Width * alpha ),
        (int) ( _rect.Height * alpha ) );

      _frame.draw( drawRect, Point.Zero, alpha );

      // Exact equality, so the tables stay hidden for the whole animation and appear only when
      // _currentAlpha equals _maxAlpha.
      if ( alpha == 1.0f )
      {
        Vector2 textDrawPos = new Vector2( xDrawOffset, yDrawOffset );
        // Exactly two teams, Teams[0] and Teams[1]; textDrawPos.Y carries over between them, so
        // the second table starts below the first.
        for ( int i = 0; i < 2; ++i )
        {
          Team currentTeam = _gameInstance.Teams[i];

          Color nameColor = Color.Yellow;

          // set team color
          textDrawPos.X = xDrawOffset;
          // Black is replaced by dark grey for the header band only; the similarity test below
          // still checks the team's original primary colour.
          Color teamColor = currentTeam.PrimaryColor;
          if ( teamColor == Color.Black )
          {
            teamColor = new Color( 64, 64, 64 );
          }
          // nameColor only colours the "Pts" header; it becomes Goldenrod when yellow is too close
          // to the team's primary colour.
          if ( UniformGenerator.areColorsSimilar( nameColor, currentTeam.PrimaryColor ) )
          {
            nameColor = Color.Goldenrod;
          }
          // The band is one row tall and leaves a 16-pixel margin on each side of the box.
          _spriteBatch.Draw( _quickballGame.AppSprites.Square, new Rectangle( (int) textDrawPos.X, (int) textDrawPos.Y, _rect.Width - 32, _rowHeight ), teamColor );

          // draw team name and column headers
          textDrawPos.X = _rect.X + TEXT_X;
          StringHelper.drawShadowedString( currentTeam.getFullTeamName() + " - " + currentTeam.Score,
            _spriteBatch, _font, textDrawPos, currentTeam.SecondaryColor );

          // draw player stat columns
          textDrawPos.X = _rect.X + COL_GOAL_X;
          StringHelper.drawShadowedString( " G", _spriteBatch, _font, textDrawPos, Color.White );
          textDrawPos.X = _rect.X + COL_ASSIST_X;
          StringHelper.drawShadowedString( " A", _spriteBatch, _font, textDrawPos, Color.White );
          textDrawPos.X = _rect.X + COL_TD_X;
          StringHelper.drawShadowedString( "TD", _spriteBatch, _font, textDrawPos, Color.White );
          textDrawPos.X = _rect.X + COL_TD_PASS_X;
          StringHelper.drawShadowedString( "TDP", _spriteBatch, _font, textDrawPos, Color.White );
          textDrawPos.X = _rect.X + COL_PTS_X;
          StringHelper.drawShadowedString( "Pts", _spriteBatch, _font, textDrawPos, nameColor );
          textDrawPos.X = _rect.X + COL_HITS_X;
          StringHelper.drawShadowedString( "Hits", _spriteBatch, _font, textDrawPos, Color.White );
          textDrawPos.X = _rect.X + COL_SHOTS_X;
          StringHelper.drawShadowedString( "Shots", _spriteBatch, _font, textDrawPos, Color.White );

          for ( int j = 0; j < _numPlayers; ++j )
          {
            PlayerInfo currentPlayer = currentTeam.Players[j];
            // Y advances before each row is drawn, so the first player sits one row below the
            // header band.
            textDrawPos.Y += _rowHeight;

            // Shades odd indices, so the second, fourth and later rows form stripes.
            if ( j % 2 == 1 )
            {
              _spriteBatch.Draw( _quickballGame.AppSprites.Square, new Rectangle( _rect.X + 16, (int) textDrawPos.Y, _rect.Width - 32, _rowHeight ), ALT_ROW_COLOR );
            }

            textDrawPos.X = _rect.X + TEXT_X;
            StringHelper.drawShadowedString( "#" + currentPlayer.Number.ToString(), _spriteBatch, _font, textDrawPos, Color.White );

            textDrawPos.X = _rect.X + _nameX;
            StringHelper.drawShadowedString( currentPlayer.getFullName(), _spriteBatch, _font, textDrawPos, Color.White );

            // draw player stats
            string formattedGoalString = StringHelper.getFormattedInt( currentPlayer.GameStats.Goals, 2, true );
            // Threes are appended in parentheses after the goal count only when nonzero. The
            // string is measured after this step, so the whole text is right-aligned as one.
            if ( currentPlayer.GameStats.Threes > 0 )
            {
              formattedGoalString += "(" + currentPlayer.GameStats.Threes.ToString() + ")";
            }
            // Right-aligns by subtracting the text width. For example, a 30-pixel string starts at
            // rect.X + 512 - 30 + 40 = rect.X + 522 and ends at rect.X + 552, the same edge for
            // any width.
            int offset = (int) _font.MeasureString( formattedGoalString ).X;
            textDrawPos.X = _rect.X + COL_GOAL_X - offset + COLUMN_X_OFFSET;
            StringHelper.drawShadowedString( formattedGoalString, _spriteBatch, _font, textDrawPos, Color.White );

            offset = (int) _font.MeasureString( currentPlayer.GameStats.Assists.ToString() ).X;
            textDrawPos.X = _rect.X + COL_ASSIST_X - offset + COLUMN_X_OFFSET;
            StringHelper.drawShadowedString( currentPlayer.GameStats.Assists.ToString(), _spriteBatch, _font, textDrawPos, Color.White );

            offset = (int) _font.MeasureString( currentPlayer.GameStats.Touchdowns.ToString() ).X;
            textDrawPos.X = _rect.X + COL_TD_X - offset + COLUMN_X_OFFSET;
            StringHelper.drawShadowedString( currentPlayer.GameStats.Touchdowns.ToString(), _spriteBatch, _font, textDrawPos, Color.White );

            offset = (int) _font.MeasureString( currentPlayer.GameStats.TDPasses.ToString() ).X;
            textDrawPos.X = _rect.X + COL_TD_PASS_X - offset + COLUMN_X_OFFSET;
            StringHelper.drawShadowedString( currentPlayer.GameStats.TDPasses.ToString(), _spriteBatch, _font, textDrawPos, Color.White );

            offset = (int) _font.MeasureString( currentPlayer.getTotalPoints().ToString() ).X;
            textDrawPos.X = _rect.X + COL_PTS_X - offset + COLUMN_X_OFFSET;
            // Point values are always yellow, even when the "Pts" header switched to Goldenrod.
            StringHelper.drawShadowedString( currentPlayer.getTotalPoints().ToString(), _spriteBatch, _font, textDrawPos, Color.Yellow );

            offset = (int) _font.MeasureString( currentPlayer.GameStats.Hits.ToString() ).X;
            textDrawPos.X = _rect.X + COL_HITS_X - offset + COLUMN_X_OFFSET;
            StringHelper.drawShadowedString( currentPlayer.GameStats.Hits.ToString(), _spriteBatch, _font, textDrawPos, Color.White );

            offset = (int) _font.MeasureString( currentPlayer.GameStats.ShotsTaken.ToString() ).X;
            textDrawPos.X = _rect.X + COL_SHOTS_X - offset + COLUMN_X_OFFSET;
            StringHelper.drawShadowedString( currentPlayer.GameStats.ShotsTaken.ToString(), _spriteBatch, _font, textDrawPos, Color.White );
          }

          // draw goalie
          textDrawPos.Y += _rowHeight;
          textDrawPos.X = _rect.X + TEXT_X;

          // Continues the stripe pattern: with five players the last row is index 4, so the goalie
          // row comes in an odd slot and is shaded; with ten, index 9 was shaded, so the goalie
          // row is left plain.
          if ( _numPlayers == 5 )
          {
            _spriteBatch.Draw( _quickballGame.AppSprites.Square, new Rectangle( _rect.X + 16, (int) textDrawPos.Y, _rect.Width - 32, _rowHeight ), ALT_ROW_COLOR );
          }

          // Players[0] is taken as the goalie, so that player also appears as the first row of the
          // table above.
          StringHelper.drawShadowedString( currentTeam.Players[0].getFullName(), _spriteBatch, _font, textDrawPos, Color.White );
          textDrawPos.X = _rect.X + COL_SAVE_X;

          int saves = currentTeam.Players[0].GameStats.Saves;
          int totalOnTarget = currentTeam.Players[0].GameStats.Saves + currentTeam.Players[0].GameStats.GoalsAllowed;
          StringHelper.drawShadowedString( " Saves: " + saves.ToString() + "/" + totalOnTarget.ToString(), _spriteBatch, _font, textDrawPos, Color.White );
          textDrawPos.X = _rect.X + COL_PCT_X;
          // A goalie with no shots on target shows 0 instead of dividing by zero. For example, 6
          // saves and 2 goals allowed give 6/8, which "#.000" prints as ".750" with no leading
          // zero; a zero rate prints ".000".
          float savePct = totalOnTarget == 0 ? 0.0f : (float) saves / (float) totalOnTarget;
          StringHelper.drawShadowedString( string.Format( "Save %: {0:#.000}", savePct ), _spriteBatch, _font, textDrawPos, Color.White );
          // Leaves one and a half rows of space before the next team's header band.
          textDrawPos.Y += (int) ( _rowHeight * 1.5f );
        }
      }

      // Sits outside the alpha check, so the prompt shows throughout the animation. It is anchored
      // to the full _rect rather than drawRect, inset 20 pixels from the bottom-right corner.
      Vector2 drawPos = new Vector2(
        _rect.X + _rect.Width - _quickballGame.AppSprites.ButtonA.Width - 16 - 4,
        _rect.Y + _rect.Height - _quickballGame.AppSprites.ButtonA.Height - 16 - 4 );
      _spriteBatch.Draw( _quickballGame.AppSprites.ButtonA, drawPos, Color.White );

      string closeString = "Close ";
      // Places the label's right edge against the icon's left edge; the trailing space in the
      // label gives the gap between them.
      drawPos.X -= _quickballGame.MenuFontSmall.MeasureString( closeString ).X;
      StringHelper.drawShadowedString( closeString, _spriteBatch, _quickballGame.MenuFontSmall, drawPos, Color.White );

      _spriteBatch.End();
    }
  }
}
