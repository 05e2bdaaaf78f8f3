using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PlatformUtil.Particles {
	/// <summary>
	/// Settings class controls the appearance and animation of a particle
	/// system. If you change these parameters, you will alter the look of
	/// the particle system. To create new effects, try starting with the
	/// default values, then tweak them one at a time to see what happens.
	/// </summary>
	public class ParticleSettings {
		// How many particles can be active at the same time?
		public int MaxParticles = 100;

		// If you use more than one ParticleSystem in the same level, you
		// will want to give each one a different textureName.
		public string TextureName;

		// How long should each particle live for?
		public TimeSpan Duration = TimeSpan.FromSeconds(1);

		// If you set this to a value greater than zero, you can make
		// up to that much random subtraction from the particle
		// duration. This is done only once when the particle is made,
		// and is intended to prevent all your particles vanishing at
		// the same instant in an unnatural way.
		public float DurationRandomness;

		// Control the range of possible speeds for particles
		// emitted by the particle system.
		public float MinXVelocity =0;
		/// <summary>
		/// With every velocity bound at zero, particles start with no emitted speed until these are
		/// set.
		/// </summary>
		public float MaxXVelocity =0;
		public float MinYVelocity =0;
		public float MaxYVelocity =0;
		public float MinZVelocity =0;
		public float MaxZVelocity =0;

		// Control the rotation speed
		public float MinRotateSpeed = 0;
		/// <summary>
		/// Zero by default, so particles do not spin.
		/// </summary>
		public float MaxRotateSpeed = 0;

		// Radius
		public float EmitterRadius;

		// If you set this greater than zero, the emitter velocity will
		// affect the starting velocity of each particle.
		public float EmitterVelocitySensitivity = 1;

		// Gravity is just another acceleration force that is applied
		// to the particle over its lifetime.
		public Vector3 Gravity = Vector3.Zero;

		// The particle end velocity
		public float EndVelocity = 1;

		// Range of values controlling the particle colors.
		public Color MinColor = Color.White;
		public Color MaxColor = Color.White;

		/// <summary>
		/// Start and end sizes share the same default of 100, so particles neither grow nor shrink
		/// unless these are changed.
		/// </summary>
		public float MinStartSize = 100;
		public float MaxStartSize = 100;
		public float MinEndSize = 100;
		public float MaxEndSize = 100;
		/// <summary>
		/// Blend settings for particles
		/// </summary>
		public Microsoft.Xna.Framework.Graphics.Blend SourceBlend = Blend.SourceAlpha, DestinationBlend = Blend.InverseSourceAlpha;

		public ParticleSettings() {
		}
	}
}
