using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quickball
{
    /// <summary>
    /// Base for field objects drawn with a model. Subclasses supply ApplyEffects to set per-object
    /// effect properties before lighting is enabled.
    /// </summary>
    public abstract class SceneObjectBase : DrawableGameComponent
    {
        /// <summary>
        /// Reference to game
        /// </summary>
        protected QuickballGame _game;

        /// <summary>
        /// The model that we will use to visually draw this object
        /// </summary>
        protected Model _model;

        /// <summary>
        /// Physics Variables
        /// </summary>
        protected Vector3 _pos;
        protected Vector3 _vel;
        protected Matrix _ori;
        protected Matrix _transformation;
        protected Vector3 _scale;

        /// <summary>
        /// the bone transforms that apply to this object
        /// </summary>
        protected Matrix[] _boneTransforms;
        private static VertexDeclaration _vertexDeclaration;

        private static Random _random = new Random();

        /// <summary>
        /// Workspace variables, used so we don't create new vectors
        /// every time we want to do computation
        /// </summary>
        protected Vector3 _workspace1;
        protected Vector3 _workspace2;

        /// <summary>
        /// Constructor
        /// </summary>
        /// This constructor is used when we want to specify a different rigid body initial orientation/position (i.e., terrain). 
        public SceneObjectBase(Game game, Model model)
            : base(game)
        {
            // The cast throws InvalidCastException if the game passed in is not a QuickballGame.
            _game = (QuickballGame)game;
            _model = model;

            // Bone transforms are sized from the model, so a null model throws here. Use the
            // game-only constructor for objects without a model.
            _boneTransforms = new Matrix[_model.Bones.Count];
            _model.CopyAbsoluteBoneTransformsTo(_boneTransforms);
            _scale = Vector3.One;
            _pos = Vector3.Zero;
            _vel = Vector3.Zero;
            _ori = Matrix.Identity;
            _transformation = Matrix.Identity;

            _workspace1 = Vector3.Zero;
            _workspace2 = Vector3.Zero;

            // This static is overwritten by every instance built through this constructor.
            _vertexDeclaration = VertexPositionColor.VertexDeclaration;
        }

        public SceneObjectBase(Game game)
            : base(game)
        {
            _game = (QuickballGame)game;

            // _model is always null at this point because nothing has assigned it yet, so
            // _boneTransforms stays null. A subclass that sets _model later must allocate
            // _boneTransforms itself before Draw runs.
            if(_model != null)
            {
                _boneTransforms = new Matrix[_model.Bones.Count];
                _model.CopyAbsoluteBoneTransformsTo(_boneTransforms);
            }
            _scale = Vector3.One;
            _pos = Vector3.Zero;
            _vel = Vector3.Zero;
            _ori = Matrix.Identity;
            _transformation = Matrix.Identity;

            _workspace1 = Vector3.Zero;
            _workspace2 = Vector3.Zero;
        }

        /// <summary>
        /// Draws object with the game's Camera
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            _game.RestoreRenderState();

            // we restore the render state before every draw
            // this prevents state confusion when we rely on our effects to define our render state
            if (_model != null)
            {
                // Bone transforms are recopied every frame, so changes to the model's bones show
                // up in the draw.
                _model.CopyAbsoluteBoneTransformsTo(_boneTransforms);

                CameraObjects.QBCamera camera = _game.Camera;

                // The position and scale fields must be pushed into _transformation before the
                // world matrix is built below.
                updateTransformation();

                foreach (ModelMesh mesh in _model.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        // Order matters: bone transform first, then the object's orientation, then
                        // scale and translation.
                        effect.World = _boneTransforms[mesh.ParentBone.Index] * _ori * _transformation;
                        effect.View = camera.View;
                        effect.Projection = camera.Projection;

                        ApplyEffects(effect);

                        // set lighting properties
                        effect.EnableDefaultLighting();
                        effect.PreferPerPixelLighting = true;
                    }
                    mesh.Draw();
                }
            }

            base.Draw(gameTime);
        }

        /// <summary>
        /// Defines the Transformation matrix from the current scale position and velocity
        /// </summary>
        protected void updateTransformation()
        {
            _transformation.M41 = _pos.X;
            _transformation.M42 = _pos.Y;
            _transformation.M43 = _pos.Z;

            _transformation.M11 = _scale.X;
            _transformation.M22 = _scale.Y;
            _transformation.M33 = _scale.Z; 
        }

        /// <summary>
        /// Apply current VB effect to object
        /// </summary>
        /// <param name="effect">Effect to apply</param>
        public abstract void ApplyEffects(BasicEffect effect);

        // getters and setters
        public QuickballGame GameRef
        {
            get { return this._game; }
        }

        public Vector3 Position
        {
            get { return _pos; }
            set { _pos = value; }
        }

        public Vector3 Velocity
        {
            get { return _vel; }
            set { _vel = value; }
        }

        public Matrix Orientation
        {
            get { return _ori; }
            set { _ori = value; }
        }

        public Vector3 Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }
    }
}
