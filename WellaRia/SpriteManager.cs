/*
 * Keeps named 2D entries, textures or text, in one dictionary and draws them all in a single
 * sprite batch. The Load and Add calls create an entry with default origin, rotation, scale and
 * effect, and throw if the key is already present. The Set and query methods look an entry up by
 * key and throw when it is missing. Because entries are structs, each change copies the entry out,
 * edits it and stores it back. Draw walks the whole dictionary on each call.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace WellaRia
{
    public class SpriteManager
    {

        protected GraphicsDevice graphicsDevice;
        /// <summary>
        /// Created once in the constructor and reused by Draw and by SpriteAnimationManager.
        /// </summary>
        protected SpriteBatch spriteBatch;
        protected ContentManager content;

        /// <summary>
        /// True only while Draw is enumerating the dictionary; it is cleared again before the batch
        /// ends.
        /// </summary>
        public bool locked = false;

        /// <summary>
        /// A value type, so reading it from the dictionary gives a copy, and edits count only once
        /// stored back under the same key. Texture entries use size and source; text entries use
        /// font, text and scale. SpriteAnimationManager keeps its frame data in tag.
        /// </summary>
        protected struct spriteContainer
        {
            public Texture2D texture;
            public SpriteFont font;
            public string text;
            public Vector2 position;
            public Vector2 size;
            public Color color;
            public Rectangle source;
            public float rotation;
            public Vector2 origin;
            public float layerDepth;
            public SpriteEffects effect;
            public Vector2 scale;
            public object tag;

            public bool Active;
        }

        /// <summary>
        /// A Dictionary's enumeration order is not defined, so visible stacking comes from
        /// layerDepth sorting in Draw, not from insertion order.
        /// </summary>
        protected Dictionary<string, spriteContainer> spriteDictionary = new Dictionary<string, spriteContainer>();


        public SpriteManager(ContentManager Content, GraphicsDevice GraphicsDevice)
        {
            content = Content;
            graphicsDevice = GraphicsDevice;
            spriteBatch = new SpriteBatch(graphicsDevice);
        }

        /// <summary>
        /// Size and source cover the whole texture, so it draws at native size until SetScale or
        /// SetSource change that.
        /// </summary>
        public void LoadSprite(string key, string fileName, Vector2 position, Color color, float layerDepth)
        {
            if (!spriteDictionary.ContainsKey(key))
            {
                spriteContainer t = new spriteContainer();

                t.texture = content.Load<Texture2D>(fileName);
                t.position = position;
                t.Active = true;
                t.color = color;
                t.size = new Vector2(t.texture.Width, t.texture.Height);
                t.source = new Rectangle(0, 0, t.texture.Width, t.texture.Height);
                t.origin = new Vector2(0, 0);
                t.rotation = 0f;
                t.scale = new Vector2(1f, 1f);
                t.effect = SpriteEffects.None;
                t.layerDepth = layerDepth;

                spriteDictionary.Add(key, t);
            }
            else
                throw new Exception("Key already exists");
        }

        /// <summary>
        /// Same defaults as LoadSprite for a texture the caller already has; texture must be
        /// non-null, since its width and height are read here.
        /// </summary>
        public void AddSprite(string key, Texture2D texture, Vector2 position, Color color, float layerDepth)
        {
            if (!spriteDictionary.ContainsKey(key))
            {
                spriteContainer t = new spriteContainer();

                t.texture = texture;
                t.position = position;
                t.Active = true;
                t.color = color;
                t.size = new Vector2(t.texture.Width, t.texture.Height);
                t.source = new Rectangle(0, 0, t.texture.Width, t.texture.Height);
                t.origin = new Vector2(0, 0);
                t.rotation = 0f;
                t.scale = new Vector2(1f, 1f);
                t.effect = SpriteEffects.None;
                t.layerDepth = layerDepth;

                spriteDictionary.Add(key, t);
            }
            else
                throw new Exception("Key already exists");
        }

        /// <summary>
        /// Font entries get no size or source, and their texture stays null, so Draw treats them as
        /// text only; their text stays null until SetText.
        /// </summary>
        public void LoadFont(string key, string fileName, Vector2 position, Color color, float layerDepth)
        {
            if (!spriteDictionary.ContainsKey(key))
            {
                spriteContainer t = new spriteContainer();

                t.font = content.Load<SpriteFont>(fileName);
                t.position = position;
                t.color = color;
                t.Active = true;
                t.origin = new Vector2(0, 0);
                t.rotation = 0f;
                t.effect = SpriteEffects.None;
                t.layerDepth = layerDepth;
                t.scale = new Vector2(1f, 1f);

                spriteDictionary.Add(key, t);
            }
            else
                throw new Exception("Key already exists");
        }

        /// <summary>
        /// Disposes every entry's texture, including those passed to AddSprite, but keeps every
        /// entry in the dictionary; fonts are not disposed.
        /// </summary>
        public void UnloadContent()
        {
            foreach (KeyValuePair<string, spriteContainer> pair in spriteDictionary)
            {
                if (pair.Value.texture != null)
                {
                    this.spriteDictionary[pair.Key].texture.Dispose();
                }
            }
        }



        /// <summary>
        /// Rescales size and position per axis by newScale over originalScale, leaving scale,
        /// origin and source as they are. Example: size.X 200 and position.X 400, with
        /// originalScale.X 800 and newScale.X 1024, become 256 and 512. A zero originalScale
        /// component gives infinite or NaN floats.
        /// </summary>
        public void SetScale(string key, Vector2 originalScale, Vector2 newScale)
        {
            if (spriteDictionary.ContainsKey(key))
            {
                spriteContainer t = spriteDictionary[key];
                t.size.X = (t.size.X / originalScale.X) * newScale.X;
                t.size.Y = (t.size.Y / originalScale.Y) * newScale.Y;
				t.position.X = (t.position.X / originalScale.X) * newScale.X;
				t.position.Y = (t.position.Y / originalScale.Y) * newScale.Y;

                spriteDictionary[key] = t;
            }
            else
                throw new Exception("Key " + key + " does not exist.");
        }

        /// <summary>
        /// Returns the entry's texture, which is null for entries made by LoadFont.
        /// </summary>
        public Texture2D GetEffect(string key)
        {
            if (spriteDictionary.ContainsKey(key))
            {
                return spriteDictionary[key].texture;
            }
            else
                throw new Exception("Key " + key + " does not exist.");
        }
        public void SetEffect(string key, SpriteEffects effect)
        {
            if (spriteDictionary.ContainsKey(key))
            {
                spriteContainer t = spriteDictionary[key];

                t.effect = effect;

                spriteDictionary[key] = t;
            }
            else
                throw new Exception("Key " + key + " does not exist.");
        }

        /// <summary>
        /// Sets the origin to the middle of the entry's current text as measured by its font.
        /// Example: text measuring 120 by 30 gives origin (60, 15). This needs a font entry whose
        /// text was already set by SetText.
        /// </summary>
        public void CentreOrigin(string key)
        {
            if (spriteDictionary.ContainsKey(key))
            {
                spriteContainer t = spriteDictionary[key];

                t.origin = new Vector2(t.font.MeasureString(t.text).X / 2f, t.font.MeasureString(t.text).Y / 2f);

                spriteDictionary[key] = t;
            }
            else
                throw new Exception("Key " + key + " does not exist.");
        }

        public void SetOrigin(string key, Vector2 origin)
        {
            if (spriteDictionary.ContainsKey(key))
            {
                spriteContainer t = spriteDictionary[key];

                t.origin = origin;

                spriteDictionary[key] = t;
            }
            else
                throw new Exception("Key " + key + " does not exist.");
        }

        /// <summary>
        /// The texel rectangle read from the texture; Draw stretches it into the rectangle given by
        /// position and size.
        /// </summary>
        public void SetSource(string key, Rectangle source)
        {
            if (spriteDictionary.ContainsKey(key))
            {
                spriteContainer t = spriteDictionary[key];

                t.source = source;

                spriteDictionary[key] = t;
            }
            else
                throw new Exception("Key " + key + " does not exist.");
        }

        public void SetText(string key, string text)
        {
            if (spriteDictionary.ContainsKey(key))
            {
                spriteContainer t = spriteDictionary[key];

                t.text = text;

                spriteDictionary[key] = t;
            }
            else
                throw new Exception("Key " + key + " does not exist.");
        }

        public void SetRotation(string key, float rotation)
        {
            if (spriteDictionary.ContainsKey(key))
            {
                spriteContainer t = spriteDictionary[key];

                t.rotation = rotation;

                spriteDictionary[key] = t;
            }
            else
                throw new Exception("Key " + key + " does not exist.");
        }

        public void SetColor(string key, Color color)
        {
            if (spriteDictionary.ContainsKey(key))
            {
                spriteContainer t = spriteDictionary[key];

                t.color = color;

                spriteDictionary[key] = t;
            }
            else
                throw new Exception("Key " + key + " does not exist.");
        }

        /// <summary>
        /// Inactive entries stay in the dictionary with all their settings; Draw just skips them.
        /// </summary>
        public void Active(string key, bool active)
        {
            if (spriteDictionary.ContainsKey(key))
            {
                spriteContainer t = spriteDictionary[key];

                t.Active = active;

                spriteDictionary[key] = t;
            }
            else
                throw new Exception("Key " + key + " does not exist.");
        }

        public void UpdatePosition(string key, Vector2 position)
        {
            if (spriteDictionary.ContainsKey(key))
            {
                spriteContainer t = spriteDictionary[key];

                t.position = position;

                spriteDictionary[key] = t;
            }
            else
                throw new Exception("Key " + key + " does not exist.");
        }

        /// <summary>
        /// Leaves the entry unchanged and returns where to place the given text so its centre falls
        /// on position. Example: position (400, 300) and text measuring 100 by 20 give (350, 290).
        /// The key must name a font entry.
        /// </summary>
        public Vector2 CentreText(string key, string text, Vector2 position)
        {
            if (spriteDictionary.ContainsKey(key))
            {
                spriteContainer t = spriteDictionary[key];

                return new Vector2(position.X - (t.font.MeasureString(text).X / 2f), position.Y - (t.font.MeasureString(text).Y / 2f));
            }
            else
                throw new Exception("Key " + key + " does not exist.");
        }

        public SpriteFont GetFont(string key)
        {
            if (spriteDictionary.ContainsKey(key))
            {
                return spriteDictionary[key].font;
            }
            else
                throw new Exception("Key " + key + " does not exist.");
        }

        public void Draw()
        {
            // One batch for all entries, sorted FrontToBack by layerDepth; SaveState restores the
            // device state the batch changed when End is called.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.FrontToBack, SaveStateMode.SaveState);

            locked = true;
            foreach (KeyValuePair<string, spriteContainer> pair in spriteDictionary)
            {
                // Texture entries draw into a destination rectangle built from position and size,
                // truncated to whole pixels; scale is not used here.
                if (pair.Value.texture != null)
                {
                    if (pair.Value.Active)
                    {

                        spriteBatch.Draw(pair.Value.texture, new Rectangle((int)pair.Value.position.X, (int)pair.Value.position.Y, (int)pair.Value.size.X, (int)pair.Value.size.Y),
                                     pair.Value.source, pair.Value.color, pair.Value.rotation,
                                     pair.Value.origin, pair.Value.effect, pair.Value.layerDepth);
                    }
                }

                // Depth testing is turned off around each entry's text and back on afterwards, so
                // the loop leaves it enabled.
                graphicsDevice.RenderState.DepthBufferEnable = false;
                if (pair.Value.font != null)
                {
                    if (pair.Value.Active)
                    {
                        // Text is placed by position and origin, sized by scale, and rotated about
                        // the origin.
                        spriteBatch.DrawString(pair.Value.font, pair.Value.text, pair.Value.position,
                                                pair.Value.color, pair.Value.rotation, pair.Value.origin,
                                                pair.Value.scale, pair.Value.effect, pair.Value.layerDepth);
                    }
                }
                graphicsDevice.RenderState.DepthBufferEnable = true;
            }
            locked = false;

            spriteBatch.End();
        }

    }
}
