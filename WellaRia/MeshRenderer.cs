/*
 * Draws models by binding each mesh part's vertex declaration, vertex stream and index buffer and
 * issuing an indexed triangle-list draw, skipping parts that have no primitives. DrawPrimitive
 * does only this, with whatever effect state is already on the device. RenderAnim and the first
 * Render wrap the same loop in the effect's Begin/End and per-pass Begin/End, and set per-mesh
 * parameters and call CommitChanges before each draw. RenderAnim picks textures by mesh name and
 * can limit how many leading meshes are drawn. The first Render sets a world matrix per mesh from
 * bone transforms, while the last one uses each mesh's own BasicEffect and ModelMesh.Draw.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace WellaRia
{
    public static class MeshRenderer
    {
        private const int SizeOfMatrix = 64;   // in bytes

        static Matrix[] bones;

        static DynamicVertexBuffer instanceDataStream;

        /// <summary>
        /// Begins no effect or pass and sets no parameters, so each draw uses the shader state the
        /// caller left on the device.
        /// </summary>
        public static void DrawPrimitive(Model model, GraphicsDevice GraphicsDevice)
        {
            for (int i = 0; i < model.Meshes.Count; i++)
            {
                for (int s = 0; s < model.Meshes[i].MeshParts.Count; s++)
                {
                    if (model.Meshes[i].MeshParts[s].PrimitiveCount > 0)
                    {

                        //This sets the vertex declaration data and indices of the model in the current iteration
                        GraphicsDevice.VertexDeclaration = model.Meshes[i].MeshParts[s].VertexDeclaration;

                        // The stream offset and stride pick out this part's vertices inside the
                        // mesh's shared vertex buffer.
                        GraphicsDevice.Vertices[0].SetSource(model.Meshes[i].VertexBuffer, model.Meshes[i].MeshParts[s].StreamOffset, model.Meshes[i].MeshParts[s].VertexStride);
                        GraphicsDevice.Indices = model.Meshes[i].IndexBuffer;
                        // BaseVertex is added to every index read, the vertices used span
                        // NumVertices, and drawing starts at StartIndex for PrimitiveCount
                        // triangles, three indices each.
                        GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, model.Meshes[i].MeshParts[s].BaseVertex, 0, model.Meshes[i].MeshParts[s].NumVertices, model.Meshes[i].MeshParts[s].StartIndex, model.Meshes[i].MeshParts[s].PrimitiveCount);
                    }
                }
            }

        }

        public static void RenderAnim(ModelManagement modelMgr, Matrix worldMatrix, Effect effect, GraphicsDevice GraphicsDevice, bool enemy, bool Armoured, bool Phantom)
        {
            effect.CommitChanges();
            //loop through model and load vertices and indices for each iteration

            int armourLevel = 0;
            // By default every mesh is drawn. The enemy branch can only lower this limit, and
            // Armoured and Phantom have no effect when enemy is false.
            int maxArmour = modelMgr.Model.Meshes.Count;
            //an unarmoured enemy renders only its first mesh, a phantom renders none

            if (enemy && !Armoured)
            {
                if (!Phantom)
                {
                    maxArmour = 1;
                }
                else
                {
                    maxArmour = 0;
                }
            }

            effect.Begin();


            for (int p = 0; p < effect.CurrentTechnique.Passes.Count; p++)
            {

                effect.CurrentTechnique.Passes[p].Begin();
                // armourLevel counts meshes in Model.Meshes order and restarts each pass. With
                // three meshes and maxArmour 1, only mesh 0 is drawn in every pass; with maxArmour
                // 0, the passes still begin and end but draw nothing.
                armourLevel = 0;
                for (int i = 0; i < modelMgr.Model.Meshes.Count; i++)
                {
                    if (armourLevel < maxArmour)
                    {
                        for (int s = 0; s < modelMgr.Model.Meshes[i].MeshParts.Count; s++)
                        {
                            if (modelMgr.Model.Meshes[i].MeshParts[s].PrimitiveCount > 0)
                            {
                                // We have to set the technique's parameters based on whatever custom effect
                                // parameters it has.  There's no clean way around this, because we have no way
                                // of knowing what parameters any custom effect has.


                                effect.Parameters["diffuseTexture"].SetValue(modelMgr.GetTexture(modelMgr.Model.Meshes[i].Name).Texture);
                                // The enable flags are always written, but a map texture is
                                // written only when its flag is on, so a disabled map leaves the
                                // texture from an earlier mesh in its parameter. The effect must
                                // declare all these parameter names, and GetTexture is looked up
                                // by mesh name.
                                effect.Parameters["specularMapEnabled"].SetValue(modelMgr.GetTexture(modelMgr.Model.Meshes[i].Name).specular);
                                if (modelMgr.GetTexture(modelMgr.Model.Meshes[i].Name).specular)
                                {
                                    effect.Parameters["specularTexture"].SetValue(modelMgr.GetTexture(modelMgr.Model.Meshes[i].Name).specularTexture);
                                }
                                effect.Parameters["alphaMapEnabled"].SetValue(modelMgr.GetTexture(modelMgr.Model.Meshes[i].Name).alpha);
                                if (modelMgr.GetTexture(modelMgr.Model.Meshes[i].Name).alpha)
                                {
                                    effect.Parameters["alphaTexture"].SetValue(modelMgr.GetTexture(modelMgr.Model.Meshes[i].Name).alphaTexture);
                                }

                                // Parameter changes made inside an active pass reach the device
                                // only after CommitChanges, so it must come before the draw.
                                effect.CommitChanges();

                                //This sets the vertex declaration data and indices of the model in the current iteration
                                GraphicsDevice.VertexDeclaration = modelMgr.Model.Meshes[i].MeshParts[s].VertexDeclaration;

                                GraphicsDevice.Vertices[0].SetSource(modelMgr.Model.Meshes[i].VertexBuffer, modelMgr.Model.Meshes[i].MeshParts[s].StreamOffset, modelMgr.Model.Meshes[i].MeshParts[s].VertexStride);
                                GraphicsDevice.Indices = modelMgr.Model.Meshes[i].IndexBuffer;
                                GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, modelMgr.Model.Meshes[i].MeshParts[s].BaseVertex, 0, modelMgr.Model.Meshes[i].MeshParts[s].NumVertices, modelMgr.Model.Meshes[i].MeshParts[s].StartIndex, modelMgr.Model.Meshes[i].MeshParts[s].PrimitiveCount);
                            }
                        }
                    }
                    armourLevel++;

                }
                effect.CurrentTechnique.Passes[p].End();
            }
            effect.End();
        }

        public static void Render(ModelManagement modelMgr, Matrix worldMatrix, Effect effect, GraphicsDevice GraphicsDevice)
        {
            effect.CommitChanges();
            //loop through model and load vertices and indices for each iteration


            modelMgr.Model.Root.Transform = worldMatrix;

            // Because Root.Transform was just set to worldMatrix, the absolute transforms already
            // include the world placement. That root change stays on the model after this call,
            // and AbsoluteTransforms must hold at least Bones.Count matrices.
            modelMgr.Model.CopyAbsoluteBoneTransformsTo(modelMgr.AbsoluteTransforms);
            effect.Begin();
                for (int p = 0; p < effect.CurrentTechnique.Passes.Count; p++)
                {
                    effect.CurrentTechnique.Passes[p].Begin();
                    for (int i = 0; i < modelMgr.Model.Meshes.Count; i++)
                    {
                        for (int s = 0; s < modelMgr.Model.Meshes[i].MeshParts.Count; s++)
                        {
                            if (modelMgr.Model.Meshes[i].MeshParts[s].PrimitiveCount > 0)
                            {
                                // We have to set the technique's parameters based on whatever custom effect
                                // parameters it has.  There's no clean way around this, because we have no way
                                // of knowing what parameters any custom effect has.
                                effect.Parameters["world"].SetValue(modelMgr.AbsoluteTransforms[modelMgr.Model.Meshes[i].ParentBone.Index]);
                                // Commits the per-mesh world matrix before this part's draw, for
                                // the same reason as the texture commit in RenderAnim.
                                effect.CommitChanges();

                                //This sets the vertex declaration data and indices of the model in the current iteration
                                GraphicsDevice.VertexDeclaration = modelMgr.Model.Meshes[i].MeshParts[s].VertexDeclaration;

                                GraphicsDevice.Vertices[0].SetSource(modelMgr.Model.Meshes[i].VertexBuffer, modelMgr.Model.Meshes[i].MeshParts[s].StreamOffset, modelMgr.Model.Meshes[i].MeshParts[s].VertexStride);
                                GraphicsDevice.Indices = modelMgr.Model.Meshes[i].IndexBuffer;
                                GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, modelMgr.Model.Meshes[i].MeshParts[s].BaseVertex, 0, modelMgr.Model.Meshes[i].MeshParts[s].NumVertices, modelMgr.Model.Meshes[i].MeshParts[s].StartIndex, modelMgr.Model.Meshes[i].MeshParts[s].PrimitiveCount);
                            }
                        }
                    }
                    effect.CurrentTechnique.Passes[p].End();
                }
            effect.End();
        }

        /// <summary>
        /// Uses each mesh's own effects, which must all be BasicEffect or the foreach cast throws
        /// InvalidCastException. Each mesh's bone transform is applied first, then worldMatrix; the
        /// bone transforms include whatever Root.Transform the effect-based Render last left on the
        /// model.
        /// </summary>
        public static void Render(ModelManagement modelMgr, Matrix worldMatrix, Matrix ViewMatrix, Matrix ProjectionMatrix)
        {
            // A fresh transforms array is allocated on every call, sized to the model's bone
            // count.
            Matrix[] transforms = new Matrix[modelMgr.Model.Bones.Count];
            modelMgr.Model.CopyAbsoluteBoneTransformsTo(transforms);

            foreach (ModelMesh mesh in modelMgr.Model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = transforms[mesh.ParentBone.Index] * worldMatrix;
                    effect.View = ViewMatrix;
                    effect.Projection = ProjectionMatrix;
                }
                // ModelMesh.Draw begins and ends its own effects, so this overload needs no
                // Begin/End of its own.
                mesh.Draw();
            }
        }
    }
}
