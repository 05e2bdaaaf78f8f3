/*
 * Draws the arena crowd as a 3D model that sits at the world origin and is textured from the arena
 * it belongs to. Each frame, Draw works only when both the model and the game instance exist; it
 * then sets up every mesh effect with the camera's view and projection and the object's world
 * transform before handing off to the base draw. ApplyEffects gives each effect a gray emissive
 * tint and the arena's crowd texture, so the arena must already hold that texture when it is
 * called.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PlatformUtil;
using Quickball.CameraObjects;

namespace Quickball.FieldObjects
{
    public class Crowd:SceneObjectBase
    {
        #region Properties
        #endregion

        #region Member Variables
        /// <summary>
        /// The arena is kept so that ApplyEffects can read its crowd texture.
        /// </summary>
        protected Arena _arena = null;
        #endregion

        #region Constructors
        public Crowd(Game game, Model model, Arena arena)
            : base(game, model)
        {
            _pos = Vector3.Zero;

            _arena = arena;

            initPhysics();
        }
        #endregion

        #region Methods

        private void initPhysics()
        {
        }

        public override void Draw(GameTime gameTime)
        {
            if (_model != null && _game.GameInstance != null)
            {
                // Fills _boneTransforms with each bone's absolute transform so that each mesh can
                // be placed by its parent bone.
                _model.CopyAbsoluteBoneTransformsTo(_boneTransforms);
                QBCamera c = _game.GameInstance.Camera;

                // Refreshes _transformation before it is used in the world matrices below.
                updateTransformation();

                // Draw the model. A model can have multiple meshes, so loop.
                foreach (ModelMesh mesh in _model.Meshes)
                {
                    // This is where the mesh orientation is set, as well 
                    // as our camera and projection.
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        // Row-vector order: the mesh's bone transform is applied first, then the
                        // orientation, then the object transformation.
                        effect.World = _boneTransforms[mesh.ParentBone.Index] * _ori * _transformation;
                        effect.View = c.View;
                        effect.Projection = c.Projection;
                        effect.SpecularPower = 100.0f;
                        effect.EnableDefaultLighting();
                        effect.PreferPerPixelLighting = true;
                    }
                }
                // Only reached when the model and game instance exist, so an incomplete object
                // skips the base draw as well.
                base.Draw(gameTime);
            }
        }

        public override void ApplyEffects(BasicEffect effect)
        {
            effect.EmissiveColor = Color.Gray.ToVector3();
            effect.Texture = _arena.CrowdTexture;
        }
        #endregion
    }
}
