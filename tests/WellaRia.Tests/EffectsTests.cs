/*
 * Draws the fog, quad and ribbon trail against the test GraphicsDevice and inspects the recorded
 * draw calls: primitive type and count, vertices, index order, effect parameters and the render
 * states left afterwards. LoadedFog and the quad test write the shader and texture assets they
 * need before loading. DrawFog and DrawRibbon return the vertices of the latest draw so updates
 * can be compared frame to frame. Particle positions come from the Random(1) seeded by EngineTest,
 * so they repeat from run to run.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace WellaRia.Tests
{
    public class EffectsTests : EngineTest
    {
        Fog LoadedFog()
        {
            // The Fog technique and these parameters are all the effect holds; they are written
            // before LoadContent so that loading finds them.
            Effect("Effects\\FogShader", new[] { "Fog" }, "Projection", "ViewportHeight", "WVPMatrix", "SpriteTexture",
                   "StartSize", "EndSize", "MinColor", "MaxColor");
            Texture("Textures\\Particles\\Particle2", 2, 2, Color.White);
            Fog fog = new Fog();
            fog.LoadContent();
            return fog;
        }

        VertexPositionColor[] DrawFog(Fog fog)
        {
            fog.Draw(Matrix.Identity);
            // Returns the vertices of the last draw only, since each call to Draw records a new
            // entry.
            return (VertexPositionColor[])Device.DrawCalls.Last().Vertices;
        }

        [Fact]
        public void FogDrawsEveryParticleAsOnePointListAndRestoresTheStates()
        {
            Fog fog = LoadedFog();
            Matrix view = Matrix.CreateLookAt(new Vector3(0, 500, 500), Vector3.Zero, Vector3.Up);
            fog.Draw(view);

            DrawCall call = Device.DrawCalls.Single();
            // 1500 particles drawn in one PointList call, all at height 100 within a 4000-wide
            // square around the origin.
            Assert.Equal((PrimitiveType.PointList, 1500), (call.PrimitiveType, call.PrimitiveCount));
            Assert.All((VertexPositionColor[])call.Vertices, v =>
            {
                Assert.Equal(100, v.Position.Y);
                Assert.InRange(v.Position.X, -2000, 2000);
                Assert.InRange(v.Position.Z, -2000, 2000);
            });
            Assert.Equal(VertexPositionColor.VertexElements, call.VertexDeclaration.GetVertexElements());
            Assert.Equal(view * EngineResources.camera.ProjectionMatrix, call.Parameters["WVPMatrix"]);
            // 600 is the height of the 800 by 600 device that EngineTest creates.
            Assert.Equal(600, call.Parameters["ViewportHeight"]);
            Assert.Same(EngineResources.content.Load<Texture2D>("Textures\\Particles\\Particle2"), call.Parameters["SpriteTexture"]);

            RenderState state = Device.RenderState;
            // After drawing, blending and point sprites are expected off, and the depth test and
            // depth writes on.
            Assert.Equal((false, false, true, true), (state.AlphaBlendEnable, state.PointSpriteEnable, state.DepthBufferEnable, state.DepthBufferWriteEnable));
            Assert.Equal((Blend.SourceAlpha, Blend.InverseSourceAlpha, 256f), (state.SourceBlend, state.DestinationBlend, state.PointSizeMax));
        }

        [Fact]
        public void FogDriftsTowardMinusXAndWrapsPastMinus2000()
        {
            Fog fog = LoadedFog();
            VertexPositionColor[] start = DrawFog(fog);
            fog.Update();
            VertexPositionColor[] moved = DrawFog(fog);
            for (int i = 0; i < start.Length; i++)
                Assert.Equal(start[i].Position.X - 0.25f, moved[i].Position.X, 3);

            // Index of the leftmost particle, the first to reach the wrap.
            int last = Array.FindIndex(start, v => v.Position.X == start.Min(s => s.Position.X));
            // 100 updates drift only 25 units, so this relies on the seeded leftmost particle
            // lying within 25 of -2000; the loop stops once it is back on the positive side.
            for (int i = 0; i < 100 && moved[last].Position.X < 0; i++)
            {
                fog.Update();
                moved = DrawFog(fog);
            }
            // After wrapping, the particle is expected at 1999.75, a quarter step below 2000, with
            // its height and Z kept.
            Assert.Equal(new Vector3(1999.75f, 100, start[last].Position.Z), moved[last].Position);
        }

        [Fact]
        public void AQuadDrawsTwoTexturedTrianglesWithItsEffect()
        {
            Effect("Effects\\QuadRender\\QuadRender", new[] { "Quad" }, "view", "projection", "diffuseTexture", "world");
            Texture("Textures\\Sign", 1, 1, Color.Red);
            Texture2D texture = EngineResources.content.Load<Texture2D>("Textures\\Sign");
            Matrix world = Matrix.CreateTranslation(new Vector3(4, 0, 0));

            // Origin (0,0,-1), normal +Z, up +Y, width 2 and height 1, so the corners lie 1 left
            // and right and 0.5 above and below the origin at Z -1.
            Quad quad = new Quad(new Vector3(0, 0, -1), new Vector3(0, 0, 1), Vector3.Up, 2, 1);
            quad.Draw(texture, world);

            DrawCall call = Device.DrawCalls.Single();
            Assert.Equal((PrimitiveType.TriangleList, 2), (call.PrimitiveType, call.PrimitiveCount));
            // The two triangles share the edge between vertices 1 and 2.
            Assert.Equal(new[] { 0, 1, 2, 2, 1, 3 }, call.Indices);
            VertexPositionNormalTexture[] vertices = (VertexPositionNormalTexture[])call.Vertices;
            Assert.Equal(new[] { new Vector3(-1, -0.5f, -1), new Vector3(-1, 0.5f, -1), new Vector3(1, -0.5f, -1), new Vector3(1, 0.5f, -1) },
                         vertices.Select(v => v.Position));
            Assert.All(vertices, v => Assert.Equal(new Vector3(0, 0, 1), v.Normal));
            // The expected view looks from (0,0,2) at the origin, and the projection uses a 45
            // degree field of view, aspect 1 and depth 1 to 5000.
            Assert.Equal(Matrix.CreateLookAt(new Vector3(0, 0, 2), Vector3.Zero, Vector3.Up), call.Parameters["view"]);
            Assert.Equal(Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 1, 1, 5000), call.Parameters["projection"]);
            Assert.Same(texture, call.Parameters["diffuseTexture"]);
            Assert.Equal(world, call.Parameters["world"]);
        }

        VertexPositionColor[] DrawRibbon(RibbonTrail ribbon)
        {
            ribbon.Draw(Device, EngineResources.gameTime);
            DrawCall call = Device.DrawCalls.Last();
            // A strip of n vertices makes n minus 2 triangles, so 81 triangles means 83 vertices.
            Assert.Equal((PrimitiveType.TriangleStrip, 81), (call.PrimitiveType, call.PrimitiveCount));
            return (VertexPositionColor[])call.Vertices;
        }

        [Fact]
        public void ARibbonFollowsItsPointShrinkingAndFadingTowardItsTail()
        {
            RibbonTrail ribbon = new RibbonTrail(Vector3.Zero);
            VertexPositionColor[] v = DrawRibbon(ribbon);
            Assert.Equal(83, v.Length);
            Assert.Equal(new[] { Color.Red, Color.Yellow, Color.Green }, v.Take(3).Select(x => x.Color));
            // The first three vertices sit apart at (-10,0,0) in red, yellow and green; the other
            // 80 form the trail, all at the start point.
            Assert.All(v.Take(3), x => Assert.Equal(new Vector3(-10, 0, 0), x.Position));
            Assert.All(v.Skip(3), x => Assert.Equal(Vector3.Zero, x.Position));
            // Colours are RGBA: the head has alpha 249 and the tail alpha 0.
            Assert.Equal(new Color(255, 255, 249, 249), v[3].Color);
            Assert.Equal(new Color(255, 255, 10, 0), v[82].Color);
            for (int i = 5; i < 83; i += 2)
                Assert.True(v[i].Color.A < v[i - 2].Color.A && v[i].Color == v[i + 1].Color);

            // Moving along X, the head spreads across the motion, along Z.
            ribbon.Position = new Vector3(10, 0, 0);
            ribbon.Update(EngineResources.gameTime);
            ribbon.Update(EngineResources.gameTime);
            v = DrawRibbon(ribbon);
            // Two updates at the new point put the first pair at Z ±9.75 and the second at ±9.5,
            // both at X 10, while the third pair stays at the origin.
            Assert.Equal(new[] { 9.75f, -9.75f, 9.5f, -9.5f, 0, 0 }, v.Skip(3).Take(6).Select(x => x.Position.Z));
            Assert.Equal(new[] { 10f, 10, 10, 10, 0, 0 }, v.Skip(3).Take(6).Select(x => x.Position.X));

            ribbon.ResetVertices(new Vector3(5, 5, 5));
            // ResetVertices puts every trail vertex at the given point.
            Assert.All(DrawRibbon(ribbon).Skip(3), x => Assert.Equal(new Vector3(5, 5, 5), x.Position));
        }
    }
}
