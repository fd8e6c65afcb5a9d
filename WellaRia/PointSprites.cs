using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WellaRia
{
    /// <summary>
    /// A set of point sprites: how many, their colour, their start and end size ranges and their
    /// texture.
    /// </summary>
    public class PointSprites
    {
        int spriteCount;
        Color color;
        float minStartSize, maxStartSize, minEndSize, maxEndSize;
        Texture2D texture;

        public PointSprites(int spriteCount, Color color, float minStartSize, float maxStartSize, float minEndSize, float maxEndSize)
        {
            this.spriteCount = spriteCount;
            this.color = color;
            this.minStartSize = minStartSize;
            this.maxStartSize = maxStartSize;
            this.minEndSize = minEndSize;
            this.maxEndSize = maxEndSize;
        }

        public Texture2D Texture
        {
            get { return texture; }
        }

        public void LoadContent(Texture2D texture)
        {
            this.texture = texture;
        }
    }
}
