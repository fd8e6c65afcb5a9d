using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace WellaRia
{
    /// <summary>
    /// What a skinned model needs to be animated: its clips by name and its skeleton. Bone indices
    /// in keyframes and in the lists below are positions in these lists.
    /// </summary>
    public class SkinningData
    {
        IDictionary<string, AnimationClip> animationClipsValue;
        IList<Matrix> bindPoseValue;
        IList<Matrix> inverseBindPoseValue;
        IList<int> skeletonHierarchyValue;
        IList<string> boneNamesValue;

        public SkinningData(IDictionary<string, AnimationClip> animationClips, IList<Matrix> bindPose,
                            IList<Matrix> inverseBindPose, IList<int> skeletonHierarchy, IList<string> boneNames)
        {
            animationClipsValue = animationClips;
            bindPoseValue = bindPose;
            inverseBindPoseValue = inverseBindPose;
            skeletonHierarchyValue = skeletonHierarchy;
            boneNamesValue = boneNames;
        }

        public IDictionary<string, AnimationClip> AnimationClips
        {
            get { return animationClipsValue; }
        }

        /// <summary>
        /// Each bone's transform relative to its parent when no clip moves it.
        /// </summary>
        public IList<Matrix> BindPose
        {
            get { return bindPoseValue; }
        }

        /// <summary>
        /// Each bone's inverse world transform in the bind pose, from model space to bone space.
        /// </summary>
        public IList<Matrix> InverseBindPose
        {
            get { return inverseBindPoseValue; }
        }

        /// <summary>
        /// Each bone's parent index, -1 for the root; a parent comes before its children.
        /// </summary>
        public IList<int> SkeletonHierarchy
        {
            get { return skeletonHierarchyValue; }
        }

        public IList<string> BoneNames
        {
            get { return boneNamesValue; }
        }
    }
}
