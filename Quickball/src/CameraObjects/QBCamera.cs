/*
 * Moves a follow camera that tracks the ball and builds the view and projection matrices used to
 * draw the scene. On each enabled Update, moveCamera picks a goal point: the ball, or the
 * out-of-bounds point during a stoppage, pushed back by a trailing distance and clamped to field
 * bounds. It then steps the position toward that goal, and UpdateView rebuilds the view from the
 * position and the pitch and yaw angles. Every tuning value comes from a switch on the camera
 * style read from settings at construction, and a style outside the three handled ones throws
 * InvalidOperationException when the camera moves. The projection is rebuilt whenever the field of
 * view, aspect ratio or a clip plane changes.
 */
using Microsoft.Xna.Framework; // for dealing with vectors and graphics stuff (with lower level control)
using Microsoft.Xna.Framework.Input; // for dealing with standard input (mouse, keyboard
using System;
using Quickball.GameObjects;
using Quickball.FieldObjects;

namespace Quickball.CameraObjects
{
    public class QBCamera : GameComponent
    {
        // simple logarithmic acceleration
        private const float CAMERA_MOVE_SPEED = 5f;
        private const float CAMERA_ACCELERATION = 0.10f;

        // buffer zone within the field
        private const float CAMERA_BUFFER_ZONE = 30f;

        /// <summary>
        /// Rebuilt by UpdateView on each enabled Update, so it reflects the position and angles of
        /// the latest move.
        /// </summary>
        protected Matrix _view;
        /// <summary>
        /// Rebuilt by UpdateProjection from the four lens fields, or replaced directly through the
        /// Projection setter.
        /// </summary>
        protected Matrix _projection;

        /// <summary>
        /// Starting point the camera walks away from on its first updates, since moveCamera moves
        /// only a fixed step per call.
        /// </summary>
        protected Vector3 _position = new Vector3(0,0,10);
        /// <summary>
        /// X is the pitch fed to CreateRotationX and Y the yaw fed to CreateRotationY, both in
        /// radians; moveCamera overwrites X on every unpaused update but leaves Y alone.
        /// </summary>
        protected Vector2 _angles = Vector2.Zero;

        protected float _fieldOfView = MathHelper.PiOver4;
        protected float _nearPlaneDistance = 1.0f;
        protected float _farPlaneDistance = 2500.0f;

        /// <summary>
        /// Half the window size, used to put the mouse in the window's center.
        /// </summary>
        protected int _widthOver2;
        protected int _heightOver2;
        protected float _aspectRatio;

        protected CameraStyle _camStyle;
        protected float _speed;

        protected GameInstance _gameInstance;

        protected MouseState prevMouseState = new MouseState();

        public QBCamera(Game game, GameInstance gameInstance) : base(game)
        {
            _gameInstance = gameInstance;
            // The stored integer setting is cast straight to the enum with no check here; a value
            // outside the three handled styles only fails later, in the style switches.
            _camStyle = (CameraStyle)(QuickballGame.getInstance().Settings.getIntSetting(GameResources.GS_CameraStyle));
            _widthOver2 = game.Window.ClientBounds.Width / 2;
            _heightOver2 = game.Window.ClientBounds.Height / 2;
            // Both sides are cast to float so the ratio is not truncated by integer division, e.g.
            // 1280 by 720 gives about 1.78 instead of 1; the window size is read only once, here.
            _aspectRatio = (float)game.Window.ClientBounds.Width / (float)game.Window.ClientBounds.Height;
            // Must run after the aspect ratio is set, because UpdateProjection reads it.
            UpdateProjection();
            Mouse.SetPosition(_widthOver2, _heightOver2);
        }

        // Getters and Setters
        public CameraStyle Style
        {
            get { return _camStyle; }
            set { _camStyle = value; }
        }

        public Matrix View
        {
            get { return _view; }
        }

        public Matrix Projection
        {
            get { return _projection; }
            // A matrix set here is replaced as soon as any of the four lens properties below is
            // changed, since each of their setters calls UpdateProjection.
            set { _projection = value; }
        }

        public Matrix ViewProjection
        {
            // Computed on each read with view first, matching XNA's row-vector convention where
            // world, view and projection multiply left to right.
            get { return _view * _projection; }
        }

        public Vector3 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public Vector2 Angles
        {
            get { return _angles; }
            set { _angles = value; }
        }

        public float FieldOfView
        {
            get { return _fieldOfView; }
            set
            {
                _fieldOfView = value;
                UpdateProjection();
            }
        }

        public float AspectRatio
        {
            get { return _aspectRatio; }
            set
            {
                _aspectRatio = value;
                UpdateProjection();
            }
        }

        public float NearPlaneDistance
        {
            get { return _nearPlaneDistance; }
            set
            {
                _nearPlaneDistance = value;
                UpdateProjection();
            }
        }

        public float FarPlaneDistance
        {
            get { return _farPlaneDistance; }
            set
            {
                _farPlaneDistance = value;
                UpdateProjection();
            }
        }

        // allay test compatabilities
        public Vector3 Target
        {
            get
            {
                // Uses the same pitch-then-yaw rotation as UpdateView, so the point returned is
                // one unit straight ahead of what the view shows.
                Matrix rotation =   Matrix.CreateRotationX(_angles.X)*
                                    Matrix.CreateRotationY(_angles.Y);
                return _position + Vector3.Transform(Vector3.Forward, rotation);
            }
            set
            {
                // Builds an orthonormal frame from the direction toward the new target, with right
                // taken as forward cross world up.
                Vector3 forward = Vector3.Normalize(value - _position);
                Vector3 right = Vector3.Normalize(Vector3.Cross(forward, Vector3.Up));
                Vector3 up = Vector3.Normalize(Vector3.Cross(right, forward));

                Matrix rot = Matrix.Identity; 
                rot.Forward = forward; rot.Right = right; rot.Up = up;

                // Setting rot.Forward stores the negated direction in M31 to M33, so M32 is minus
                // forward.Y and the pitch becomes asin of forward.Y; positive pitch looks up, as
                // in the getter.
                _angles.X = -(float)Math.Asin(rot.M32);
                // M13 is right.Z, which for forward cross up equals forward.X over the length of
                // forward's horizontal part, so the yaw is minus asin of that share.
                _angles.Y = -(float)Math.Asin(rot.M13);
            }
        }
        public override void Update(GameTime gameTime)
        {
            if (Enabled)
            {
                // Moving first lets UpdateView use this update's position and pitch, so the view
                // does not lag a frame behind.
                moveCamera();
                UpdateView();
                base.Update(gameTime); // unnecessary
            }
        }   

        /// <summary>
        /// Pitch in radians for each style; negative values tilt the view down toward the field,
        /// overhead being steepest.
        /// </summary>
        protected float getCameraAngle()
        {
            switch(_camStyle)
            {
                case CameraStyle.ISOMETRIC:
                    return -0.80f;
                case CameraStyle.OVERHEAD:
                    return -1.10f;
                case CameraStyle.LOW:
                    return -0.5f;
                default:
                    throw new InvalidOperationException("Invalid Camera Style!");
            }
        }

        protected float getCameraHeight()
        {
            float varianceFactor = 0;
            Ball ball = _gameInstance.Ball;
            // Above a ball height of 80 the camera rises one unit per unit of ball height, e.g. an
            // isometric camera with the ball at Y 100 sits at 340 plus 20, giving 360.
            if(ball.Position.Y > 80)
            {
                varianceFactor = ball.Position.Y - 80;
            }
            switch(_camStyle)
            {
                case CameraStyle.ISOMETRIC:
                    return 340f + varianceFactor;
                case CameraStyle.OVERHEAD:
                    return 420f + varianceFactor;
                case CameraStyle.LOW:
                    return 280f + varianceFactor;
                default:
                    throw new InvalidOperationException("Invalid Camera Style!");
            }
        }

        /// <summary>
        /// Half-width of the band the camera's X is clamped to: 0 in play for every style, which
        /// holds the camera on the field's centerline, and 80 during a stoppage.
        /// </summary>
        protected float getLateralBoundary()
        {
            float variance = 0f;
            if (_gameInstance.State == GameState.STOPPAGE)
            {
                variance = 80f;
            }
            switch(_camStyle)
            {
                case CameraStyle.ISOMETRIC:
                    return variance;
                case CameraStyle.OVERHEAD:
                    return variance;
                case CameraStyle.LOW:
                    return variance;
                default:
                    throw new InvalidOperationException("Invalid Camera Style!");
            }
        }

        /// <summary>
        /// Smallest Z the camera may take; only the overhead style widens it during a stoppage.
        /// </summary>
        protected float getNorthBoundary()
        {
            switch(_camStyle)
            {
                case CameraStyle.ISOMETRIC:
                    return 90;
                case CameraStyle.OVERHEAD:
                    return _gameInstance.State == GameState.STOPPAGE ? -120 : -50;
                case CameraStyle.LOW:
                    return 200;
                default:
                    throw new InvalidOperationException("Invalid Camera Style!");
            }
        }

        /// <summary>
        /// Largest Z the camera may take in normal play; moveCamera lifts it during surge lineup
        /// and intermission.
        /// </summary>
        protected float getSouthBoundary()
        {
            switch (_camStyle)
            {
                case CameraStyle.ISOMETRIC:
                    return 740;
                case CameraStyle.OVERHEAD:
                    return _gameInstance.State == GameState.STOPPAGE ? 620 : 550;
                case CameraStyle.LOW:
                    return 800;
                default:
                    throw new InvalidOperationException("Invalid Camera Style!");
            }
        }

        protected float getTrailBallTeamVariance()
        {
            switch (_camStyle)
            {
                case CameraStyle.ISOMETRIC:
                    return 100f;
                case CameraStyle.OVERHEAD:
                    return 150f;
                case CameraStyle.LOW:
                    return 40f;
                default:
                    throw new InvalidOperationException("Invalid Camera Style!");
            }
        }

        /// <summary>
        /// Distance added to the ball's Z so the camera sits behind the play, e.g. isometric 300,
        /// plus the team variance of 100, giving 400, when the last touch came from the team on the
        /// north side.
        /// </summary>
        protected float getTrailBallDistance()
        {
            float distance = 0;
            switch(_camStyle)
            {
                case CameraStyle.ISOMETRIC:
                    distance = 300f;
                    break;
                case CameraStyle.OVERHEAD:
                    distance = 120f;
                    break;
                case CameraStyle.LOW:
                    distance = 400f;
                    break;
                default:
                    throw new InvalidOperationException("Invalid Camera Style!");
            }
            FieldObjects.PlayerObjects.Player lastTouch = _gameInstance.Ball.LastTouch;
            // With no last touch yet, the base distance is used unchanged.
            if(lastTouch != null && _gameInstance.isNorthSide(lastTouch.Team))
            {
                distance += getTrailBallTeamVariance();
            }

            return distance;
        }

        /// <summary>
        /// Extra trailing distance used only during surge lineup and intermission, added on top of
        /// getTrailBallDistance.
        /// </summary>
        protected float getSurgeTrailDistance()
        {

            float distance = 0;
            switch(_camStyle)
            {
                case CameraStyle.ISOMETRIC:
                    distance = 600f;
                    break;
                case CameraStyle.OVERHEAD:
                    distance = 520f;
                    break;
                case CameraStyle.LOW:
                    distance = 800f;
                    break;
                default:
                    throw new InvalidOperationException("Invalid Camera Style!");
            }

            return distance;
        }
        /// <summary>
        /// Multiplier on the camera height during surge lineup and intermission, e.g. overhead 420
        /// times 2.8 gives 1176.
        /// </summary>
        protected float getSurgeHeightFactor()
        {

            float factor = 0;
            switch (_camStyle)
            {
                case CameraStyle.ISOMETRIC:
                    factor = 2.2f;
                    break;
                case CameraStyle.OVERHEAD:
                    factor = 2.8f;
                    break;
                case CameraStyle.LOW:
                    factor = 2.2f;
                    break;
                default:
                    throw new InvalidOperationException("Invalid Camera Style!");
            }

            return factor;
        }
        protected void moveCamera()
        {
            // only if game isn't paused
            if (!_gameInstance.Paused)
            {
                // first check stoppage and adjust accordingly

                Ball ball = _gameInstance.Ball;
                Vector3 ballPos = ball.getActualBallPosition();
                if (_gameInstance.State == GameState.STOPPAGE)
                {
                    // During a stoppage the camera frames the spot where the ball went out instead
                    // of the ball itself.
                    ballPos = _gameInstance.OutOfBoundsPoint;
                }

                // clamp the position coordinates to the world
                float lateralBoundary = getLateralBoundary();
                // X keeps only the part of the ball's X inside the lateral band, e.g. 200 during a
                // stoppage becomes 80.
                float X = MathHelper.Clamp(ballPos.X, -lateralBoundary, lateralBoundary);
                float trailBy = getTrailBallDistance();
                float southBoundary = getSouthBoundary();
                if(_gameInstance.State == GameState.SURGE_LINEUP || _gameInstance.State == GameState.INTERMISSION)
                {
                    trailBy += getSurgeTrailDistance();
                    // A south limit of 9999 leaves Z clamped only from the north, so the extra
                    // surge distance is not cut off.
                    southBoundary = 9999;
                }
                // For example, an isometric camera with the ball at Z 100 and no team variance
                // goes to 400, inside the 90 to 740 range.
                float Z = MathHelper.Clamp(ballPos.Z + trailBy, getNorthBoundary(), southBoundary);
                float Y = getCameraHeight();
                if(_gameInstance.State == GameState.SURGE_LINEUP || _gameInstance.State == GameState.INTERMISSION)
                {
                    Y *= getSurgeHeightFactor();
                }

                if(_gameInstance.State == GameState.END_GAME && _gameInstance.isChampionshipGame())
                {
                    // A championship end game frames the field center as if the ball were at X 0
                    // and Z 0; Z skips the clamp, and Y keeps the height worked out above.
                    X = 0;
                    Z = trailBy;
                }

                // final position stuff
                Vector3 endPosition = new Vector3(X, Y, Z);
                // Within one step of the goal the camera snaps onto it, which also keeps Normalize
                // from seeing a zero vector.
                if (Vector3.Distance(endPosition, _position) < CAMERA_MOVE_SPEED)
                {
                    _position = endPosition;
                }
                else
                {
                    // Otherwise it moves a fixed 5 units along the direction to the goal, e.g. a
                    // gap of 12 closes as 5, 5, then a snap over the last 2; the step does not
                    // scale with elapsed time, so the speed per second follows the update rate.
                    Vector3 movement = endPosition - _position;
                    movement.Normalize();
                    movement *= CAMERA_MOVE_SPEED;
                    _position += movement;
                }
                // Pitch is reset from the style on every unpaused update, so a pitch set through
                // Angles or Target does not last past the next move.
                _angles.X = getCameraAngle();
            }

        }

        // private helper methods
        protected void UpdateProjection()
        {
            _projection = Matrix.CreatePerspectiveFieldOfView(_fieldOfView, _aspectRatio,
                                                            _nearPlaneDistance, _farPlaneDistance);
        }

        protected virtual void UpdateView()
        {
            // Pitch about X is applied before yaw about Y, and Forward and Up are both rotated, so
            // the view keeps no roll against the camera's own frame.
            Matrix rotation =   Matrix.CreateRotationX(_angles.X) *
                                Matrix.CreateRotationY(_angles.Y);

            Vector3 target = _position + Vector3.Transform(Vector3.Forward, rotation);
            Vector3 up = Vector3.Transform(Vector3.Up, rotation);

            _view = Matrix.CreateLookAt(_position, target, up);
        }

        // allay test compatabilities
        public void setPosition(Vector3 pos)
        {
            // Replaces the position outright; a later moveCamera still steps on from here toward
            // its goal.
            _position = pos;
        }

        public Vector3 getPosition()
        {
            return _position;
        }
    }
}
