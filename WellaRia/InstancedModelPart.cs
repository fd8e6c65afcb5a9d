/*
 * Draws one mesh's geometry many times, once for each instance transform. The constructor stores
 * the geometry that InstancedModel reads. Draw binds that geometry to the shared device and picks
 * the effect technique whose name matches the enum value. It then sets the view, the camera's
 * projection and the diffuse settings, and for each pass issues either one draw for all instances
 * or one draw per instance. The constructor leaves Effect unset, so it has to be assigned before
 * Draw runs.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WellaRia
{
    /// <summary>
    /// One mesh of an instanced model, drawn once for every instance transform with its effect and
    /// textures.
    /// </summary>
    public class InstancedModelPart
    {
        public string meshName;
        public EffectSettings EffectSettings = new EffectSettings();
        public Effect Effect;

        /// <summary>
        /// Counts for one copy of the mesh; ShaderInstancing multiplies them by the number of
        /// transforms.
        /// </summary>
        int vertexCount;
        int triangleCount;
        int vertexStride;
        VertexDeclaration vertexDeclaration;
        VertexBuffer vertexBuffer;
        IndexBuffer indexBuffer;

        public InstancedModelPart(string meshName, int vertexCount, int triangleCount, int vertexStride,
            VertexDeclaration vertexDeclaration, VertexBuffer vertexBuffer, IndexBuffer indexBuffer)
        {
            this.meshName = meshName;
            this.vertexCount = vertexCount;
            this.triangleCount = triangleCount;
            this.vertexStride = vertexStride;
            this.vertexDeclaration = vertexDeclaration;
            this.vertexBuffer = vertexBuffer;
            this.indexBuffer = indexBuffer;
        }

        /// <summary>
        /// The technique named by the InstancingTechnique draws the instances in one call or one
        /// call each, from this part's geometry.
        /// </summary>
        public void Draw(InstancingTechnique technique, Matrix[] instanceTransforms, Matrix view)
        {
            GraphicsDevice device = EngineResources.graphicsDevice;
            device.VertexDeclaration = vertexDeclaration;
            device.Vertices[0].SetSource(vertexBuffer, 0, vertexStride);
            device.Indices = indexBuffer;

            // The enum name is the lookup key, so the effect needs techniques named exactly
            // ShaderInstancing and NoInstancing.
            Effect.CurrentTechnique = Effect.Techniques[technique.ToString()];
            Effect.Parameters[ModelManagementStrings.View].SetValue(view);
            Effect.Parameters[ModelManagementStrings.Projection].SetValue(EngineResources.camera.ProjectionMatrix);
            Effect.Parameters[ModelManagementStrings.diffuseTexture].SetValue(EffectSettings.Texture);
            Effect.Parameters[ModelManagementStrings.diffuseMapEnabled].SetValue(EffectSettings.diffuse);

            Effect.Begin();
            foreach (EffectPass pass in Effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                if (technique == InstancingTechnique.ShaderInstancing)
                {
                    Effect.Parameters["InstanceTransforms"].SetValue(instanceTransforms);
                    // Parameters changed after pass.Begin reach the shader only once committed.
                    Effect.CommitChanges();
                    // For example, 100 vertices and 50 triangles with 4 transforms give one call
                    // over 400 vertices and 200 triangles, so the index buffer must hold that
                    // many.
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertexCount * instanceTransforms.Length, 0, triangleCount * instanceTransforms.Length);
                }
                else
                {
                    foreach (Matrix world in instanceTransforms)
                    {
                        // Each instance gets its own world matrix and commit before its draw.
                        Effect.Parameters[ModelManagementStrings.world].SetValue(world);
                        Effect.CommitChanges();
                        device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, vertexCount, 0, triangleCount);
                    }
                }
                pass.End();
            }
            Effect.End();
        }
    }
}
