using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Quickball.GameObjects;

namespace Quickball.CameraObjects
{
    // Simple chase camera implementation which allows rotation. Camera
    // must be explicitly updated via Update(gameTime).
    public class ChaseCamera : QBCamera
    {
        // degrees of freedom relatively locked to the target
        private const float DEFAULT_DISTANCE_FROM_TARGET = 150f;
        private const float DEFAULT_HEIGHT = 40f;
        static readonly Vector3 PLAYER_CHEST_OFFSET = new Vector3(0, 40, 0);

        // move intervals
        private const float DIRECTION_MOVE_INTERVAL = (float)Math.PI / 96;
        private const float DISTANCE_MOVE_INTERVAL = 2;
        private const float HEIGHT_MOVE_INTERVAL = 2;

        // variables
        private FieldObjects.PlayerObjects.Player _target;
        private Vector3 _offset;
        private float _direction;
        private float _distance;
        private float _height;

        /// <summary>
        /// The chase values start at a distance of 150 and a height of 40, looking from +X, since a
        /// direction of 0 puts the cosine component on X.
        /// </summary>
        public ChaseCamera(Game game, GameInstance gameInstance) : base(game, gameInstance)
        {
            _distance = DEFAULT_DISTANCE_FROM_TARGET;
            _direction = 0;
            _height = DEFAULT_HEIGHT;
        }

        public FieldObjects.PlayerObjects.Player TargetPlayer
        {
            get { return _target; }
            set { _target = value; }
        }

        public Vector3 Offset
        {
            get { return _offset; }
        }

        public float DistanceFromTarget
        {
            get { return _distance; }
            set { _distance = value; }
        }

        public float AngleFromTarget
        {
            get { return _direction; }
            set { _direction = value; }
        }

        public float HeightFromTarget
        {
            get { return _height; }
            set { _height = value; }
        }
       
        // Updates the camera every frame.
        public override void Update(GameTime gameTime)
        {
            updateOffset();

            // TargetPlayer must be set before the first update, or dereferencing _target throws.
            setPosition(_target.Position + _offset);

            // call update View to setup visibility, etc.
            UpdateView();

            // base.Update would normally move the camera and then rebuild the view from its
            // angles, replacing the chase position and view set just above. That happens whenever
            // this component is enabled.
            base.Update(gameTime);
        }

        // update the offset of the camera
        protected void updateOffset()
        {
            // The direction orbits in the XZ plane at radius _distance, with the negated sine
            // giving a counter-clockwise angle seen from above.
            _offset = new Vector3(
                (float)Math.Cos(_direction) * _distance,
                _height,
                -(float)Math.Sin(_direction) * _distance);
        }

        // Override base class method to look at the target player's chest
        protected override void UpdateView()
        {
            // The camera looks at a point 40 units above the player's origin rather than at the
            // feet.
            _view = Matrix.CreateLookAt(_position, _target.Position + PLAYER_CHEST_OFFSET, Vector3.Up);
        }

    }
}
