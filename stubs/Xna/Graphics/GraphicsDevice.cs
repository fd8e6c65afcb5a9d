// Stand-in for part of Microsoft XNA Framework 3.1: the graphics device. It renders nothing: it keeps
// the states, declaration, stream source and indices it is given, and records every draw call in
// DrawCalls for the host to read.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum PrimitiveType { PointList, LineList, LineStrip, TriangleList, TriangleStrip }
    public enum Blend { Zero, One, SourceAlpha, InverseSourceAlpha }
    public enum BlendFunction { Add }

    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }

    public struct Viewport
    {
        public int X, Y, Width, Height;
    }

    public class RenderState
    {
        public bool AlphaBlendEnable, AlphaTestEnable, PointSpriteEnable;
        public bool DepthBufferEnable = true, DepthBufferWriteEnable = true;
        public float PointSizeMax = 64;
        public Blend SourceBlend = Blend.One, DestinationBlend = Blend.Zero;
        public BlendFunction BlendFunction = BlendFunction.Add;
    }

    public class VertexStream
    {
        public VertexBuffer VertexBuffer { get; private set; }
        public int OffsetInBytes { get; private set; }
        public int VertexStride { get; private set; }

        public void SetSource(VertexBuffer vertexBuffer, int offsetInBytes, int vertexStride)
        {
            VertexBuffer = vertexBuffer;
            OffsetInBytes = offsetInBytes;
            VertexStride = vertexStride;
        }
    }

    public class VertexStreamCollection
    {
        readonly VertexStream[] streams = { new VertexStream(), new VertexStream() };

        public VertexStream this[int index] { get { return streams[index]; } }
    }

    /// <summary>One recorded draw call (stand-in only).</summary>
    public class DrawCall
    {
        public PrimitiveType PrimitiveType;
        public int PrimitiveCount;
        /// <summary>The vertices of a user-primitive draw, from its offset on; null for buffer draws.</summary>
        public Array Vertices;
        /// <summary>The indices of a user indexed draw; null otherwise.</summary>
        public int[] Indices;
        public VertexDeclaration VertexDeclaration;
        /// <summary>The effect whose pass was begun, and its parameter values as last applied by the pass's
        /// Begin or CommitChanges; null when no pass was begun.</summary>
        public Effect Effect;
        public IDictionary<string, object> Parameters;
    }

    public class GraphicsDevice : IGraphicsDeviceService
    {
        internal EffectPass appliedPass;

        /// <summary>A device whose viewport is the given size (stand-in only).</summary>
        public GraphicsDevice(int width, int height)
        {
            Viewport = new Viewport { Width = width, Height = height };
        }

        GraphicsDevice IGraphicsDeviceService.GraphicsDevice { get { return this; } }

        public Viewport Viewport { get; set; }
        public RenderState RenderState { get; } = new RenderState();
        public VertexDeclaration VertexDeclaration { get; set; }
        public VertexStreamCollection Vertices { get; } = new VertexStreamCollection();
        public IndexBuffer Indices { get; set; }
        public bool IsDisposed { get { return false; } }

        /// <summary>Every draw call made so far (stand-in only).</summary>
        public List<DrawCall> DrawCalls { get; } = new List<DrawCall>();

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct
        {
            T[] vertices = new T[vertexData.Length - vertexOffset];
            Array.Copy(vertexData, vertexOffset, vertices, 0, vertices.Length);
            Record(primitiveType, primitiveCount, vertices, null);
        }

        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices,
                                                 int[] indexData, int indexOffset, int primitiveCount) where T : struct
        {
            T[] vertices = new T[numVertices];
            Array.Copy(vertexData, vertexOffset, vertices, 0, numVertices);
            int[] indices = new int[indexData.Length - indexOffset];
            Array.Copy(indexData, indexOffset, indices, 0, indices.Length);
            Record(primitiveType, primitiveCount, vertices, indices);
        }

        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices,
                                          int startIndex, int primitiveCount)
        {
            Record(primitiveType, primitiveCount, null, null);
        }

        void Record(PrimitiveType primitiveType, int primitiveCount, Array vertices, int[] indices)
        {
            DrawCall call = new DrawCall
            {
                PrimitiveType = primitiveType,
                PrimitiveCount = primitiveCount,
                Vertices = vertices,
                Indices = indices,
                VertexDeclaration = VertexDeclaration
            };
            if (appliedPass != null)
            {
                call.Effect = appliedPass.Effect;
                call.Parameters = new Dictionary<string, object>(appliedPass.Effect.applied);
            }
            DrawCalls.Add(call);
        }
    }
}
