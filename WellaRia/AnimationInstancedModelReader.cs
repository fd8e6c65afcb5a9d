/*
 * Hands the whole content stream to the AnimationInstancedModel constructor, which does all the
 * reading; any existing instance is ignored, so each load builds a new model.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Content;

namespace WellaRia
{
    public class AnimationInstancedModelReader : ContentTypeReader<AnimationInstancedModel>
    {
        protected override AnimationInstancedModel Read(ContentReader input, AnimationInstancedModel existingInstance)
        {
            return new AnimationInstancedModel(input);
        }
    }
}
