using System;

namespace WellaRia
{
    /// <summary>
    /// Where one AnimationPlayer stands in its clip. A player keeps its own state in one of these,
    /// and each model instance keeps a copy per player, so that one AnimationControl can animate
    /// many instances that play different clips at different times.
    /// </summary>
    public class PointInAnimation
    {
        /// <summary>The player this point was taken from.</summary>
        public AnimationPlayer player;
        public AnimationClip currentClip;
        public string currentClipName;
        public TimeSpan currentTime;
        public int currentKeyFrame;
        public int keyFrameFrom;
        public int keyFrameTo;
        public int timesToPlay;
        public int timesPlayed;
        public bool stop;

        public void CopyTo(PointInAnimation point)
        {
            point.player = player;
            point.currentClip = currentClip;
            point.currentClipName = currentClipName;
            point.currentTime = currentTime;
            point.currentKeyFrame = currentKeyFrame;
            point.keyFrameFrom = keyFrameFrom;
            point.keyFrameTo = keyFrameTo;
            point.timesToPlay = timesToPlay;
            point.timesPlayed = timesPlayed;
            point.stop = stop;
        }
    }
}
