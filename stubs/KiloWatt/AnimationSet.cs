// Stand-in for the KiloWatt animation library's AnimationSet (KiloWatt.Base.Animation), which no
// registry serves. The clips a model carries under the "AnimationSet" key of its Tag, in file order.
using System.Collections.Generic;

namespace KiloWatt.Base.Animation
{
    public class AnimationSet
    {
        Animation[] _animations;

        public AnimationSet(Animation[] animations)
        {
            _animations = animations;
        }

        public int NumAnimations { get { return _animations.Length; } }

        public IEnumerable<Animation> Animations { get { return _animations; } }
    }
}
