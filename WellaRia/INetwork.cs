/*
 * Abstract contract for a network layer's setup, per-frame update and teardown.
 */
using Microsoft.Xna.Framework;

namespace WellaRia
{
    public abstract class INetwork
    {

        public abstract void Initialize();
        public abstract void Dispose();
        public abstract void Update(GameTime gameTime);
    }
}
