/*
 * Shows a centred image over a tinted background that fades in, holds, then fades out, timed in
 * system milliseconds rather than GameTime. The clock starts on the first Draw, so Update does
 * nothing time-based until the splash has been drawn once. Pressing A on any of the four gamepads
 * during the hold phase starts an early fade-out. When the fade-out ends, Update invokes the
 * optional callback and marks the splash finished, after which Draw draws nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PlatformUtil.Menu.Manager;

namespace PlatformUtil.Menu.Screens
{
    public class SplashScreen : DrawableGameComponent
    {
        private const long DEFAULT_SHOW_TIME = 5000; //msec
        private const long DEFAULT_FADE_TIME = 600; //msec

        public delegate void InitCallback();


        Texture2D _texture;
        Texture2D _bgTexture;
        Color _bgColor;
        SpriteBatch _spriteBatch;
        /// <summary>
        /// Applied to the sprite batch so drawing in base-screen coordinates is scaled to the
        /// output size.
        /// </summary>
        Matrix _spriteScale;
        long _startTime;
        long _fadeInterval;
        long _showTime;
        long _skipShowTime;
        bool _finished;
        InitCallback _callback;
        InputProcessor _input;

        public SplashScreen(Texture2D texture, Texture2D bgTexture, Color bgColor, Game game, SpriteBatch spriteBatch, float spriteScale)
            : base(game)
        {
            // -1 marks that the clock has not started and that no skip has been requested.
            _startTime = -1L;
            _skipShowTime = -1L;
            _texture = texture;
            _bgColor = bgColor;
            _spriteBatch = spriteBatch;
            _bgTexture = bgTexture;
            _spriteScale = Matrix.CreateScale(spriteScale);
            _fadeInterval = DEFAULT_FADE_TIME;
            _showTime = DEFAULT_SHOW_TIME;
            _finished = false;
            _callback = null;
        }

        public InitCallback Callback
        {
            get { return _callback; }
            set { _callback = value; }
        }

        public InputProcessor InputProcessor
        {
            get { return _input; }
            set { _input = value; }
        }

        public bool isFinished()
        {
            return _finished;
        }

        /// <summary>
        /// Example with the defaults: if the first Draw is at 10000 ms, the fade-in lasts until
        /// 10600 and the hold until 15600, and the exit comes after 16200, once 2 × 600 + 5000 ms
        /// have passed.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            long now = TimeHelper.getElapsedSystemMillis();
            if (_input != null)
            {
                HandleInput(_input);
            }
            if (_skipShowTime > 0)
            {
                // After a skip, the exit comes once a full fade interval has passed since the
                // press.
                if (now - _skipShowTime > _fadeInterval)
                {
                    exitSplashScreen();
                    return;
                }
            }
            else if (_startTime != -1L && now - _startTime > 2 * _fadeInterval + _showTime)
            {
                exitSplashScreen();
            }
        }

        /// <summary>
        /// The callback runs before _finished is set.
        /// </summary>
        void exitSplashScreen()
        {
            if (_callback != null)
            {
                _callback();
            }
            _finished = true;
        }

        public void HandleInput(InputProcessor input)
        {
            bool aPressed = input.isNewButtonDown(PlayerIndex.One, Buttons.A) ||
                input.isNewButtonDown(PlayerIndex.Two, Buttons.A) ||
                input.isNewButtonDown(PlayerIndex.Three, Buttons.A) || 
                input.isNewButtonDown(PlayerIndex.Four, Buttons.A);
            // Presses before the first Draw or outside the hold phase are ignored; with the
            // defaults, only presses between 600 and 5600 ms after the start count.
            if (aPressed && _startTime != -1L)
            {
                if (TimeHelper.getElapsedSystemMillis() - _startTime > _fadeInterval &&
                    TimeHelper.getElapsedSystemMillis() - _startTime < _fadeInterval + _showTime)
                {
                    _skipShowTime = TimeHelper.getElapsedSystemMillis();
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (isFinished())
            {
                return;
            }
            // The first Draw starts the clock.
            if (_startTime == -1L)
            { //Initialize
                _startTime = TimeHelper.getElapsedSystemMillis();
            }


            //draw splashscreen
            long now = TimeHelper.getElapsedSystemMillis();
            long dTime = now - _startTime; //msec

            float s = 0;
            if (dTime < _fadeInterval)
            { //Fade in
                // Example: 300 ms into a 600 ms fade-in gives s = 0.5.
                s = (float)dTime / (float)_fadeInterval;
            }
            else if (_skipShowTime == -1L &&
                dTime < _fadeInterval + _showTime)
            { //Show
                // A skip ends the hold at once and falls through to the fade-out.
                s = 1;
            }
            else
            { //Fade
                if (_skipShowTime > 0)
                {
                    // The skip fade is measured from the press: 300 ms after the press, s is 0.5.
                    dTime = now - _skipShowTime;
                }
                else
                {
                    // The normal fade is measured from the end of the hold: at dTime 5900 it is
                    // 300 ms in, so s is 0.5.
                    dTime = now - (_startTime + _fadeInterval + _showTime);
                }
                s = 1 - ((float)dTime / (float)(_fadeInterval));
            }

            // s scales both the image brightness and the background tint toward black.
            byte col = (byte)(255 * s);
            Color final = new Color((int)col, (int)col, (int)col);
            Color bgColor = new Color((int)(byte)((float)_bgColor.R * s), (int)(byte)((float)_bgColor.G * s),
                (int)(byte)((float)_bgColor.B * s));

            // Centres the image within the base screen size, which _spriteScale then maps to the
            // output.
            int x = (int)SystemConstants.BASE_SCREEN_SIZE.X / 2 - _texture.Width / 2;
            int y = (int)SystemConstants.BASE_SCREEN_SIZE.Y / 2 - _texture.Height / 2;
            _spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _spriteScale);
            _spriteBatch.Draw(_bgTexture, new Rectangle(0, 0, (int)SystemConstants.BASE_SCREEN_SIZE.X, (int)SystemConstants.BASE_SCREEN_SIZE.Y), bgColor);
            _spriteBatch.Draw(_texture, new Vector2(x, y), final);
            _spriteBatch.End();
        }
    }
}
