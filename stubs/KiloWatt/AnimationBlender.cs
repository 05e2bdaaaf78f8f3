// Stand-in for the KiloWatt animation library's AnimationBlender (KiloWatt.Base.Animation), which
// no registry serves. It keeps time, not poses: Advance moves on the animation being blended to
// and, until the transition is over, the one being blended from.
using Microsoft.Xna.Framework.Graphics;

namespace KiloWatt.Base.Animation
{
    public class AnimationBlender
    {
        AnimationInstance _from;
        AnimationInstance _to;
        float _transitionTime;
        float _transitionElapsed;

        /// <summary>
        /// The model and name are those of the ModelDraw it plays on; with no keyframes there is
        /// nothing to pose the model's bones with, so neither is kept.
        /// </summary>
        public AnimationBlender(Model model, string name)
        {
        }

        /// <summary>The instance itself is what the blender blends.</summary>
        public static IBlendedAnimation CreateBlendedAnimation(AnimationInstance instance)
        {
            return instance;
        }

        /// <summary>
        /// Starts blending from one animation (null: from nothing) into another over the given
        /// seconds. Both keep playing from their own Time.
        /// </summary>
        public void TransitionAnimations(IBlendedAnimation from, IBlendedAnimation to, float seconds)
        {
            _from = from as AnimationInstance;
            _to = to as AnimationInstance;
            if (_from == _to)
            {
                _from = null;
            }
            _transitionTime = seconds;
            _transitionElapsed = 0.0f;
        }

        /// <summary>
        /// Moves the Time of the animations being blended on by the given seconds, each looping at
        /// its Duration. Once the transition time has passed only the one blended to plays.
        /// </summary>
        public void Advance(float seconds)
        {
            if (_to != null)
            {
                _to.Advance(seconds);
            }
            if (_from != null)
            {
                _from.Advance(seconds);
                _transitionElapsed += seconds;
                if (_transitionElapsed >= _transitionTime)
                {
                    _from = null;
                }
            }
        }
    }
}
