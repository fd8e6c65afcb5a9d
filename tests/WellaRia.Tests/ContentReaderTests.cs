/*
 * Writes XNB assets with the test's XnbWriter and loads them through the shared ContentManager,
 * checking that AnimationClipReader and MedalReader read their fields in the order they were
 * written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace WellaRia.Tests
{
    public class ContentReaderTests : EngineTest
    {
        [Fact]
        public void AnAnimationClipLoadsWithItsKeyframesInOrder()
        {
            List<Keyframe> keyframes = new List<Keyframe>
            {
                new Keyframe(2, TimeSpan.FromMilliseconds(40), Matrix.CreateTranslation(new Vector3(1, 2, 3))),
                new Keyframe(0, TimeSpan.FromMilliseconds(80), Matrix.CreateScale(2))
            };
            // The layout is the duration, then the keyframe list; each entry is a nested
            // KeyframeReader object holding a bone index, a time and a transform.
            new XnbWriter().Object<AnimationClipReader>(w => w
                .Time(TimeSpan.FromSeconds(1.5))
                .List(keyframes, (x, k) => x.Object<KeyframeReader>(y => y.Int(k.Bone).Time(k.Time).Matrix(k.Transform))))
                .Save(Root, "Animations\\Walk");

            AnimationClip clip = EngineResources.content.Load<AnimationClip>("Animations\\Walk");

            Assert.Equal(TimeSpan.FromSeconds(1.5), clip.Duration);
            // Keyframes are compared as tuples, and bone 2 comes before bone 0, so any reordering
            // by bone would fail.
            Assert.Equal(keyframes.Select(k => (k.Bone, k.Time, k.Transform)), clip.Keyframes.Select(k => (k.Bone, k.Time, k.Transform)));
        }

        [Fact]
        public void AMedalLoadsEachFieldInOrderAndItsIcon()
        {
            Texture("Medals\\Gold", 2, 2, Color.Yellow);
            new XnbWriter().Object<MedalReader>(w =>
            {
                // Name, description and sprite path are written as strings, then six integer
                // triggers; the values 1 to 6 are distinct, so a swapped field fails.
                foreach (string text in new[] { "Gold", "Win a match", "Medals\\Gold" })
                    w.W.Write(text);
                for (int trigger = 1; trigger <= 6; trigger++)
                    w.W.Write(trigger);
            }).Save(Root, "Medals\\GoldMedal");

            MedalData medal = EngineResources.content.Load<MedalData>("Medals\\GoldMedal");

            Assert.Equal(("Gold", "Win a match", "Medals\\Gold"), (medal.Name, medal.Description, medal.SpriteLocation));
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, new[] { medal.KilledTrigger, medal.AbductedTrigger, medal.GrenadeTrigger,
                                                            medal.ReviveTrigger, medal.AdvancedKillsTrigger, medal.ShooterKillsTrigger });
            // ContentManager caches loaded assets, so getting the same instance shows the medal
            // loaded its icon from SpriteLocation through this manager.
            Assert.Same(EngineResources.content.Load<Texture2D>("Medals\\Gold"), medal.texture);
        }
    }
}
