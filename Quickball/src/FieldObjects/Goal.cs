/*
 * Builds a goal as a set of BEPU physics colliders and draws its model. The constructor creates
 * cylinders for the two posts and the crossbar, plus four zero-bounce boxes for the net, and
 * registers each one with the game. Only position.Z places the colliders: every piece is centred
 * on x = 0 and stands up from y = 0. Draw renders the model each frame with face culling turned
 * off, and gives every mesh except "MainPost" a flat white and gray look.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BEPUphysics.Entities;

namespace Quickball.FieldObjects
{
    public class Goal : SceneObjectBase
    {
        public const float GOAL_SCALE = 4.0f;

        public const float POST_THICKNESS = 2.0f;
        public const float NET_THICKNESS = 1.2f;
        public const float CROSSBAR_HEIGHT = 46.0f;
        public const float POST_WIDTH = 26.0f;
        public const float GOAL_DEPTH = 24.0f;

        public Goal(Game game, Model model, Vector3 position)
            : base(game, model)
        {
            // Each post is an upright cylinder CROSSBAR_HEIGHT tall, centred at half that height
            // so it spans y 0 to 46. POST_THICKNESS goes in as the cylinder radius, and the posts
            // sit 26 units either side of centre.
            var post1 = new Cylinder(new Vector3(-1 * POST_WIDTH, CROSSBAR_HEIGHT / 2, position.Z), CROSSBAR_HEIGHT, POST_THICKNESS );
            var post2 = new Cylinder(new Vector3(POST_WIDTH, CROSSBAR_HEIGHT / 2, position.Z), CROSSBAR_HEIGHT, POST_THICKNESS);
            // The crossbar is 2 * POST_WIDTH (52) long and sits at the top of the posts. The
            // quarter turn about Z lays the upright cylinder along the x axis, between the two
            // posts.
            var crossbar = new Cylinder(new Vector3(0, CROSSBAR_HEIGHT, position.Z), 2 * POST_WIDTH, POST_THICKNESS) { OrientationMatrix = Matrix.CreateRotationZ((float)System.Math.PI / 2) };
            _game.addPhysicsObject(post1);
            _game.addPhysicsObject(post2);
            _game.addPhysicsObject(crossbar);

            // The net always extends away from z = 0. For a goal at z = 300, direction is +24, the
            // back panel centres at z = 324, and the top and side panels centre at 312, so they
            // span 300 to 324. A goal at z = 0 falls into the negative branch.
            float direction = position.Z > 0 ? GOAL_DEPTH : (-1 * GOAL_DEPTH);
            // Bounciness 0 keeps the net panels from bouncing a ball back out of the goal.
            var netBack = new Box(new Vector3(0, CROSSBAR_HEIGHT / 2, position.Z + direction), 2 * POST_WIDTH, CROSSBAR_HEIGHT, NET_THICKNESS) { Bounciness = 0.0f};
            var netTop =new Box(new Vector3(0, CROSSBAR_HEIGHT, position.Z + direction / 2), 2 * POST_WIDTH, NET_THICKNESS, GOAL_DEPTH) { Bounciness = 0.0f } ;
            var netLeft = new Box(new Vector3(-1 * POST_WIDTH, CROSSBAR_HEIGHT / 2, position.Z + direction / 2), NET_THICKNESS, CROSSBAR_HEIGHT, GOAL_DEPTH) { Bounciness = 0.0f } ;
            var netRight = new Box(new Vector3(POST_WIDTH, CROSSBAR_HEIGHT / 2, position.Z + direction / 2), NET_THICKNESS, CROSSBAR_HEIGHT, GOAL_DEPTH) { Bounciness = 0.0f };
            _game.addPhysicsObject(netBack);
            _game.addPhysicsObject(netTop);
            _game.addPhysicsObject(netLeft);
            _game.addPhysicsObject(netRight);

            // _pos is set only after the colliders are built, so those colliders read position
            // directly rather than _pos.
            _pos = position;
        }

        /// <summary>
        /// Draws nothing until both the model and a running GameInstance exist. The camera for view
        /// and projection comes from that GameInstance.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (_model != null && _game.GameInstance != null)
            {
                _model.CopyAbsoluteBoneTransformsTo(_boneTransforms);
                var camera = _game.GameInstance.Camera;

                // updateTransformation runs before the meshes are drawn, so _transformation is
                // current when it is folded into each effect's World matrix.
                updateTransformation();
                foreach (ModelMesh mesh in _model.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        // Commit the transformation to the drawing matrix
                        effect.World = _boneTransforms[mesh.ParentBone.Index] * _ori * _transformation;
                        effect.View = camera.View;
                        effect.Projection = camera.Projection;
                        // The mesh named "MainPost" skips ApplyEffects, so it keeps the colors set
                        // in the model's own effect. Every other mesh is recolored.
                        if (mesh.Name != "MainPost")
                            ApplyEffects(effect);

                        // Set some default lighting options
                        effect.SpecularPower = 100.0f;
                        effect.EnableDefaultLighting();
                        effect.PreferPerPixelLighting = true;
                    }

                    // Culling is turned off per mesh so both faces of the model's polygons draw.
                    // The previous rasterizer state is restored right after each mesh, so later
                    // draws are unaffected.
                    var oldState = _game.GraphicsDevice.RasterizerState;
                    _game.GraphicsDevice.RasterizerState = RasterizerState.CullNone;
                    mesh.Draw();
                    _game.GraphicsDevice.RasterizerState = oldState;
                }
            }
        }

        /// <summary>
        /// White diffuse with gray emissive gives the recolored meshes a light, evenly lit look on
        /// top of the default lighting.
        /// </summary>
        public override void ApplyEffects(BasicEffect effect)
        {
            effect.DiffuseColor = Color.White.ToVector3();
            effect.EmissiveColor = Color.Gray.ToVector3();
        }
    }
}
