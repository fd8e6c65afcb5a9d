/*
 * Drives animation for a skinned model whose Tag is a list holding an instanced model at index 0
 * and skinning data at index 1, through three AnimationPlayer objects built on the same skinning
 * data: a main player, a second player and a merge player. At construction SortFrame groups each
 * clip's keyframes by time into numbered frames, which the frame-range SetClip overloads turn into
 * keyframe indices. SetClip and ForceClip start a clip at once, while ChangeClip starts the new
 * clip on the merge player and sets changingClip. Later Update passes then call UpdateMerge with a
 * blend value that counts down from 10. When the count ends, the merge player's clip and position
 * are handed to the target player. Update only advances once the slowDown time has built up, and
 * the speed argument repeats the pass within one call.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace WellaRia
{
    public class AnimationControl
    {
        //properties
        public AnimationPlayer MainAnimationPlayer { get { return mainAnimationPlayer; } }

        public AnimationPlayer SecondAnimationPlayer { get { return secondryAnimationPlayer; } }

        public SkinningData SkinningData { get { return skinningData; } }

        public Model CurrentModel { get { return currentModel; } }

        public AnimationInstancedModel AnimationInstanceModel { get { return animationInstancedModel; } }

        public Dictionary<string, List<Frame>> Frames { get { return frames; } }


        public int NumberOfBones { get { return numberOfBones; } }


        //data member
        private List<string> currentAnimations = new List<string>();
        /// <summary>
        /// Passed to UpdateMerge on each pass of a clip change and lowered by blendSpeed after it;
        /// with blendSpeed 1 the passes see 10, 9, …, 1, so a change lasts ten accepted passes
        /// before the value is reset to 10.
        /// </summary>
        private float blend = 10;
        private float blendSpeed = 1;


        private AnimationPlayer mainAnimationPlayer;
        private AnimationPlayer secondryAnimationPlayer;
        private AnimationPlayer mergeAnimationPlayer;


        private SkinningData skinningData;
        private Model currentModel;
        /// <summary>
        /// Elapsed game time gathered since the last accepted update pass, compared against
        /// slowDown in Update and reset to zero when a pass runs.
        /// </summary>
        private TimeSpan currentTime;

        private AnimationInstancedModel animationInstancedModel;

        /// <summary>
        /// True from SetUpClipChange until the blend count runs out; while set, ChangeClip ignores
        /// new requests and Update calls UpdateMerge instead of the normal player update.
        /// </summary>
        private bool changingClip = false;

        /// <summary>
        /// Target of the running clip change, 0 for the main player and 1 for the second player, as
        /// recorded by SetUpClipChange.
        /// </summary>
        private int animationPlayerToAffect = 0;

        /// <summary>
        /// Repeat count given to ChangeClip, kept until the blend ends and the target player is
        /// started with it.
        /// </summary>
        private int timesToPlayTheAnimation = 0;

        /// <summary>
        /// Set by TogglePause; while true, Update neither adds time nor advances any player.
        /// </summary>
        private bool paused = false;

        /// <summary>
        /// One list of frames per clip name, filled by SortFrame; index 0 of each list is an empty
        /// Frame, so the first group of keyframes is frame 1.
        /// </summary>
        private Dictionary<string, List<Frame>> frames = new Dictionary<string, List<Frame>>();
        /// <summary>
        /// The model's Tag read as a List&lt;object&gt;; entry 0 is read as the instanced model and
        /// entry 1 as the skinning data, here and in GetInstanceModel.
        /// </summary>
        public List<object> taggedInfo;

        private int numberOfBones;
        public AnimationControl(string fileName, ContentManager Content)
        {
            currentModel = Content.Load<Model>(fileName);
            taggedInfo = currentModel.Tag as List<object>;

            // The explicit casts throw on an entry of another type, while a null entry passes
            // through to the check below.
            skinningData = (SkinningData)taggedInfo[1];
            animationInstancedModel = (AnimationInstancedModel)taggedInfo[0];

            if (skinningData == null)
                throw new InvalidOperationException("This model does not contain a SkinningData tag.");

            numberOfBones = skinningData.BoneNames.Count;

            // All three players share one SkinningData, which is what lets the merge player's clip
            // state be handed to the main or second player when a blend finishes.
            mainAnimationPlayer = new AnimationPlayer(skinningData);
            secondryAnimationPlayer = new AnimationPlayer(skinningData);
            mergeAnimationPlayer = new AnimationPlayer(skinningData);

            SortFrame();
        }

        /// <summary>
        /// Same setup as the file-name constructor, but for a model that is already loaded.
        /// </summary>
        public AnimationControl(Model model, ContentManager Content)
        {
            currentModel = model;
            taggedInfo = currentModel.Tag as List<object>;

            skinningData = (SkinningData)taggedInfo[1];
            animationInstancedModel = (AnimationInstancedModel)taggedInfo[0];

            if (skinningData == null)
                throw new InvalidOperationException("This model does not contain a SkinningData tag.");

            numberOfBones = skinningData.BoneNames.Count;

            mainAnimationPlayer = new AnimationPlayer(skinningData);
            secondryAnimationPlayer = new AnimationPlayer(skinningData);
            mergeAnimationPlayer = new AnimationPlayer(skinningData);

            SortFrame();
        }

        /// <summary>
        /// Splits every clip's keyframe list into frames of keyframes that share a time. Each Frame
        /// keeps both the keyframes and their indices in the clip's Keyframes list, and those
        /// indices are what the frame-range SetClip overloads pass to StartClip. A clip with no
        /// keyframes gets a list holding only the empty frame 0.
        /// </summary>
        private void SortFrame()
        {
            int frameNumber = 0;
            // Below every keyframe time, so the first keyframes open frame 1.
            double previousTime = -1;

            List<Frame> singleClipFrames = new List<Frame>();
            singleClipFrames.Add(new Frame());

            //iterate through all animations
            foreach (KeyValuePair<string, AnimationClip> animation in skinningData.AnimationClips)
            {
                //iterate through all keyframes
                for (int i = 0; i < animation.Value.Keyframes.Count; i++)
                {
                    // Keyframes are assumed to be sorted by time. A keyframe whose time is not
                    // later than the previous one is placed in the current frame; for example,
                    // times 0,0,33,33 give frames [empty],[0,1],[2,3] because previousTime starts
                    // below 0.
                    Keyframe keyframe = animation.Value.Keyframes[i];

                    //if keyframe is in frame add it to frame
                    if (keyframe.Time.TotalMilliseconds <= previousTime)
                    {
                        singleClipFrames[frameNumber].KeyframesInThisFrame.Add(keyframe);
                        singleClipFrames[frameNumber].KeyFrameNumber.Add(i);
                    }
                    //else create new frame and add keyframe
                    else
                    {
                        singleClipFrames.Add(new Frame());
                        frameNumber += 1;
                        singleClipFrames[frameNumber].KeyframesInThisFrame.Add(keyframe);
                        singleClipFrames[frameNumber].KeyFrameNumber.Add(i);
                    }

                    previousTime = keyframe.Time.TotalMilliseconds;
                }

                //add to dictionary of frames
                frames.Add(animation.Key, new List<Frame>(singleClipFrames));
                // The dictionary holds a copy of the working list, so clearing it here and
                // resetting the counters leaves the stored frames intact and gives the next clip
                // its own numbering from frame 1.
                singleClipFrames.Clear();
                singleClipFrames.Add(new Frame());
                frameNumber = 0;
                previousTime = -1;
            }

            //assign all null so can get deleted
            for (int i = 0; i < singleClipFrames.Count; i++)
                singleClipFrames[i] = null;

            singleClipFrames.Clear();
            singleClipFrames = null;
        }

        public void Draw(Vector4[] worlds, Matrix[] boneTransforms, Vector4[] color, float[] rotation, Matrix view, Matrix projection)
        {
            //get model data
            AnimationInstancedModel model = (AnimationInstancedModel)taggedInfo[0];
        }

        /// <summary>
        /// Reads the same tag entry that the AnimationInstanceModel property returns.
        /// </summary>
        public AnimationInstancedModel GetInstanceModel()
        {
            return ((AnimationInstancedModel)taggedInfo[0]);
        }

        /// <summary>
        /// Empties and drops the frames dictionary; after this the Frames property is null, and any
        /// frame-range SetClip call will fail with a null reference.
        /// </summary>
        public void Cleanup()
        {
            //clean up the dictionary
            if (frames != null)
            {
                foreach (KeyValuePair<string, List<Frame>> frame in frames)
                {
                    if (frame.Value != null)
                    {
                        for (int i = 0; i < frame.Value.Count; i++)
                        {
                            if (frame.Value[i] != null)
                                frame.Value[i] = null;
                        }
                    }
                }
                frames.Clear();
            }
            frames = null;
        }

        //update 
        public void Update(TimeSpan time, bool relativeToCurrentTime, Matrix rootTransform, TimeSpan slowDown, GameTime gameTime, bool playSecondAnimation
           , bool affectDefinedBones, List<string> bonesOfFirstAnimation, List<string> bonesOfSecondAnimation, bool backwards, int speed)
        {
            // speed is the number of update passes per call; zero or below does nothing. Each
            // extra pass below runs once.
            if (speed > 0)
            {
                //only update once the slow down time has passed
                if (paused == false)
                {
                    // With slowDown 50 ms and 16 ms frames, starting from zero, the total reaches
                    // 64 ms on the fourth call and that pass runs; the extra 14 ms is discarded by
                    // the reset below. A slowDown of zero lets every call run.
                    currentTime += gameTime.ElapsedGameTime;
                    if (currentTime >= slowDown)
                    {
                        currentTime = TimeSpan.Zero;

                        // In normal playback only the main player is updated; when
                        // playSecondAnimation is set, the second player and both bone lists are
                        // handed to it, and the second player must already have a clip or this
                        // throws.
                        if (changingClip == false)
                        {
                            if (playSecondAnimation == true)
                            {
                                if (secondryAnimationPlayer.CurrentClip == null)
                                    throw new InvalidOperationException("The Secondry animation player does not have an animation");

                                mainAnimationPlayer.Update(time, relativeToCurrentTime, rootTransform, true, secondryAnimationPlayer, bonesOfFirstAnimation, bonesOfSecondAnimation, affectDefinedBones, backwards);
                            }
                            else
                                mainAnimationPlayer.Update(time, relativeToCurrentTime, rootTransform, false, null, bonesOfFirstAnimation, null, affectDefinedBones, backwards);
                        }
                        else//this will change animation 
                        {
                            // During a change the main player's UpdateMerge gets the merge player
                            // when the target is 0 and the second player when it is 1, along with
                            // the current blend value.
                            if (animationPlayerToAffect == 0)
                                mainAnimationPlayer.UpdateMerge(time, relativeToCurrentTime, rootTransform, true, mergeAnimationPlayer, bonesOfFirstAnimation, bonesOfSecondAnimation, affectDefinedBones, backwards, blend);
                            else if (animationPlayerToAffect == 1)
                                mainAnimationPlayer.UpdateMerge(time, relativeToCurrentTime, rootTransform, true, secondryAnimationPlayer, bonesOfFirstAnimation, bonesOfSecondAnimation, affectDefinedBones, backwards, blend);

                            // Counting down happens after the merge update, so the last merge pass
                            // still sees blend equal to blendSpeed before the change is completed
                            // below.
                            if (blend > blendSpeed)
                            {
                                blend -= blendSpeed;
                            }
                            else
                            {
                                blend = 10;

                                changingClip = false;

                                //should only play once.
                                if (animationPlayerToAffect == 0)
                                {
                                    // The target is restarted with the merge player's clip,
                                    // keyframe, time, name and keyframe range so it continues from
                                    // where the merge player reached. It uses the repeat count
                                    // stored at the change, then gets one normal update in the
                                    // same pass.
                                    mainAnimationPlayer.StartClip(mergeAnimationPlayer.CurrentClip, timesToPlayTheAnimation, mergeAnimationPlayer.CurrentKeyFrame, mergeAnimationPlayer.CurrentTime, mergeAnimationPlayer.CurrentClipName, mergeAnimationPlayer.KeyFrameFrom, mergeAnimationPlayer.KeyFrameTo);

                                    mainAnimationPlayer.Update(time, relativeToCurrentTime, rootTransform, false, null, bonesOfFirstAnimation, null, affectDefinedBones, backwards);
                                }
                                else if (animationPlayerToAffect == 1)
                                {
                                    secondryAnimationPlayer.StartClip(mergeAnimationPlayer.CurrentClip, timesToPlayTheAnimation, mergeAnimationPlayer.CurrentKeyFrame, mergeAnimationPlayer.CurrentTime, mergeAnimationPlayer.CurrentClipName, mergeAnimationPlayer.KeyFrameFrom, mergeAnimationPlayer.KeyFrameTo);

                                    secondryAnimationPlayer.Update(time, relativeToCurrentTime, rootTransform, false, null, bonesOfFirstAnimation, null, affectDefinedBones, backwards);
                                }
                            }



                        }
                    }
                }

                // Each extra pass calls back with speed 1, and each one adds the same
                // ElapsedGameTime again. So with slowDown 50 ms, 16 ms frames and speed 4, a
                // single call builds up 64 ms and runs one pass.
                for (int i = 1; i < speed; i++)
                {
                    Update(time, relativeToCurrentTime, rootTransform, slowDown, gameTime, playSecondAnimation, affectDefinedBones, bonesOfFirstAnimation, bonesOfSecondAnimation, backwards, 1);

                }
            }
        }

        /// <summary>
        /// Same gating, blending and hand-over as the overload above. The difference is that
        /// pointsInAnimation and a true flag go to every normal player update, while the merge
        /// updates receive no points.
        /// </summary>
        public void Update(TimeSpan time, bool relativeToCurrentTime, Matrix rootTransform, TimeSpan slowDown, GameTime gameTime, bool playSecondAnimation
                    , bool affectDefinedBones, List<string> bonesOfFirstAnimation, List<string> bonesOfSecondAnimation, bool backwards, int speed
                    , PointInAnimation[] pointsInAnimation)
        {
            if (speed > 0)
            {
                //only update once the slow down time has passed
                if (paused == false)
                {
                    currentTime += gameTime.ElapsedGameTime;
                    if (currentTime >= slowDown)
                    {
                        currentTime = TimeSpan.Zero;

                        if (changingClip == false)
                        {
                            if (playSecondAnimation == true)
                            {
                                if (secondryAnimationPlayer.CurrentClip == null)
                                    throw new InvalidOperationException("The Secondry animation player does not have an animation");

                                mainAnimationPlayer.Update(time, relativeToCurrentTime, rootTransform, true, secondryAnimationPlayer, bonesOfFirstAnimation, bonesOfSecondAnimation, affectDefinedBones, backwards, true, pointsInAnimation);
                            }
                            else
                                mainAnimationPlayer.Update(time, relativeToCurrentTime, rootTransform, false, null, bonesOfFirstAnimation, null, affectDefinedBones, backwards, true, pointsInAnimation);
                        }
                        else//this will change animation 
                        {
                            if (animationPlayerToAffect == 0)
                                mainAnimationPlayer.UpdateMerge(time, relativeToCurrentTime, rootTransform, true, mergeAnimationPlayer, bonesOfFirstAnimation, bonesOfSecondAnimation, affectDefinedBones, backwards, blend);
                            else if (animationPlayerToAffect == 1)
                                mainAnimationPlayer.UpdateMerge(time, relativeToCurrentTime, rootTransform, true, secondryAnimationPlayer, bonesOfFirstAnimation, bonesOfSecondAnimation, affectDefinedBones, backwards, blend);

                            if (blend > blendSpeed)
                            {
                                blend -= blendSpeed;
                            }
                            else
                            {
                                blend = 10;

                                changingClip = false;

                                //should only play once.
                                if (animationPlayerToAffect == 0)
                                {
                                    mainAnimationPlayer.StartClip(mergeAnimationPlayer.CurrentClip, timesToPlayTheAnimation, mergeAnimationPlayer.CurrentKeyFrame, mergeAnimationPlayer.CurrentTime, mergeAnimationPlayer.CurrentClipName, mergeAnimationPlayer.KeyFrameFrom, mergeAnimationPlayer.KeyFrameTo);

                                    mainAnimationPlayer.Update(time, relativeToCurrentTime, rootTransform, false, null, bonesOfFirstAnimation, null, affectDefinedBones, backwards, true, pointsInAnimation);
                                }
                                else if (animationPlayerToAffect == 1)
                                {
                                    secondryAnimationPlayer.StartClip(mergeAnimationPlayer.CurrentClip, timesToPlayTheAnimation, mergeAnimationPlayer.CurrentKeyFrame, mergeAnimationPlayer.CurrentTime, mergeAnimationPlayer.CurrentClipName, mergeAnimationPlayer.KeyFrameFrom, mergeAnimationPlayer.KeyFrameTo);

                                    secondryAnimationPlayer.Update(time, relativeToCurrentTime, rootTransform, false, null, bonesOfFirstAnimation, null, affectDefinedBones, backwards, true, pointsInAnimation);
                                }
                            }



                        }
                    }
                }

                for (int i = 1; i < speed; i++)
                {
                    Update(time, relativeToCurrentTime, rootTransform, slowDown, gameTime, playSecondAnimation, affectDefinedBones, bonesOfFirstAnimation, bonesOfSecondAnimation, backwards, 1, pointsInAnimation);

                }
            }
        }

        /// <summary>
        /// Plays the main player alone, forward, by the frame's elapsed time, with no slowDown
        /// gate, so every one of the speed passes runs.
        /// </summary>
        public void Update(GameTime gameTime, Matrix rootTransform, int speed)
        {
            Update(gameTime.ElapsedGameTime, true, rootTransform, TimeSpan.Zero, gameTime, false, false, null, null, false, speed);
        }

        /// <summary>
        /// One pass per call, held back until slowDown has built up.
        /// </summary>
        public void Update(GameTime gameTime, Matrix rootTransform, TimeSpan slowDown)
        {
            Update(gameTime.ElapsedGameTime, true, rootTransform, slowDown, gameTime, false, false, null, null, false, 1);
        }

        /// <summary>
        /// Like the speed-only overload, but routed through the point-tracking Update.
        /// </summary>
        public void Update(GameTime gameTime, Matrix rootTransform, int speed, PointInAnimation[] pointsInAnimation)
        {
            Update(gameTime.ElapsedGameTime, true, rootTransform, TimeSpan.Zero, gameTime, false, false, null, null, false, speed, pointsInAnimation);
        }

        //stop the animation in the current position
        public void TogglePause(bool value)
        {
            // Assigns the flag rather than flipping it; currentTime keeps its value while paused,
            // so the slowDown count resumes where it stopped.
            paused = value;
        }

        /// <summary>
        /// Starts a clip at once with no blending and returns true only when it did. Players 0 and
        /// 1 restart when the clip differs or the player has stopped, player 2 only when the clip
        /// differs, and any other number returns false with nothing changed.
        /// </summary>
        public bool SetClip(int animationPlayer, string clipName, int timesToPlay)
        {
            if (animationPlayer == 0)
            {
                //switch animations
                AnimationClip clip = skinningData.AnimationClips[clipName];

                if (mainAnimationPlayer.CurrentClip != clip || mainAnimationPlayer.Stop == true)
                {
                    mainAnimationPlayer.StartClip(skinningData.AnimationClips[clipName], timesToPlay, clipName);
                    return true;
                }
            }
            else if (animationPlayer == 1)
            {
                //switch animations
                AnimationClip clip = skinningData.AnimationClips[clipName];

                if (secondryAnimationPlayer.CurrentClip != clip || secondryAnimationPlayer.Stop == true)
                {
                    secondryAnimationPlayer.StartClip(skinningData.AnimationClips[clipName], timesToPlay, clipName);
                    return true;
                }
            }
            else if (animationPlayer == 2)
            {
                AnimationClip clip = skinningData.AnimationClips[clipName];

                if (mergeAnimationPlayer.CurrentClip != clip)
                {
                    mergeAnimationPlayer.StartClip(skinningData.AnimationClips[clipName], timesToPlay, clipName);
                    return true;
                }
            }


            return false;
        }

        /// <summary>
        /// Players 0 and 1 are checked against the caller's PointInAnimation entries 0 and 1 rather
        /// than their own state, so the array must hold at least the entry for the chosen player.
        /// </summary>
        public bool SetClip(int animationPlayer, string clipName, int timesToPlay, PointInAnimation[] pointsInAnimation)
        {
            if (animationPlayer == 0)
            {
                //switch animations
                PointInAnimation point = pointsInAnimation[0];
                AnimationClip clip = skinningData.AnimationClips[clipName];

                if (point.currentClip != clip || point.stop == true)
                {
                    mainAnimationPlayer.StartClip(skinningData.AnimationClips[clipName], timesToPlay, clipName);
                    return true;
                }
            }
            else if (animationPlayer == 1)
            {
                //switch animations
                PointInAnimation point = pointsInAnimation[1];
                AnimationClip clip = skinningData.AnimationClips[clipName];

                if (point.currentClip != clip || point.stop == true)
                {
                    secondryAnimationPlayer.StartClip(skinningData.AnimationClips[clipName], timesToPlay, clipName);
                    return true;
                }
            }
            else if (animationPlayer == 2)
            {
                AnimationClip clip = skinningData.AnimationClips[clipName];

                if (mergeAnimationPlayer.CurrentClip != clip)
                {
                    mergeAnimationPlayer.StartClip(skinningData.AnimationClips[clipName], timesToPlay, clipName);
                    return true;
                }
            }


            return false;
        }

        //get the point in the animation
        public PointInAnimation[] GetPointsInAnimation(PointInAnimation[] pointsInAnimation, bool firstTime)
        {
            //get first point
            pointsInAnimation[0] = mainAnimationPlayer.GetPointInAnimation(pointsInAnimation[0], firstTime);
            // Both entries are refreshed by their players and written into the caller's array,
            // which is returned as well, so it needs at least two entries.
            pointsInAnimation[1] = secondryAnimationPlayer.GetPointInAnimation(pointsInAnimation[1], firstTime);

            return pointsInAnimation;
        }

        //set clip and direct it to the frames specified
        public bool SetClip(int animationPlayer, string clipName, int timesToPlay, int frameFrom, int frameTo)
        {
            // frameFrom and frameTo index the frames list built by SortFrame. Each becomes the
            // first keyframe index of that frame, so for times 0,0,33,33, frames 1 and 2 give
            // keyframes 0 and 2. Frame 0 holds no keyframes, so usable frame numbers start at 1.
            if (animationPlayer == 0)
            {
                //switch animations
                AnimationClip clip = skinningData.AnimationClips[clipName];

                if (mainAnimationPlayer.CurrentClip != clip || mainAnimationPlayer.Stop == true)
                {
                    mainAnimationPlayer.StartClip(skinningData.AnimationClips[clipName], timesToPlay, clipName, frames[clipName][frameFrom].KeyFrameNumber[0], frames[clipName][frameTo].KeyFrameNumber[0]);
                    return true;
                }
            }
            else if (animationPlayer == 1)
            {
                //switch animations
                AnimationClip clip = skinningData.AnimationClips[clipName];

                if (secondryAnimationPlayer.CurrentClip != clip || secondryAnimationPlayer.Stop == true)
                {
                    secondryAnimationPlayer.StartClip(skinningData.AnimationClips[clipName], timesToPlay, clipName, frames[clipName][frameFrom].KeyFrameNumber[0], frames[clipName][frameTo].KeyFrameNumber[0]);
                    return true;
                }
            }
            else if (animationPlayer == 2)
            {
                AnimationClip clip = skinningData.AnimationClips[clipName];

                if (mergeAnimationPlayer.CurrentClip != clip)
                {
                    mergeAnimationPlayer.StartClip(skinningData.AnimationClips[clipName], timesToPlay, clipName, frames[clipName][frameFrom].KeyFrameNumber[0], frames[clipName][frameTo].KeyFrameNumber[0]);
                    return true;
                }
            }


            return false;
        }

        /// <summary>
        /// Combines the caller-supplied state check of the PointInAnimation overload with the
        /// frame-to-keyframe translation of the frame-range overload.
        /// </summary>
        public bool SetClip(int animationPlayer, string clipName, int timesToPlay, int frameFrom, int frameTo, PointInAnimation[] pointsInAnimation)
        {
            if (animationPlayer == 0)
            {
                //switch animations
                PointInAnimation point = pointsInAnimation[0];
                AnimationClip clip = skinningData.AnimationClips[clipName];

                if (point.currentClip != clip || point.stop == true)
                {
                    mainAnimationPlayer.StartClip(skinningData.AnimationClips[clipName], timesToPlay, clipName, frames[clipName][frameFrom].KeyFrameNumber[0], frames[clipName][frameTo].KeyFrameNumber[0]);
                    return true;
                }
            }
            else if (animationPlayer == 1)
            {
                //switch animations
                PointInAnimation point = pointsInAnimation[1];
                AnimationClip clip = skinningData.AnimationClips[clipName];

                if (point.currentClip != clip || point.stop == true)
                {
                    secondryAnimationPlayer.StartClip(skinningData.AnimationClips[clipName], timesToPlay, clipName, frames[clipName][frameFrom].KeyFrameNumber[0], frames[clipName][frameTo].KeyFrameNumber[0]);
                    return true;
                }
            }
            else if (animationPlayer == 2)
            {
                AnimationClip clip = skinningData.AnimationClips[clipName];

                if (mergeAnimationPlayer.CurrentClip != clip)
                {
                    mergeAnimationPlayer.StartClip(skinningData.AnimationClips[clipName], timesToPlay, clipName, frames[clipName][frameFrom].KeyFrameNumber[0], frames[clipName][frameTo].KeyFrameNumber[0]);
                    return true;
                }
            }


            return false;
        }

        //change clips
        public void ChangeClip(int playerToAffect, string nextClipName, int timesToPlay)
        {
            // Requests made while a change is running are dropped. Otherwise a blend starts when
            // the target's clip differs or the target has stopped, and a target other than 0 or 1
            // does nothing beyond the clip lookup.
            if (changingClip == false)
            {
                //get clip
                AnimationClip clip = skinningData.AnimationClips[nextClipName];

                //if this is the animation player affected the first time or the animation have stoped
                if (playerToAffect == 0)
                {
                    if (mainAnimationPlayer.CurrentClip != clip || mainAnimationPlayer.Stop == true)
                        SetUpClipChange(playerToAffect, clip, timesToPlay, nextClipName);
                }
                else if (playerToAffect == 1)
                {
                    if (secondryAnimationPlayer.CurrentClip != clip || secondryAnimationPlayer.Stop == true)
                        SetUpClipChange(playerToAffect, clip, timesToPlay, nextClipName);
                }
            }
        }

        /// <summary>
        /// frameFrom and frameTo go unchanged to the merge player's StartClip, without the Frames
        /// translation that the frame-range SetClip applies.
        /// </summary>
        public void ChangeClip(int playerToAffect, string nextClipName, int timesToPlay, int frameFrom, int frameTo)
        {
            if (changingClip == false)
            {
                //get clip
                AnimationClip clip = skinningData.AnimationClips[nextClipName];

                //if this is the animation player affected the first time or the animation have stoped
                if (playerToAffect == 0)
                {
                    if (mainAnimationPlayer.CurrentClip != clip || mainAnimationPlayer.Stop == true)
                        SetUpClipChange(playerToAffect, clip, timesToPlay, nextClipName, frameFrom, frameTo);
                }
                else if (playerToAffect == 1)
                {
                    if (secondryAnimationPlayer.CurrentClip != clip || secondryAnimationPlayer.Stop == true)
                        SetUpClipChange(playerToAffect, clip, timesToPlay, nextClipName, frameFrom, frameTo);
                }
            }
        }

        /// <summary>
        /// Starts the clip with no blend and no check, so asking for the clip already playing
        /// restarts it.
        /// </summary>
        public void ForceClip(int playerToAffect, string clipName, int timesToPlay)
        {
            if (playerToAffect == 0)
                mainAnimationPlayer.StartClip(skinningData.AnimationClips[clipName], timesToPlay, clipName);
            else if (playerToAffect == 1)
                secondryAnimationPlayer.StartClip(skinningData.AnimationClips[clipName], timesToPlay, clipName);
            else if (playerToAffect == 2)
                mergeAnimationPlayer.StartClip(skinningData.AnimationClips[clipName], timesToPlay, clipName);
        }

        /// <summary>
        /// Like ForceClip above; the frame numbers go to StartClip as given, not through Frames.
        /// </summary>
        public void ForceClip(int playerToAffect, string clipName, int timesToPlay, int frameFrom, int frameTo)
        {
            if (playerToAffect == 0)
                mainAnimationPlayer.StartClip(skinningData.AnimationClips[clipName], timesToPlay, clipName, frameFrom, frameTo);
            else if (playerToAffect == 1)
                secondryAnimationPlayer.StartClip(skinningData.AnimationClips[clipName], timesToPlay, clipName, frameFrom, frameTo);
            else if (playerToAffect == 2)
                mergeAnimationPlayer.StartClip(skinningData.AnimationClips[clipName], timesToPlay, clipName, frameFrom, frameTo);
        }

        /// <summary>
        /// Records where the blend ends and the repeat count, then starts the clip on the merge
        /// player, whose clip state Update later copies to the target.
        /// </summary>
        private void SetUpClipChange(int playerToAffect, AnimationClip clip, int timesToPlay, string clipName, int frameFrom, int frameTo)
        {
            animationPlayerToAffect = playerToAffect;
            timesToPlayTheAnimation = timesToPlay;
            changingClip = true;

            mergeAnimationPlayer.StartClip(clip, timesToPlay, clipName, frameFrom, frameTo);
        }

        /// <summary>
        /// Same as the overload above, for a clip played without a frame range.
        /// </summary>
        private void SetUpClipChange(int playerToAffect, AnimationClip clip, int timesToPlay, string clipName)
        {
            animationPlayerToAffect = playerToAffect;
            timesToPlayTheAnimation = timesToPlay;
            changingClip = true;

            mergeAnimationPlayer.StartClip(clip, timesToPlay, clipName);
        }


        /// <summary>
        /// Lists the main player's clip name first and then the second player's, each only when
        /// that player is running and has a clip and a name. The same list object is refilled by
        /// every call here and in AllCurrentClips, so a list kept from an earlier call changes too.
        /// </summary>
        public List<string> CurrentClips()
        {
            currentAnimations.Clear();

            if (mainAnimationPlayer.Stop == false && mainAnimationPlayer.CurrentClip != null && mainAnimationPlayer.CurrentClipName != null)
                currentAnimations.Add(mainAnimationPlayer.CurrentClipName);

            if (secondryAnimationPlayer.Stop == false && secondryAnimationPlayer.CurrentClip != null && secondryAnimationPlayer.CurrentClipName != null)
                currentAnimations.Add(secondryAnimationPlayer.CurrentClipName);

            return currentAnimations;
        }

        //will always return an animation, not as CurrentClip which only return a clip which haven't ended
        public List<string> AllCurrentClips()
        {
            // Same shared list as CurrentClips, but stopped players are still listed while they
            // hold a clip.
            currentAnimations.Clear();

            if (mainAnimationPlayer.CurrentClip != null && mainAnimationPlayer.CurrentClipName != null)
                currentAnimations.Add(mainAnimationPlayer.CurrentClipName);

            if (secondryAnimationPlayer.CurrentClip != null && secondryAnimationPlayer.CurrentClipName != null)
                currentAnimations.Add(secondryAnimationPlayer.CurrentClipName);

            return currentAnimations;
        }

        //used for non looping animations
        public bool AnimationFinished(int player)
        {
            // Reports the chosen player's Stop flag; any other player number reads as not
            // finished.
            if (player == 0)
                return mainAnimationPlayer.Stop;
            else if (player == 1)
                return secondryAnimationPlayer.Stop;
            else if (player == 2)
                return mergeAnimationPlayer.Stop;
            return false;
        }
    }
}
