/*
 * Immutable record pairing a bone index and a time with a transform matrix; all three are fixed by
 * the constructor and only read back through the properties.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace WellaRia
{
    public class Keyframe
    {
        /// <summary>
        /// Used only as stored; no range check against any bone list happens here.
        /// </summary>
        int boneValue;


        TimeSpan timeValue;


        Matrix transformValue;


        public Keyframe(int bone, TimeSpan time, Matrix transform)
        {
            this.boneValue = bone;
            this.timeValue = time;
            this.transformValue = transform;
        }

        public int Bone
        {
            get { return boneValue; }
        }


        public TimeSpan Time
        {
            get { return timeValue; }
        }


        public Matrix Transform
        {
            get { return transformValue; }
        }
    }
}
