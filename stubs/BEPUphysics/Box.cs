// Stand-in for the box of the old BEPUphysics engine (BEPUphysics.Entities.Box), which no registry
// serves in that version. Built without mass, so it is static: placed by CenterPosition and
// OrientationMatrix.
using System;
using Microsoft.Xna.Framework;

namespace BEPUphysics.Entities
{
    public class Box : Entity
    {
        readonly Vector3 _halfExtents;

        public Box(Vector3 position, float width, float height, float length)
            : base(position)
        {
            _halfExtents = new Vector3(width, height, length) / 2f;
        }

        protected override bool FindLocalContact(Vector3 local, out Vector3 normal, out float distance)
        {
            Vector3 closest = Vector3.Clamp(local, -_halfExtents, _halfExtents);
            Vector3 offset = local - closest;
            if (offset != Vector3.Zero)
            {
                distance = offset.Length();
                normal = offset / distance;
                return true;
            }

            // Inside: out through the nearest face.
            float toX = _halfExtents.X - Math.Abs(local.X);
            float toY = _halfExtents.Y - Math.Abs(local.Y);
            float toZ = _halfExtents.Z - Math.Abs(local.Z);
            if (toX <= toY && toX <= toZ)
            {
                normal = new Vector3(local.X < 0 ? -1f : 1f, 0f, 0f);
                distance = -toX;
            }
            else if (toY <= toZ)
            {
                normal = new Vector3(0f, local.Y < 0 ? -1f : 1f, 0f);
                distance = -toY;
            }
            else
            {
                normal = new Vector3(0f, 0f, local.Z < 0 ? -1f : 1f);
                distance = -toZ;
            }
            return true;
        }
    }
}
