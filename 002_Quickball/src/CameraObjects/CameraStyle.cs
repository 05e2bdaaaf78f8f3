using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using KiloWatt.Math;

namespace Quickball.CameraObjects {
    public enum CameraStyle {
        LOW,
        ISOMETRIC,
        OVERHEAD
    }
}
