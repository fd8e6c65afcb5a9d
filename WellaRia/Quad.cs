/*
 * Builds a flat textured rectangle in 3D from a centre point, a facing direction and an up
 * direction, and draws it with the QuadRender effect. The constructor first works out the four
 * corners, then loads the effect with a fixed camera, then fills a four-vertex, six-index buffer.
 * Draw sets the texture and world matrix on each call and renders the two triangles once per
 * effect pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace WellaRia {
    public class Quad {
        public Vector3 Origin;
        public Vector3 UpperLeft;
        public Vector3 LowerLeft;
        public Vector3 UpperRight;
        public Vector3 LowerRight;
        public Vector3 Normal;
        public Vector3 Up;
        public Vector3 Left;
        public VertexPositionNormalTexture[] Vertices;
        public int[] Indexes;
        VertexDeclaration quadVertexDecl;

        Matrix View;
        Matrix Projection;

        Effect quadEffect;

        public Quad(Vector3 origin, Vector3 normal, Vector3 up, float width, float height) {
            Vertices = new VertexPositionNormalTexture[4];
            Indexes = new int[6];

            Origin = origin;
            Normal = normal;
            Up = up;

            // Left is the cross product of normal and up and is not normalised, so the quad's
            // width scales with its length. Example: normal (0,0,1) and up (0,1,0) give Left
            // (-1,0,0).
            Left = Vector3.Cross(normal, Up);
            // With origin at zero, width 2 and height 2 in that example, the top edge centre is
            // (0,1,0), giving UpperLeft (-1,1,0), UpperRight (1,1,0), LowerLeft (-1,-1,0) and
            // LowerRight (1,-1,0).
            Vector3 uppercenter = (Up * height / 2) + origin;
            UpperLeft = uppercenter + (Left * width / 2);
            UpperRight = uppercenter - (Left * width / 2);
            LowerLeft = UpperLeft - (Up * height);
            LowerRight = UpperRight - (Up * height);

            // View and projection are fixed: a camera at z 2 looks at the origin with a 45 degree
            // field of view and a square aspect, so only the world matrix changes per draw.
            View = Matrix.CreateLookAt(new Vector3(0, 0, 2), Vector3.Zero, Vector3.Up);
            Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, 1.0f, 1.0f, 5000.0f);

            // LoadContent must come after the View and Projection assignments because it copies
            // them into the effect only once.
            LoadContent();
            FillVertices();
        }

        void LoadContent() {
            quadEffect = EngineResources.content.Load<Effect>("Effects\\QuadRender\\QuadRender");
            quadEffect.Parameters["view"].SetValue(View);
            quadEffect.Parameters["projection"].SetValue(Projection);

            quadVertexDecl = new VertexDeclaration(EngineResources.graphicsDevice, VertexPositionNormalTexture.VertexElements);
        }

        void FillVertices() {
            Vector2 textureUpperLeft = new Vector2(0, 0);
            Vector2 textureUpperRight = new Vector2(1, 0);
            Vector2 textureLowerLeft = new Vector2(0, 1);
            Vector2 textureLowerRight = new Vector2(1, 1);

            for (int x = 0; x < Vertices.Length; x++) {
                Vertices[x].Normal = Normal;
            }

            Vertices[0].Position = LowerLeft;
            Vertices[0].TextureCoordinate = textureLowerLeft;
            Vertices[1].Position = UpperLeft;
            Vertices[1].TextureCoordinate = textureUpperLeft;
            Vertices[2].Position = LowerRight;
            Vertices[2].TextureCoordinate = textureLowerRight;
            Vertices[3].Position = UpperRight;
            Vertices[3].TextureCoordinate = textureUpperRight;

            // Triangles 0,1,2 and 2,1,3 share the diagonal from UpperLeft to LowerRight, and in
            // the example both wind clockwise when seen from the camera side.
            Indexes[0] = 0;
            Indexes[1] = 1;
            Indexes[2] = 2;
            Indexes[3] = 2;
            Indexes[4] = 1;
            Indexes[5] = 3;
        }

        public void Draw(Texture2D texture, Matrix world) {
            // The vertex declaration has to be set on the device before user primitives are drawn.
            EngineResources.graphicsDevice.VertexDeclaration = quadVertexDecl;

            quadEffect.Parameters["diffuseTexture"].SetValue(texture);
            quadEffect.Parameters["world"].SetValue(world);

            quadEffect.Begin();
            foreach (EffectPass pass in quadEffect.CurrentTechnique.Passes) {
                pass.Begin();
                EngineResources.graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, this.Vertices, 0, 4, this.Indexes, 0, 2);
                pass.End();
            }
            quadEffect.End();
        }
    }
}
