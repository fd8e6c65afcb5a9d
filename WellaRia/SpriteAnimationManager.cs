/*
 * Adds strip animation to SpriteManager's entries. AddAnimationSet splits a loaded texture into
 * equal-width frames side by side and stores them with a current index in the entry's tag.
 * UpdateAnimation advances that index on a timer, and DrawAnimation draws each entry's current
 * frame. Entries and the boxed tag are both value types, so every step copies them out and writes
 * them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace WellaRia
{
    public class SpriteAnimationManager : SpriteManager
    {
        /// <summary>
        /// One frame of the strip: its left edge and width in texels.
        /// </summary>
        private struct animationContainer
        {
            public int x;
            public int width;
        }
        /// <summary>
        /// Frame list plus the index of the frame shown now, stored boxed in spriteContainer.tag.
        /// </summary>
        private struct animationContainerManager
        {
            public List<animationContainer> container;
            public int index;
        }
        /// <summary>
        /// Milliseconds since the last frame step; one field shared by every name passed to
        /// UpdateAnimation.
        /// </summary>
        private float animTimer;

        public SpriteAnimationManager(ContentManager content, GraphicsDevice graphics)
			: base(content, graphics)
		{
		}

        /// <summary>
        /// Does nothing unless name was loaded first. Example: width 32 and amount 4 give frames at
        /// x 0, 32, 64 and 96, with the index at 0. Calling it again replaces the tag and resets
        /// the index.
        /// </summary>
        public void AddAnimationSet(string name, int width, int amount)
        {
            // Check to see whether the key is in the dictionary
            if (spriteDictionary.ContainsKey(name))
            {
                animationContainer container;
                animationContainerManager manager = new animationContainerManager();
                manager.container = new List<animationContainer>();

                // Add an animcontainer every time per frame
                for (int i = 0; i < amount; i++)
                {
                    container.x = i * width;
                    container.width = width;

                    manager.container.Add(container);
                }

                // Use a spritecontainer as a temp window
                spriteContainer tempWindow = spriteDictionary[name]; // grab hold of the spritecontainer in the dictionary
                tempWindow.tag = manager; // set the tag

                spriteDictionary[name] = tempWindow; // put it back
            }
            
        }

        public void UpdateAnimation(string name, GameTime gameTime)
        {
            // Milliseconds is the millisecond component of the elapsed TimeSpan, not its total.
            animTimer += gameTime.ElapsedGameTime.Milliseconds;

            if (spriteDictionary.ContainsKey(name))
            {
                // A step happens once more than 300 ms have built up, and the reset to zero drops
                // any overshoot. At 16 ms per update the frame moves on every 19th call, at 304
                // ms.
                if (animTimer > 300)
                {
                    // Taking out the manager container out of the tag
                    animationContainerManager manager = (animationContainerManager)spriteDictionary[name].tag;

                    manager.index = manager.index + 1;

                    animTimer = 0f;

                    // Wraps to the first frame after the last one.
                    if (manager.index >= manager.container.Count)
                    {
                        manager.index = 0;
                    }

                    spriteContainer tempWindow = spriteDictionary[name];
                    tempWindow.tag = manager;
                    spriteDictionary[name] = tempWindow;


                }
            }
            
        }

        /// <summary>
        /// Draws every entry, active or not, with its texture cut to the current frame: frame x and
        /// width, full texture height, unscaled, at the entry's position. Each entry must carry an
        /// animationContainerManager tag, since the cast unboxes it.
        /// </summary>
        public void DrawAnimation()
        {
            animationContainerManager manager;
            int index;

            int height;
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            foreach (KeyValuePair<string, spriteContainer> pair in spriteDictionary)
            {
                manager = (animationContainerManager)pair.Value.tag;
                index = manager.index; 
                height = pair.Value.texture.Height; 
                spriteBatch.Draw(pair.Value.texture, pair.Value.position, new Rectangle(manager.container[index].x, 0, manager.container[index].width, height), Color.White);

            }

            spriteBatch.End();
        }

    } 
}
