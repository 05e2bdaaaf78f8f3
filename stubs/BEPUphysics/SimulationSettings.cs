// Stand-in for the settings of the old BEPUphysics engine (BEPUphysics.SimulationSettings), which no
// registry serves in that version. Only the settings the game sets: gravity, time scale and the
// collision detection mode.
using Microsoft.Xna.Framework;

namespace BEPUphysics.SimulationSettings
{
    public class SimulationSettings
    {
        readonly MotionUpdateSettings _motionUpdate = new MotionUpdateSettings();

        public MotionUpdateSettings MotionUpdate { get { return _motionUpdate; } }

        public TimeStepSettings TimeStep { get; set; }

        public CollisionDetectionSettings CollisionDetection { get; set; }

        public SimulationSettings()
        {
            TimeStep = new TimeStepSettings();
            CollisionDetection = new CollisionDetectionSettings();
        }
    }

    public class MotionUpdateSettings
    {
        /// <summary>Acceleration given to every dynamic entity affected by gravity (units per second squared).</summary>
        public Vector3 Gravity { get; set; }
    }

    public class TimeStepSettings
    {
        /// <summary>Simulated seconds per second of game time.</summary>
        public float TimeScale { get; set; }

        public TimeStepSettings()
        {
            TimeScale = 1f;
        }
    }

    public class CollisionDetectionSettings
    {
        public CollisionDetectionType CollisionDetectionType { get; set; }
    }

    /// <summary>
    /// The one mode the game asks for. The space always works this way: it cuts each update into
    /// steps short enough that a fast sphere cannot pass through a thin static entity.
    /// </summary>
    public enum CollisionDetectionType
    {
        FullyContinuous
    }
}
