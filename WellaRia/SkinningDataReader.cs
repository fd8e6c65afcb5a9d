/*
 * Reads five parts in fixed order: a name-keyed clip dictionary, the bind pose and inverse bind
 * pose matrix lists, the skeleton hierarchy int list and the bone names.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Content;

namespace WellaRia
{
    public class SkinningDataReader : ContentTypeReader<SkinningData>
    {
        protected override SkinningData Read(ContentReader input, SkinningData existingInstance)
        {
            var animationClips = input.ReadObject<System.Collections.Generic.IDictionary<string, AnimationClip>>();
            var bindPose = input.ReadObject<System.Collections.Generic.IList<Matrix>>();
            var inverseBindPose = input.ReadObject<System.Collections.Generic.IList<Matrix>>();
            var skeletonHierarchy = input.ReadObject<System.Collections.Generic.IList<int>>();
            var boneNames = input.ReadObject<System.Collections.Generic.IList<string>>();

            // No checks are made on the lists; they go unchanged into a new SkinningData.
            return new SkinningData(animationClips, bindPose, inverseBindPose, skeletonHierarchy, boneNames);
        }
    }
}
