/*
 * Polls four gamepads once per frame into current and previous snapshot arrays and answers queries
 * from them. updateState must run before any read method, or the read throws. Button queries and
 * thumbstick-as-button tests use the snapshots and this class's own deadzone, and the pad's
 * connected flag is polled live on each call. Held and new-press queries exist both per player and
 * across all players, and the latter also records which player pressed. checkInitialization is
 * separate: it picks the main player from the first pad showing A or Start.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
namespace PlatformUtil
{
    public class InputProcessor
    {
        public const string INIT_ERROR_MSG = "InputProcessor must be initialized before reading any inputs.";

        public const float DEADZONE_DEFAULT = 0.5f;
        public const float DEADZONE_MAX = 0.7f;
        public const int NUM_CONTROLLERS = 4;

        /// <summary>
        /// One threshold with two uses: it zeroes small axis values in the stick getters and sets
        /// the trigger point for thumbstick direction buttons. The comparisons differ at the edge:
        /// with 0.5, an axis at exactly 0.5 is returned as 0.5 by getLeftStickX, but
        /// LeftThumbstickUp is not down because 0.5 &gt; 0.5 is false.
        /// </summary>
        private float _stickDeadzone;

        private KeyboardState _currKeyState = Keyboard.GetState();

        /// <summary>
        /// Both snapshot arrays are indexed through PlayerHelper.getIntForPlayerIndex. The previous
        /// array holds what the last-but-one updateState call saw, and isNewButtonDown compares
        /// against it.
        /// </summary>
        private GamePadState[] _currPadState;
        private KeyboardState _prevKeyState = Keyboard.GetState();
        private GamePadState[] _prevPadState;
        private Dictionary<Buttons, Keys>[] _keyMaps;

        /// <summary>
        /// Set by the first updateState and never cleared. Every read method throws until then.
        /// </summary>
        private bool _updated = false;

        private PlayerIndex _mainPlayer = PlayerIndex.One;
        /// <summary>
        /// Changed only by isNewButtonDown(Buttons), the form without a player argument.
        /// </summary>
        private PlayerIndex _lastButtonPressPlayer = PlayerIndex.One;

        /// <summary>
        /// Set only by checkInitialization. The read methods check _updated, not this flag.
        /// </summary>
        private bool _initialized;

        public InputProcessor()
        {
 
            // One slot per PlayerIndex. The _keyMaps entries start as null.
            _currPadState = new GamePadState[4];
            _prevPadState = new GamePadState[4];
            _keyMaps = new Dictionary<Buttons, Keys>[4];
            _stickDeadzone = DEADZONE_DEFAULT;

        }

        public float Deadzone
        {
            get { return _stickDeadzone; }
            // The value is stored as given, with no clamp to DEADZONE_MAX.
            set{_stickDeadzone = value;}
        }

        public bool IsInitialized
        {
            get { return _initialized; }
        }

        public PlayerIndex MainPlayer
        {
            get { return _mainPlayer; }
        }

        public PlayerIndex LastButtonPressPlayer
        {
            get { return _lastButtonPressPlayer; }
        }
        /// <summary>
        /// Call this once per frame, before any reads. A second call in the same frame copies the
        /// fresh state into the previous array, so presses that began this frame stop being
        /// reported as new.
        /// </summary>
        public void updateState()
        {
    
            // Current states must move to the previous array before polling overwrites them, or
            // edge detection would compare a state with itself.
            _prevPadState[PlayerHelper.getIntForPlayerIndex(PlayerIndex.One)] = _currPadState[PlayerHelper.getIntForPlayerIndex(PlayerIndex.One)];
            _prevPadState[PlayerHelper.getIntForPlayerIndex(PlayerIndex.Two)] = _currPadState[PlayerHelper.getIntForPlayerIndex(PlayerIndex.Two)];
            _prevPadState[PlayerHelper.getIntForPlayerIndex(PlayerIndex.Three)] = _currPadState[PlayerHelper.getIntForPlayerIndex(PlayerIndex.Three)];
            _prevPadState[PlayerHelper.getIntForPlayerIndex(PlayerIndex.Four)] = _currPadState[PlayerHelper.getIntForPlayerIndex(PlayerIndex.Four)];

            _currPadState[PlayerHelper.getIntForPlayerIndex(PlayerIndex.One)] = GamePad.GetState(PlayerIndex.One);
            _currPadState[PlayerHelper.getIntForPlayerIndex(PlayerIndex.Two)] = GamePad.GetState(PlayerIndex.Two);
            _currPadState[PlayerHelper.getIntForPlayerIndex(PlayerIndex.Three)] = GamePad.GetState(PlayerIndex.Three);
            _currPadState[PlayerHelper.getIntForPlayerIndex(PlayerIndex.Four)] = GamePad.GetState(PlayerIndex.Four);
            _updated = true;
        }

        public void setDefaultKeymap(PlayerIndex index)
        {
        }

        private Dictionary<Buttons, Keys> getKeyMap(PlayerIndex index)
        {
            // Indexes with a plain cast rather than PlayerHelper.
            return _keyMaps[(int)index];
        }
        public bool isButtonDown(Buttons button)
        {
   
            // Short-circuits at the first player found holding the button and does not record
            // which player that was.
            return (
			isButtonDown(PlayerIndex.One, button) ||
			isButtonDown(PlayerIndex.Two, button) ||
			isButtonDown(PlayerIndex.Three, button) ||
			isButtonDown(PlayerIndex.Four, button));
        }

        public bool isButtonDown(PlayerIndex index, Buttons button)
        {

            if (!_updated)
            {
                throw new InvalidOperationException("Call updateState() before reading any inputs!");
            }

            // While the Guide overlay is visible, every player reads as having nothing pressed.
            if( Guide.IsVisible)
            {
                return false;
            }

            // Connection is checked with a live poll, but the button comes from the snapshot. A
            // pad unplugged since updateState therefore reads as not pressed.
            return ( GamePad.GetState(index).IsConnected && isButtonDownDZ(_currPadState[PlayerHelper.getIntForPlayerIndex(index)], button));
        }

        public bool isNewButtonDown(Buttons button)
        {
            // Players are tried in order One to Four, and the first match wins. If Two and Three
            // both press in the same frame, Two is recorded and returned, and Three's press is not
            // reported by this call.
            if (isNewButtonDown(PlayerIndex.One, button))
            {
                _lastButtonPressPlayer = PlayerIndex.One;
                return true;
            }
            else if (isNewButtonDown(PlayerIndex.Two, button))
            {
                _lastButtonPressPlayer = PlayerIndex.Two;
                return true;
            }
            else if (isNewButtonDown(PlayerIndex.Three, button))
            {
                _lastButtonPressPlayer = PlayerIndex.Three;
                return true;
            }
            else if (isNewButtonDown(PlayerIndex.Four, button))
            {
                _lastButtonPressPlayer = PlayerIndex.Four;
                return true;
            }

            return false;
        }

        public bool isNewButtonDown(PlayerIndex index, Buttons button)
        {
            if (!_updated)
            {
                throw new InvalidOperationException("Call updateState() before reading any inputs!");
            }

            if( Guide.IsVisible)
            {
                return false;
            }

            // A new press means down in this snapshot and not down in the previous one. For stick
            // directions that means crossing the deadzone: with 0.5, Left.Y going from 0.3 to 0.8
            // makes LeftThumbstickUp new for one frame.
            return (GamePad.GetState(index).IsConnected && isButtonDownDZ(_currPadState[PlayerHelper.getIntForPlayerIndex(index)], button) && !isButtonDownDZ(_prevPadState[PlayerHelper.getIntForPlayerIndex(index)], button));
        }

        public float getLeftStickX(PlayerIndex index)
        {
            if( !_updated)
            {
                throw new InvalidOperationException("Call updateState() before reading any inputs!");
            }

            float xVal;
            if( GamePad.GetState(index).IsConnected)
            {

            xVal = _currPadState[PlayerHelper.getIntForPlayerIndex(index)].ThumbSticks.Left.X;
            // Values below the deadzone become 0, and values at or above it pass through unscaled.
            // With 0.5, -0.4 gives 0 and -0.6 gives -0.6, so output jumps from 0 straight to about
            // ±0.5.
            return Math.Abs(xVal) < _stickDeadzone ? 0.0f : xVal;
            }

            return 0.0f;

      }

        public float getLeftStickY(PlayerIndex index)
        {
            if (!_updated)
            {
                throw new InvalidOperationException("Call updateState() before reading any inputs!");
            }

            float yVal;

            if( GamePad.GetState(index).IsConnected)
            {
                // Same rule as getLeftStickX, applied to the left stick's Y axis.
                yVal = _currPadState[PlayerHelper.getIntForPlayerIndex(index)].ThumbSticks.Left.Y;
                return Math.Abs(yVal) < _stickDeadzone ? 0.0f : yVal;
            }
          
            return 0.0f;

        }

        public float getRightStickX(PlayerIndex index)
        {
            if( !_updated)
            {
                throw new InvalidOperationException("Call updateState() before reading any inputs!");
            }

            float xVal;

            if (GamePad.GetState(index).IsConnected)
            {

                // Same rule as getLeftStickX, applied to the right stick's X axis.
                xVal = _currPadState[PlayerHelper.getIntForPlayerIndex(index)].ThumbSticks.Right.X;
                return Math.Abs(xVal) < _stickDeadzone ? 0.0f : xVal;
            }
            return 0.0f;
        }

        public float getRightStickY(PlayerIndex index)
        {
            if (!_updated)
            {
                throw new InvalidOperationException("Call updateState() before reading any inputs!");
            }

            float yVal;
            if (GamePad.GetState(index).IsConnected)
            {
                // Same rule as getLeftStickX, applied to the right stick's Y axis.
                yVal = _currPadState[PlayerHelper.getIntForPlayerIndex(index)].ThumbSticks.Right.Y;
                return Math.Abs(yVal) < _stickDeadzone ? 0.0f : yVal;
            }
            return 0.0f;
        }

        public Vector2 getLeftStick(PlayerIndex index)
        {
            if (!_updated)
            {
                throw new InvalidOperationException("Call updateState() before reading any inputs!");
            }

            // Reads the live GamePad state rather than the snapshot and applies no deadzone from
            // this class. The vector can therefore differ from getLeftStickX/Y in the same frame.
            if (GamePad.GetState(index).IsConnected)
            {
                return GamePad.GetState(index).ThumbSticks.Left;
            }
            return Vector2.Zero;
        }

        public Vector2 getRightStick(PlayerIndex index)
        {
            if (!_updated)
            {
                throw new InvalidOperationException("Call updateState() before reading any inputs!");
            }

            // Like getLeftStick, this returns the live, unfiltered right-stick vector.
            if (GamePad.GetState(index).IsConnected)
            {
                return GamePad.GetState(index).ThumbSticks.Right;
            }
            return Vector2.Zero;
        }

        //Thumbstick direction buttons are evaluated against this processor's own deadzone
        //instead of the one GamePad.IsButtonDown uses.
        public bool isButtonDownDZ(GamePadState state, Buttons button )
        {

            // Positive Y counts as up, and each direction is a strict comparison against the
            // signed deadzone.
            if (button == Buttons.LeftThumbstickUp)
            {
                return state.ThumbSticks.Left.Y > _stickDeadzone;
            }
            if (button == Buttons.LeftThumbstickDown)
            {
                return state.ThumbSticks.Left.Y < -_stickDeadzone;
            }
            if (button == Buttons.LeftThumbstickLeft)
            {
                return state.ThumbSticks.Left.X < -_stickDeadzone;
            }
            if (button == Buttons.LeftThumbstickRight)
            {
                return state.ThumbSticks.Left.X > _stickDeadzone;
            }
            if (button == Buttons.RightThumbstickUp)
            {
                return state.ThumbSticks.Right.Y > _stickDeadzone;
            }
            if (button == Buttons.RightThumbstickDown)
            {
                return state.ThumbSticks.Right.Y < -_stickDeadzone;
            }
            if (button == Buttons.RightThumbstickLeft)
            {
                return state.ThumbSticks.Right.X < -_stickDeadzone;
            }
            if (button == Buttons.RightThumbstickRight)
            {
                return state.ThumbSticks.Right.X > _stickDeadzone;
            }

            // Every non-stick button is answered by GamePadState.IsButtonDown unchanged.
            return state.IsButtonDown(button);

        }

        /// <summary>
        /// Polls GamePad directly, so it works before updateState. It tests held buttons, not new
        /// presses, so an A or Start already held counts.
        /// </summary>
        public bool checkInitialization()
        {
            // Once set, later calls return false, so true is returned at most once.
            if (!_initialized)
            {
                // The first controller that presses A or Start becomes the main player
                for (int i = 0; i < 4; i++)
                {
                    // Loop values 0 to 3 cast to PlayerIndex One to Four.
                    PlayerIndex playerIndex = (PlayerIndex)i;
                    GamePadState state = GamePad.GetState(playerIndex);
                    // Tests held buttons on the live state, so the lowest-indexed pad holding A or
                    // Start wins.
                    if( state.IsButtonDown(Buttons.A) || GamePad.GetState(playerIndex).IsButtonDown(Buttons.Start))
                    {
                        _mainPlayer = playerIndex;
                        _initialized = true;
                        return true;
                    }
                }
            }
            return false;
        }

    }
}
