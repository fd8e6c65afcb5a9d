// Stand-in for part of Microsoft XNA Framework 3.1: vertex formats, declarations and buffers. The
// buffers hold no data: the stand-in device draws nothing.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum VertexElementFormat { Single, Vector2, Vector3, Vector4, Color }
    public enum VertexElementMethod { Default }
    public enum VertexElementUsage { Position, Normal, TextureCoordinate, Color }

    public struct VertexElement
    {
        public short Stream, Offset;
        public VertexElementFormat VertexElementFormat;
        public VertexElementMethod VertexElementMethod;
        public VertexElementUsage VertexElementUsage;
        public byte UsageIndex;

        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod,
                             VertexElementUsage elementUsage, byte usageIndex)
        {
            Stream = stream;
            Offset = offset;
            VertexElementFormat = elementFormat;
            VertexElementMethod = elementMethod;
            VertexElementUsage = elementUsage;
            UsageIndex = usageIndex;
        }
    }

    public class VertexDeclaration : IDisposable
    {
        readonly VertexElement[] elements;

        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements)
        {
            GraphicsDevice = graphicsDevice;
            this.elements = (VertexElement[])elements.Clone();
        }

        public GraphicsDevice GraphicsDevice { get; private set; }

        public VertexElement[] GetVertexElements() { return (VertexElement[])elements.Clone(); }

        /// <summary>
        /// Dispose does nothing in this stub. In XNA, disposing a vertex declaration releases its
        /// device resource and marks it disposed.
        /// </summary>
        public void Dispose() { }
    }

    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;

        public VertexPositionColor(Vector3 position, Color color) { Position = position; Color = color; }

        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0)
        };
    }

    public struct VertexPositionNormalTexture
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;

        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0),
            new VertexElement(0, 24, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0)
        };
    }

    public class VertexBuffer
    {
        /// <summary>
        /// This stub has only an internal constructor and keeps no vertex data. XNA's VertexBuffer
        /// can be created by the game and holds vertex data that the device draws.
        /// </summary>
        internal VertexBuffer(GraphicsDevice graphicsDevice) { GraphicsDevice = graphicsDevice; }

        public GraphicsDevice GraphicsDevice { get; private set; }
    }

    public class DynamicVertexBuffer : VertexBuffer
    {
        internal DynamicVertexBuffer(GraphicsDevice graphicsDevice) : base(graphicsDevice) { }
    }

    public class IndexBuffer
    {
        internal IndexBuffer() { }
    }
}
