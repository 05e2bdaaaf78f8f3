// Stand-in for the space of the old BEPUphysics engine (BEPUphysics.Space), which no registry serves
// in that version. It moves the active spheres and makes them bounce off the static boxes and
// cylinders; spheres do not collide with each other.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using BEPUphysics.Entities;

namespace BEPUphysics
{
    public class Space
    {
        /// <summary>Longest step, in simulated seconds, so a resting sphere settles smoothly.</summary>
        const float MAX_STEP_TIME = 0.01f;

        /// <summary>Largest move in one step as a share of the radius: a sphere can never step past a thin entity.</summary>
        const float MAX_STEP_MOVE = 0.5f;

        /// <summary>Slower approaches (units per second) do not bounce, so a sphere comes to rest.</summary>
        const float BOUNCE_SPEED_THRESHOLD = 1f;

        /// <summary>A gap this small still counts as touching.</summary>
        const float CONTACT_MARGIN = 0.01f;

        readonly List<Entity> _entities = new List<Entity>();
        readonly ReadOnlyCollection<Entity> _readOnlyEntities;
        readonly SimulationSettings.SimulationSettings _simulationSettings = new SimulationSettings.SimulationSettings();
        readonly List<Entity> _touching = new List<Entity>();
        readonly List<Entity> _ended = new List<Entity>();

        public Space()
        {
            _readOnlyEntities = _entities.AsReadOnly();
        }

        public SimulationSettings.SimulationSettings SimulationSettings
        {
            get { return _simulationSettings; }
        }

        public ReadOnlyCollection<Entity> Entities { get { return _readOnlyEntities; } }

        public void Add(Entity entity)
        {
            _entities.Add(entity);
        }

        public void Remove(Entity entity)
        {
            _entities.Remove(entity);
            Sphere sphere = entity as Sphere;
            if (sphere != null)
                sphere.Contacts.Clear();
        }

        /// <summary>Advances the simulation by the elapsed game time times the time scale.</summary>
        public void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds * _simulationSettings.TimeStep.TimeScale;
            if (dt <= 0f)
                return;

            for (int i = 0; i < _entities.Count; i++)
            {
                Sphere sphere = _entities[i] as Sphere;
                if (sphere == null)
                    continue;
                if (!sphere.IsActive)
                {
                    // A held sphere touches nothing; its old contacts end without the event.
                    sphere.Contacts.Clear();
                    continue;
                }
                updateSphere(sphere, dt);
            }
        }

        void updateSphere(Sphere sphere, float dt)
        {
            Vector3 gravity = sphere.IsAffectedByGravity ? _simulationSettings.MotionUpdate.Gravity : Vector3.Zero;
            // The fastest the sphere can go this update, gravity included; bounces only slow it.
            float topSpeed = sphere.LinearVelocity.Length() + gravity.Length() * dt;
            int steps = Math.Max((int)Math.Ceiling(dt / MAX_STEP_TIME),
                (int)Math.Ceiling(topSpeed * dt / (sphere.Radius * MAX_STEP_MOVE)));
            float h = dt / steps;

            for (int step = 0; step < steps; step++)
            {
                Vector3 velocity = sphere.LinearVelocity + gravity * h;
                Vector3 position = sphere.CenterPosition + velocity * h;
                _touching.Clear();

                for (int j = 0; j < _entities.Count; j++)
                {
                    Entity other = _entities[j];
                    Vector3 normal;
                    float depth;
                    if (other == sphere || !other.FindContact(position, sphere.Radius, out normal, out depth)
                        || depth < -CONTACT_MARGIN)
                    {
                        continue;
                    }
                    _touching.Add(other);
                    if (depth > 0f)
                        position += normal * depth;
                    velocity = respond(sphere, other, velocity, normal);
                }

                sphere.CenterPosition = position;
                sphere.LinearVelocity = velocity;

                _ended.Clear();
                for (int k = 0; k < sphere.Contacts.Count; k++)
                {
                    if (!_touching.Contains(sphere.Contacts[k]))
                        _ended.Add(sphere.Contacts[k]);
                }
                sphere.Contacts.Clear();
                sphere.Contacts.AddRange(_touching);
                for (int k = 0; k < _ended.Count; k++)
                    sphere.EventManager.OnCollisionPairRemoved(sphere, _ended[k]);
            }
        }

        /// <summary>
        /// The sphere's new velocity after touching other along normal: the approaching part is
        /// turned back, scaled by the smaller of the two bouncinesses (not at all when slow, so the
        /// sphere settles), and the sliding part loses up to the average friction times that change.
        /// </summary>
        static Vector3 respond(Sphere sphere, Entity other, Vector3 velocity, Vector3 normal)
        {
            float approach = Vector3.Dot(velocity, normal);
            if (approach >= 0f)
                return velocity;

            float bounciness = -approach > BOUNCE_SPEED_THRESHOLD ? Math.Min(sphere.Bounciness, other.Bounciness) : 0f;
            float normalChange = -approach * (1f + bounciness);
            velocity += normal * normalChange;

            Vector3 sliding = velocity - normal * Vector3.Dot(velocity, normal);
            float slidingSpeed = sliding.Length();
            if (slidingSpeed > 0f)
            {
                float friction = (sphere.DynamicFriction + other.DynamicFriction) / 2f;
                velocity -= sliding * (Math.Min(slidingSpeed, friction * normalChange) / slidingSpeed);
            }
            return velocity;
        }
    }
}
