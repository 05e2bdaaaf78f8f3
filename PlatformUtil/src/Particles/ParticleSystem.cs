using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PlatformUtil.Particles
{
    /// <summary>
    /// Base of a particle effect. A subclass fills in the ParticleSettings; the owner gives the
    /// camera every frame and adds particles. Particles are moved on the CPU and drawn as
    /// camera-facing textured quads with the built-in BasicEffect.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        // One live particle: how it started and how long it has lived, in seconds.
        private struct Particle
        {
            public Vector3 Position;
            public Vector3 Velocity;
            public Color Color;
            public float StartSize;
            public float EndSize;
            public float RotateSpeed;
            public float Duration;
            public float Age;
        }

        private readonly ContentManager _content;
        private readonly ParticleSettings _settings = new ParticleSettings();
        private readonly Random _random = new Random();

        // Live particles are kept packed at the front of the array.
        private Particle[] _particles;
        private int _particleCount;

        // Four corners and six indices per particle.
        private VertexPositionColorTexture[] _vertices;
        private short[] _indices;

        private BasicEffect _effect;
        private BlendState _blendState;

        private Matrix _view = Matrix.Identity;
        private Matrix _projection = Matrix.Identity;

        protected ParticleSystem(Game game, ContentManager content)
            : base(game)
        {
            _content = content;
        }

        /// <summary>
        /// Fills in the settings that give this system its look.
        /// </summary>
        protected abstract void InitializeSettings(ParticleSettings settings);

        /// <summary>
        /// Reads the settings and makes what drawing needs. Done here and not in Initialize:
        /// Initialize runs again when the system is added to Game.Components, LoadContent once.
        /// </summary>
        protected override void LoadContent()
        {
            InitializeSettings(_settings);

            _particles = new Particle[_settings.MaxParticles];
            _vertices = new VertexPositionColorTexture[_settings.MaxParticles * 4];
            _indices = new short[_settings.MaxParticles * 6];

            for (int i = 0; i < _settings.MaxParticles; i++)
            {
                _vertices[i * 4 + 0].TextureCoordinate = new Vector2(0, 0);
                _vertices[i * 4 + 1].TextureCoordinate = new Vector2(1, 0);
                _vertices[i * 4 + 2].TextureCoordinate = new Vector2(1, 1);
                _vertices[i * 4 + 3].TextureCoordinate = new Vector2(0, 1);

                _indices[i * 6 + 0] = (short)(i * 4 + 0);
                _indices[i * 6 + 1] = (short)(i * 4 + 1);
                _indices[i * 6 + 2] = (short)(i * 4 + 2);
                _indices[i * 6 + 3] = (short)(i * 4 + 0);
                _indices[i * 6 + 4] = (short)(i * 4 + 2);
                _indices[i * 6 + 5] = (short)(i * 4 + 3);
            }

            _effect = new BasicEffect(GraphicsDevice);
            _effect.TextureEnabled = true;
            _effect.VertexColorEnabled = true;
            _effect.World = Matrix.Identity;
            _effect.Texture = _content.Load<Texture2D>(_settings.TextureName);

            _blendState = new BlendState();
            _blendState.ColorSourceBlend = _settings.SourceBlend;
            _blendState.AlphaSourceBlend = _settings.SourceBlend;
            _blendState.ColorDestinationBlend = _settings.DestinationBlend;
            _blendState.AlphaDestinationBlend = _settings.DestinationBlend;
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            _view = view;
            _projection = projection;
        }

        /// <summary>
        /// Starts a particle at a random point within EmitterRadius of the position, in the
        /// ground (XZ) plane. When MaxParticles are alive the new particle is dropped.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            if (_particleCount == _particles.Length)
                return;

            Particle particle;

            float angle = RandomBetween(0, MathHelper.TwoPi);
            float radius = _settings.EmitterRadius * (float)Math.Sqrt(_random.NextDouble());
            particle.Position = position + new Vector3((float)Math.Cos(angle) * radius, 0, (float)Math.Sin(angle) * radius);

            particle.Velocity = velocity * _settings.EmitterVelocitySensitivity + new Vector3(
                RandomBetween(_settings.MinXVelocity, _settings.MaxXVelocity),
                RandomBetween(_settings.MinYVelocity, _settings.MaxYVelocity),
                RandomBetween(_settings.MinZVelocity, _settings.MaxZVelocity));

            particle.Color = Color.Lerp(_settings.MinColor, _settings.MaxColor, (float)_random.NextDouble());
            particle.StartSize = RandomBetween(_settings.MinStartSize, _settings.MaxStartSize);
            particle.EndSize = RandomBetween(_settings.MinEndSize, _settings.MaxEndSize);
            particle.RotateSpeed = RandomBetween(_settings.MinRotateSpeed, _settings.MaxRotateSpeed);

            // Up to DurationRandomness (a fraction) is taken off the duration.
            particle.Duration = (float)_settings.Duration.TotalSeconds
                * (1 - _settings.DurationRandomness * (float)_random.NextDouble());
            particle.Age = 0;

            _particles[_particleCount++] = particle;
        }

        /// <summary>
        /// Ages every particle by the frame's elapsed game time and retires those whose
        /// lifetime has passed (the last live particle takes the retired one's slot).
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            int i = 0;
            while (i < _particleCount)
            {
                _particles[i].Age += elapsed;

                if (_particles[i].Age >= _particles[i].Duration)
                    _particles[i] = _particles[--_particleCount];
                else
                    i++;
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (_particleCount == 0)
                return;

            // The camera's right and up directions in world space.
            Vector3 right = new Vector3(_view.M11, _view.M21, _view.M31);
            Vector3 up = new Vector3(_view.M12, _view.M22, _view.M32);

            for (int i = 0; i < _particleCount; i++)
            {
                Particle particle = _particles[i];
                float age = particle.Age / particle.Duration;

                // Speed goes linearly from the start velocity to EndVelocity times it over the
                // lifetime; gravity pulls as the classic particle shader does (Gravity * age *
                // normalized age), which the subclasses' numbers were chosen for.
                Vector3 position = particle.Position
                    + particle.Velocity * particle.Age * (1 + (_settings.EndVelocity - 1) * age / 2)
                    + _settings.Gravity * particle.Age * age;

                float halfSize = MathHelper.Lerp(particle.StartSize, particle.EndSize, age) / 2;
                float rotation = particle.RotateSpeed * particle.Age;
                float cos = (float)Math.Cos(rotation) * halfSize;
                float sin = (float)Math.Sin(rotation) * halfSize;
                Vector3 across = right * cos + up * sin;
                Vector3 along = up * cos - right * sin;

                // Fades in quickly and out slowly, brightest (about x1) a third of the way through.
                Color color = particle.Color;
                color.A = (byte)(color.A * age * (1 - age) * (1 - age) * 6.7f);

                int v = i * 4;
                _vertices[v + 0].Position = position - across + along;
                _vertices[v + 1].Position = position + across + along;
                _vertices[v + 2].Position = position + across - along;
                _vertices[v + 3].Position = position - across - along;
                _vertices[v + 0].Color = color;
                _vertices[v + 1].Color = color;
                _vertices[v + 2].Color = color;
                _vertices[v + 3].Color = color;
            }

            GraphicsDevice device = GraphicsDevice;
            BlendState oldBlendState = device.BlendState;
            DepthStencilState oldDepthStencilState = device.DepthStencilState;

            device.BlendState = _blendState;
            device.DepthStencilState = DepthStencilState.DepthRead;

            _effect.View = _view;
            _effect.Projection = _projection;
            _effect.CurrentTechnique.Passes[0].Apply();

            device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, _vertices, 0, _particleCount * 4,
                _indices, 0, _particleCount * 2);

            device.BlendState = oldBlendState;
            device.DepthStencilState = oldDepthStencilState;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _effect != null)
            {
                _effect.Dispose();
                _blendState.Dispose();
            }

            base.Dispose(disposing);
        }

        private float RandomBetween(float min, float max)
        {
            return min + (float)_random.NextDouble() * (max - min);
        }
    }
}
