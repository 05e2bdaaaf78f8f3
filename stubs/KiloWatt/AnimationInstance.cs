// Stand-in for the KiloWatt animation library's AnimationInstance (KiloWatt.Base.Animation), which
// no registry serves. One playing copy of an Animation: where it is (Time) and how long it lasts.
namespace KiloWatt.Base.Animation
{
    public class AnimationInstance : IBlendedAnimation
    {
        Animation _animation;
        float _time;
        float _duration;

        public AnimationInstance(Animation animation)
        {
            _animation = animation;
            _duration = animation.Duration;
        }

        public Animation Animation { get { return _animation; } }

        /// <summary>Seconds into the animation, from 0 up to Duration.</summary>
        public float Time
        {
            get { return _time; }
            set { _time = value; }
        }

        /// <summary>Length in seconds; Time loops back to 0 here.</summary>
        public float Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        /// <summary>Moves Time on, looping at Duration.</summary>
        internal void Advance(float seconds)
        {
            _time += seconds;
            if (_duration > 0 && _time >= _duration)
            {
                _time %= _duration;
            }
        }
    }
}
