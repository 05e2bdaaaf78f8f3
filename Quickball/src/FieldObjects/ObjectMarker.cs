/*
 * Draws a flat, textured square on the local ground plane. initGeometry builds four corners at
 * ±size on X and Z with an upward normal and two triangles, and initShader sets up a lit
 * BasicEffect with the chosen texture. The texture comes from the game's sprites for ARROWS,
 * CIRCLE and GOAL_CREASE, or is passed in directly. Draw refreshes the transformation, combines
 * _ori with it as the world matrix, and uses the game camera's view and projection. The update
 * methods change the effect's colours and alpha after creation.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BEPUphysics;

namespace Quickball.FieldObjects
{
    public class ObjectMarker : SceneObjectBase
    {
        /// <summary>
        /// Default half-width; a marker spans twice its size, so 36 units here.
        /// </summary>
        private const float MARKER_SIZE = 18.0f;
        private VertexPositionNormalTexture[] _vertexArray;
        private VertexBuffer _vertexBuffer;
        private IndexBuffer _courtIndexBuffer;
        private BasicEffect _shaderEffect;
        private Texture2D _markerTexture;
        private float _size;
        /// <summary>
        /// When true, initGeometry swaps two texture coordinates so the image is mirrored across
        /// the diagonal from the first to the third corner.
        /// </summary>
        private bool _reverse;

        public ObjectMarker(QuickballGame game, MarkerType type)
            : base(game)
        {
            initialize(game, type, MARKER_SIZE);
        }

        public ObjectMarker(QuickballGame game, MarkerType type, float size)
            : base(game)
        {
            initialize(game, type, size);
        }

        public ObjectMarker(QuickballGame game, Texture2D texture, float size)
            : base(game)
        {
            // Set before initialize; MarkerType.TEXTURE falls to the switch's default case, so
            // this texture is kept.
            _markerTexture = texture;
            initialize(game, MarkerType.TEXTURE, size);
        }

        public ObjectMarker(QuickballGame game, Texture2D texture, float size, bool reverse)
            : base(game)
        {
            // _reverse must be set before initialize, since initGeometry reads it.
            _markerTexture = texture;
            _reverse = reverse;
            initialize(game, MarkerType.TEXTURE, size);
        }

        private void initialize(QuickballGame game, MarkerType type, float size)
        {
            _game = game;

            switch (type)
            {
                case MarkerType.ARROWS:
                    _markerTexture = _game.GameInstance.Sprites.MarkerArrows;
                    break;
                case MarkerType.CIRCLE:
                    _markerTexture = _game.GameInstance.Sprites.MarkerCircle;
                    break;
                case MarkerType.GOAL_CREASE:
                    _markerTexture = _game.GameInstance.Sprites.GoalCrease;
                    break;
                default:
                    break;
            }

            // _size is stored before initGeometry, which builds the corners from it, and the
            // texture is chosen before initShader, which hands it to the effect.
            _size = size;
            initGeometry();
            initShader();
        }

        private void initShader()
        {
            _shaderEffect = new BasicEffect(_game.GraphicsDevice);
            _shaderEffect.Alpha = 1.0f;
            _shaderEffect.DiffuseColor = new Vector3(1f, 1f, 1f);
            _shaderEffect.SpecularColor = new Vector3(0.75f, 0.75f, 0.75f);
            _shaderEffect.SpecularPower = 500;
            _shaderEffect.AmbientLightColor = new Vector3(0.75f, 0.75f, 0.75f);
            _shaderEffect.LightingEnabled = true;
            _shaderEffect.Texture = _markerTexture;
            _shaderEffect.TextureEnabled = true;
        }

        private void initGeometry()
        {
            _vertexBuffer = new VertexBuffer(_game.GraphicsDevice, typeof(VertexPositionNormalTexture), 4, BufferUsage.WriteOnly);
            _vertexArray = new VertexPositionNormalTexture[4];

            // Walks the corners from (-s, 0, -s) to (-s, 0, s), (s, 0, s) and (s, 0, -s); with
            // size 18 that is a 36-unit square centred on the origin.
            Vector3 v = new Vector3(-_size, 0, -_size);
            Vector3 v1 = v;
            v.Z += 2.0f * _size;
            Vector3 v2 = v;
            v.X += 2.0f * _size;
            Vector3 v3 = v;
            v.Z -= 2.0f * _size;
            Vector3 v4 = v;

            Vector3 normal = Vector3.Up;
            Vector2 uv1 = new Vector2(1, 1);
            Vector2 uv2 = new Vector2(1, 0);
            Vector2 uv3 = new Vector2(0, 0);
            Vector2 uv4 = new Vector2(0, 1);

            // Swapping the UVs of the second and fourth corners transposes the image, while the
            // first and third corners keep theirs.
            if (_reverse) {
                uv2 = new Vector2(0, 1);
                uv4 = new Vector2(1, 0);
            }

            _vertexArray[0] = new VertexPositionNormalTexture(v1, normal, uv1);
            _vertexArray[1] = new VertexPositionNormalTexture(v2, normal, uv2);
            _vertexArray[2] = new VertexPositionNormalTexture(v3, normal, uv3);
            _vertexArray[3] = new VertexPositionNormalTexture(v4, normal, uv4);

            _vertexBuffer.SetData<VertexPositionNormalTexture>(_vertexArray);

            // Two triangles, 0-2-1 and 0-3-2, share the diagonal from corner 0 to corner 2.
            int[] courtIndexArray = new int[6];
            courtIndexArray[0] = 0;
            courtIndexArray[1] = 2;
            courtIndexArray[2] = 1;
            courtIndexArray[3] = 0;
            courtIndexArray[4] = 3;
            courtIndexArray[5] = 2;

            _courtIndexBuffer = new IndexBuffer(_game.GraphicsDevice, IndexElementSize.ThirtyTwoBits, 6 * sizeof(int), BufferUsage.None);
            _courtIndexBuffer.SetData<int>(courtIndexArray);
        }

        public override void ApplyEffects(BasicEffect effect)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            // The camera comes from the game instance, so nothing is drawn without one.
            if (_game.GameInstance == null) return;

            //simply apply the effects
            GraphicsDevice gfx = _game.GraphicsDevice;
            Quickball.CameraObjects.QBCamera camera = _game.GameInstance.Camera;

            updateTransformation();
            // _ori is multiplied before _transformation, so under XNA's row-vector convention it
            // is applied first.
            _shaderEffect.World = _ori * _transformation;
            _shaderEffect.View = camera.View;
            _shaderEffect.Projection = camera.Projection;

            RasterizerState originalState = gfx.RasterizerState;

            foreach (EffectPass pass in _shaderEffect.CurrentTechnique.Passes)
            {
                pass.Apply();

                gfx.Indices = _courtIndexBuffer;
                gfx.SetVertexBuffer(_vertexBuffer);
                gfx.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 6, 0, 2);
            }
        }

        /// <summary>
        /// Sets diffuse and emissive colour together, so the colour shows even where lighting is
        /// dim.
        /// </summary>
        public void updateColor(Vector3 color)
        {
            _shaderEffect.DiffuseColor = color;
            _shaderEffect.EmissiveColor = color;
        }

        /// <summary>
        /// Clears the emissive term to black, so the colour is shaded only by the effect's
        /// lighting.
        /// </summary>
        public void updateDiffuseColor(Vector3 color)
        {
            _shaderEffect.DiffuseColor = color;
            _shaderEffect.EmissiveColor = Color.Black.ToVector3();
        }

        public void updateAlpha(float alpha)
        {
            _shaderEffect.Alpha = alpha;
        }

        /// <summary>
        /// Maps controller indexes One to Four to red, blue, yellow and green; any other index gets
        /// white.
        /// </summary>
        public static Vector3 getColorForIndex(PlayerIndex index)
        {
            switch (index)
            {
                case PlayerIndex.One:
                    return new Vector3(0.8f, 0, 0);
                case PlayerIndex.Two:
                    return new Vector3(0, 0, 0.7f);
                case PlayerIndex.Three:
                    return new Vector3(0.8f, 0.8f, 0);
                case PlayerIndex.Four:
                    return new Vector3(0, 0.7f, 0);
                default:
                    return new Vector3(1, 1, 1);
            }
        }
    }
}
