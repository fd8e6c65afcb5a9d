/*
 * Checks an AnimationControl built from a model that the tests write themselves. Hero's tag list
 * holds a one-part instanced model and, when skinned, the data from Skinning: three stacked bones
 * and the Walk and Wave clips. Each test sets or changes clips on the main player (0), the second
 * player (1) or per-instance points, then advances game time with Frame and Update. It compares
 * player times, keyframe ranges and joint positions, read back through skin transforms, with
 * values traced by hand from the clip poses. xUnit builds a fresh instance for each test, so every
 * test starts from a newly loaded control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace WellaRia.Tests
{
    /// <summary>
    /// A skeleton Root, Spine, Arm (each joint one unit above its parent in the bind pose) and two
    /// clips. Walk: frames every 100 ms over 400 ms; in frame k the root moves to (k, 0, 0) and the
    /// spine turns k quarter turns about Z. Wave: frames every 1/30 s over 5/30 s; the root stands
    /// at (0, 0, 10) and in frame k the arm shifts k along Z.
    /// </summary>
    public class AnimationTests : EngineTest
    {
        AnimationControl control;

        public AnimationTests()
        {
            Hero("Hero", true);
            control = new AnimationControl("Hero", EngineResources.content);
        }

        /// <summary>
        /// Entries in the tag list are written in order. The model entry gives a part count of 1
        /// and the mesh name Body, which GetInstanceModel reports. The skinning entry is null for
        /// an unskinned asset, and the constructor then throws.
        /// </summary>
        void Hero(string asset, bool skinned)
        {
            Model(asset, new[] { new BoneSpec("Root", Matrix.Identity, -1) },
                  new[] { new MeshSpec("Body", 0, new BoundingSphere(Vector3.Zero, 2), 2) },
                  w => w.List<object>(new object[] { "model", "skinning" }, (x, item) =>
                  {
                      if ((string)item == "model")
                          x.Object<AnimationInstancedModelReader>(y => { y.W.Write(1); y.W.Write("Body"); });
                      else if (skinned)
                          x.Object<SkinningDataReader>(Skinning);
                      else
                          x.Null();
                  }));
        }

        static Matrix T(float x, float y, float z) { return Matrix.CreateTranslation(new Vector3(x, y, z)); }

        /// <summary>
        /// The clip dictionary comes first, then per-bone lists in bone order: bind transforms,
        /// inverse bind transforms, parent indices and names.
        /// </summary>
        internal static void Skinning(XnbWriter w)
        {
            w.Object<DictionaryReader<string, AnimationClip>>(d =>
            {
                d.W.Write(2);
                // Walk has four frames at 0, 100, 200 and 300 ms inside a 400 ms clip, so its last
                // frame comes 100 ms before the end.
                Clip(d, "Walk", TimeSpan.FromMilliseconds(400), 4, k => TimeSpan.FromMilliseconds(100 * k),
                     k => new[] { T(k, 0, 0), Matrix.CreateRotationZ(k * MathF.PI / 2) * T(0, 1, 0), T(0, 1, 0) });
                // Wave has five frames at k/30 s. A time of 100 ms therefore falls exactly on
                // frame 3.
                Clip(d, "Wave", TimeSpan.FromSeconds(5 / 30.0), 5, k => TimeSpan.FromSeconds(k / 30.0),
                     k => new[] { T(0, 0, 10), T(0, 1, 0), T(0, 1, k) });
            });
            w.List(new[] { Matrix.Identity, T(0, 1, 0), T(0, 1, 0) }, (x, m) => x.Matrix(m));
            // Each inverse undoes a joint's full height in the bind pose. Arm sits two units up
            // through two stacked T(0,1,0), so its inverse is T(0,-2,0).
            w.List(new[] { Matrix.Identity, T(0, -1, 0), T(0, -2, 0) }, (x, m) => x.Matrix(m));
            // These are parent indices: -1 marks Root, and each later bone hangs from the bone
            // before it.
            w.List(new[] { -1, 0, 1 }, (x, i) => x.Int(i));
            w.List(new[] { "Root", "Spine", "Arm" }, (x, s) => x.String(s));
        }

        /// <summary>Every frame keys all three bones, so keyframe 3k + b is bone b in frame k.</summary>
        static void Clip(XnbWriter d, string name, TimeSpan duration, int frames, Func<int, TimeSpan> time, Func<int, Matrix[]> pose)
        {
            List<Keyframe> keyframes = new List<Keyframe>();
            for (int k = 0; k < frames; k++)
                for (int bone = 0; bone < 3; bone++)
                    keyframes.Add(new Keyframe(bone, time(k), pose(k)[bone]));
            d.String(name);
            d.Object<AnimationClipReader>(c =>
            {
                c.Time(duration);
                c.List(keyframes, (x, key) => x.Object<KeyframeReader>(y => y.Int(key.Bone).Time(key.Time).Matrix(key.Transform)));
            });
        }

        GameTime Frame(double milliseconds)
        {
            Step(milliseconds);
            return EngineResources.gameTime;
        }

        /// <summary>Where a bone's joint stands: its bind position carried by its skin transform.</summary>
        static Vector3 Joint(AnimationPlayer player, int bone)
        {
            // Joint b sits at (0,b,0) in the bind pose because each joint is one unit above its
            // parent. The skin transform carries that point to where the current pose places the
            // joint.
            return Vector3.Transform(new Vector3(0, bone, 0), player.GetSkinTransforms()[bone]);
        }

        static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 0.001f, "expected " + expected + " but was " + actual);
        }

        static TimeSpan Ms(double milliseconds) { return TimeSpan.FromMilliseconds(milliseconds); }

        /// <summary>Runs update count times and reads a value after each.</summary>
        static List<T> Collect<T>(int count, Action update, Func<T> read)
        {
            List<T> values = new List<T>();
            for (int i = 0; i < count; i++)
            {
                update();
                values.Add(read());
            }
            return values;
        }

        /// <summary>The full Update form, advancing by the frame's time.</summary>
        void Update(double milliseconds, bool playSecond, bool affectDefinedBones, List<string> first, List<string> second, bool backwards)
        {
            GameTime gameTime = Frame(milliseconds);
            control.Update(gameTime.ElapsedGameTime, true, Matrix.Identity, TimeSpan.Zero, gameTime, playSecond, affectDefinedBones, first, second, backwards, 1);
        }

        [Fact]
        public void LoadingBuildsPlayersBonesAndFramesGroupedByTimeAndRejectsAModelWithoutSkinningData()
        {
            Assert.NotNull(control.MainAnimationPlayer);
            Assert.NotNull(control.SecondAnimationPlayer);
            Assert.Equal(3, control.NumberOfBones);
            Assert.Equal("Body", control.GetInstanceModel().modelParts[0].Meshname);
            // Frame 0 is empty; keyframes that share a time of a thirtieth of a second fall in one frame.
            foreach (var clip in new[] { ("Walk", 4), ("Wave", 5) })
                Assert.Equal(Enumerable.Range(-1, clip.Item2 + 1).Select(k => k < 0 ? new int[0] : new[] { 3 * k, 3 * k + 1, 3 * k + 2 }),
                             control.Frames[clip.Item1].Select(f => f.KeyFrameNumber.ToArray()));

            // A control built from the loaded Model must reach the same skinning data instance as
            // one built from the asset name.
            AnimationControl fromModel = new AnimationControl(EngineResources.content.Load<Model>("Hero"), EngineResources.content);
            Assert.Same(control.SkinningData, fromModel.SkinningData);
            Assert.Equal(2, fromModel.Frames.Count);

            control.Cleanup();
            Assert.Null(control.Frames);

            // The same asset writer without skinning data must be refused.
            Hero("Plain", false);
            Assert.Throws<InvalidOperationException>(() => new AnimationControl("Plain", EngineResources.content));
        }

        [Fact]
        public void ClipsPoseTheSkeletonFromKeyframesAndHierarchyAndRangesLoopOverTheirFrames()
        {
            Assert.True(control.SetClip(0, "Walk", 0));
            Assert.False(control.SetClip(0, "Walk", 0));
            // At 110 ms Walk's 100 ms frame applies. Root goes to (1,0,0) and then the extra
            // T(0,0,5) is added. The spine's quarter turn swings the arm's unit offset from +Y to
            // -X, giving (1,0,5) + (0,1,0) + (-1,0,0) = (0,1,5).
            control.Update(Frame(110), T(0, 0, 5), 1);
            AnimationPlayer main = control.MainAnimationPlayer;
            AssertNear(new Vector3(1, 0, 5), Joint(main, 0));
            AssertNear(new Vector3(1, 1, 5), Joint(main, 1));
            AssertNear(new Vector3(0, 1, 5), Joint(main, 2));
            // Keyframes 0 to 5, the frames at 0 and 100 ms, have been passed, so 6 is the next
            // keyframe to read.
            Assert.Equal(6, main.CurrentKeyFrame);

            // Frames 2 to 3 are keyframes 3 to 6; the range runs from 100 ms to the 300 ms frame.
            Assert.True(control.SetClip(1, "Walk", 0, 2, 3));
            Assert.Equal((3, 6, Ms(100)), (control.SecondAnimationPlayer.KeyFrameFrom, control.SecondAnimationPlayer.KeyFrameTo, control.SecondAnimationPlayer.CurrentTime));
            control.ForceClip(0, "Walk", 0, 3, 6);
            // Starting from 100 ms, the first step reaches 200 ms. The second reaches 300 ms, the
            // range's end, and drops back by the range's 200 ms to 100 ms. The third returns to
            // 200 ms.
            Assert.Equal(new[] { Ms(200), Ms(100), Ms(200) }, Collect(3, () => control.Update(Frame(100), Matrix.Identity, 1), () => main.CurrentTime));

            control.ForceClip(0, "Walk", 0);
            Assert.Equal((TimeSpan.Zero, 11), (main.CurrentTime, main.KeyFrameTo));
            // A step longer than the clip wraps by whole clips, each a pass: 1000 ms is 200 ms into the third.
            control.Update(Frame(1000), Matrix.Identity, 1);
            Assert.Equal(Ms(200), main.CurrentTime);
            // 200 ms is Walk's frame 2, so the root stands at (2,0,0).
            AssertNear(new Vector3(2, 0, 0), Joint(main, 0));
            // Two passes of 400 ms take 800 ms, and a 1000 ms step goes beyond them, so the player
            // stops.
            control.ForceClip(0, "Walk", 2);
            control.Update(Frame(1000), Matrix.Identity, 1);
            Assert.True(main.Stop);
            // A range that ends where it starts or before holds at its start.
            control.ForceClip(0, "Walk", 0, 9, 3);
            // Keyframe 9 opens Walk's 300 ms frame, so a 10 ms step leaves the time at 300 ms.
            control.Update(Frame(10), Matrix.Identity, 1);
            Assert.Equal(Ms(300), main.CurrentTime);

            Assert.True(control.SetClip(2, "Wave", 0));
            Assert.False(control.SetClip(2, "Wave", 0));
            // A clip name that is not in the dictionary surfaces as KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => control.SetClip(0, "Run", 0));
        }

        [Fact]
        public void AClipPlaysItsTimesThenStopsOnItsLastFrameAndBackwardsRunsFromTheEnd()
        {
            control.SetClip(0, "Walk", 2);
            control.SetClip(1, "Wave", 0);
            AnimationPlayer main = control.MainAnimationPlayer;
            // Six steps of 150 ms make 900 ms, which wraps at 450 ms to 50 ms. Beyond the two 800
            // ms passes, the player holds the last frame at 300 ms and reports the clip finished.
            Assert.Equal(new (double, bool)[] { (150, false), (300, false), (50, false), (200, false), (350, false), (300, true) },
                         Collect(6, () => control.Update(Frame(150), Matrix.Identity, 1), () => (main.CurrentTime.TotalMilliseconds, control.AnimationFinished(0))));
            // Walk's last frame turns the spine three quarter turns, so the arm's offset points
            // along +X: (3,0,0) + (0,1,0) + (1,0,0) = (4,1,0).
            AssertNear(new Vector3(4, 1, 0), Joint(main, 2));
            // CurrentClips leaves out the finished Walk, while AllCurrentClips still lists it.
            Assert.Equal(new[] { "Wave" }, control.CurrentClips());
            Assert.Equal(new[] { "Walk", "Wave" }, control.AllCurrentClips());
            Assert.True(control.SetClip(0, "Walk", 1));

            // Played backwards, the first update reads 300 ms. Each later update takes off 100 ms,
            // and the clip then holds at 0 and stops.
            Assert.Equal(new double[] { 300, 200, 100, 0, 0 }, Collect(5, () => Update(100, false, false, null, null, true), () => main.CurrentTime.TotalMilliseconds));
            Assert.True(main.Stop);
            // Frame 0 has no turn, so the arm stands straight up two units above the root.
            AssertNear(new Vector3(0, 2, 0), Joint(main, 2));
        }

        [Fact]
        public void AChangeBlendsForTenUpdatesThenTheTargetContinuesTheIncomingClip()
        {
            control.SetClip(0, "Walk", 0);
            control.ChangeClip(0, "Wave", 0);
            AnimationPlayer main = control.MainAnimationPlayer;
            // The root blends from Walk's Z of 0 toward Wave's 10 by one tenth per update, so read
            // n gives n-1. The player keeps the name Walk throughout.
            Assert.Equal(Enumerable.Range(0, 9).Select(z => ((double)z, "Walk")),
                         Collect(9, () => control.Update(Frame(5), Matrix.Identity, 1), () => (Math.Round(Joint(main, 0).Z, 3), main.CurrentClipName)));

            control.Update(Frame(5), Matrix.Identity, 1);
            Assert.Equal(("Wave", Ms(55)), (main.CurrentClipName, main.CurrentTime));
            // 55 ms falls in Wave's frame 1 (33 to 67 ms). The arm is then (0,0,10) + (0,1,0) +
            // (0,1,1) = (0,2,11).
            AssertNear(new Vector3(0, 2, 11), Joint(main, 2));

            control.ChangeClip(1, "Wave", 2, 3, 6);
            for (int i = 0; i < 10; i++)
                control.Update(Frame(5), Matrix.Identity, 1);
            // After ten 5 ms updates the second player has finished its change and keeps the
            // requested keyframe range 3 to 6.
            Assert.Equal(("Wave", 3, 6), (control.SecondAnimationPlayer.CurrentClipName, control.SecondAnimationPlayer.KeyFrameFrom, control.SecondAnimationPlayer.KeyFrameTo));
        }

        [Fact]
        public void SpeedRunsThatManyPassesAndPauseAndSlowDownHoldTheClip()
        {
            control.SetClip(0, "Walk", 0);
            AnimationPlayer main = control.MainAnimationPlayer;
            // The last argument scales the step, so 10 ms at speed 3 advances 30 ms. At speed 0
            // the clip holds.
            control.Update(Frame(10), Matrix.Identity, 3);
            Assert.Equal(Ms(30), main.CurrentTime);
            control.Update(Frame(10), Matrix.Identity, 0);
            Assert.Equal(Ms(30), main.CurrentTime);

            control.TogglePause(true);
            control.Update(Frame(10), Matrix.Identity, 1);
            Assert.Equal(Ms(30), main.CurrentTime);
            control.TogglePause(false);

            // With the 25 ms value the clip holds through two 10 ms updates. It moves 10 ms on the
            // third, reaching 40 ms.
            Assert.Equal(new[] { Ms(30), Ms(30), Ms(40) }, Collect(3, () => control.Update(Frame(10), Matrix.Identity, Ms(25)), () => main.CurrentTime));
        }

        [Fact]
        public void ASecondAnimationPosesTheBonesOfItsListAndTheFirstMovesOnlyItsOwn()
        {
            control.SetClip(0, "Walk", 0);
            // Asking the second animation to play with no clip on player 1 throws.
            Assert.Throws<InvalidOperationException>(() => Update(100, true, false, null, null, false));

            control.SetClip(1, "Wave", 0);
            // Root follows Walk at 100 ms and Arm follows Wave's frame 3. Spine is in neither list
            // and stays unturned, so the arm's (0,1,3) offset adds straight onto the spine's
            // (1,1,0), giving (1,2,3).
            Update(100, true, true, new List<string> { "Root" }, new List<string> { "Arm" }, false);
            AnimationPlayer main = control.MainAnimationPlayer;
            AssertNear(new Vector3(1, 0, 0), Joint(main, 0));
            AssertNear(new Vector3(1, 1, 0), Joint(main, 1));
            AssertNear(new Vector3(1, 2, 3), Joint(main, 2));
        }

        [Fact]
        public void TwoInstancesKeepTheirOwnClipsAndTimesThroughTheirPoints()
        {
            control.SetClip(0, "Walk", 0);
            // Each call with true makes a separate pair of points, one per player, for an instance
            // to keep its own clip and time.
            PointInAnimation[] first = control.GetPointsInAnimation(new PointInAnimation[2], true);
            PointInAnimation[] second = control.GetPointsInAnimation(new PointInAnimation[2], true);

            Assert.True(control.SetClip(0, "Wave", 0, second));
            control.Update(Frame(10), Matrix.Identity, 1, second);

            // false shows that first still holds Walk, even though second moved to Wave on the
            // shared control.
            Assert.False(control.SetClip(0, "Walk", 0, first));
            control.Update(Frame(10), Matrix.Identity, 3, first);
            Assert.Equal(("Walk", Ms(30)), (first[0].currentClipName, first[0].currentTime));
            // Walk's frame 0 has no turn, so the arm is at (0,2,0).
            AssertNear(new Vector3(0, 2, 0), Joint(control.MainAnimationPlayer, 2));

            control.Update(Frame(10), Matrix.Identity, 1, second);
            Assert.Equal(("Wave", Ms(20)), (second[0].currentClipName, second[0].currentTime));
            // Wave's frame 0 puts the root at (0,0,10), so the arm is at (0,2,10). Meanwhile first
            // keeps its 30 ms.
            AssertNear(new Vector3(0, 2, 10), Joint(control.MainAnimationPlayer, 2));
            Assert.Equal(("Walk", Ms(30)), (first[0].currentClipName, first[0].currentTime));

            Assert.True(control.SetClip(1, "Walk", 0, 2, 3, first));
            // With false the given points are returned as they are, keeping the range set on
            // first[1].
            Assert.Same(first, control.GetPointsInAnimation(first, false));
            Assert.Equal(3, first[1].keyFrameFrom);
        }
    }
}
