/*
 * Puts the arena's boundary into the physics world and draws the arena model. The constructor
 * creates eight static boxes: four straight walls enclosing a 1100 by 1300 rectangle centered on
 * the origin, and four diagonal pieces across its corners. Each box is registered with the game's
 * physics. Draw points the model's effects at the current game instance's camera before handing
 * over to the base drawing, and ApplyEffects gives the walls a gray emissive tint.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BEPUphysics.Entities;

namespace Quickball.FieldObjects
{
    public class ArenaWall : SceneObjectBase
    {
        public const float WALL_THICKNESS = 10f;
        public const float DIAGONAL_WALL_LENGTH = 150f;
        public const float WALL_HEIGHT = 100f;

        public const float DIAG_X_CORD = 475f;
        public const float DIAG_Z_CORD = 575f;
        public const float DIAG_WALL_LENGTH = 280f;

        public ArenaWall(Game game, Model model)
            : base(game, model)
        {
            // With the position at the origin, the world matrix comes only from the bone
            // transforms and the orientation.
            _pos = Vector3.Zero;
            initPhysics();
        }

        private void initPhysics()
        {
            // create north wall
            Box northWall = new Box(new Vector3(0, 0, -650), 1100, WALL_HEIGHT, WALL_THICKNESS);
            // Each box is centered at its position, with width on X, height on Y and length on Z;
            // north and south sit at Z of minus and plus 650 and span X from minus 550 to 550.
            Box southWall = new Box(new Vector3(0, 0, 650), 1100, WALL_HEIGHT, WALL_THICKNESS);

            Box eastWall = new Box(new Vector3(550, 0, 0), WALL_THICKNESS, WALL_HEIGHT, 1300);            
            // East and west sit at X of minus and plus 550 and span Z from minus 650 to 650, so
            // the four straight walls meet at the corners.
            Box westWall = new Box(new Vector3(-550, 0, 0), WALL_THICKNESS, WALL_HEIGHT, 1300);

            // Diagonal Walls
            Box northEastWall = new Box(new Vector3(DIAG_X_CORD, 0, -575), DIAG_WALL_LENGTH, WALL_HEIGHT, WALL_THICKNESS);
            // A 45 degree turn about Y lays each 280-long box across its corner, centered 75 units
            // in from both side walls; the sign differs per corner so each box follows the line
            // joining that corner's two walls.
            northEastWall.OrientationMatrix = Matrix.CreateRotationY(-MathHelper.PiOver4);

            Box northWestWall = new Box(new Vector3(-475, 0, -575), DIAG_WALL_LENGTH, WALL_HEIGHT, WALL_THICKNESS);
            northWestWall.OrientationMatrix = Matrix.CreateRotationY(MathHelper.PiOver4);

            Box southEastWall = new Box(new Vector3(DIAG_X_CORD, 0, DIAG_Z_CORD), DIAG_WALL_LENGTH, WALL_HEIGHT, WALL_THICKNESS);
            southEastWall.OrientationMatrix = Matrix.CreateRotationY(MathHelper.PiOver4);

            Box southWestWall = new Box(new Vector3(-475, 0, DIAG_Z_CORD), DIAG_WALL_LENGTH, WALL_HEIGHT, WALL_THICKNESS);
            southWestWall.OrientationMatrix = Matrix.CreateRotationY(-MathHelper.PiOver4);

            _game.addPhysicsObject(northWall);
            _game.addPhysicsObject(southWall);
            _game.addPhysicsObject(eastWall);
            _game.addPhysicsObject(westWall);
            _game.addPhysicsObject(northEastWall);
            _game.addPhysicsObject(northWestWall);
            _game.addPhysicsObject(southEastWall);
            _game.addPhysicsObject(southWestWall);
        }

        public override void Draw(GameTime gameTime)
        {
            // Nothing is drawn without a model or a running game instance.
            if (_model != null && _game.GameInstance != null)
            {
                _model.CopyAbsoluteBoneTransformsTo(_boneTransforms);

                CameraObjects.QBCamera camera = _game.GameInstance.Camera;

                updateTransformation();

                foreach (ModelMesh mesh in _model.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = _boneTransforms[mesh.ParentBone.Index] * _ori * _transformation;
                        effect.View = camera.View;
                        effect.Projection = camera.Projection;
                        // The wall height value of 100 doubles as the specular power, giving a
                        // tight highlight.
                        effect.SpecularPower = WALL_HEIGHT;

                        // set lighting properties
                        effect.EnableDefaultLighting();
                        effect.PreferPerPixelLighting = true;
                    }
                }
                // The base Draw sets the effect matrices again from the game's camera, calls
                // ApplyEffects and draws each mesh.
                base.Draw(gameTime);
            }
        }

        public override void ApplyEffects(BasicEffect effect)
        {
            // Emissive color adds a constant gray glow, so the walls are not wholly dark where the
            // default lights do not reach.
            effect.EmissiveColor = Color.Gray.ToVector3();
        }
    }
}
