// Stand-in for part of Microsoft XNA Framework 3.1: models. Bones and their transforms are real; the
// meshes carry their names, parent bones, bounding spheres and parts, and Draw sends each part
// through its effect to the stand-in device.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public class ModelBone
    {
        internal ModelBone(string name, int index, Matrix transform)
        {
            Name = name;
            Index = index;
            Transform = transform;
        }

        public string Name { get; private set; }
        public int Index { get; private set; }
        public ModelBone Parent { get; internal set; }
        public Matrix Transform { get; set; }
    }

    public class ModelMeshPart
    {
        public int StreamOffset { get; internal set; }
        public int BaseVertex { get; internal set; }
        public int NumVertices { get; internal set; }
        public int StartIndex { get; internal set; }
        public int PrimitiveCount { get; internal set; }
        public int VertexStride { get; internal set; }
        public VertexDeclaration VertexDeclaration { get; internal set; }
        public Effect Effect { get; set; }
    }

    /// <summary>The effects of a mesh's parts, each once.</summary>
    public class ModelEffectCollection : IEnumerable<Effect>
    {
        readonly ReadOnlyCollection<ModelMeshPart> parts;

        internal ModelEffectCollection(ReadOnlyCollection<ModelMeshPart> parts) { this.parts = parts; }

        public IEnumerator<Effect> GetEnumerator()
        {
            HashSet<Effect> seen = new HashSet<Effect>();
            foreach (ModelMeshPart part in parts)
                if (part.Effect != null && seen.Add(part.Effect))
                    yield return part.Effect;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ModelMesh
    {
        internal ModelMesh(string name, ModelBone parentBone, BoundingSphere boundingSphere, IList<ModelMeshPart> parts,
                           VertexBuffer vertexBuffer, IndexBuffer indexBuffer)
        {
            Name = name;
            ParentBone = parentBone;
            BoundingSphere = boundingSphere;
            MeshParts = new ReadOnlyCollection<ModelMeshPart>(parts);
            Effects = new ModelEffectCollection(MeshParts);
            VertexBuffer = vertexBuffer;
            IndexBuffer = indexBuffer;
        }

        public string Name { get; private set; }
        public ModelBone ParentBone { get; private set; }
        public BoundingSphere BoundingSphere { get; private set; }
        public ReadOnlyCollection<ModelMeshPart> MeshParts { get; private set; }
        public ModelEffectCollection Effects { get; private set; }
        public VertexBuffer VertexBuffer { get; private set; }
        public IndexBuffer IndexBuffer { get; private set; }

        /// <summary>Draws each part through every pass of its effect's current technique.</summary>
        public void Draw()
        {
            foreach (ModelMeshPart part in MeshParts)
            {
                GraphicsDevice device = VertexBuffer.GraphicsDevice;
                part.Effect.Begin();
                foreach (EffectPass pass in part.Effect.CurrentTechnique.Passes)
                {
                    pass.Begin();
                    device.VertexDeclaration = part.VertexDeclaration;
                    device.Vertices[0].SetSource(VertexBuffer, part.StreamOffset, part.VertexStride);
                    device.Indices = IndexBuffer;
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.BaseVertex, 0, part.NumVertices, part.StartIndex, part.PrimitiveCount);
                    pass.End();
                }
                part.Effect.End();
            }
        }
    }

    public class Model
    {
        internal Model(IList<ModelBone> bones, IList<ModelMesh> meshes, ModelBone root)
        {
            Bones = new ReadOnlyCollection<ModelBone>(bones);
            Meshes = new ReadOnlyCollection<ModelMesh>(meshes);
            Root = root;
        }

        public ReadOnlyCollection<ModelBone> Bones { get; private set; }
        public ReadOnlyCollection<ModelMesh> Meshes { get; private set; }
        public ModelBone Root { get; private set; }
        public object Tag { get; set; }

        /// <summary>Each bone's transform times its parents' up to the root; parents come before their children.</summary>
        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            // A null array throws ArgumentOutOfRangeException here; XNA throws
            // ArgumentNullException for null and ArgumentOutOfRangeException only for an array
            // shorter than Bones.
            if (destinationBoneTransforms == null || destinationBoneTransforms.Length < Bones.Count)
                throw new ArgumentOutOfRangeException("destinationBoneTransforms");
            foreach (ModelBone bone in Bones)
            {
                destinationBoneTransforms[bone.Index] = bone.Parent == null
                    ? bone.Transform
                    : bone.Transform * destinationBoneTransforms[bone.Parent.Index];
            }
        }
    }
}
