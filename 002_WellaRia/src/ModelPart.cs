using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WellaRia
{
    /// <summary>
    /// One mesh of a model with the state the engine keeps for it: its alpha, shading settings and
    /// the box the camera tests for occlusion.
    /// </summary>
    public class ModelPart
    {
        ModelMesh mesh;
        float modelAlpha = 255;
        BoundingBox meshBoundingBox;
        EffectSettings effectSettings = new EffectSettings();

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

        public BoundingBox GetMeshBoundingBox()
        {
            return meshBoundingBox;
        }

        public void SetMeshBoundingBox(BoundingBox box)
        {
            meshBoundingBox = box;
        }
    }
}
