using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace WellaRia
{
    /// <summary>
    /// Shared objects that the game fills before the engine runs; gameTime is set every frame.
    /// </summary>
    public static class EngineResources
    {
        public static Camera camera;
        public static GraphicsDevice graphicsDevice;
        public static GameTime gameTime;
        public static Random random = new Random();
        public static ContentManager content;
        public static Game game;
        public static SpriteBatch SpriteBatch;
    }
}
