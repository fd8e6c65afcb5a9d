using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace WellaRia
{
    /// <summary>
    /// Plays one clip at a time over a skeleton. The pose at the current time is the bind pose with
    /// every keyframe of the clip up to that time applied in order; world transforms follow the
    /// skeleton hierarchy from the root transform, and skin transforms are the inverse bind pose
    /// times the world transforms.
    /// </summary>
    public class AnimationPlayer
    {
        SkinningData skinningDataValue;
        Matrix[] boneTransforms;
        Matrix[] worldTransforms;
        Matrix[] skinTransforms;
        PointInAnimation state = new PointInAnimation();

        /// <summary>
        /// Set by StartClip, so that the next Update keeps the new clip rather than resuming an
        /// instance's point.
        /// </summary>
        bool clipStarted;

        public AnimationPlayer(SkinningData skinningData)
        {
            skinningDataValue = skinningData;
            boneTransforms = new Matrix[skinningData.BindPose.Count];
            worldTransforms = new Matrix[skinningData.BindPose.Count];
            skinTransforms = new Matrix[skinningData.BindPose.Count];
            state.player = this;
        }

        public AnimationClip CurrentClip { get { return state.currentClip; } }
        public string CurrentClipName { get { return state.currentClipName; } }
        public TimeSpan CurrentTime { get { return state.currentTime; } }

        /// <summary>The index of the first keyframe after the current time.</summary>
        public int CurrentKeyFrame { get { return state.currentKeyFrame; } }
        public int KeyFrameFrom { get { return state.keyFrameFrom; } }
        public int KeyFrameTo { get { return state.keyFrameTo; } }

        /// <summary>
        /// True once a clip asked to play a positive number of times has played them; zero or fewer
        /// loops for ever.
        /// </summary>
        public bool Stop { get { return state.stop; } }

        public void StartClip(AnimationClip clip, int timesToPlay, string clipName)
        {
            StartClip(clip, timesToPlay, clipName, 0, clip.Keyframes.Count - 1);
        }

        /// <summary>
        /// Plays the clip from the time of keyframe keyFrameFrom to the end of the frame that
        /// keyframe keyFrameTo starts.
        /// </summary>
        public void StartClip(AnimationClip clip, int timesToPlay, string clipName, int keyFrameFrom, int keyFrameTo)
        {
            StartClip(clip, timesToPlay, keyFrameFrom, clip.Keyframes[keyFrameFrom].Time, clipName, keyFrameFrom, keyFrameTo);
        }

        /// <summary>
        /// Resumes the clip at the given keyframe and time.
        /// </summary>
        public void StartClip(AnimationClip clip, int timesToPlay, int currentKeyFrame, TimeSpan currentTime, string clipName, int keyFrameFrom, int keyFrameTo)
        {
            state.currentClip = clip;
            state.currentClipName = clipName;
            state.currentTime = currentTime;
            state.currentKeyFrame = currentKeyFrame;
            state.keyFrameFrom = keyFrameFrom;
            state.keyFrameTo = keyFrameTo;
            state.timesToPlay = timesToPlay;
            state.timesPlayed = 0;
            state.stop = false;
            clipStarted = true;
        }

        /// <summary>
        /// Advances the clip by time (or to time when not relativeToCurrentTime), backwards when
        /// asked, and poses the skeleton. With affectDefinedBones only the bones named in
        /// bonesOfFirstAnimation move; with playSecondAnimation the second player is advanced too
        /// and the bones named in bonesOfSecondAnimation take its pose.
        /// </summary>
        public void Update(TimeSpan time, bool relativeToCurrentTime, Matrix rootTransform, bool playSecondAnimation, AnimationPlayer secondAnimationPlayer,
            List<string> bonesOfFirstAnimation, List<string> bonesOfSecondAnimation, bool affectDefinedBones, bool backwards)
        {
            Update(time, relativeToCurrentTime, rootTransform, playSecondAnimation, secondAnimationPlayer, bonesOfFirstAnimation, bonesOfSecondAnimation, affectDefinedBones, backwards, false, null);
        }

        /// <summary>
        /// As the overload above; with usePointsInAnimation each player first resumes from its own
        /// point in pointsInAnimation (unless a clip was started on it since) and keeps its new state
        /// there.
        /// </summary>
        public void Update(TimeSpan time, bool relativeToCurrentTime, Matrix rootTransform, bool playSecondAnimation, AnimationPlayer secondAnimationPlayer,
            List<string> bonesOfFirstAnimation, List<string> bonesOfSecondAnimation, bool affectDefinedBones, bool backwards,
            bool usePointsInAnimation, PointInAnimation[] pointsInAnimation)
        {
            PointInAnimation point = usePointsInAnimation ? Array.Find(pointsInAnimation, p => p != null && p.player == this) : null;
            if (point != null && !clipStarted)
                point.CopyTo(state);

            UpdateBoneTransforms(time, relativeToCurrentTime, affectDefinedBones ? bonesOfFirstAnimation : null, backwards);
            if (playSecondAnimation)
            {
                secondAnimationPlayer.Update(time, relativeToCurrentTime, rootTransform, false, null, null, null, false, backwards, usePointsInAnimation, pointsInAnimation);
                foreach (string boneName in bonesOfSecondAnimation)
                {
                    int bone = skinningDataValue.BoneNames.IndexOf(boneName);
                    boneTransforms[bone] = secondAnimationPlayer.boneTransforms[bone];
                }
            }
            UpdateWorldTransforms(rootTransform);

            if (point != null)
                state.CopyTo(point);
        }

        /// <summary>
        /// Advances this player and mergeAnimationPlayer, then blends every bone: blend / 10 of this
        /// player's pose and the rest of the other's. playSecondAnimation and bonesOfSecondAnimation
        /// are taken for the same shape as Update.
        /// </summary>
        public void UpdateMerge(TimeSpan time, bool relativeToCurrentTime, Matrix rootTransform, bool playSecondAnimation, AnimationPlayer mergeAnimationPlayer,
            List<string> bonesOfFirstAnimation, List<string> bonesOfSecondAnimation, bool affectDefinedBones, bool backwards, float blend)
        {
            UpdateBoneTransforms(time, relativeToCurrentTime, affectDefinedBones ? bonesOfFirstAnimation : null, backwards);
            mergeAnimationPlayer.Update(time, relativeToCurrentTime, rootTransform, false, null, null, null, false, backwards);
            for (int bone = 0; bone < boneTransforms.Length; bone++)
                boneTransforms[bone] = Blend(mergeAnimationPlayer.boneTransforms[bone], boneTransforms[bone], blend / 10);
            UpdateWorldTransforms(rootTransform);
        }

        /// <summary>
        /// Copies this player's state into point, into a new one when firstTime.
        /// </summary>
        public PointInAnimation GetPointInAnimation(PointInAnimation point, bool firstTime)
        {
            if (firstTime)
                point = new PointInAnimation();
            state.CopyTo(point);
            return point;
        }

        public Matrix[] GetSkinTransforms()
        {
            return skinTransforms;
        }

        /// <summary>
        /// Moves the time unless stopped, counting a pass for each whole range it wraps back over, or
        /// holding at the frame it reached once the passes asked for are played; then poses
        /// the bones named in bones (all when null) from the keyframes up to the time.
        /// </summary>
        void UpdateBoneTransforms(TimeSpan time, bool relativeToCurrentTime, List<string> bones, bool backwards)
        {
            bool started = clipStarted;
            clipStarted = false;
            skinningDataValue.BindPose.CopyTo(boneTransforms, 0);
            if (state.currentClip == null)
                return;

            IList<Keyframe> keyframes = state.currentClip.Keyframes;
            if (!state.stop)
            {
                TimeSpan start = keyframes[state.keyFrameFrom].Time;
                TimeSpan end = EndTime();
                if (!relativeToCurrentTime)
                    state.currentTime = time;
                else if (backwards)
                    // A clip started at the start of its range begins backwards from its end.
                    state.currentTime = (started && state.currentTime == start ? end : state.currentTime) - time;
                else
                    state.currentTime += time;

                bool pastEnd;
                while (!state.stop && ((pastEnd = state.currentTime >= end) || state.currentTime < start))
                {
                    state.timesPlayed++;
                    if (state.timesToPlay > 0 && state.timesPlayed >= state.timesToPlay)
                    {
                        state.stop = true;
                        state.currentTime = pastEnd ? keyframes[state.keyFrameTo].Time : start;
                    }
                    else if (end <= start)
                    {
                        // A range of no length holds at its start.
                        state.currentTime = start;
                        break;
                    }
                    else
                        state.currentTime += pastEnd ? start - end : end - start;
                }
            }

            state.currentKeyFrame = 0;
            while (state.currentKeyFrame < keyframes.Count && keyframes[state.currentKeyFrame].Time <= state.currentTime)
            {
                Keyframe keyframe = keyframes[state.currentKeyFrame++];
                if (bones == null || bones.Contains(skinningDataValue.BoneNames[keyframe.Bone]))
                    boneTransforms[keyframe.Bone] = keyframe.Transform;
            }
        }

        /// <summary>
        /// The time of the first keyframe later than keyframe keyFrameTo, or the clip's duration.
        /// </summary>
        TimeSpan EndTime()
        {
            IList<Keyframe> keyframes = state.currentClip.Keyframes;
            for (int i = state.keyFrameTo + 1; i < keyframes.Count; i++)
            {
                if (keyframes[i].Time > keyframes[state.keyFrameTo].Time)
                    return keyframes[i].Time;
            }
            return state.currentClip.Duration;
        }

        void UpdateWorldTransforms(Matrix rootTransform)
        {
            for (int bone = 0; bone < worldTransforms.Length; bone++)
            {
                int parent = skinningDataValue.SkeletonHierarchy[bone];
                worldTransforms[bone] = boneTransforms[bone] * (parent < 0 ? rootTransform : worldTransforms[parent]);
                skinTransforms[bone] = skinningDataValue.InverseBindPose[bone] * worldTransforms[bone];
            }
        }

        static Matrix Blend(Matrix from, Matrix to, float amount)
        {
            Vector3 fromScale, fromTranslation, toScale, toTranslation;
            Quaternion fromRotation, toRotation;
            from.Decompose(out fromScale, out fromRotation, out fromTranslation);
            to.Decompose(out toScale, out toRotation, out toTranslation);
            return Matrix.CreateScale(Vector3.Lerp(fromScale, toScale, amount))
                * Matrix.CreateFromQuaternion(Quaternion.Slerp(fromRotation, toRotation, amount))
                * Matrix.CreateTranslation(Vector3.Lerp(fromTranslation, toTranslation, amount));
        }
    }
}
