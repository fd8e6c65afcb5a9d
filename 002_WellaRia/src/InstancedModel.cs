using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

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
        /// count (Int32) and triangle count (Int32).
        /// </summary>
        public InstancedModel(ContentReader input)
        {
            int count = input.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                modelParts.Add(new InstancedModelPart(input.ReadString(), input.ReadInt32(), input.ReadInt32()));
            }
        }
    }
}
