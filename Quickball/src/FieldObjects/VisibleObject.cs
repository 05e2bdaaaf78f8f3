/*
 * Draws a static model each frame: the absolute bone transforms are copied, the object's
 * transformation is refreshed, and every mesh is rendered through its BasicEffects with the active
 * camera's view and projection and default per-pixel lighting.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using BEPUphysics.Entities;
using BEPUphysics;
#endregion

namespace Quickball.FieldObjects
{
    /// <summary>
    /// A drawable scene object.
    /// </summary>
    public class VisibleObject : SceneObjectBase
    {
        #region Constructors
        public VisibleObject(Game game, Model model)
            : base(game, model)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Draws the model of this object.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Exceptions are thrown if the game itself doesn't have
            // an active camera at the time when this gets called.
            if (_model != null && _game.GameInstance != null)
            {
                // Absolute transforms place each mesh relative to the model root, so child meshes
                // land where the bone hierarchy puts them.
                _model.CopyAbsoluteBoneTransformsTo(_boneTransforms);
                Quickball.CameraObjects.QBCamera c = _game.GameInstance.Camera;

                updateTransformation();

                foreach (ModelMesh mesh in _model.Meshes)
                {
                    // The loop casts each effect, so every effect on the model must be a
                    // BasicEffect or an InvalidCastException is thrown.
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        // World is the mesh's bone transform, then orientation, then the
                        // transformation refreshed above.
                        effect.World = _boneTransforms[mesh.ParentBone.Index] * _ori * _transformation;
                        effect.View = c.View;
                        effect.Projection = c.Projection;
                        effect.SpecularPower = 100.0f;
                        effect.EnableDefaultLighting();
                        effect.PreferPerPixelLighting = true;
                    }
                    mesh.Draw();
                }
            }
        }
        public override void ApplyEffects(BasicEffect effect)
        {
        }
        #endregion
    }
}
