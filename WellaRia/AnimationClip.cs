#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion

namespace WellaRia
{
    /// <summary>
    /// An animation clip: a duration and the keyframes that make it up.
    /// </summary>
    public class AnimationClip
    {
        #region Fields

        TimeSpan durationValue;
        IList<Keyframe> keyframesValue;
        #endregion

        #region Properties
        /// <summary>
        /// Duration of this animation clip.
        /// </summary>
        public TimeSpan Duration
        {
            get { return durationValue; }
        }

        /// <summary>
        /// The collection of keyframes which make up this animation clip.
        /// </summary>
        public IList<Keyframe> Keyframes
        {
            get { return keyframesValue; }
        }
        #endregion


        #region Initialization

        /// <summary>
        /// Constructs a new animation clip object.
        /// </summary>
        public AnimationClip(TimeSpan duration, IList<Keyframe> keyframes)
        {
            durationValue = duration;
            keyframesValue = keyframes;
        }
        #endregion
    }
}
