/*
 * Passes the content stream straight to the InstancedModel constructor, which does all reading;
 * each load ignores any existing instance and returns a new model.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Content;

namespace WellaRia
{
    public class InstancedModelReader : ContentTypeReader<InstancedModel>
    {
        protected override InstancedModel Read(ContentReader input, InstancedModel existingInstance)
        {
            return new InstancedModel(input);
        }
    }
}
