/*
 * Gives each engine test class instance its own temporary content folder, a TestGame, an 800 by
 * 600 GraphicsDevice and freshly filled EngineResources. Helpers write texture, effect and model
 * assets in XNB form through XnbWriter, so the ContentManager can load them by name, and Dispose
 * removes the folder afterwards. Because EngineResources is static, the constructor overwrites it
 * for each instance, and the tests must not run in parallel.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WellaRia.Tests
{
    public record BoneSpec(string Name, Matrix Transform, int Parent);
    public record MeshSpec(string Name, int Bone, BoundingSphere Sphere, params int[] PartPrimitiveCounts);

    /// <summary>
    /// Fills EngineResources as a game does, over a content folder of the test's own.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps each test's assets apart.
        /// </summary>
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "wellaria-" + Guid.NewGuid());
        protected readonly TestGame Game = new TestGame();
        protected readonly GraphicsDevice Device = new GraphicsDevice(800, 600);

        protected EngineTest()
        {
            // Registered before the ContentManager is built from Game.Services, so that loaders
            // can find the device.
            Game.Services.AddService(typeof(IGraphicsDeviceService), Device);
            EngineResources.game = Game;
            EngineResources.graphicsDevice = Device;
            EngineResources.content = new ContentManager(Game.Services, Root);
            EngineResources.SpriteBatch = new SpriteBatch(Device);
            // A fixed seed makes random engine values, such as fog particle positions, repeat
            // between runs.
            EngineResources.random = new Random(1);
            EngineResources.camera = new Camera();
            // setUp takes the device, so it runs after the device is stored.
            EngineResources.camera.setUp(Device);
            // One 16 ms frame, so that EngineResources.gameTime is set before any test runs.
            Step(16);
        }

        /// <summary>One frame of the game, of the given length.</summary>
        protected void Step(double milliseconds)
        {
            Game.TargetElapsedTime = TimeSpan.FromMilliseconds(milliseconds);
            Game.Tick();
        }

        protected void Texture(string asset, int width, int height, Color color)
        {
            new XnbWriter().Object<Texture2DReader>(w =>
            {
                // Layout: width, height, then four bytes per pixel in R, G, B, A order, all the
                // same colour; a 2 by 2 texture writes 16 bytes.
                w.W.Write(width);
                w.W.Write(height);
                for (int i = 0; i < width * height; i++)
                    w.W.Write(new[] { color.R, color.G, color.B, color.A });
            }).Save(Root, asset);
        }

        /// <summary>An effect with one pass per technique.</summary>
        protected void Effect(string asset, string[] techniques, params string[] parameters)
        {
            Effect(asset, techniques, parameters, 1);
        }

        /// <summary>An effect whose techniques each have the given number of passes.</summary>
        protected void Effect(string asset, string[] techniques, string[] parameters, int passes)
        {
            new XnbWriter().Object<EffectReader>(w =>
            {
                // Layout: technique count, then for each technique its name, pass count and pass
                // names P0, P1 and so on, then the parameter count and names.
                w.W.Write(techniques.Length);
                foreach (string technique in techniques)
                {
                    w.W.Write(technique);
                    w.W.Write(passes);
                    for (int p = 0; p < passes; p++)
                        w.W.Write("P" + p);
                }
                w.W.Write(parameters.Length);
                foreach (string parameter in parameters)
                    w.W.Write(parameter);
            }).Save(Root, asset);
        }

        protected void Model(string asset, BoneSpec[] bones, MeshSpec[] meshes, Action<XnbWriter> tag)
        {
            new XnbWriter().Object<ModelReader>(w =>
            {
                // Each bone is written as name, matrix and parent index, with -1 for the root as
                // LoadMeshes uses.
                w.W.Write(bones.Length);
                foreach (BoneSpec bone in bones)
                {
                    w.W.Write(bone.Name);
                    w.RawMatrix(bone.Transform);
                    w.W.Write(bone.Parent);
                }
                w.W.Write(meshes.Length);
                foreach (MeshSpec mesh in meshes)
                {
                    w.W.Write(mesh.Name);
                    w.W.Write(mesh.Bone);
                    foreach (float f in new[] { mesh.Sphere.Center.X, mesh.Sphere.Center.Y, mesh.Sphere.Center.Z, mesh.Sphere.Radius })
                        w.W.Write(f);
                    // Each part writes six integers: three times its primitive count in the third
                    // place and the primitive count itself in the fifth.
                    w.W.Write(mesh.PartPrimitiveCounts.Length);
                    foreach (int primitives in mesh.PartPrimitiveCounts)
                        foreach (int value in new[] { 0, 0, primitives * 3, 0, primitives, 32 })
                            w.W.Write(value);
                }
                // A zero integer follows the meshes, then the caller writes the tag.
                w.W.Write(0);
                tag(w);
            }).Save(Root, asset);
        }

        /// <summary>A model of one root bone with one single-part mesh per sphere, named by the keys.</summary>
        protected Model LoadMeshes(string asset, params (string Name, BoundingSphere Sphere)[] meshes)
        {
            // Every mesh hangs on bone 0 with one part of 2 primitives, and the tag is written as
            // null.
            Model(asset, new[] { new BoneSpec("Root", Matrix.Identity, -1) },
                  Array.ConvertAll(meshes, m => new MeshSpec(m.Name, 0, m.Sphere, 2)), w => w.Null());
            return EngineResources.content.Load<Model>(asset);
        }

        public virtual void Dispose()
        {
            if (Directory.Exists(Root))
                Directory.Delete(Root, true);
        }
    }

    public class TestGame : Game
    {
        protected override void Update(GameTime gameTime)
        {
            // Engine code reads the frame time from EngineResources, so each tick stores it there
            // before the base update runs.
            EngineResources.gameTime = gameTime;
            base.Update(gameTime);
        }
    }
}
