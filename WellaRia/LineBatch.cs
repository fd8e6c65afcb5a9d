using Microsoft.Xna.Framework.Graphics;

namespace WellaRia
{
    /// <summary>
    /// Holds the device and the number of lines a batch may hold.
    /// </summary>
    public class LineBatch
    {
        GraphicsDevice device;
        int capacity;

        public LineBatch(GraphicsDevice device, int capacity)
        {
            this.device = device;
            this.capacity = capacity;
        }
    }
}
