// Stand-in for part of Microsoft XNA Framework 3.1: a texture is its size and its pixels' colours.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Texture2D : IDisposable
    {
        readonly Color[] pixels;

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
        {
            Width = width;
            Height = height;
            pixels = new Color[width * height];
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public bool IsDisposed { get; private set; }

        /// <summary>Copies the colours of rect (the whole texture when null), row by row, into data from
        /// startIndex on. Only Color data is kept.</summary>
        public void GetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount) where T : struct
        {
            Rectangle r = rect ?? new Rectangle(0, 0, Width, Height);
            if (r.X < 0 || r.Y < 0 || r.X + r.Width > Width || r.Y + r.Height > Height || elementCount != r.Width * r.Height)
                throw new ArgumentException("The rectangle and element count must fit the texture.");
            Color[] colors = (Color[])(object)data;
            for (int y = 0; y < r.Height; y++)
                Array.Copy(pixels, (r.Y + y) * Width + r.X, colors, startIndex + y * r.Width, r.Width);
        }

        public void SetData<T>(T[] data) where T : struct
        {
            Array.Copy((Color[])(object)data, pixels, pixels.Length);
        }

        public void Dispose() { IsDisposed = true; }
    }
}
