/*
 * Shows a menu screen with the offense and defense controller diagrams side by side, each with a
 * label, on a DialogBox frame. Every element is shifted right by _transitionOffset * 256 pixels,
 * so the whole layout slides during screen transitions, and the frame also follows
 * TransitionAlpha. Only Back is offered in the button overlay.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PlatformUtil.Menu.Screens;
using Quickball.GraphicsObjects;

namespace Quickball.Menus
{
    public class ControllerLayoutScreen : MenuScreen
    {
        /// <summary>
        /// Positions before the transition shift; each label sits 100 pixels above its diagram.
        /// </summary>
        private static readonly Vector2 GRAPHIC_POSITION_OFFENSE = new Vector2(150, 350);
        private static readonly Vector2 GRAPHIC_POSITION_DEFENSE = new Vector2(1020, 350);
        private static readonly Vector2 LABEL_POSITION_OFFENSE = new Vector2(350, 250);
        private static readonly Vector2 LABEL_POSITION_DEFENSE = new Vector2(1320, 250);

        DialogBox _frame = null;

        /// <summary>
        /// Passes the title to MenuScreen and labels the B button Back in the overlay.
        /// </summary>
        public ControllerLayoutScreen() : base("CONTROLLER LAYOUT")
        {
            _bInit = false;
            _titlePosition = new Vector2(640, 134);
            _overlayData = new PlatformUtil.ButtonOverlayData();
            _overlayData.StrButtonB = "Back";
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale);

            // The frame is built on the first Draw from ScreenManager.SpriteBatch and reused on
            // later frames.
            if (_frame == null)
                _frame = new DialogBox(spriteBatch, new Rectangle(100, 100, 1740, 824), 0.7f, false);

            // Offset and alpha follow the transition; e.g. an offset of 0.5 shifts the frame 128
            // pixels, and TransitionAlpha 255 gives an alpha fraction of 1.0.
            _frame.draw(new Point((int)(_transitionOffset * 256f), 0), TransitionAlpha / 255.0f);

            if (!_bInit)
            {
                _bInit = true;
            }

            MenuSprites ms = QuickballGame.getInstance().MenuSprites;
            // The shift is truncated to whole pixels by the int cast before being added to the
            // fixed position.
            Vector2 position = new Vector2(GRAPHIC_POSITION_OFFENSE.X + (int)(_transitionOffset * 256f), GRAPHIC_POSITION_OFFENSE.Y);
            drawSprite(spriteBatch, ms.ControllerLayoutOffense, position, Color.White);

            position = new Vector2(GRAPHIC_POSITION_DEFENSE.X + (int)(_transitionOffset * 256f), GRAPHIC_POSITION_DEFENSE.Y);
            drawSprite(spriteBatch, ms.ControllerLayoutDefense, position, Color.White);

            position = new Vector2(LABEL_POSITION_OFFENSE.X + (int)(_transitionOffset * 256f), LABEL_POSITION_OFFENSE.Y);
            drawText(spriteBatch, ScreenManager.Font, "Offense", position, Color.White, true);
            position = new Vector2(LABEL_POSITION_DEFENSE.X + (int)(_transitionOffset * 256f), LABEL_POSITION_DEFENSE.Y);
            drawText(spriteBatch, ScreenManager.Font, "Defense", position, Color.White, true);

            spriteBatch.End();
            // base.Draw runs after End, outside this batch, so whatever it draws is drawn after
            // this screen's content.
            base.Draw(gameTime);
        }
    }
}
