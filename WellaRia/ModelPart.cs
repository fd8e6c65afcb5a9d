using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WellaRia
{
    /// <summary>
    /// One mesh of a model with the state the engine keeps for it: its alpha, shading settings, own
    /// world matrix and the box the camera tests for occlusion.
    /// </summary>
    public class ModelPart
    {
        ModelMesh mesh;
        float modelAlpha = 255;
        BoundingBox meshBoundingBox;
        EffectSettings effectSettings = new EffectSettings();
        Effect effect;
        Matrix worldMatrix = Matrix.Identity;

        public ModelPart(ModelMesh mesh)
        {
            this.mesh = mesh;
            meshBoundingBox = BoundingBox.CreateFromSphere(mesh.BoundingSphere);
        }

        public ModelMesh Mesh
        {
            get { return mesh; }
            set { mesh = value; }
        }

        /// <summary>
        /// Alpha on a 0–255 scale; values outside are clamped.
        /// </summary>
        public float ModelAlpha
        {
            get { return modelAlpha; }
            set { modelAlpha = MathHelper.Clamp(value, 0, 255); }
        }

        public EffectSettings EffectSettings
        {
            get { return effectSettings; }
            set { effectSettings = value; }
        }

        public Effect Effect
        {
            get { return effect; }
            set { effect = value; }
        }

        /// <summary>
        /// Moves this part on its own, before its bone transform places it in the model.
        /// </summary>
        public Matrix WorldMatrix
        {
            get { return worldMatrix; }
            set { worldMatrix = value; }
        }

        /// <summary>
        /// Set by AddAlphaModel: the part stays in the alpha list even when fully opaque.
        /// </summary>
        public bool AlphaModel { get; set; }

        public BoundingBox GetMeshBoundingBox()
        {
            return meshBoundingBox;
        }

        public void SetMeshBoundingBox(BoundingBox box)
        {
            meshBoundingBox = box;
        }
    
        /// <summary>
        /// Sets the effect's world, texture and alpha parameters from this part, commits them and
        /// draws the mesh's parts. The caller begins the effect and its pass.
        /// </summary>
        public void DrawModelParts(Matrix transform, Effect effect)
        {
            effect.Parameters[ModelManagementStrings.world].SetValue(worldMatrix * transform);
            effect.Parameters[ModelManagementStrings.diffuseTexture].SetValue(effectSettings.Texture);
            effect.Parameters[ModelManagementStrings.diffuseMapEnabled].SetValue(effectSettings.diffuse);
            effect.Parameters[ModelManagementStrings.specularTexture].SetValue(effectSettings.specularTexture);
            effect.Parameters[ModelManagementStrings.alphaTexture].SetValue(effectSettings.alphaTexture);
            effect.Parameters[ModelManagementStrings.alphaMapEnabled].SetValue(effectSettings.alpha);
            effect.Parameters[ModelManagementStrings.NormalMap].SetValue(effectSettings.normalTexture);
            effect.Parameters[ModelManagementStrings.normalMapEnabled].SetValue(effectSettings.normal);
            // The shader takes alpha from 0 to 1.
            effect.Parameters[ModelManagementStrings.Alpha].SetValue(modelAlpha / 255f);
            effect.CommitChanges();

            GraphicsDevice device = EngineResources.graphicsDevice;
            foreach (ModelMeshPart part in mesh.MeshParts)
            {
                if (part.PrimitiveCount > 0)
                {
                    device.VertexDeclaration = part.VertexDeclaration;
                    device.Vertices[0].SetSource(mesh.VertexBuffer, part.StreamOffset, part.VertexStride);
                    device.Indices = mesh.IndexBuffer;
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.BaseVertex, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                }
            }
        }

        /// <summary>
        /// Draws only when the sphere is in the camera's view.
        /// </summary>
        public void DrawModelParts(Matrix transform, Effect effect, BoundingSphere bs)
        {
            if (EngineResources.camera.cameraFrustum.Intersects(bs))
            {
                DrawModelParts(transform, effect);
            }
        }
    }
}
