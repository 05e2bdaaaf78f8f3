// Stand-in for the KiloWatt animation library's ModelDraw (KiloWatt.Base.Graphics), which no
// registry serves. A plain renderer, not a rebuild: it draws the model's meshes with their
// BasicEffects, the texture and the DrawDetails lighting, in the model's bind pose (no skinning).
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using KiloWatt.Base.Animation;

namespace KiloWatt.Base.Graphics
{
    public class ModelDraw
    {
        Model _model;
        string _name;
        Texture2D _texture;
        Matrix[] _matrices;
        Matrix _transform = Matrix.Identity;
        Matrix _orientation = Matrix.Identity;
        AnimationBlender _animationInstance;

        public ModelDraw(Model model, string name, Texture2D texture)
        {
            _model = model;
            _name = name;
            _texture = texture;
            _matrices = new Matrix[model.Bones.Count];
            _model.CopyAbsoluteBoneTransformsTo(_matrices);
        }

        public Model Model { get { return _model; } }
        public string Name { get { return _name; } }

        /// <summary>
        /// Absolute bone transforms, indexed like Model.Bones. With no keyframes to pose them they
        /// stay the model's own.
        /// </summary>
        public Matrix[] Matrices { get { return _matrices; } }

        /// <summary>Applied after Orientation: world = bone * Orientation * Transform.</summary>
        public Matrix Transform
        {
            get { return _transform; }
            set { _transform = value; }
        }

        public Matrix Orientation
        {
            get { return _orientation; }
            set { _orientation = value; }
        }

        /// <summary>The blender that plays this model's animations.</summary>
        public AnimationBlender AnimationInstance
        {
            get { return _animationInstance; }
            set { _animationInstance = value; }
        }

        /// <summary>
        /// Draws the opaque model. Returns true when it was drawn.
        /// </summary>
        public virtual bool SceneDraw(DrawDetails dd)
        {
            dd.dev.BlendState = BlendState.Opaque;
            dd.dev.DepthStencilState = DepthStencilState.Default;

            // viewProj = view * projection, so the view is the inverse of viewInv and the
            // projection is viewInv * viewProj.
            Matrix view = Matrix.Invert(dd.viewInv);
            Matrix projection = dd.viewInv * dd.viewProj;

            foreach (ModelMesh mesh in _model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = _matrices[mesh.ParentBone.Index] * _orientation * _transform;
                    effect.View = view;
                    effect.Projection = projection;

                    effect.Texture = _texture;
                    effect.TextureEnabled = _texture != null;

                    effect.LightingEnabled = true;
                    effect.AmbientLightColor = new Vector3(dd.lightAmbient.X, dd.lightAmbient.Y, dd.lightAmbient.Z);
                    effect.DirectionalLight0.Enabled = true;
                    effect.DirectionalLight0.Direction = -dd.lightDir;
                    effect.DirectionalLight0.DiffuseColor = new Vector3(dd.lightDiffuse.X, dd.lightDiffuse.Y, dd.lightDiffuse.Z);
                    effect.DirectionalLight0.SpecularColor = Vector3.Zero;
                    effect.DirectionalLight1.Enabled = false;
                    effect.DirectionalLight2.Enabled = false;
                }
                mesh.Draw();
            }
            return true;
        }

        /// <summary>
        /// The model has no transparent parts: nothing is drawn and false is returned.
        /// </summary>
        public bool SceneDrawTransparent(DrawDetails dd)
        {
            return false;
        }
    }
}
