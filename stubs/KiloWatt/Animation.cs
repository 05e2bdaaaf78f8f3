// Stand-in for the KiloWatt animation library's Animation (KiloWatt.Base.Animation), which no
// registry serves. It holds a clip's name, frame count and length; no keyframes.
namespace KiloWatt.Base.Animation
{
    public class Animation
    {
        string _name;
        int _numFrames;
        float _duration;

        public Animation(string name, int numFrames, float duration)
        {
            _name = name;
            _numFrames = numFrames;
            _duration = duration;
        }

        public string Name { get { return _name; } }

        public int NumFrames
        {
            get { return _numFrames; }
            set { _numFrames = value; }
        }

        /// <summary>Length in seconds; a new AnimationInstance starts with it.</summary>
        public float Duration { get { return _duration; } }
    }
}
