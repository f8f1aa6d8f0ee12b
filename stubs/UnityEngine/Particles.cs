// Stand-in for UnityEngine (Unity engine particles): ParticleSystem keeps its settings and the particles set on it; nothing is simulated.
namespace UnityEngine
{
    /// <summary>Particle system: start colour, particle limit, play state and the particles last set.</summary>
    public sealed class ParticleSystem : Component
    {
        private int _maxParticles = 1000;
        private MinMaxGradient _startColor = new MinMaxGradient(Color.white);
        private Particle[] _particles = new Particle[0];

        /// <summary>View of the main settings; writes go to this system.</summary>
        public MainModule main { get { return new MainModule(this); } }

        public bool isPlaying { get; private set; }

        /// <summary>Number of live particles (those last given to SetParticles).</summary>
        public int particleCount { get { return _particles.Length; } }

        public void Play()
        {
            isPlaying = true;
        }

        /// <summary>Replaces the live particles with the first size entries (at most maxParticles).</summary>
        public void SetParticles(Particle[] particles, int size)
        {
            int count = Mathf.Min(Mathf.Min(size, particles.Length), _maxParticles);
            _particles = new Particle[count];
            System.Array.Copy(particles, _particles, count);
        }

        /// <summary>Main settings module (a handle on its system).</summary>
        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public int maxParticles
            {
                get { return _system._maxParticles; }
                set { _system._maxParticles = value; }
            }

            public MinMaxGradient startColor
            {
                get { return _system._startColor; }
                set { _system._startColor = value; }
            }
        }

        /// <summary>Colour setting; only the constant-colour form is used.</summary>
        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public Color color { get; set; }
        }

        /// <summary>One particle's state.</summary>
        public struct Particle
        {
            public Vector3 position { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
        }
    }
}
