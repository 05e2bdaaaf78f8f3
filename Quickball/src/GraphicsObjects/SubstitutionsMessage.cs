/*
 * Draws a slide-in message bar for one substitution made by one team. The constructor picks the
 * bar's side and text offset from the team index: team 1 uses a right-hand bar with the home-team
 * offset, and any other index uses the base's left-hand bar with the visiting offset. Draw lets
 * the base draw the bar and then, inside one scaled sprite batch, adds a box in the team's primary
 * colour holding its abbreviation, followed by an "IN:" row and an "OUT:" row of player number and
 * name. The player pair comes from the team's substitutions dictionary at position _subIndex, so
 * that index must be less than the number of entries.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PlatformUtil;
using PlatformUtil.PopupMessage;
using Quickball.FieldObjects.PlayerObjects;
using Quickball.GameObjects;

namespace Quickball.GraphicsObjects
{
    public class SubstitutionsMessage : MessageBar
    {
        /// <summary>
        /// Bar width passed to the base constructor.
        /// </summary>
        protected const int WIDTH = 600;
        private const int TEAM_BOX_HEIGHT = 44;
        private const int TEAM_BOX_WIDTH = 82;
        private const int HOME_TEAM_X_OFFSET = -10;
        /// <summary>
        /// Vertical spacing between the IN and OUT rows; the home team box is also lowered by this
        /// amount.
        /// </summary>
        private const int ROW_HEIGHT = 50;
        private const int VISITING_TEAM_X_OFFSET = 80;
        private const int PLAYER_NAME_X = 72;
        private const int Y_OFFSET = 24;
        private const int HOME_TEAM_BOX_X_OFFSET = 106;

        /// <summary>
        /// Team index into the game instance's team and substitution lists.
        /// </summary>
        protected int _team;
        /// <summary>
        /// Horizontal shift of the text rows from the bar's current X, chosen per team in the
        /// constructor.
        /// </summary>
        protected int _xOffset;
        /// <summary>
        /// Position of this substitution within the team's substitutions dictionary.
        /// </summary>
        protected int _subIndex;

        public SubstitutionsMessage(QuickballGame game, SpriteBatch spriteBatch,
            PopupMessageManager manager, int team, int y, int subIndex)
            : base(game, spriteBatch, manager, MessageBarType.LEFT, y, WIDTH)
        {
            // Team 1 moves the bar to the right side; every other team keeps the LEFT type given
            // to the base.
            if (team == 1)
            {
                _type = MessageBarType.RIGHT;
                _xOffset = HOME_TEAM_X_OFFSET;
            }
            else
                _xOffset = VISITING_TEAM_X_OFFSET;
            _team = team;
            _subIndex = subIndex;
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            Color colorPrimary = _gi.Teams[_team].PrimaryColor;
            Color colorSecondary = _gi.Teams[_team].SecondaryColor;
            string strAbbr = _gi.Teams[_team].Abbreviation;

            Rectangle r;
            // Text begins at the bar's current, possibly still sliding, position, so the rows move
            // together with the bar.
            Vector2 v = new Vector2(_currentX + _xOffset, _currentY + Y_OFFSET);
            Dictionary<PlayerInfo, NewPlayer> d = _gi.SubstitutionsDictionary[_team];
            // Keys and Values of a Dictionary enumerate in matching order, so both ElementAt calls
            // at _subIndex read the same entry: the value's Player and the key of that entry.
            PlayerInfo pInOut = d.Values.ElementAt(_subIndex).Player;
            PlayerInfo pIn = d.Keys.ElementAt(_subIndex);

            _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                null, null, null, null, _mtxSpriteScale);

            Vector2 vTeam;
            string strOut;
            // Team 0's box sits at a fixed X equal to the bar's centre-piece width, level with the
            // first row; other teams' boxes sit 106 pixels left of the bar's X and one row lower,
            // level with the OUT row.
            if (_team == 0)
                vTeam = new Vector2(_centerPieceWidth, _currentY + Y_OFFSET + 4);
            else
                vTeam = new Vector2(_currentX - HOME_TEAM_BOX_X_OFFSET, _currentY + Y_OFFSET + ROW_HEIGHT + 4);

            r = new Rectangle((int)vTeam.X, (int)vTeam.Y, TEAM_BOX_WIDTH, TEAM_BOX_HEIGHT);
            _spriteBatch.Draw(_quickballGame.AppSprites.Square, r, colorPrimary);
            // Moves the abbreviation 6 pixels right and 4 up inside the coloured box.
            vTeam.X += 6.0f;
            vTeam.Y -= 4.0f;
            // Every string is drawn twice, first in black at the shadow offset and then in colour,
            // to give it a drop shadow.
            _quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFontSmall, strAbbr,
                vTeam + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
            _quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFontSmall, strAbbr, vTeam, colorSecondary);

            _quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFontSmall, "IN: ", v + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
            _quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFontSmall, "IN: ", v, Color.Lime);
            // Player text is indented 72 pixels past the label; the shift is undone before the
            // next row so both labels line up.
            v.X += PLAYER_NAME_X;
            strOut = "#" + pInOut.Number.ToString() + " " + pInOut.getFirstInitLastName();
            _quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFontSmall, strOut, v + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
            _quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFontSmall, strOut, v, Color.White);
            v.X -= PLAYER_NAME_X;
            v.Y += ROW_HEIGHT;

            _quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFontSmall, "OUT: ", v + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
            _quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFontSmall, "OUT: ", v, Color.Red);
            v.X += PLAYER_NAME_X;
            strOut = "#" + pIn.Number.ToString() + " " + pIn.getFirstInitLastName();
            _quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFontSmall, strOut, v + QuickballGame.TEXT_SHADOW_OFFSET, Color.Black);
            _quickballGame.SpriteBatch.DrawString(_quickballGame.MenuFontSmall, strOut, v, Color.White);

            _spriteBatch.End();
        }
    }
}
