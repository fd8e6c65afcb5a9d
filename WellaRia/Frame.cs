/*
 * Holds two public lists, of keyframes and of ints, both empty at creation; nothing here keeps
 * them in step.
 */
using System.Collections.Generic;

namespace WellaRia
{
    public class Frame
    {
        #region Fields

        public  List<Keyframe> KeyframesInThisFrame = new List<Keyframe>();
        public  List<int> KeyFrameNumber = new List<int>();
        #endregion

        #region Constructor

        public Frame() 
        {
        }

        #endregion Constructor
    }
}
