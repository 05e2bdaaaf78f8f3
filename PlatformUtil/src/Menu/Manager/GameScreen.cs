using System;
using Microsoft.Xna.Framework;

namespace PlatformUtil.Menu.Manager
{
    /// <summary>
    /// A screen is a single layer that has update and draw logic, and which can be combined with
    /// other layers in the ScreenManager's stack. It transitions on when added, is active while on
    /// top, transitions off when covered or exiting, and is removed once it has transitioned off.
    /// </summary>
    public abstract class GameScreen
    {
        #region Fields and Properties

        bool _otherScreenHasFocus;

        /// <summary>
        /// A popup does not cover the screens beneath it, so they stay drawn and keep their state.
        /// </summary>
        public bool IsPopup { get; protected set; }

        public TimeSpan TransitionOnTime { get; protected set; }
        public TimeSpan TransitionOffTime { get; protected set; }

        /// <summary>
        /// 0 when the screen is fully on, 1 when it is fully off.
        /// </summary>
        public float TransitionPosition { get; protected set; }

        /// <summary>
        /// The alpha of the screen's transition, 255 when fully on and 0 when fully off.
        /// </summary>
        public byte TransitionAlpha
        {
            get { return (byte)(255 - TransitionPosition * 255); }
        }

        public ScreenState ScreenState { get; protected set; }

        /// <summary>
        /// Set while the screen transitions off for good; it is then removed from the manager.
        /// </summary>
        public bool IsExiting { get; set; }

        /// <summary>
        /// True while the screen is on top, transitioning on or active, and the game has focus.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return !_otherScreenHasFocus &&
                       (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active);
            }
        }

        public ScreenManager ScreenManager { get; set; }

        #endregion

        protected GameScreen()
        {
            ScreenState = ScreenState.TransitionOn;
            TransitionPosition = 1;
        }

        #region Methods

        public virtual void LoadContent() { }

        public virtual void UnloadContent() { }

        /// <summary>
        /// Runs for every screen in the stack, covered or not, and moves its transition along.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            _otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                ScreenState = ScreenState.TransitionOff;
                if (!updateTransition(gameTime, TransitionOffTime, 1))
                {
                    ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                ScreenState = updateTransition(gameTime, TransitionOffTime, 1) ? ScreenState.TransitionOff : ScreenState.Hidden;
            }
            else
            {
                ScreenState = updateTransition(gameTime, TransitionOnTime, -1) ? ScreenState.TransitionOn : ScreenState.Active;
            }
        }

        /// <summary>
        /// Moves the transition position toward the given end; false once it has arrived.
        /// </summary>
        bool updateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float delta = (time == TimeSpan.Zero) ? 1 :
                (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            TransitionPosition += delta * direction;
            if ((direction < 0 && TransitionPosition <= 0) || (direction > 0 && TransitionPosition >= 1))
            {
                TransitionPosition = MathHelper.Clamp(TransitionPosition, 0, 1);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only the active screen receives input.
        /// </summary>
        public virtual void HandleInput(InputProcessor input) { }

        public virtual void Draw(GameTime gameTime) { }

        /// <summary>
        /// Called when the screen comes back to the top of the stack.
        /// </summary>
        public virtual void refreshScreen() { }

        /// <summary>
        /// Tells the screen to go away. Unlike RemoveScreen, which kills it at once, this lets it
        /// transition off first.
        /// </summary>
        public void ExitScreen()
        {
            if (TransitionOffTime == TimeSpan.Zero)
            {
                ScreenManager.RemoveScreen(this);
            }
            else
            {
                IsExiting = true;
            }
        }

        #endregion
    }
}
