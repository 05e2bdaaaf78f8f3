// Stand-in for the cylinder of the old BEPUphysics engine (BEPUphysics.Entities.Cylinder), which no
// registry serves in that version. Built without mass, so it is static. Its axis is local Y (it stands
// upright unless OrientationMatrix turns it).
using System;
using Microsoft.Xna.Framework;

namespace BEPUphysics.Entities
{
    public class Cylinder : Entity
    {
        readonly float _halfHeight;
        readonly float _radius;

        public Cylinder(Vector3 position, float height, float radius)
            : base(position)
        {
            _halfHeight = height / 2f;
            _radius = radius;
        }

        protected override bool FindLocalContact(Vector3 local, out Vector3 normal, out float distance)
        {
            Vector3 radial = new Vector3(local.X, 0f, local.Z);
            float radialLength = radial.Length();
            Vector3 radialDirection = radialLength > 0f ? radial / radialLength : Vector3.UnitX;

            if (radialLength > _radius || Math.Abs(local.Y) > _halfHeight)
            {
                Vector3 closest = radialDirection * Math.Min(radialLength, _radius);
                closest.Y = MathHelper.Clamp(local.Y, -_halfHeight, _halfHeight);
                Vector3 offset = local - closest;
                distance = offset.Length();
                normal = offset / distance;
                return true;
            }

            // Inside: out through the side or the nearer cap, whichever is closer.
            float toSide = _radius - radialLength;
            float toCap = _halfHeight - Math.Abs(local.Y);
            if (toSide <= toCap)
            {
                normal = radialDirection;
                distance = -toSide;
            }
            else
            {
                normal = new Vector3(0f, local.Y < 0 ? -1f : 1f, 0f);
                distance = -toCap;
            }
            return true;
        }
    }
}
