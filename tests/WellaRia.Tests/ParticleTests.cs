/*
 * Tests the particle emitter against one particle system, and checks a light's defaults and
 * setters. Each emitter test feeds in positions and frame times, then reads back the positions and
 * velocities of the system's particles in the order they were emitted. Frame turns seconds into
 * the GameTime whose length the timed Update treats as the frame's elapsed time.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace WellaRia.Tests
{
    public class ParticleTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so every test starts with an
        /// empty system. Within one test, all emitters add to this same system, which is why later
        /// asserts skip or count the earlier particles.
        /// </summary>
        readonly ParticleSystem system = new ParticleSystem(100);

        static GameTime Frame(double seconds)
        {
            return new GameTime(TimeSpan.FromSeconds(seconds));
        }

        [Fact]
        public void UpdateSpreadsParticlesAlongThePathAtTheRateCarryingTheRemainder()
        {
            ParticleEmitter emitter = new ParticleEmitter(system, 4, Vector3.Zero);

            // At 4 per second a particle is due every 0.25 s. This 0.625 s frame emits at 0.25 s
            // and 0.5 s, at 4 and 8 along the 10-unit path. Their velocity is 10 / 0.625 = 16, and
            // 0.125 s carries over.
            emitter.Update(Frame(0.625), new Vector3(10, 0, 0));
            // The carried 0.125 s places the next particle 0.125 / 0.375 of the way along the
            // 6-unit move, at z = 2. The particle due exactly at the frame's end is not emitted in
            // this frame.
            emitter.Update(Frame(0.375), new Vector3(10, 0, 6));
            // A zero-length frame emits nothing and only moves the emitter. The next update then
            // places the pending particle at (50, 0, 6), with velocity 2 / 0.125 = 16.
            emitter.Update(Frame(0), new Vector3(50, 0, 6));
            emitter.Update(Frame(0.125), new Vector3(50, 0, 8));

            Assert.Equal(new[] { new Vector3(4, 0, 0), new Vector3(8, 0, 0), new Vector3(10, 0, 2), new Vector3(50, 0, 6) },
                         system.Particles.Select(p => p.Position));
            Assert.Equal(new[] { new Vector3(16, 0, 0), new Vector3(16, 0, 0), new Vector3(0, 0, 16), new Vector3(0, 0, 16) },
                         system.Particles.Select(p => p.Velocity));

            // Restart drops the carried time. At 8 per second, one particle comes at the frame's
            // start and one 0.125 s in, halfway along the 4-unit move.
            emitter.Restart(8, new Vector3(0, 100, 0));
            emitter.Update(Frame(0.25), new Vector3(0, 100, 4));
            Assert.Equal(new[] { new Vector3(0, 100, 0), new Vector3(0, 100, 2) }, system.Particles.Skip(4).Select(p => p.Position));

            Assert.Throws<ArgumentNullException>(() => emitter.Update(null, Vector3.Zero));

            // A second Cleanup must not throw, and afterwards the system is empty.
            emitter.Cleanup();
            emitter.Cleanup();
            Assert.Empty(system.Particles);
        }

        [Fact]
        public void PerCallUpdateAddsOneParticleAtThePositionPassedTwoCallsBefore()
        {
            ParticleEmitter emitter = new ParticleEmitter(system, 3, Vector3.Zero);
            // Without a GameTime, each call adds one particle at the position given two calls
            // earlier. The start position fills the first two, so four calls give X values of 0,
            // 0, 1 and 2.
            for (int i = 1; i <= 4; i++)
                emitter.Update(new Vector3(i, 0, 0));
            Assert.Equal(new[] { 0f, 0f, 1f, 2f }, system.Particles.Select(p => p.Position.X));

            // At a rate of 0.5, three calls add nothing, so the count stays at the first emitter's
            // four.
            ParticleEmitter slow = new ParticleEmitter(system, 0.5f, Vector3.Zero);
            slow.Update(Vector3.One);
            slow.Update(Vector3.One);
            slow.Update(Vector3.One);
            Assert.Equal(4, system.Particles.Count);
        }

        [Fact]
        public void ALightCarriesItsLoadedSpriteAndTheSettingsGiven()
        {
            Texture2D texture = new Texture2D(null, 2, 2);
            // Before any setter runs, the light is active and points down along (0, -1, 0).
            Light light = new Light(new Vector4(1, 2, 3, 1), texture);

            Assert.Same(texture, light.pointSprite.Texture);
            Assert.Equal(new Vector4(1, 2, 3, 1), light.Position);
            Assert.True(light.Active);
            Assert.Equal(new Vector3(0, -1, 0), light.Direction);

            light.Color = Color.Red;
            light.Range = 80;
            light.Falloff = 3;
            light.Strength = 0.5f;
            light.Active = false;
            Assert.Equal((Color.Red, 80f, 3f, 0.5f, false), (light.Color, light.Range, light.Falloff, light.Strength, light.Active));

            light.Cleanup();
            Assert.Null(light.instanceParameter);
        }
    }
}
