/*
 * Alpha-blends a rectangle of one texture onto another on the CPU, and can also copy a texture's
 * pixels whole. Both textures are read fully into Color arrays, changed in memory and written back
 * to the destination with one SetData call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PlatformUtil
{
    public class GraphicsUtil
    {
        public static void copyTexture(Texture2D src, Texture2D dest, Rectangle srcRect)
        {
            // Places the source rectangle at the destination's top-left corner.
            copyTexture(src, dest, srcRect, Point.Zero);
        }

        public static void copyTextureSimple(Texture2D src, Texture2D dest)
        {
            // The destination must hold exactly src.Width * src.Height pixels, because this array
            // of that length is passed whole to SetData.
            Color[] color = new Color[src.Width * src.Height];
            src.GetData<Color>(color);
            dest.SetData<Color>(color);
        }

        public static void copyTexture(Texture2D src, Texture2D dest, Rectangle srcRect, Point destPoint )
        {

            Color[] srcData = new Color[src.Width * src.Height];
            Color[] destData = new Color[dest.Width * dest.Height];
            src.GetData<Color>(srcData);
            dest.GetData<Color>(destData);
            for (int y = 0; y < srcRect.Height; y++)
            {
                for (int x = 0; x < srcRect.Width; x++)
                {
                    int cSrc = ((srcRect.Y+y) * src.Width) + srcRect.X+x;
                    int cDest = ((destPoint.Y + y) * dest.Width) + destPoint.X + x;
                    float alpha = srcData[cSrc].A / 255f;
                    // Standard source-over blend weighted by the source alpha: A=255 replaces the
                    // destination, A=0 keeps it, and A=128 (about 0.5) averages the two colours.
                    Vector3 result = srcData[cSrc].ToVector3() * alpha + destData[cDest].ToVector3() * (1 - alpha);
                    destData[cDest] = new Color(result);
                }
            }

            dest.SetData<Color>(destData);

        }
    }
}
