using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace WellaRia
{
    /// <summary>
    /// The first item of a skinned model's Tag: the model's meshes as parts that keep their own
    /// shading settings, and the effect they are drawn with.
    /// </summary>
    public class AnimationInstancedModel
    {
        public List<AnimationInstancedModelPart> modelParts = new List<AnimationInstancedModelPart>();

        /// <summary>
        /// Content layout: Int32 part count, then each part's mesh name as a string.
        /// </summary>
        public AnimationInstancedModel(ContentReader input)
        {
            int partCount = input.ReadInt32();
            for (int i = 0; i < partCount; i++)
                modelParts.Add(new AnimationInstancedModelPart(input.ReadString()));
        }

        public Effect Effect { get; set; }
    }
}
