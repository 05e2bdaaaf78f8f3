/*
 * The camera viewpoints available during play.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Quickball.CameraObjects {
    public enum CameraStyle {
        LOW,
        ISOMETRIC,
        OVERHEAD
    }
}
