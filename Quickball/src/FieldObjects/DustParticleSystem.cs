/*
 * Configures the base particle system for short-lived, slowly falling specks tinted between black
 * and a sandy tan at half alpha.
 */
using System;
using PlatformUtil.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;

namespace Quickball.FieldObjects
{
    public class DustParticleSystem : ParticleSystem
    {
        public const float PARTICLE_ALPHA = 0.8f;

        public DustParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "sprites/particle2";

            // At most 15000 particles can be live at once.
            settings.MaxParticles = 15000;

            // Each particle lives about 1.2 seconds, with 0.6 randomness applied to that span.
            settings.Duration = TimeSpan.FromSeconds(1.2f);
            settings.DurationRandomness = 0.6f;
            // Zero sensitivity means particles ignore the emitter's own movement.
            settings.EmitterVelocitySensitivity = 0f;

            // Small random sideways and upward launch speeds; the downward gravity of 18 then
            // pulls the specks back down.
            settings.MinXVelocity = -18f;
            settings.MaxXVelocity = 18f;

            settings.MinYVelocity = 0;
            settings.MaxYVelocity = 32;

            settings.MinZVelocity = -18;
            settings.MaxZVelocity = 18;

            settings.MinColor = new Color(0f, 0f, 0f, 0.5f);
            settings.MaxColor = new Color(0.82f, 0.71f, 0.55f, 0.5f);

            settings.MinRotateSpeed = 0f;
            settings.MaxRotateSpeed = 0f;

            settings.MinStartSize = 1.2f;
            settings.MaxStartSize = 2.4f;

            // Particles shrink from a start size of 1.2 to 2.4 down to 0.1 to 0.2 over their life.
            settings.MinEndSize = 0.1f;
            settings.MaxEndSize = 0.2f;

            settings.Gravity = Vector3.Down * 18f;

            settings.EmitterRadius = 6f;
        }
    }
}
