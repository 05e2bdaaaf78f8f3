// Stand-in for the KiloWatt animation library's DrawDetails (KiloWatt.Base.Graphics), which no
// registry serves. It only carries what the game hands its model drawing: device, lights, camera.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace KiloWatt.Base.Graphics
{
    public class DrawDetails
    {
        public GraphicsDevice dev;
        public Vector4 fogColor;
        public float fogDistance;
        public Vector4 lightAmbient;
        public Vector4 lightDiffuse;
        /// <summary>Direction towards the light.</summary>
        public Vector3 lightDir;
        public Matrix viewInv;
        /// <summary>View times projection.</summary>
        public Matrix viewProj;
        public Matrix world;
    }
}
