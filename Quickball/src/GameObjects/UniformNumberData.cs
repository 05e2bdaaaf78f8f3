/*
 * Holds the values needed to draw a uniform number: a texture, a height, a scale, a vertical
 * position, an outline flag and an array of end points.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quickball.GameObjects
{
    public struct UniformNumberData
    {
        public bool Outline;
        public int Height;
        public float Scale;
        public int YPos;
        public int[] EndPoints;
        public Texture2D Texture;

        /// <summary>
        /// Arrays are reference types, so the struct keeps the caller's endPoints array, and later
        /// changes to it show through here.
        /// </summary>
        public UniformNumberData(int height, int[] endPoints, bool outline, float scale, int yPos, Texture2D texture)
        {
            Outline = outline;
            Height = height;
            EndPoints = endPoints;
            Texture = texture;
            Scale = scale;
            YPos = yPos;
        }
    }
}
