// Stand-in for the KiloWatt animation library's IBlendedAnimation (KiloWatt.Base.Animation), which
// no registry serves. What AnimationBlender blends; AnimationBlender.CreateBlendedAnimation makes one.
namespace KiloWatt.Base.Animation
{
    public interface IBlendedAnimation
    {
    }
}
