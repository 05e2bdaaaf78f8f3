/*
 * Holds the 1920 by 1080 base screen size used for layout.
 */
using Microsoft.Xna.Framework;

namespace PlatformUtil {
    public class SystemConstants {
        public static readonly Vector2 BASE_SCREEN_SIZE = new Vector2(1920f, 1080f);
    }
}
