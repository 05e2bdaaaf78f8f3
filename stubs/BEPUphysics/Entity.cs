// Stand-in for the entity base of the old BEPUphysics engine (BEPUphysics.Entities.Entity), which no
// registry serves in that version. An entity is either the dynamic Sphere or a static Box or Cylinder.
using Microsoft.Xna.Framework;

namespace BEPUphysics.Entities
{
    public delegate void CollisionPairRemovedEventHandler(Entity sender, Entity other);

    public class EntityEventManager
    {
        /// <summary>Raised with (this entity, the other entity) when a contact between them ends.</summary>
        public event CollisionPairRemovedEventHandler CollisionPairRemoved;

        internal void OnCollisionPairRemoved(Entity sender, Entity other)
        {
            if (CollisionPairRemoved != null)
                CollisionPairRemoved(sender, other);
        }
    }

    public abstract class Entity
    {
        Matrix _orientation = Matrix.Identity;
        Matrix _inverseOrientation = Matrix.Identity;

        protected Entity(Vector3 position)
        {
            CenterPosition = position;
            Bounciness = 1f;
            DynamicFriction = 0.5f;
        }

        public Vector3 CenterPosition { get; set; }

        /// <summary>A rotation: local axes (X width, Y height, Z length) to world.</summary>
        public Matrix OrientationMatrix
        {
            get { return _orientation; }
            set
            {
                _orientation = value;
                _inverseOrientation = Matrix.Transpose(value);
            }
        }

        /// <summary>
        /// Share of the approach speed a contact gives back (0: none, 1: all). Two entities in
        /// contact use the smaller value, so an entity left at the default 1 takes the other's.
        /// </summary>
        public float Bounciness { get; set; }

        /// <summary>Sliding friction coefficient (default 0.5); two entities in contact use the average.</summary>
        public float DynamicFriction { get; set; }

        /// <summary>
        /// Finds how a sphere at center touches this entity: normal points from the entity to the
        /// sphere (world space), depth is how far the sphere reaches into it (negative: a gap).
        /// Returns false when the entity holds no shape to collide with.
        /// </summary>
        internal bool FindContact(Vector3 center, float radius, out Vector3 normal, out float depth)
        {
            Vector3 local = Vector3.TransformNormal(center - CenterPosition, _inverseOrientation);
            Vector3 localNormal;
            float distance;
            if (!FindLocalContact(local, out localNormal, out distance))
            {
                normal = Vector3.Zero;
                depth = 0f;
                return false;
            }
            normal = Vector3.TransformNormal(localNormal, _orientation);
            depth = radius - distance;
            return true;
        }

        /// <summary>
        /// For a point in local space: the unit normal of the nearest surface point and the signed
        /// distance to it (negative when the point is inside).
        /// </summary>
        protected virtual bool FindLocalContact(Vector3 local, out Vector3 normal, out float distance)
        {
            normal = Vector3.Zero;
            distance = 0f;
            return false;
        }
    }
}
