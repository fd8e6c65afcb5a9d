/*
 * Exercises the shared Camera held in EngineResources: the scripted fly-in, framing the players,
 * the winner orbit, shake, fading parts that block the view of a player, merged collision boxes,
 * heading tracking and debug box drawing. Each test gets a fresh camera from the EngineTest
 * constructor, and the constructor here resets the static EngineGlobals that the camera reads.
 * Parts builds a loaded Model through EngineTest so that each ModelPart wraps a real mesh. Box
 * makes cubes from a centre and a half size, and the two AssertNear helpers check geometry within
 * tolerances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace WellaRia.Tests
{
    public class CameraTests : EngineTest
    {
        /// <summary>
        /// Read through EngineResources on each use, so it is the Camera that the EngineTest
        /// constructor created and set up for the current test.
        /// </summary>
        Camera camera { get { return EngineResources.camera; } }
        /// <summary>
        /// The players span -300 to 300 in both X and Z; the fourth also sits 50 up, and the
        /// framing test expects that not to enlarge the scene sphere.
        /// </summary>
        readonly Vector3[] players = { new Vector3(-300, 0, 0), new Vector3(300, 0, 0), new Vector3(0, 0, -300), new Vector3(0, 50, 300) };

        public CameraTests()
        {
            // These statics outlive a test, and
            // UpdateFramesThePlayersAndMirrorsTheEyeAcrossTheWater changes two of them, so each
            // test starts from scale 1, no offset and water at height 10, which puts mirrored eyes
            // at 20 minus their height.
            EngineGlobals.camBackAmount = 1;
            EngineGlobals.cameraPosition = Vector3.Zero;
            EngineGlobals.waterHeight = 10;
        }

        static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
        {
            // Compares the Euclidean distance, so the tolerance bounds the whole offset rather
            // than each axis separately.
            Assert.True(Vector3.Distance(expected, actual) <= tolerance, "expected " + expected + " but was " + actual);
        }

        static void AssertNear(Matrix expected, Matrix actual)
        {
            // Only the first three columns are compared: twelve entries covering rotation, scale
            // and translation, each to two decimal places, with the fourth column ignored.
            float[] e = { expected.M11, expected.M12, expected.M13, expected.M21, expected.M22, expected.M23, expected.M31, expected.M32, expected.M33, expected.M41, expected.M42, expected.M43 };
            float[] a = { actual.M11, actual.M12, actual.M13, actual.M21, actual.M22, actual.M23, actual.M31, actual.M32, actual.M33, actual.M41, actual.M42, actual.M43 };
            for (int i = 0; i < e.Length; i++)
                Assert.Equal(e[i], a[i], 0.01);
        }

        ModelPart[] Parts(params BoundingBox[] boxes)
        {
            // One mesh per box, named Part0, Part1 and so on, with a sphere around its box; part i
            // below therefore pairs with boxes[i].
            Model model = LoadMeshes("Models\\Parts", boxes.Select((b, i) => ("Part" + i, BoundingSphere.CreateFromBoundingBox(b))).ToArray());
            return model.Meshes.Select((m, i) =>
            {
                ModelPart part = new ModelPart(m);
                part.SetMeshBoundingBox(boxes[i]);
                return part;
            }).ToArray();
        }

        static BoundingBox Box(Vector3 centre, float half)
        {
            // A cube; for example Box(Vector3.Zero, 1) spans -1 to 1 on each axis.
            return new BoundingBox(centre - new Vector3(half), centre + new Vector3(half));
        }

        [Fact]
        public void FlyInPlaysSegmentsZeroToThreeThenHoldsAndResetGoesBackToTheFirstStart()
        {
            Assert.Equal(new Vector3(-4000, 2000, 0), camera.Position);
            List<int> segments = new List<int> { camera.camIndex };
            // Records each change of segment index until the fly-in reports it has finished,
            // capped at 2000 frames so a camera that never finishes fails the assertion below
            // instead of hanging.
            for (int i = 0; i < 2000 && !camera.StartCameraFinish; i++)
            {
                camera.startCameraUpdate();
                if (camera.camIndex != segments.Last())
                    segments.Add(camera.camIndex);
            }

            Assert.True(camera.StartCameraFinish);
            // The index moves through 0 to 3 and reaches 4 as the fly-in ends, within 8 units of
            // its last point.
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, segments);
            AssertNear(new Vector3(1000, 1000, 1500), camera.Position, 8);
            Vector3 held = camera.Position;
            camera.startCameraUpdate();
            Assert.Equal(held, camera.Position);

            camera.ResetCamera();
            Assert.Equal(new Vector3(-4000, 2000, 0), camera.Position);
            Assert.Equal(0, camera.camIndex);
            Assert.False(camera.StartCameraFinish);
        }

        [Fact]
        public void UpdateFramesThePlayersAndMirrorsTheEyeAcrossTheWater()
        {
            camera.Update(players, Vector3.Zero);

            // The expected radius is half the XZ diagonal of the players: the distance from
            // (-300,0,-300) to (300,0,300) is about 848.53, so the radius is about 424.26.
            float radius = Vector3.Distance(new Vector3(-300, 0, -300), new Vector3(300, 0, 300)) / 2;
            Vector3 eye = new Vector3(0.705f, 1.3f, 0.673f) * (radius / 0.38268346f);
            Assert.Equal(radius, camera.SceneSphere.Radius, 2);
            AssertNear(eye, camera.Position);
            AssertNear(Matrix.CreateLookAt(eye, Vector3.Zero, Vector3.Up), camera.ViewMatrix);
            AssertNear(camera.ViewMatrix * camera.ProjectionMatrix, camera.cameraFrustum.Matrix);
            // Inverting the reflection view gives the mirrored eye's world position, with X and Z
            // unchanged and Y reflected about the water height of 10, so 20 minus eye.Y.
            AssertNear(new Vector3(eye.X, 20 - eye.Y, eye.Z), Matrix.Invert(camera.ReflectionViewMatrix).Translation, 0.1f);

            EngineGlobals.camBackAmount = 2;
            EngineGlobals.cameraPosition = new Vector3(0, 100, 0);
            camera.Update(players, Vector3.Zero);
            // With camBackAmount 2 the eye is expected at twice its offset, then shifted by
            // cameraPosition, here 100 up.
            AssertNear(eye * 2 + new Vector3(0, 100, 0), camera.Position, 0.05f);
        }

        [Fact]
        public void WinningCameraApproachesThenOrbitsAtTheWinnersHeightPlusNinety()
        {
            Vector3 winner = new Vector3(100, 50, -20);
            camera.WinningCameraUpdate(winner);
            Assert.Equal(new Vector3(1000, 1000, 0), camera.Position);

            for (int i = 0; i < 300; i++)
                camera.WinningCameraUpdate(winner);

            // The eye is read back from the inverted view matrix; after 300 frames it is expected
            // 90 above the winner, at 140, and 150 units away horizontally.
            Vector3 eye = Matrix.Invert(camera.ViewMatrix).Translation;
            Assert.Equal(winner.Y + 90, eye.Y, 1);
            Assert.Equal(150, new Vector2(eye.X - winner.X, eye.Z - winner.Z).Length(), 1);
        }

        [Fact]
        public void ShakeJoltsTheViewForItsLengthInSecondsThenStops()
        {
            camera.Update(players, Vector3.Zero);
            Vector3 still = camera.Position;

            camera.ActivateShake(1);
            // Step advances game time by 500 ms, half of the one-second shake; the next update
            // must add an offset of at most 15 on each axis, with 0.01 slack for rounding.
            Step(500);
            camera.Update(players, Vector3.Zero);
            Vector3 offset = camera.Position - still;
            Assert.NotEqual(Vector3.Zero, offset);
            Assert.All(new[] { offset.X, offset.Y, offset.Z }, o => Assert.InRange(Math.Abs(o), 0, 15.01f));

            // A further 600 ms brings elapsed time to 1100 ms, past the shake, so the position
            // must match the unshaken one exactly.
            Step(600);
            camera.Update(players, Vector3.Zero);
            Assert.Equal(still, camera.Position);
        }

        [Fact]
        public void PartsOnARayToAPlayerFadeOutWhileBlockedAndBackInWhenClear()
        {
            camera.Update(players, Vector3.Zero);
            // Halfway between the eye and the first player, so the line of sight to that player
            // runs through the wall's box; the clear box lies 5000 below everything.
            Vector3 between = (camera.Position + players[0]) / 2;
            ModelPart[] parts = Parts(Box(between, 5), Box(new Vector3(0, -5000, 0), 5));
            ModelPart wall = parts[0], clear = parts[1];
            clear.ModelAlpha = 200;
            camera.AddCollisionModel(wall);
            camera.AddCollisionModel(clear);

            for (int i = 0; i < 3; i++)
                camera.Update(players, Vector3.Zero);
            // 240 and 215 fix a step of 5 per update: the clear part rises from 200 by 15 in three
            // updates while the blocking wall falls by the same 15.
            Assert.Equal(240, wall.ModelAlpha);
            Assert.Equal(215, clear.ModelAlpha);

            for (int i = 0; i < 60; i++)
                camera.Update(players, Vector3.Zero);
            // Fading clamps: 60 more updates would move 300, but the wall stops at 0 and the clear
            // part at 255.
            Assert.Equal(0, wall.ModelAlpha);
            Assert.Equal(255, clear.ModelAlpha);

            // Moving the wall off the line of sight makes it fade back in from 0, so three steps
            // of 5 give 15.
            wall.SetMeshBoundingBox(Box(new Vector3(0, -5000, 0), 5));
            for (int i = 0; i < 3; i++)
                camera.Update(players, Vector3.Zero);
            Assert.Equal(15, wall.ModelAlpha);
        }

        [Fact]
        public void MergedPartsShareOneBoxAndOnlyTheListedPartsJoinTheCollisionList()
        {
            ModelPart[] parts = Parts(Box(Vector3.Zero, 1), Box(new Vector3(10, 0, 0), 2), Box(new Vector3(0, -10, 5), 1));

            camera.MergeModelsBoundingBox(parts[0], new List<ModelPart> { parts[1], parts[2] });

            // Union of the three cubes: X from -1 to 12 (second cube), Y from -11 (third cube) to
            // 2, Z from -2 to 6 (third cube).
            BoundingBox merged = new BoundingBox(new Vector3(-1, -11, -2), new Vector3(12, 2, 6));
            Assert.All(parts, p => Assert.Equal(merged, p.GetMeshBoundingBox()));
            // The first argument gets the merged box, but only the listed parts join the collision
            // list.
            Assert.Equal(new[] { parts[1], parts[2] }, camera.modelParts);
        }

        [Fact]
        public void FindRotationMapsTheHeadingOntoZeroToTwoPiAndReportsTheChange()
        {
            camera.SceneSphere = new BoundingSphere(Vector3.Zero, 10);
            camera.Position = new Vector3(0, 0, -10);
            camera.FindRotation(Vector3.Zero);
            Assert.Equal(0f, camera.currentRotation);
            Assert.Equal(0f, camera.CameraRotationOffset());

            camera.Position = new Vector3(10, 0, 0);
            // Moving the eye to +X gives heading 4.7 to three decimals, and the offset reports the
            // whole change from the previous 0.
            camera.FindRotation(Vector3.Zero);
            Assert.Equal(4.7f, camera.currentRotation, 3);
            Assert.Equal(4.7f, camera.CameraRotationOffset(), 3);
        }

        [Fact]
        public void DrawBoundBoxesDrawsEachPartsTwelveEdgesWithTheCamerasViewProjection()
        {
            BoundingBox box = Box(new Vector3(1, 2, 3), 1);
            foreach (ModelPart part in Parts(box, Box(Vector3.Zero, 4)))
                camera.AddCollisionModel(part);
            // Drops the draw calls made during set-up, so only those of DrawBoundBoxes are
            // counted: one per part.
            Device.DrawCalls.Clear();

            camera.DrawBoundBoxes(new VectorRenderComponent(Device));

            Assert.Equal(2, Device.DrawCalls.Count);
            DrawCall call = Device.DrawCalls[0];
            Assert.Equal(PrimitiveType.LineList, call.PrimitiveType);
            Assert.Equal(12, call.PrimitiveCount);
            Vector3[] ends = ((VertexPositionColor[])call.Vertices).Select(v => v.Position).ToArray();
            Assert.Equal(24, ends.Length);
            // Each cube corner meets three edges, so 12 edges give 24 endpoints, and each of the
            // first box's 8 corners appears three times.
            Assert.All(box.GetCorners(), c => Assert.Equal(3, ends.Count(e => e == c)));
            // The View parameter of the line effect takes the combined view-projection, not the
            // view alone.
            Assert.Equal(camera.ViewMatrix * camera.ProjectionMatrix, (Matrix)call.Parameters["View"]);
        }
    }
}
