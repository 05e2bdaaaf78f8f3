using Microsoft.Xna.Framework;
using PlatformUtil;
namespace PlatformUtil
{
    /// <summary>
    /// A perspective camera component. The projection is rebuilt at once whenever field of view,
    /// aspect ratio, near or far changes. The view is rebuilt only in Update, and only while the
    /// camera is Enabled.
    /// </summary>
    public class BaseCamera : GameComponent
    {
        // The position of the camera in 3D space.
        private Vector3 _position = new Vector3(0, 0, 10);

        // Vector containing camera's angles.
        private Vector2 _angles = Vector2.Zero;

        // Field of view of the camera lens in radians.
        private float _fieldOfView = MathHelper.PiOver4;

        private Matrix _view;
        private Matrix _projection;
        private Matrix _cameraRotation;
        private int _widthOver2, _heightOver2;
        private float _aspectRatio;

        // Nearest distance from the camera to object within its view.
        private float _nearPlaneDistance;

        ///Farthest distance from the camera to object within its view.
        private float _farPlaneDistance;

        public BaseCamera(XboxGame game,
            float nearPlaneDistance, float farPlaneDistance)
            : base(game)
        {
            // Setup the camera's aspect ratio and initial view and projection matrices.
            _widthOver2 = game.Window.ClientBounds.Width / 2;
            _heightOver2 = game.Window.ClientBounds.Height / 2;
            // The aspect ratio is taken from the window once, here. Later window size changes take
            // effect only if AspectRatio is assigned.
            _aspectRatio = game.Window.ClientBounds.Width / (float)game.Window.ClientBounds.Height;
            _cameraRotation = Matrix.Identity;
            _nearPlaneDistance = nearPlaneDistance;
            _farPlaneDistance = farPlaneDistance;
            UpdateProjection();
        }

        /// <summary>
        /// Gets the view matrix of the camera.
        /// </summary>
        public Matrix View
        {
            get { return _view; }
        }

        /// <summary>
        /// Gets or Sets the projection matrix of the camera.
        /// </summary>
        public Matrix Projection
        {
            get { return _projection; }
            // A projection assigned here is replaced the next time FieldOfView, AspectRatio,
            // NearPlaneDistance or FarPlaneDistance is set.
            set { _projection = value; }
        }

        /// <summary>
        /// Gets the combined View*Projection matrix of the camera.
        /// </summary>
        public Matrix ViewProjection
        {
            // XNA uses row vectors, so View comes first and Projection second.
            get { return _view * _projection; }
        }

        /// <summary>
        /// Gets or Sets the position of the camera.
        /// </summary>
        public Vector3 Position
        {
            get { return _position; }
            // Changing Position or Orientation does not touch View until the next Update runs.
            set { _position = value; }
        }

        /// <summary>
        /// Gets or Sets the orientation matrix of the camera based on its yaw, pitch and roll.
        /// </summary>
        public Matrix Orientation
        {
            get { return _cameraRotation; }
            set { _cameraRotation = value; }
        }

        /// <summary>
        /// Gets or sets the field of view of the camera.
        /// </summary>
        public float FieldOfView
        {
            get { return _fieldOfView; }
            set
            {
                _fieldOfView = value;
                UpdateProjection();
            }
        }

        /// <summary>
        /// Gets or sets the aspect ratio of the camera.
        /// </summary>
        public float AspectRatio
        {
            get { return _aspectRatio; }
            set
            {
                _aspectRatio = value;
                UpdateProjection();
            }
        }

        /// <summary>
        /// Gets or Sets the near plane distance of the camera.
        /// </summary>
        public float NearPlaneDistance
        {
            get { return _nearPlaneDistance; }
            set
            {
                _nearPlaneDistance = value;
                UpdateProjection();
            }
        }

        /// <summary>
        /// Gets or Sets the far plane distance of the camera.
        /// </summary>
        public float FarPlaneDistance
        {
            get { return _farPlaneDistance; }
            set
            {
                _farPlaneDistance = value;
                UpdateProjection();
            }
        }

        /// <summary>
        /// Updates the view matrix while the camera is enabled.
        /// </summary>

        public override void Update(GameTime gameTime)
        {
            // base.Update is skipped as well while the camera is disabled.
            if (this.Enabled)
            {
                UpdateView();

                base.Update(gameTime);
            }
        }

        /// <summary>
        /// Creates a new Perspective Projection Matrix based on the
        /// current field of view, aspect ratio, and near and far clipping planes.
        /// </summary>
        private void UpdateProjection()
        {
            // CreatePerspectiveFieldOfView throws if the field of view is not between 0 and π. It
            // also throws if near or far is not positive, or if near is not less than far.
            _projection = Matrix.CreatePerspectiveFieldOfView(
                _fieldOfView, _aspectRatio, _nearPlaneDistance, _farPlaneDistance);
        }

        /// <summary>
        /// Creates a new View Matrix based on the current position and orientation.
        /// </summary>
        private void UpdateView()
        {
            // Vector3.Forward is -Z. With identity orientation and the default position (0,0,10),
            // the camera looks toward the origin.
            Vector3 at = _position + Vector3.Transform(Vector3.Forward, _cameraRotation);
            // Up is rotated along with the orientation, so roll tilts the view.
            Vector3 up = Vector3.Transform(Vector3.Up, _cameraRotation);
            _view = Matrix.CreateLookAt(_position, at, up);
        }

        #region position set/gets

        public void setPosition(Vector3 pos)
        {
            this._position = pos;
        }
        public void setPositionX(float x)
        {
            this._position.X = x;
        }
        public void setPositionY(float y)
        {
            this._position.Y = y;
        }
        public void setPositionZ(float z)
        {
            this._position.Z = z;
        }
        #endregion
        #region position getters
        public Vector3 getPosition()
        {
            return this._position;
        }

        #endregion
    }
}
