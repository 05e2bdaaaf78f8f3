/*
 * Specialises the sliding message bar into a thin strip that shows one team's abbreviation box and
 * how many of its substitutes are waiting. Team 1 gets a bar sliding in from the right and any
 * other team index one from the left. Draw first lets MessageBar lay out and draw the strip, then
 * uses the _currentX, _currentY and _centerPieceWidth values it just computed to place a coloured
 * team box and the count text. Once the game instance reports zero waiting subs, the message
 * cancels itself during Draw.
 */
using Quickball.GameObjects;
using PlatformUtil.PopupMessage;
using Microsoft.Xna.Framework.Graphics;

namespace Quickball.GraphicsObjects
{
    public class SubsWaitingMessage : MessageBar
    {
        /// <summary>
        /// Bar width handed to the base constructor; the bar always sits on row MESSAGE_BAR_Y.
        /// </summary>
        protected const int WIDTH = 450;
        
        private const int TEAM_BOX_HEIGHT = 44;
        private const int TEAM_BOX_WIDTH = 82;
        /// <summary>
        /// Used both as the text offset for a team-1 bar and as the extra x term for team 0 in
        /// Draw.
        /// </summary>
        private const int HOME_TEAM_X_OFFSET = -10;
        private const int ROW_HEIGHT = 50;
        private const int VISITING_TEAM_X_OFFSET = 80;
        private const int Y_OFFSET = 18;
        private const int HOME_TEAM_BOX_X_OFFSET = 2;
        private const int MESSAGE_BAR_Y = 250;
        
        
        /// <summary>
        /// Index into the game instance's team list, read on every Draw for colours, abbreviation
        /// and sub count.
        /// </summary>
        protected int _team;
        protected int _xOffset;

        /// <summary>
        /// Initializes a new instance of the <see cref="SubsWaitingMessage"/> class.
        /// </summary>
        /// <param name="game">The game.</param>
        /// <param name="spriteBatch">The sprite batch.</param>
        /// <param name="manager">The manager.</param>
        /// <param name="team">The team.</param>
        public SubsWaitingMessage( QuickballGame game, SpriteBatch spriteBatch, PopupMessageManager manager,
            int team ) : base( game, spriteBatch, manager, MessageBarType.LEFT, MESSAGE_BAR_Y, WIDTH )
        {
            // Only 1 switches to a right-hand bar; the base constructor already chose LEFT for
            // every other value.
            if ( team == 1 )
            {
                _type = MessageBarType.RIGHT;
                _xOffset = HOME_TEAM_X_OFFSET;
            }
            else
            {
                _xOffset = VISITING_TEAM_X_OFFSET;
            }
            _team = team;

            // Thin pieces replace the defaults the base constructor just loaded, so this call must
            // follow base construction.
            AppSprites app = QuickballGame.getInstance().AppSprites;
            setAltTextures( app.MessageBarThinLeft, app.MessageBarThinCenter, app.MessageBarThinRight );
        }




        /// <summary>
        /// Allows the game component to draw itself.
        /// </summary>
        /// <param name="gameTime">Time passed since the last call to Draw.</param>
        public override void Draw( Microsoft.Xna.Framework.GameTime gameTime )
        {
            // draw the background and borders of the bar
            base.Draw( gameTime );

            // draw the text portion of the message
            Microsoft.Xna.Framework.Color primary = _gi.Teams[_team].PrimaryColor;
            Microsoft.Xna.Framework.Color secondary = _gi.Teams[_team].SecondaryColor;
            string abb = _gi.Teams[_team].Abbreviation;

             // A second batch is opened because base.Draw has already ended its own.
             _spriteBatch.Begin( SpriteSortMode.Deferred,
                                        BlendState.AlphaBlend,
                                        null, null, null, null,
                                        _mtxSpriteScale );

            // draw team abbreviation
            Microsoft.Xna.Framework.Rectangle rect;
            
            Microsoft.Xna.Framework.Vector2 pos;
            int x;
            
            
            if ( _team == 0 )
            {
                // A left bar's centre starts at x 0, so this puts the 82-pixel box flush against
                // the inner end of the centre, where it travels with the slide.
                pos = new Microsoft.Xna.Framework.Vector2( _centerPieceWidth - TEAM_BOX_WIDTH, _currentY + Y_OFFSET );
                x = HOME_TEAM_X_OFFSET;
            } 
            else
            {
                // On a right bar, the box starts 2 pixels after the left cap, at the start of the
                // centre.
                pos = new Microsoft.Xna.Framework.Vector2( _currentX + HOME_TEAM_BOX_X_OFFSET, _currentY + Y_OFFSET );
                x = TEAM_BOX_WIDTH;
            }
            rect = new Microsoft.Xna.Framework.Rectangle( (int)pos.X, (int)pos.Y, TEAM_BOX_WIDTH, TEAM_BOX_HEIGHT );
            // A square texture stretched to 82 by 44 and tinted with the team's primary colour.
            _spriteBatch.Draw( _quickballGame.AppSprites.Square, rect, primary );

            // Insets the abbreviation 6 pixels right and raises it 4 pixels; the sub text later
            // reuses this raised Y.
            pos.X += 6;
            pos.Y -= 4;
            
            // A black copy at the shadow offset is drawn first, so the secondary-colour text lands
            // on top.
            _quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFontSmall, abb, pos + QuickballGame.TEXT_SHADOW_OFFSET,
                Microsoft.Xna.Framework.Color.Black);
            _quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFontSmall, abb, pos, secondary );


            // draw number of subs waiting
            string wait = " subs";
            int count = _gi.getSubsCount( _team );
            // At zero this requests cancellation, but the current frame still finishes drawing "0
            // subs waiting".
            if ( count == 0 )
            {
                cancelMessage();
            }
            else if ( count == 1 )
            {
                wait = " sub";
            }
            // For a fully shown left bar, 0 + 80 - 10 + 20 = 90. For a right bar, the text starts
            // 92 pixels after the centre's left edge.
            Microsoft.Xna.Framework.Vector2 posSub = new Microsoft.Xna.Framework.Vector2( _currentX + _xOffset + x + 20, pos.Y );

            // Shadow and white text use the same string, so "1 sub" and other counts stay in sync
            // between the two passes.
            _quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFontSmall, count.ToString() + wait + " waiting", 
                posSub + QuickballGame.TEXT_SHADOW_OFFSET,
                Microsoft.Xna.Framework.Color.Black);
            
         
            _quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFontSmall, count.ToString() + wait + " waiting",
                posSub, Microsoft.Xna.Framework.Color.White );


            _spriteBatch.End();
        }



    }
}
