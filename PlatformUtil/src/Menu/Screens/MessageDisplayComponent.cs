/*
 * Shows queued text messages stacked and centred at the top of the title-safe area, and registers
 * itself in the constructor as the game's IMessageDisplay service. ShowMessage appends a formatted
 * message. Update ages every message by the frame's elapsed time and drops the expired ones. Draw
 * fades each message by its age, oldest at the top.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PlatformUtil.Menu.Screens
{
    /// <summary>
    /// Component implementing the IMessageDisplay service. Queued messages show near the top of
    /// the screen, fade in, stay a few seconds, then fade out.
    /// </summary>
    public class MessageDisplayComponent : DrawableGameComponent, IMessageDisplay
    {
        static readonly TimeSpan FADE_TIME = TimeSpan.FromSeconds(0.25);
        static readonly TimeSpan SHOW_TIME = TimeSpan.FromSeconds(3);

        class DisplayedMessage
        {
            public string Text;
            public TimeSpan Age;
        }

        SpriteBatch _spriteBatch;
        SpriteFont _font;
        List<DisplayedMessage> _messages = new List<DisplayedMessage>();

        public MessageDisplayComponent(Game game)
            : base(game)
        {
            game.Services.AddService(typeof(IMessageDisplay), this);
        }

        protected override void LoadContent()
        {
            _spriteBatch = new SpriteBatch(GraphicsDevice);
            _font = Game.Content.Load<SpriteFont>("menufont");
        }

        public void ShowMessage(string message, params object[] parameters)
        {
            // string.Format throws a FormatException when a placeholder has no matching parameter.
            _messages.Add(new DisplayedMessage { Text = string.Format(message, parameters) });
        }

        public override void Update(GameTime gameTime)
        {
            foreach (DisplayedMessage message in _messages)
            {
                message.Age += gameTime.ElapsedGameTime;
            }
            // A message is removed only once its age passes SHOW_TIME, so at exactly three seconds
            // it is still drawn, with alpha 0.
            _messages.RemoveAll(m => m.Age > SHOW_TIME);
        }

        public override void Draw(GameTime gameTime)
        {
            if (_messages.Count == 0)
            {
                return;
            }

            Rectangle safeArea = GraphicsDevice.Viewport.TitleSafeArea;
            Vector2 position = new Vector2(safeArea.Center.X, safeArea.Top);

            _spriteBatch.Begin();
            foreach (DisplayedMessage message in _messages)
            {
                // Alpha rises over the first FADE_TIME and falls over the last.
                double fade = Math.Min(message.Age.TotalSeconds, (SHOW_TIME - message.Age).TotalSeconds) / FADE_TIME.TotalSeconds;
                // For example, at 0.1 s the fade is 0.1 / 0.25 = 0.4; at 1.5 s it is 6 and clamps
                // to 1; at 2.9 s it is 0.4 again.
                float alpha = MathHelper.Clamp((float)fade, 0, 1);
                Vector2 size = _font.MeasureString(message.Text);

                _spriteBatch.DrawString(_font, message.Text, position - new Vector2(size.X / 2, 0), Color.White * alpha);
                // Each line moves down by its measured height, so newer messages sit below older
                // ones.
                position.Y += size.Y;
            }
            _spriteBatch.End();
        }
    }
}
