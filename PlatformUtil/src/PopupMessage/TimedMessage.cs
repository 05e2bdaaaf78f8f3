/*
 * Drawable popup whose alpha follows a schedule of delay, fade in, display and fade out, measured
 * in milliseconds from start. When the schedule ends, it marks itself finished and queues itself
 * on the manager's RemoveMessageList; the manager does the actual removal. Times and properties
 * should be set before start; until start runs, no alpha is computed. startFadeOut jumps straight
 * to the fade-out phase, and Draw also paints a full-screen dark overlay whenever ShaderAlpha is
 * above zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PlatformUtil.PopupMessage
{
    public class TimedMessage : DrawableGameComponent
    {
        /// <summary>
        /// 1e9 ms is about 11.6 days, long enough to act as a phase that never ends.
        /// </summary>
        public const int TIME_INFINITY = 1000000000;

        protected long _startTime, _delayTime, _fadeInTime, _displayTime, _fadeOutTime;

        protected Game _game;
        protected SpriteBatch _spriteBatch;
        /// <summary>
        /// _currentAlpha runs from 0 to _maxAlpha and is recomputed on every Draw.
        /// </summary>
        protected float _currentAlpha, _maxAlpha;

        bool _initialized;
        bool _isFinished;
        bool _isFadingOut;

        protected long _earlyFadeOutTime;

        private float _shaderAlpha;
        protected Texture2D _blankTexture;
        protected Color _shaderColor;

        protected PopupMessageManager _manager;

        protected Matrix _mtxSpriteScale;

        public TimedMessage( Game game, SpriteBatch spriteBatch, PopupMessageManager manager )
            : base( game )
        {
            _initialized = false;
            // -1 means no early fade-out has been requested.
            _earlyFadeOutTime = -1;
            _startTime = 0;

            _game = game;
            _maxAlpha = 1.0f;
            _spriteBatch = spriteBatch;

            _manager = manager;

            _shaderAlpha = 0f;
            _shaderColor = new Color( new Vector4( 0f, 0f, 0f, 0f ) );

            // The blank texture is stretched over the whole screen for the overlay, so content
            // must be loadable at construction.
            _blankTexture = _game.Content.Load<Texture2D>( "blank" );

            _isFinished = false;
        }

        public bool IsFinished
        {
            get { return _isFinished; }
        }

        public float MaxAlpha
        {
            get { return _maxAlpha; }
            set { _maxAlpha = value; }
        }

        /// <summary>
        /// The overlay colour is black with this alpha on a 0 to 1 scale; for example, 0.5 darkens
        /// the screen by half.
        /// </summary>
        public float ShaderAlpha
        {
            get { return _shaderAlpha; }
            set 
            { 
                _shaderAlpha = value;
                _shaderColor = new Color( new Vector4( 0f, 0f, 0f, _shaderAlpha ) );
            }
        }

        /// <summary>
        /// Starts the message and adds it to the manager's list.  Any message
        /// properties should be configured before calling.
        /// </summary>
        public virtual void start()
        {
            _initialized = true;
            _startTime = TimeHelper.getElapsedSystemMillis();

            // Set up the scaling matrix
            float scaleFactor = _game.GraphicsDevice.Viewport.Width / SystemConstants.BASE_SCREEN_SIZE.X;
            // Only the width ratio is used, for both axes: a 1280-wide viewport on a 1920 base
            // scales by about 0.667.
            _mtxSpriteScale = Matrix.CreateScale( scaleFactor, scaleFactor, 1f );

            // Each call adds another entry, so start should run once.
            _manager.MessageList.Add( this );
        }

        public void setTimes( long delayTime, long fadeInTime, long displayTime, long fadeOutTime )
        {
            _delayTime = delayTime;
            _fadeInTime = fadeInTime;
            _displayTime = displayTime;
            _fadeOutTime = fadeOutTime;
        }

        public void startFadeOut()
        {
            // setDrawAlpha maps the time since this call onto the start of the fade-out phase.
            _earlyFadeOutTime = TimeHelper.getElapsedSystemMillis();
        }
        
        private void setDrawAlpha()
        {
            if( _initialized ) 
            {
                long timeDiff = TimeHelper.getElapsedSystemMillis() - _startTime;

                // Rebasing puts timeDiff at the start of fade-out. With delay 0, fade-in 500,
                // display 2000 and fade-out 1000, 200 ms after startFadeOut timeDiff is 2700 and
                // alpha is 0.8 × max. A call made during fade-in jumps straight to max and then
                // fades.
                if ( _earlyFadeOutTime > -1 )
                    timeDiff = ( TimeHelper.getElapsedSystemMillis() - _earlyFadeOutTime ) + _delayTime + _fadeInTime + _displayTime;

                // With delay 0 and fade-in 500, timeDiff 250 gives 0.5 × max. A zero-length phase
                // is skipped by its strict less-than test, so neither division can be by zero.
                if ( timeDiff < _delayTime )
                    // We're still waiting to start fading in
                    _currentAlpha = 0f;
                else if ( timeDiff < _delayTime + _fadeInTime )
                    // We're fading in
                    _currentAlpha = ( (float)( timeDiff - _delayTime ) / (float)_fadeInTime ) * _maxAlpha;
                else if ( timeDiff < _delayTime + _fadeInTime + _displayTime )
                    // We're displaying
                    _currentAlpha = _maxAlpha;
                else if ( timeDiff < _delayTime + _fadeInTime + _displayTime + _fadeOutTime )
                    // We're fading out
                    _currentAlpha = ( 1 - ( (float)( timeDiff - ( _delayTime + _fadeInTime + _displayTime ) ) / (float)_fadeOutTime ) ) * _maxAlpha;
                else
                    cancelMessage();
            }
        }

        /// <summary>
        /// Only marks the message finished and queues it; the manager takes it off its list later.
        /// </summary>
        public void cancelMessage()
        {
            _isFinished = true;
            _manager.RemoveMessageList.Add( this );
        }

        /// <summary>
        /// Raised when the message is disposed, once the manager has taken it off its list.
        /// </summary>
        public event System.EventHandler<System.EventArgs> Disposed;

        /// <summary>
        /// The event fires only for an explicit dispose, after the base has finished.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            base.Dispose( disposing );
            if( disposing && Disposed != null )
                Disposed( this, System.EventArgs.Empty );
        }

        public override void Draw( GameTime gameTime )
        {
            // Alpha is updated only when drawing, so a message that is not drawn never reaches its
            // end.
            setDrawAlpha();

            // The overlay depends only on ShaderAlpha, not on the fade, and covers the whole
            // design screen.
            if( _shaderAlpha > 0 ) // If we have opaqueness, render the shader
            {
                _spriteBatch.Begin( SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, _mtxSpriteScale );
                _spriteBatch.Draw( _blankTexture, new Rectangle( 0, 0, (int)SystemConstants.BASE_SCREEN_SIZE.X, (int)SystemConstants.BASE_SCREEN_SIZE.Y ), null, _shaderColor );
                _spriteBatch.End();
            }
        }
    }
}
