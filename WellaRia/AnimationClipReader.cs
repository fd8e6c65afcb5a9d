/*
 * Rebuilds an AnimationClip from compiled content. It reads the duration and then the keyframe
 * list as tagged objects, in the order they were written, and always returns a new clip.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Content;
using System;

namespace WellaRia
{
    public class AnimationClipReader : ContentTypeReader<AnimationClip>
    {
        protected override AnimationClip Read(ContentReader input, AnimationClip existingInstance)
        {
            TimeSpan duration = input.ReadObject<TimeSpan>();
            System.Collections.Generic.IList<Keyframe> keyframes = input.ReadObject<System.Collections.Generic.IList<Keyframe>>();

            return new AnimationClip(duration, keyframes);
        }
    }
}
