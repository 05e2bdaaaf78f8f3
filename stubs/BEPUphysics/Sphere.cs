// Stand-in for the sphere of the old BEPUphysics engine (BEPUphysics.Entities.Sphere), which no
// registry serves in that version. The one dynamic entity: it moves with its velocity and gravity
// and bounces off the static boxes and cylinders of its space.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace BEPUphysics.Entities
{
    public class Sphere : Entity
    {
        readonly float _radius;
        readonly float _mass;
        readonly EntityEventManager _eventManager = new EntityEventManager();
        readonly List<Entity> _contacts = new List<Entity>();

        public Sphere(Vector3 position, float radius, float mass)
            : base(position)
        {
            _radius = radius;
            _mass = mass;
            IsActive = true;
            IsAffectedByGravity = true;
        }

        internal float Radius { get { return _radius; } }

        /// <summary>Entities the sphere touched at the end of the last step.</summary>
        internal List<Entity> Contacts { get { return _contacts; } }

        public Vector3 LinearVelocity { get; set; }

        /// <summary>Kept for callers; the sphere is drawn and collides the same whatever its spin.</summary>
        public Vector3 AngularVelocity { get; set; }

        /// <summary>When false the space does not move the sphere.</summary>
        public bool IsActive { get; set; }

        public bool IsAffectedByGravity { get; set; }

        public Vector3 CenterOfMass { get { return CenterPosition; } }

        public EntityEventManager EventManager { get { return _eventManager; } }

        /// <summary>Changes the velocity by impulse / mass. The sphere does not spin, so position does not matter.</summary>
        public void ApplyImpulse(Vector3 position, Vector3 impulse)
        {
            LinearVelocity += impulse / _mass;
        }

        /// <summary>Moves the sphere; the contacts it had end without raising CollisionPairRemoved.</summary>
        public void TeleportTo(Vector3 position)
        {
            CenterPosition = position;
            _contacts.Clear();
        }
    }
}
