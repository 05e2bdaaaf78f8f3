/*
 * Draws a timed popup naming the team awarded the ball and the kind of stoppage. The constructor
 * resolves everything once: the team's name with " ball." appended, its two colours, the stoppage
 * text from GameInstance with a full stop, and a DialogBox frame over the given rectangle. Draw
 * lets TimedMessage draw first, then in its own sprite batch draws the frame every time. It adds
 * the coloured bar and both text lines only once the alpha has reached its maximum.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

using Quickball.GameObjects;
using PlatformUtil.PopupMessage;

namespace Quickball.GraphicsObjects
{
    /// <summary>
    /// Popup box for top of the screen
    /// Shows whose foul it is
    /// Unlike a Notification, should always be the top window
    /// </summary>
    public class ViolationBox : TimedMessage
    {
        /// <summary>
        /// Pixel offsets from the rectangle's top-left; TEXT_Y places the team line and TEAM_TEXT_Y
        /// the stoppage line below it.
        /// </summary>
        protected const int TEXT_X = 20;
        protected const int TEXT_Y = 12;
        protected const int TEAM_TEXT_Y = 110;
        /// <summary>
        /// Inset of the team-coloured bar from the frame's left, right and top edges.
        /// </summary>
        protected const int BAR_WIDTH = 16;
        /// <summary>
        /// Each string is drawn first in black shifted by this offset, then in colour on top,
        /// giving a drop shadow.
        /// </summary>
        protected static readonly Vector2 SHADOW_OFFSET = new Vector2(2f, 2f);

        protected GameInstance _gameInstance;
        protected Rectangle _rect;
        protected Point _center;
        protected QuickballGame _quickballGame;
        protected int _team;
        protected StoppageType _type;

        protected string _text;
        protected string _teamText;
        protected Color _teamPrimaryColor;
        protected Color _teamSecondaryColor;

        protected DialogBox _frame;

        public ViolationBox(QuickballGame game, GameInstance gameInstance, SpriteBatch spriteBatch,
            PopupMessageManager manager, Rectangle rect, StoppageType type, int team)
            : base(game, spriteBatch, manager)
        {
            this._gameInstance = gameInstance;
            this._rect = rect;
            this._center = new Point(this._rect.Width / 2, this._rect.Height / 2);
            this._quickballGame = game;
            this._team = team;
            // _team indexes gameInstance.Teams directly, so it must be a valid team index or
            // construction throws.
            this._teamText = this._gameInstance.Teams[this._team].Name + " ball.";
            this._teamPrimaryColor = this._gameInstance.Teams[this._team].PrimaryColor;
            this._teamSecondaryColor = this._gameInstance.Teams[this._team].SecondaryColor;
            this._type = type;
            this._text = GameInstance.getStopageTypeString(this._type) + ".";

            this._frame = new DialogBox(spriteBatch, rect, 1f, false);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Everything in this batch is transformed by the base class's _mtxSpriteScale matrix,
            // including the fixed pixel offsets below.
            this._spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, this._mtxSpriteScale);

            this._frame.draw();

            // Text and bar appear only when current and maximum alpha are exactly equal, so they
            // stay hidden whenever alpha is below its maximum.
            float p = (this._currentAlpha / this._maxAlpha);
            if (p == 1.0f)
            {
                Vector2 v = new Vector2((float)(this._rect.X + TEXT_X), (float)(this._rect.Y + TEXT_Y));

                int x = this._rect.X + BAR_WIDTH;
                int y = this._rect.Y + BAR_WIDTH;
                // The bar spans the frame width minus both insets; e.g. a 600-pixel-wide rect
                // gives 600 - 32 = 568 pixels starting 16 pixels in, with a fixed height of 96.
                int w = this._rect.Width - (2 * BAR_WIDTH);
                int h = 96;
                Rectangle r = new Rectangle(x, y, w, h);
                this._spriteBatch.Draw(this._quickballGame.AppSprites.Square, r, this._teamPrimaryColor);

                this._spriteBatch.DrawString(this._quickballGame.MenuFont, this._teamText, v + SHADOW_OFFSET, Color.Black);
                this._spriteBatch.DrawString(this._quickballGame.MenuFont, this._teamText, v, this._teamSecondaryColor);

                v = new Vector2((float)(this._rect.X + TEXT_X), (float)(this._rect.Y + TEAM_TEXT_Y));
                this._spriteBatch.DrawString(this._quickballGame.MenuFontSmall, this._text, v + SHADOW_OFFSET, Color.Black);
                this._spriteBatch.DrawString(this._quickballGame.MenuFontSmall, this._text, v, Color.White);
            }

            this._spriteBatch.End();
        }       
    }
}
