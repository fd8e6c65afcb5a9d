using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WellaRia
{
    // Helper for objects that want to create streams of smoke or fire particles.
    public class ParticleEmitter
    {
        ParticleSystem particleSystem;
        float timeBetweenParticles;
        Vector3 previousPosition;
        float timeLeftOver;
        public ParticleEmitter(ParticleSystem particleSystem,
            float particlesPerSecond, Vector3 initialPosition)
        {
            this.particleSystem = particleSystem;
            // A rate of 10 gives 0.1 seconds between particles.
            this.timeBetweenParticles = 1.0f / particlesPerSecond;
            this.previousPosition = initialPosition;
            // The per-call Update cycles over this truncated count, which Restart leaves
            // unchanged.
            numberOfParticles = (int)particlesPerSecond;
        }

        /// <summary>
        /// Programatically clean up the object.
        /// </summary>
        public void Cleanup()
        {
            if (particleSystem != null)
                particleSystem.Cleanup();
            // With the null check, a second Cleanup does nothing.
            particleSystem = null;
        }

        /// <summary>
        /// Restart the emitter at the given position.
        /// </summary>
        /// <param name="particlesPerSecond"></param>
        /// <param name="initialPosition"></param>
        public void Restart(float particlesPerSecond,
            Vector3 initialPosition)
        {
            this.timeBetweenParticles = 1.0f / particlesPerSecond;
            this.previousPosition = initialPosition;
        }

        /// <summary>
        /// Update the emitter.
        /// </summary>
        /// <param name="gameTime">GameTime of the game.</param>
        /// <param name="newPosition">The emitter's new position.</param>
        public void Update(GameTime gameTime, Vector3 newPosition)
        {
            if (null == gameTime)
            {
                throw new ArgumentNullException("gameTime");
            }

            // Spawn new particles at a constant rate.
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // A zero-length frame skips spawning, which also keeps mu's divisor nonzero, but still
            // records the position.
            if (elapsedTime > 0)
            {
                // Work out the optimal velocity for particle spawning based on how
                // fast the emitter has moved since the previous update.
                Vector3 velocity = (newPosition - previousPosition) / elapsedTime;

                float timeToSpend = timeLeftOver + elapsedTime;
                // Leftover time is spent first, so currentTime starts behind the frame. With 0.03
                // left over, a 0.1 interval and a 0.1 frame, the first particle gets mu 0.7.
                float currentTime = -timeLeftOver;

                // Strict comparison: a remainder exactly equal to the interval carries to the next
                // frame.
                while (timeToSpend > timeBetweenParticles)
                {
                    currentTime += timeBetweenParticles;
                    timeToSpend -= timeBetweenParticles;

                    float mu = currentTime / elapsedTime;

                    // Spreads particles along the path moved this frame instead of bunching them
                    // at one point.
                    Vector3 pos = Vector3.Lerp(previousPosition, newPosition, mu);

                    particleSystem.AddParticle(pos, velocity);
                }

                // Carrying the remainder keeps the rate steady over uneven frame times.
                timeLeftOver = timeToSpend;
            }
            previousPosition = newPosition;
        }

        int nextParticle;
        int numberOfParticles;

        Vector3 myLastpos;
        Vector3 targetPos;

        /// <summary>
        /// Adds one particle per call when the count is at least 1 and none when it is 0, at the
        /// position passed two calls earlier.
        /// </summary>
        public void Update(Vector3 newPosition)
        {
            for (int i = 0; i < numberOfParticles; i++)
            {
                if (i == nextParticle)
                {
                    particleSystem.AddParticle(myLastpos, Vector3.Zero);
                }
            }

            nextParticle++;

            if (nextParticle >= numberOfParticles)
            {
                nextParticle = 0;
            }

            myLastpos = targetPos;
            targetPos = newPosition;
        }
    }
}
