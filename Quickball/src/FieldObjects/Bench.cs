/*
 * Places a bench on the field. The constructor registers four collision boxes (a seat and three
 * legs) with the game's physics and creates a dark, translucent shadow marker on the ground below
 * it. Draw renders the bench model from the game instance's camera view. The shadow is exposed
 * through a property so other code can reach it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BEPUphysics.Entities;
using Microsoft.Xna.Framework.Content;
using Quickball.FieldObjects.PlayerObjects;
using Quickball.CameraObjects;

namespace Quickball.FieldObjects
{
    public class Bench : SceneObjectBase
    {
        public const float SEAT_WIDTH = 80f;
        public const float DEPTH = 10f;
        public const float THICKNESS = 2f;
        public const float LEG_POSITION = 30;

        private ObjectMarker _shadow;
        
        public Bench(Game game, Model model, Vector3 position)
            : base(game, model)
        {
            // The seat is a 10 by 2 by 80 slab centred 10 units above position, so its long side
            // runs along Z.
            Box benchBlock1 = new Box(new Vector3(0, DEPTH, 0) + position, DEPTH, THICKNESS, SEAT_WIDTH);
            // Each leg is a 10 by 10 by 2 box centred at height 5, so it spans from position's
            // height up to 10, under the seat. The Z offsets are -30, 0 and LEG_POSITION (30), all
            // inside the seat's span of -40 to 40.
            Box benchBlock2 = new Box(new Vector3(0, 5, -30) + position, DEPTH, DEPTH, THICKNESS);
            Box benchBlock3 = new Box(new Vector3(0, 5, 0) + position, DEPTH, DEPTH, THICKNESS);
            Box benchBlock4 = new Box(new Vector3(0, 5, LEG_POSITION) + position, DEPTH, DEPTH, THICKNESS);

            // Each box is handed to the game so that it takes part in collisions.
            _game.addPhysicsObject(benchBlock1);
            _game.addPhysicsObject(benchBlock2);
            _game.addPhysicsObject(benchBlock3);
            _game.addPhysicsObject(benchBlock4);

            Texture2D shadowTexture = _game.Content.Load<Texture2D>("meshes/field/bench_shadow");
            _shadow = new ObjectMarker(_game, shadowTexture, 40f);
            // The shadow sits just above the ground at height 0.2 and is shifted 4 units along X
            // from the bench.
            _shadow.Position = new Vector3(position.X + 4f, 0.2f, position.Z);
            _shadow.Visible = true;
            // Dark grey at 60% opacity.
            _shadow.updateDiffuseColor(new Vector3(0.1f, 0.1f, 0.1f));
            _shadow.updateAlpha(0.6f);

            _pos = position;
        }

        public ObjectMarker Shadow
        {
            get { return _shadow; }
        }

        public override void Draw(GameTime gameTime)
        {
            // Nothing is drawn without a model or without a game instance, because the camera
            // comes from the game instance.
            if (_model != null && _game.GameInstance != null)
            {
                _model.CopyAbsoluteBoneTransformsTo(this._boneTransforms);
                QBCamera camera = _game.GameInstance.Camera;

                // The transformation is refreshed before the meshes are drawn, so each world
                // matrix uses the current one. Each world matrix combines the mesh's bone
                // transform, then _ori, then _transformation.
                this.updateTransformation();
                foreach (ModelMesh mesh in _model.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = _boneTransforms[mesh.ParentBone.Index] * _ori * _transformation;
                        effect.View = camera.View;
                        effect.Projection = camera.Projection;

                        effect.SpecularPower = 100.0f;
                        effect.EnableDefaultLighting();
                        effect.PreferPerPixelLighting = true;
                    }
                    mesh.Draw();
                }
                // base.Draw runs after the bench meshes and only when the check above passes.
                base.Draw(gameTime);
            }
        }

        public override void ApplyEffects(BasicEffect effect)
        {
        }
    }
}
