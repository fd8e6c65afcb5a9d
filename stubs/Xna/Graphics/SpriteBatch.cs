// Stand-in for part of Microsoft XNA Framework 3.1: sprite batches and fonts. A batch draws nothing:
// it records each Draw and DrawString made between Begin and End in Draws, for the host to read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode { None, AlphaBlend, Additive }
    public enum SpriteSortMode { Deferred, Immediate, Texture, BackToFront, FrontToBack }
    public enum SaveStateMode { None, SaveState }
    public enum SpriteEffects { None, FlipHorizontally, FlipVertically }

    /// <summary>One recorded sprite or string (stand-in only).</summary>
    public class SpriteDraw
    {
        public Texture2D Texture;
        public SpriteFont Font;
        public string Text;
        public Vector2 Position;
        public Rectangle? Destination;
        public Rectangle? Source;
        public Color Color;
        public float Rotation;
        public Vector2 Origin;
        public Vector2 Scale;
        public SpriteEffects Effects;
        public float LayerDepth;
    }

    public class SpriteBatch
    {
        bool begun;

        /// <summary>
        /// The device is ignored, so a null device is accepted here, where XNA's SpriteBatch
        /// constructor throws ArgumentNullException.
        /// </summary>
        public SpriteBatch(GraphicsDevice graphicsDevice) { }

        /// <summary>Everything drawn so far (stand-in only).</summary>
        public List<SpriteDraw> Draws { get; } = new List<SpriteDraw>();

        public void Begin() { Begin(SpriteBlendMode.AlphaBlend); }
        public void Begin(SpriteBlendMode blendMode) { Begin(blendMode, SpriteSortMode.Deferred, SaveStateMode.None); }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            if (begun)
                throw new InvalidOperationException("Begin cannot be called again until End has been called.");
            begun = true;
        }

        /// <summary>
        /// Nothing is sorted or flushed: Draws stays in call order whatever sort and blend mode
        /// Begin got, where XNA orders sprites by texture or by depth for those sort modes.
        /// </summary>
        public void End()
        {
            if (!begun)
                throw new InvalidOperationException("Begin must be called before End.");
            begun = false;
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color)
        {
            Add(new SpriteDraw { Texture = texture, Position = position, Source = sourceRectangle, Color = color, Scale = new Vector2(1, 1) });
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation,
                         Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            Add(new SpriteDraw
            {
                Texture = texture, Position = position, Source = sourceRectangle, Color = color, Rotation = rotation,
                Origin = origin, Scale = new Vector2(scale, scale), Effects = effects, LayerDepth = layerDepth
            });
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation,
                         Vector2 origin, SpriteEffects effects, float layerDepth)
        {
            Add(new SpriteDraw
            {
                Texture = texture, Position = new Vector2(destinationRectangle.X, destinationRectangle.Y),
                Destination = destinationRectangle, Source = sourceRectangle, Color = color, Rotation = rotation,
                Origin = origin, Scale = new Vector2(1, 1), Effects = effects, LayerDepth = layerDepth
            });
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation,
                               Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
        {
            Add(new SpriteDraw
            {
                Font = spriteFont, Text = text, Position = position, Color = color, Rotation = rotation,
                Origin = origin, Scale = scale, Effects = effects, LayerDepth = layerDepth
            });
        }

        void Add(SpriteDraw draw)
        {
            if (!begun)
                throw new InvalidOperationException("Begin must be called before Draw.");
            if ((draw.Texture == null && draw.Font == null) || (draw.Font != null && draw.Text == null))
                throw new ArgumentNullException(draw.Font == null ? "texture" : "text");
            Draws.Add(draw);
        }
    }

    /// <summary>A fixed-width font: every character is glyphWidth wide and every line lineSpacing high.</summary>
    public class SpriteFont
    {
        readonly int glyphWidth, lineSpacing;

        internal SpriteFont(int glyphWidth, int lineSpacing)
        {
            this.glyphWidth = glyphWidth;
            this.lineSpacing = lineSpacing;
        }

        /// <summary>The widest line's width by the number of lines' height.</summary>
        public Vector2 MeasureString(string text)
        {
            // A null text throws NullReferenceException from Split here, where XNA's MeasureString
            // throws ArgumentNullException.
            string[] lines = text.Split('\n');
            return new Vector2(lines.Max(l => l.Length) * glyphWidth, lines.Length * lineSpacing);
        }
    }
}
