using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace WellaRia
{
    /// <summary>
    /// Keeps the particles an emitter feeds it, up to the number the game sizes it for; once full,
    /// further particles are dropped.
    /// </summary>
    public class ParticleSystem
    {
        public struct Particle
        {
            public Vector3 Position;
            public Vector3 Velocity;
        }

        int maxParticles;
        List<Particle> particles;

        public ParticleSystem(int maxParticles)
        {
            this.maxParticles = maxParticles;
            particles = new List<Particle>(maxParticles);
        }

        /// <summary>
        /// The particles kept, oldest first.
        /// </summary>
        public IList<Particle> Particles
        {
            get { return particles; }
        }

        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            if (particles.Count < maxParticles)
            {
                Particle particle;
                particle.Position = position;
                particle.Velocity = velocity;
                particles.Add(particle);
            }
        }

        public void Cleanup()
        {
            particles.Clear();
        }
    }
}
