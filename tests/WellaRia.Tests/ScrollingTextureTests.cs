/*
 * Checks that a scrolling texture wraps its X position by the texture width, and draws a copy of
 * itself beside the original to fill the part scrolled away.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace WellaRia.Tests
{
    public class ScrollingTextureTests : EngineTest
    {
        ScrollingTexture Sky()
        {
            Texture("Backgrounds\\Sky", 100, 2, Color.White);
            ScrollingTexture sky = new ScrollingTexture();
            sky.LoadContent("Backgrounds\\Sky", new Vector2(0, 10), EngineResources.content);
            return sky;
        }

        [Fact]
        public void AScrolledTextureDrawsACopyToFillTheGap()
        {
            ScrollingTexture sky = Sky();
            SpriteBatch batch = EngineResources.SpriteBatch;
            batch.Begin();
            sky.Draw();
            // Update subtracts 30 from X, giving -30, and adds the vector, making Y 15. The copy
            // one width to the right, at 70, covers the gap.
            sky.Update(30, new Vector2(0, 5));
            sky.Draw();
            sky.DrawDif();
            // The value given to this overload becomes the alpha of both its draws.
            sky.Draw(128f);
            batch.End();

            Assert.Equal(new[] { 0, 70, -30, -30, 70, 170, 70, -30 }, batch.Draws.Select(d => (int)d.Position.X));
            Assert.Equal(new[] { 10f, 15, 15, 15, 15, 15, 15, 15 }, batch.Draws.Select(d => d.Position.Y));
            Assert.Equal(new byte[] { 255, 255, 255, 255, 255, 255, 128, 128 }, batch.Draws.Select(d => d.Color.A));
        }

        [Fact]
        public void UpdateWrapsByTheTextureWidthBothWays()
        {
            ScrollingTexture sky = Sky();
            // 0 - 110 = -110, which wraps by 100 to -10. Then -10 + 140 = 130, which wraps back to
            // 30.
            sky.Update(110, Vector2.Zero);
            Assert.Equal(-10, sky.screenpos.X);
            sky.Update(-140, Vector2.Zero);
            Assert.Equal(30, sky.screenpos.X);
        }
    }
}
