/*
 * Defines the per-vertex layout of a particle, with sequential layout so the fields sit at the
 * offsets the vertex declaration gives. The four fields take 12, 12, 4 and 4 bytes, which sum to
 * SizeInBytes, 32.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PlatformUtil.Particles
{

    // Custom vertex structure for drawing particles.
    [StructLayout(LayoutKind.Sequential)]
    struct ParticleVertex
    {
        public Vector3 Position;
        public Vector3 Velocity;
        public Color Random;
        public float Time;

        public const int SizeInBytes = (3 + 3 + 1 + 1) * 4; // 32 bytes

        /// <summary>
        /// Offsets 0, 12, 24 and 28 follow the field order. Velocity is bound to the Normal usage
        /// and Time to TextureCoordinate.
        /// </summary>
        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(0,VertexElementFormat.Vector3, VertexElementUsage.Position ,0),
            new VertexElement(12,VertexElementFormat.Vector3, VertexElementUsage
                    .Normal,0),
            new VertexElement(24,VertexElementFormat.Color, VertexElementUsage
                    .Color,0),
            new VertexElement(28,VertexElementFormat.Single, VertexElementUsage
                    .TextureCoordinate,0)

        };

    }
}
