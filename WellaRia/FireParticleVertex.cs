/*
 * Defines the per-vertex layout for fire particle sprites: a position, a texture coordinate, a
 * packed color and a four-float extras vector. VertexElements describes the same fields to the
 * graphics device by byte offset. The extras vector carries the sprite width and height in Y and Z
 * and an alpha in W; X is set to 1 and has no named accessor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace WellaRia
{
    public struct FireParticleVertex
    {
        Vector3 position;
        Vector2 textureCoordinate;
        Color color;
        Vector4 extras;

        public Vector3 Position { get { return position; } set { position = value; } }
        public Vector2 TextureCoordinate { get { return textureCoordinate; } set { textureCoordinate = value; } }
        public Vector4 Data { get { return extras; } set { extras = value; } }
        public Color Color { get { return color; } set { color = value; } }

        public float SpriteSizeX { get { return extras.Y; } set { extras.Y = value; } }
        public float SpriteSizeY { get { return extras.Z; } set { extras.Z = value; } }
        public float AlphaValue { get { return extras.W; } set { extras.W = value; } }

        public FireParticleVertex(Vector3 Position, Vector2 TextureCoordinate, Vector2 XYScale,
            Color Color)
        {
            position = Position;
            textureCoordinate = TextureCoordinate;
            // The sprite size comes from XYScale; extras.X and alpha start at 1.
            extras = new Vector4(1, XYScale.X, XYScale.Y, 1);
            color = Color;
        }

        /// <summary>
        /// Offsets 0, 12, 20 and 24 follow the field order: 12 bytes of Vector3, 8 of Vector2, then
        /// 4 of packed Color. The extras vector is declared as a second Position usage (index 1),
        /// so a shader reads it as POSITION1.
        /// </summary>
        public static VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement( 0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement( 0, 12, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement( 0, 20, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0),
            new VertexElement( 0, 24, VertexElementFormat.Vector4, VertexElementMethod.Default, VertexElementUsage.Position, 1)
        };

        /// <summary>
        /// Must equal the summed element sizes, 40 bytes, and must change together with
        /// VertexElements.
        /// </summary>
        public static int SizeInBytes = 12 + 8 + 4 + 16;
    }
}
