/*
 * Renders a static arena model with the game camera and default lighting, and sets a glow color on
 * a BasicEffect through the ApplyEffects override; the scoreboard subclass builds on that same
 * hook to add a texture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quickball.CameraObjects;

namespace Quickball.FieldObjects
{
   public class ArenaDecoration : SceneObjectBase
   {
      protected Vector3 _emissiveColor;

      public ArenaDecoration(Game game, Model model) : base(game, model)
      {
         // Black maps to a zero vector, so by default the emissive term adds no glow.
         _emissiveColor = Color.Black.ToVector3();
      }

      public Vector3 EmissiveColor
      {
         get { return _emissiveColor; }
         set { _emissiveColor = value; }
      }

      public override void Draw(GameTime gameTime)
      {
         // Nothing is drawn, not even the base draw, until a model is loaded and a game instance
         // exists to supply the camera.
         if (_model != null && _game.GameInstance != null)
         {
            _model.CopyAbsoluteBoneTransformsTo(_boneTransforms);
            QBCamera camera = _game.GameInstance.Camera;

            updateTransformation();

            foreach (ModelMesh mesh in _model.Meshes)
            {
               foreach (BasicEffect be in mesh.Effects)
               {
                  // XNA multiplies row vectors, so the mesh's bone transform applies first, then
                  // _ori, then _transformation, which updateTransformation was called just before
                  // to refresh.
                  be.World = _boneTransforms[mesh.ParentBone.Index] * _ori * _transformation;
                  be.View = camera.View;
                  be.Projection = camera.Projection;
                  be.SpecularPower = 100;
                  be.EnableDefaultLighting();
                  be.PreferPerPixelLighting = true;
               }
            }

            base.Draw(gameTime);
         }
      }

      public override void ApplyEffects(BasicEffect effect)
      {
         effect.EmissiveColor = _emissiveColor;
      }
   }
}
