using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace WellaRia
{
    /// <summary>
    /// A model drawn many times at once: one part per mesh.
    /// </summary>
    public class InstancedModel
    {
        public List<InstancedModelPart> modelParts = new List<InstancedModelPart>();

        /// <summary>
        /// Content layout: Int32 part count, then for each part its mesh name (string), vertex
        /// count (Int32), triangle count (Int32), vertex stride (Int32), and its vertex declaration,
        /// vertex buffer and index buffer, each read with ReadObject.
        /// </summary>
        public InstancedModel(ContentReader input)
        {
            int count = input.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                modelParts.Add(new InstancedModelPart(input.ReadString(), input.ReadInt32(), input.ReadInt32(), input.ReadInt32(),
                    input.ReadObject<VertexDeclaration>(), input.ReadObject<VertexBuffer>(), input.ReadObject<IndexBuffer>()));
            }
        }
    }
}
