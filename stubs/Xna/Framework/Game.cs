// Stand-in for part of Microsoft XNA Framework 3.1: the game, its components and its clock. There is
// no window and no loop: the host calls Tick once a frame.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex { One, Two, Three, Four }

    public class GameTime
    {
        public GameTime(TimeSpan elapsedGameTime)
        {
            ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan ElapsedGameTime { get; private set; }
    }

    public class GameComponentCollection : Collection<GameComponent> { }

    public class GameServiceContainer : IServiceProvider
    {
        readonly System.Collections.Generic.Dictionary<Type, object> services = new System.Collections.Generic.Dictionary<Type, object>();

        public void AddService(Type type, object provider) { services.Add(type, provider); }

        public object GetService(Type type)
        {
            object provider;
            services.TryGetValue(type, out provider);
            return provider;
        }
    }

    public class Game
    {
        public GameComponentCollection Components { get; } = new GameComponentCollection();
        public GameServiceContainer Services { get; } = new GameServiceContainer();

        /// <summary>The length of one Tick: a sixtieth of a second, as XNA's fixed step.</summary>
        public TimeSpan TargetElapsedTime { get; set; } = TimeSpan.FromTicks(166667);

        /// <summary>Runs Update with a frame of one TargetElapsedTime.</summary>
        public void Tick()
        {
            Update(new GameTime(TargetElapsedTime));
        }

        /// <summary>Updates every component, in the order they were added.</summary>
        protected virtual void Update(GameTime gameTime)
        {
            foreach (GameComponent component in new System.Collections.Generic.List<GameComponent>(Components))
                component.Update(gameTime);
        }
    }

    public class GameComponent
    {
        public GameComponent(Game game) { Game = game; }

        public Game Game { get; private set; }

        public virtual void Update(GameTime gameTime) { }
    }
}
