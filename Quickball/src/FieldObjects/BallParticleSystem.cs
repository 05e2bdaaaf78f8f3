/*
 * Configures a particle system whose particles stay exactly where they are emitted, with no
 * velocity, spin, gravity, emitter spread or inheritance of emitter motion. Each particle is
 * tinted a fixed brightened Ball.DEFAULT_BALL_COLOR and shrinks from size 10 to 1 over exactly 0.8
 * seconds.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using PlatformUtil.Particles;

namespace Quickball.FieldObjects
{
    public class BallParticleSystem : ParticleSystem
    {
        public const float PARTICLE_ALPHA = 0.8f;

        public BallParticleSystem(Game game, ContentManager content)
            : base(game, content) { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "sprites/particle2";

            // This caps the number of live particles the system can hold at once.
            settings.MaxParticles = 15000;

            settings.Duration = TimeSpan.FromSeconds(.8f);

            // With no randomness, every particle lives exactly 0.8 seconds.
            settings.DurationRandomness = 0;

            settings.EmitterVelocitySensitivity = 0f;

            settings.MinXVelocity = 0;
            settings.MaxXVelocity = 0;

            settings.MinYVelocity = 0;
            settings.MaxYVelocity = 0;

            settings.MinZVelocity = 0;
            settings.MaxZVelocity = 0;

            // MinColor and MaxColor are identical, so there is no per-particle variation. Scaling
            // by 1.2 brightens the ball colour, and any channel pushed above 1 is clamped when
            // converted to Color.
            settings.MinColor = new Color(
                new Vector4(
                    Ball.DEFAULT_BALL_COLOR * 1.2f,
                    0.85f
                )
            );
            settings.MaxColor = new Color(
                new Vector4(
                    Ball.DEFAULT_BALL_COLOR * 1.2f,
                    0.85f
                )
            );

            settings.MinRotateSpeed = 0;
            settings.MaxRotateSpeed = 0;

            // Because Min equals Max for both start and end size, every particle shrinks
            // identically from 10 to 1.
            settings.MinStartSize = 10;
            settings.MaxStartSize = 10;

            settings.MinEndSize = 1;
            settings.MaxEndSize = 1;

            settings.Gravity = Vector3.Zero;
            settings.EmitterRadius = 0f;
        }
    }
}
