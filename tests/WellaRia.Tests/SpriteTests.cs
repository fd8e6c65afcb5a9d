/*
 * Tests the sprite manager's keyed sprites, text and animation sets, and the stand-alone sprite
 * animation, using content written to disk while the test runs. Sheet paints each cell's index
 * into that cell's red channel, so Cell can read back which frame an animation is showing. The
 * Sprites subclass reveals the draws the manager recorded, and Step moves game time forward, which
 * drives the animations.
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
    public class SpriteTests : EngineTest
    {
        /// <summary>Exposes the batch that the manager draws with.</summary>
        class Sprites : SpriteAnimationManager
        {
            public Sprites() : base(EngineResources.content, EngineResources.graphicsDevice) { }

            public List<SpriteDraw> Draws { get { return spriteBatch.Draws; } }
        }

        /// <summary>A sheet of square cells, each cell's red value its index, row by row.</summary>
        void Sheet(string asset, int columns, int rows, int cell)
        {
            // For example, with 4 columns of 16 pixels, the pixel at x = 40, y = 20 lies in row 1,
            // column 2, so its red value is 1 * 4 + 2 = 6.
            new XnbWriter().Object<Texture2DReader>(w =>
            {
                w.W.Write(columns * cell);
                w.W.Write(rows * cell);
                for (int y = 0; y < rows * cell; y++)
                    for (int x = 0; x < columns * cell; x++)
                        w.W.Write(new byte[] { (byte)(y / cell * columns + x / cell), 0, 0, 255 });
            }).Save(Root, asset);
        }

        void Font()
        {
            new XnbWriter().Object<SpriteFontReader>(w => { w.W.Write(8); w.W.Write(20); }).Save(Root, "Fonts\\Hud");
        }

        SpriteAnimation Animation()
        {
            Sheet("Sprites\\Sheet", 4, 2, 16);
            // Turns the 4 by 2 sheet of 16-pixel cells into eight frames.
            return new SpriteAnimation("Sprites\\Sheet", new Vector2(16, 16), 10, EngineResources.content);
        }

        static int Cell(SpriteAnimation animation)
        {
            // Every pixel of the current frame must share one colour, so its red value identifies
            // the frame.
            Color[] colors = animation.GetSpriteData();
            Assert.All(colors, c => Assert.Equal(colors[0], c));
            return colors[0].R;
        }

        [Fact]
        public void SpritesAndTextDrawWithWhatTheSettersGave()
        {
            Texture("Sprites\\Ship", 32, 16, Color.Red);
            Font();
            Texture2D own = new Texture2D(Device, 4, 4);
            Sprites sprites = new Sprites();
            sprites.LoadSprite("ship", "Sprites\\Ship", Vector2.Zero, Color.White, 0.5f);
            sprites.AddSprite("own", own, Vector2.Zero, Color.White, 0.2f);
            sprites.LoadFont("score", "Fonts\\Hud", new Vector2(400, 50), Color.Yellow, 0.1f);

            sprites.UpdatePosition("ship", new Vector2(10, 20));
            // Going from 800x600 to 1600x1200 doubles the scale. The 32x16 ship at (10, 20) is
            // therefore drawn into (20, 40, 64, 32).
            sprites.SetScale("ship", new Vector2(800, 600), new Vector2(1600, 1200));
            sprites.SetSource("ship", new Rectangle(0, 0, 16, 16));
            sprites.SetColor("ship", Color.Green);
            sprites.SetRotation("ship", 1f);
            sprites.SetOrigin("ship", new Vector2(2, 3));
            sprites.SetEffect("ship", SpriteEffects.FlipHorizontally);
            // Draw skips the inactive sprite, which leaves two draws.
            sprites.Active("own", false);
            sprites.SetText("score", "12345");
            sprites.CentreOrigin("score");
            // CentreOrigin sets the origin to half the measured text, (20, 10). CentreText
            // subtracts that from (400, 50), giving (380, 40).
            Assert.Equal(new Vector2(380, 40), sprites.CentreText("score", "12345", new Vector2(400, 50)));
            sprites.Draw();

            Assert.Equal(2, sprites.Draws.Count);
            SpriteDraw ship = sprites.Draws.Single(d => d.Texture != null);
            Assert.Equal(new Rectangle(20, 40, 64, 32), ship.Destination);
            Assert.Equal(new Rectangle(0, 0, 16, 16), ship.Source);
            Assert.Equal((Color.Green, 1f, new Vector2(2, 3), SpriteEffects.FlipHorizontally, 0.5f),
                         (ship.Color, ship.Rotation, ship.Origin, ship.Effects, ship.LayerDepth));
            SpriteDraw text = sprites.Draws.Single(d => d.Font != null);
            Assert.Equal(("12345", new Vector2(400, 50), new Vector2(20, 10), Color.Yellow, 0.1f),
                         (text.Text, text.Position, text.Origin, text.Color, text.LayerDepth));
            // Draw leaves the depth buffer enabled on the device.
            Assert.True(Device.RenderState.DepthBufferEnable);

            // UnloadContent disposes added textures as well as loaded ones.
            sprites.UnloadContent();
            Assert.True(own.IsDisposed);
            Assert.True(ship.Texture.IsDisposed);
        }

        [Fact]
        public void ARepeatedOrUnknownKeyThrows()
        {
            Texture("Sprites\\Ship", 2, 2, Color.Red);
            Font();
            Sprites sprites = new Sprites();
            sprites.LoadSprite("ship", "Sprites\\Ship", Vector2.Zero, Color.White, 0);

            // Sprites and fonts share one set of keys, so loading a font under a sprite's key also
            // throws. Assert.Throws requires the thrown type to be exactly Exception.
            Assert.Throws<Exception>(() => sprites.LoadSprite("ship", "Sprites\\Ship", Vector2.Zero, Color.White, 0));
            Assert.Throws<Exception>(() => sprites.AddSprite("ship", new Texture2D(Device, 1, 1), Vector2.Zero, Color.White, 0));
            Assert.Throws<Exception>(() => sprites.LoadFont("ship", "Fonts\\Hud", Vector2.Zero, Color.White, 0));
            Assert.Throws<Exception>(() => sprites.SetText("none", "x"));
            Assert.Throws<Exception>(() => sprites.SetScale("none", Vector2.Zero, Vector2.Zero));
        }

        [Fact]
        public void AnAnimationSetStepsItsFramesEvery300Milliseconds()
        {
            Sheet("Sprites\\Walk", 4, 1, 8);
            Sprites sprites = new Sprites();
            sprites.LoadSprite("walk", "Sprites\\Walk", new Vector2(3, 4), Color.Red, 0);
            sprites.AddAnimationSet("walk", 8, 4);
            // An animation set for a key that has no sprite is accepted without throwing.
            sprites.AddAnimationSet("none", 8, 4);

            // Each pass draws, moves time on by 200 ms, then updates. Time first passes 300 ms at
            // 400 ms, yet the frame still changes only on every second update, so the 100 ms left
            // over is not kept toward the next change.
            for (int i = 0; i < 10; i++)
            {
                sprites.DrawAnimation();
                Step(200);
                sprites.UpdateAnimation("walk", EngineResources.gameTime);
            }

            Assert.Equal(new[] { 0, 0, 1, 1, 2, 2, 3, 3, 0, 0 }, sprites.Draws.Select(d => d.Source.Value.X / 8));
            // DrawAnimation draws at the loaded position in white, not the sprite's red, using an
            // 8x8 source for each frame.
            Assert.All(sprites.Draws, d => Assert.Equal((new Vector2(3, 4), Color.White, 8, 8),
                                                        (d.Position, d.Color, d.Source.Value.Width, d.Source.Value.Height)));
        }

        [Fact]
        public void ASpriteAnimationIsUpdatedByTheGameAndDrawsItsFrame()
        {
            SpriteAnimation animation = Animation();
            // As a game component, the animation is updated by every Step without being called
            // directly.
            Assert.Contains(animation, Game.Components);
            animation.PlayLoop();
            // At 10 frames per second a frame lasts 100 ms, so after 50 ms it is still frame 0 and
            // after 110 ms it is frame 1.
            Step(50);
            Assert.Equal(0, animation.CurrentFrame);
            Step(60);
            Assert.Equal(1, animation.CurrentFrame);
            Assert.Equal(1, Cell(animation));

            SpriteBatch batch = EngineResources.SpriteBatch;
            SpriteBatch other = new SpriteBatch(Device);
            batch.Begin();
            other.Begin();
            animation.Draw(new Vector2(5, 6), Color.Red, 0.5f, Vector2.Zero, 2f, SpriteEffects.None, 0.3f);
            animation.Draw(other, new Vector2(5, 6), Color.Red, 0.5f, Vector2.Zero, 2f, SpriteEffects.None, 0.3f);
            // An explicit source rectangle replaces the current frame's rectangle.
            animation.Draw(new Vector2(5, 6), new Rectangle(0, 16, 16, 16), Color.Red, 0.5f, Vector2.Zero, 2f, SpriteEffects.None, 0.3f);
            animation.Active = false;
            // An inactive animation draws nothing, so the shared batch ends up with two draws.
            animation.Draw(new Vector2(5, 6), Color.Red, 0.5f, Vector2.Zero, 2f, SpriteEffects.None, 0.3f);
            batch.End();
            other.End();
            Assert.Equal(new Rectangle?[] { new Rectangle(16, 0, 16, 16), new Rectangle(0, 16, 16, 16) }, batch.Draws.Select(d => d.Source));
            Assert.Equal(new Rectangle(16, 0, 16, 16), other.Draws.Single().Source);

            // Reset returns to frame 0 and stops looping, so the following 200 ms change nothing.
            animation.Reset();
            Step(200);
            Assert.Equal((0, 0, false), (animation.CurrentFrame, Cell(animation), animation.Loop));
        }

        [Fact]
        public void SetFramePutsFrameNAtItsColumnAndRow()
        {
            SpriteAnimation animation = Animation();
            for (int frame = 0; frame < 8; frame++)
            {
                animation.SetFrame(frame);
                Assert.Equal(frame, Cell(animation));
            }
        }

        [Fact]
        public void FramesStepAndWrapForwardFromTheStartColumnAndBackwardFromTheEnd()
        {
            SpriteAnimation animation = Animation();
            List<(int, int)> cells = new List<(int, int)>();
            // At 20 frames per second a frame lasts 50 ms, so each 51 ms step advances one frame.
            // Starting at column 2 limits each four-column row to columns 2 and 3. The cells shown
            // are 2 and 3, then 6 and 7 on row 1, while CurrentFrame counts from 2 to 5.
            animation.PlayLoop(new Vector2(2, 0), 20);
            for (int i = 0; i < 5; i++, Step(51))
                cells.Add((Cell(animation), animation.CurrentFrame));
            // After a wrap the frame read is the one shown: the start column going forward.
            Assert.Equal(new[] { (2, 2), (3, 3), (6, 4), (7, 5), (2, 2) }, cells);

            cells.Clear();
            // Backward play starts at frame 7, runs down to 0 and wraps to 7 again, and the cell
            // matches the frame throughout.
            animation.PlayLoopBackwards(7, 20);
            for (int i = 0; i < 10; i++, Step(51))
                cells.Add((Cell(animation), animation.CurrentFrame));
            Assert.True(animation.Backward);
            Assert.Equal(new[] { 7, 6, 5, 4, 3, 2, 1, 0, 7, 6 }.Select(c => (c, c)), cells);

            animation.Reset();
            animation.SetFrame(6);
            animation.TimesToPlay = 1;
            // PlayLoop restarts from frame 0 even after SetFrame(6).
            animation.PlayLoop();
            Assert.Equal((0, 0), (animation.CurrentFrame, Cell(animation)));
            // With TimesToPlay set to 1, eight 51 ms steps pass through all eight frames once and
            // looping stops. One more step leaves the animation on frame 0.
            for (int i = 0; i < 8; i++)
                Step(51);
            Assert.False(animation.Loop);
            Step(51);
            Assert.Equal((0, 0), (animation.CurrentFrame, Cell(animation)));
        }
    }
}
