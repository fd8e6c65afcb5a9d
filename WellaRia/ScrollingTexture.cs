using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;


namespace WellaRia
{
    /// <summary>
    /// A background texture drawn side by side with copies of itself so it can scroll without
    /// ending.
    /// </summary>
    public class ScrollingTexture
    {
        Texture2D texture;

        // set the position of the image
        public Vector2 Offset = Vector2.Zero;

        // origin is the left/top of the image
        Vector2 origin;

        Vector2 texturesize;

        public Vector2 screenpos;

        int screenWidth;


        public ScrollingTexture()
        {
        }

        public void Initialize()
        {

        }

        public void LoadContent(string fileName, Vector2 position, ContentManager content)
        {
            texture = content.Load<Texture2D>(fileName);

            screenWidth = EngineResources.graphicsDevice.Viewport.Width;


            origin = new Vector2(0, 0);

            screenpos = position;

            // the size of the image, very important to set this properly
            texturesize = new Vector2(texture.Width, 0);

        }

        public void Update(float deltaY, Vector2 offset)
        {
            // the image will be moving # of pixels from the last update on the x axis everytime it draws
            screenpos.X -= deltaY;

            // C# % keeps the dividend's sign, so X stays within (-Width, Width). E.g. Width 800, X
            // = -805 gives -5, and the image wraps smoothly.
            screenpos.X = screenpos.X % texture.Width;
            
            Offset = offset;
            
            // using the mod to get the remainder of Screen position devided by texture.width, making the start poistion go back to 0
            // after being larger or smaller than the textures width
        }

        public void Draw()
        {
            // When the image has slid left, a second copy one width to the right fills the gap it
            // leaves.
            if (screenpos.X < 0)
            {
                EngineResources.SpriteBatch.Draw(texture, screenpos + new Vector2(texturesize.X, 0) + Offset, null, Color.White, 0, origin, 1, SpriteEffects.None, 1);
            }

            EngineResources.SpriteBatch.Draw(texture, screenpos + Offset, null, Color.White, 0, origin, 1, SpriteEffects.None, 1);
        }

        /// <summary>
        /// Always draws three copies, covering three texture widths from screenpos.
        /// </summary>
        public void DrawDif()
        {
            EngineResources.SpriteBatch.Draw(texture, screenpos + Offset, null, Color.White, 0, origin, 1, SpriteEffects.None, 1);

            EngineResources.SpriteBatch.Draw(texture, screenpos + new Vector2(texturesize.X, 0) + Offset, null, Color.White, 0, origin, 1, SpriteEffects.None, 1);

            EngineResources.SpriteBatch.Draw(texture, screenpos + new Vector2(texturesize.X * 2, 0) + Offset, null, Color.White, 0, origin, 1, SpriteEffects.None, 1);
        }

        /// <summary>
        /// alpha is cast to byte, so it should be in 0–255.
        /// </summary>
        public void Draw(float alpha)
        {
            if (screenpos.X < 0)
            {
                EngineResources.SpriteBatch.Draw(texture, screenpos + new Vector2(texturesize.X, 0) + Offset, null, new Color(255, 255, 255, (byte)alpha), 0, origin, 1, SpriteEffects.None, 1);
            }

            EngineResources.SpriteBatch.Draw(texture, screenpos + Offset, null, new Color(255, 255, 255, (byte)alpha), 0, origin, 1, SpriteEffects.None, 1);
        }
    }
}
