/*
 * Plays a sprite sheet cell by cell. The constructor loads the sheet and registers the object as a
 * game component. On each tick, while play or loop is set, Update moves a source rectangle left to
 * right along a row and then down to the next row, wrapping at the sheet's edges and counting full
 * passes. SetFrame and the PlayLoop methods place that rectangle and set direction and speed, and
 * Reset clears progress. The Draw overloads hand the rectangle to a sprite batch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace WellaRia {
    /*
     * Sprite Animation class.
     * 
     * This class takes in a sprite sheet and loads it as a sprite
     * then it is divided via frames and played back.
     */

    public class SpriteAnimation : GameComponent {
        /// <summary>
        /// Size in pixels of one cell of the sheet; every step moves the source rectangle by this
        /// amount.
        /// </summary>
        private Vector2 dimentions;
        public Vector2 Dimentions { get { return dimentions; } }

        protected Color[] spriteImageData;
        public Color[] SpriteImageData { get { return spriteImageData; } }

        /// <summary>
        /// frameTime is the number of milliseconds per cell, and frameTimer is the time gathered
        /// since the last step.
        /// </summary>
        private float frameTime, frameTimer;

        public Texture2D sprite;
        private Rectangle sourceRectangle;

        /// <summary>
        /// play runs until the sheet's last row is passed and then clears itself; loop keeps
        /// cycling until TimesToPlay is reached.
        /// </summary>
        public bool play, loop;

        public bool Play { get { return play; } set { play = value; } }
        public bool Loop { get { return loop; } set { loop = value; } }
        public int CurrentFrame { get { return currentFrame; } }

        private bool active;
        public bool Active { get { return active; } set { active = value; } }

        /// <summary>
        /// Forward wraps return to startFrame, reading its X as a column and its Y as a row;
        /// backward wraps go to endFrame.
        /// </summary>
        private Vector2 startFrame;
        private int endFrame;

        private int currentFrame;
        private bool backward;
        public bool Backward { get { return backward; } }

        /// <summary>
        /// Zero or a negative value, such as the default -1, means no limit, because the stop check
        /// needs a positive count.
        /// </summary>
        private int timesToPlay = -1;
        private int timesPlayed;
        public int TimesToPlay { get { return timesToPlay; } set { timesToPlay = value; } }

        /* Constructor */
        public SpriteAnimation(string Filename, Vector2 Dimentions, int FPS, ContentManager content) : base(EngineResources.game) {
            dimentions = Dimentions;
            
            // This is integer division: 12 FPS gives 83 ms, any FPS above 1000 gives 0, and 0 FPS
            // throws.
            frameTime = 1000/FPS;

            sprite = content.Load<Texture2D>(Filename);
            sourceRectangle = new Rectangle(0, 0, (int)Dimentions.X, (int)Dimentions.Y);

            // Registering as a component makes the game call Update on every tick; each animation
            // that is constructed adds itself once.
            EngineResources.game.Components.Add(this);

            active = true;
        }

        /* Constructor */
        public SpriteAnimation(SpriteAnimation spriteAnim) : base(EngineResources.game) {
            dimentions = spriteAnim.dimentions;
            frameTime = spriteAnim.frameTime;

            sprite = spriteAnim.sprite;
            sourceRectangle = new Rectangle(0, 0, (int)dimentions.X, (int)dimentions.Y);

            EngineResources.game.Components.Add(this);

            active = true;

            startFrame = new Vector2(0, 0);
            endFrame = 0;
        }

        /* Reset the Animation */
        public void Reset() {
            startFrame = new Vector2(0, 0);
            sourceRectangle.X = 0;
            sourceRectangle.Y = 0;
            currentFrame = 0;
            timesPlayed = 0;

            play = false;
            loop = false;
        }

        /* Update the Animation */
        public override void Update(GameTime gameTime) {
            if (play || loop) {
                // Reads the shared EngineResources.gameTime rather than the gameTime argument.
                frameTimer += EngineResources.gameTime.ElapsedGameTime.Milliseconds;

                // With frameTime 83 and 16 ms ticks, the sixth tick (96 ms) steps the frame, since
                // 80 is not above 83.
                if (frameTimer > frameTime) {
                    // Resetting to zero drops any time beyond frameTime rather than carrying
                    // it into the next frame. Each branch steps the frame first, so that a
                    // wrap sets the frame shown.
                    frameTimer = 0;

                    if (backward == false) {
                        currentFrame++;
                        sourceRectangle.X += (int)dimentions.X;

                        // Example: a 256-pixel-wide sheet with 64-pixel cells steps X through 0,
                        // 64, 128 and 192. At 256 the cell would end past the edge, so X returns
                        // to the start column and Y moves down one row.
                        if ((sourceRectangle.X + sourceRectangle.Width) > sprite.Width) {
                            sourceRectangle.X = (int)startFrame.X * (int)dimentions.X;
                            sourceRectangle.Y += (int)dimentions.Y;

                            // Once past the bottom row, one play is counted and currentFrame is
                            // set to startFrame.X. The row returns to the start row only when play
                            // is not set.
                            if ((sourceRectangle.Y + sourceRectangle.Height) > sprite.Height) {
                                currentFrame = (int)startFrame.X;
                                timesPlayed++;

                                if (!play)
                                    sourceRectangle.Y = (int)startFrame.Y * (int)dimentions.Y;

                                play = false;
                            }
                        }
                    }
                    else {
                        currentFrame--;
                        sourceRectangle.X -= (int)dimentions.X;

                        // Because the rectangle's width equals the cell width, this test passes
                        // only once X is below zero. Cell 0 is therefore still shown before the
                        // wrap to the rightmost column one row up.
                        if ((sourceRectangle.X - sourceRectangle.Width) < -dimentions.X) {
                            sourceRectangle.X = sprite.Width - (int)dimentions.X;
                            sourceRectangle.Y -= (int)dimentions.Y;

                            // Once above the top row, SetFrame moves to endFrame only when play is
                            // not set; play is cleared either way.
                            if ((sourceRectangle.Y - sourceRectangle.Height) < -dimentions.Y) {
                                currentFrame = endFrame;
                                timesPlayed++;

                                if (!play)
                                    SetFrame(endFrame);

                                play = false;
                            }
                        }
                    }

                    // Checked after every step, so reaching the limit stops both modes at once.
                    if (timesToPlay > 0 && timesPlayed >= timesToPlay) {
                        loop = false;
                        play = false;
                    }
                }
            }

            base.Update(gameTime);
        }

        /* Set the frame */
        public void SetFrame(int frame) {
            int columns = sprite.Width / (int)dimentions.X;
            int currentColumn = 0;
            int currentRow = 0;
            int currentFrame = 1;

            if (frame > 0) {
                for (int x = 1; x <= frame; x++) {
                    if (currentFrame >= columns) {
                        currentRow++;
                        currentColumn = 0;
                        currentFrame = 0;
                    }
                    else {
                        currentColumn++;
                    }

                    currentFrame++;
                }
            }

            sourceRectangle = new Rectangle((int)(currentColumn * Dimentions.X),
                                            (int)(currentRow * Dimentions.Y),
                                            (int)Dimentions.X, (int)Dimentions.Y);
            // Stores the requested index rather than the cell reached, so a negative frame is kept
            // as given.
            this.currentFrame = frame;
        }

        /* Return the color data of the frame */
        public Color[] GetSpriteData() {
            // Reads one cell of width times height colours (64x64 gives 4096) into a buffer made
            // on first use.
            if (spriteImageData == null)
                spriteImageData = new Color[(int)dimentions.X * (int)dimentions.Y];
            // Reads from mip level 0. The same buffer is returned on every call, so the next read
            // overwrites an earlier result.
            sprite.GetData<Color>(0, new Rectangle(sourceRectangle.X, sourceRectangle.Y, (int)dimentions.X, (int)dimentions.Y),
                spriteImageData, 0, (int)dimentions.X * (int)dimentions.Y);

            return spriteImageData;
        }

        /* Draw the Animation */
        public void Draw(Vector2 Position, Color Color, float rotation, Vector2 Origin, float Scale, SpriteEffects SpriteEffects, float LayerDepth) {
            // Uses the shared sprite batch, which must be between Begin and End; nothing is drawn
            // while the animation is inactive.
            if (active)
                EngineResources.SpriteBatch.Draw(sprite, Position, sourceRectangle, Color, rotation, Origin, Scale, SpriteEffects, LayerDepth);
        }

        /* Draw the Animation */
        public void Draw(SpriteBatch spriteBatch, Vector2 Position, Color Color, float rotation, Vector2 Origin, float Scale, SpriteEffects SpriteEffects, float LayerDepth) {
            if (active)
                spriteBatch.Draw(sprite, Position, sourceRectangle, Color, rotation, Origin, Scale, SpriteEffects, LayerDepth);
        }

        /* Plays the animation from the first frame */
        public void PlayLoop() {
            loop = true;
            sourceRectangle.X = 0;
            sourceRectangle.Y = 0;
            currentFrame = 0;
            frameTimer = 0;
            backward = false;
            timesPlayed = 0;
        }

        /* Plays the animation backwards from the ending frame down to the first frame */
        public void PlayLoopBackwards(int endingFrame, int FPS) {
            endFrame = endingFrame;
            backward = true;
            this.loop = true;
            this.frameTime = 0f;
            SetFrame(endingFrame);
            // SetFrame does not read frameTime, so later steps use the speed set here; frameTimer
            // is not reset.
            this.frameTime = (1000 / FPS);
            currentFrame = endingFrame;
            timesPlayed = 0;
        }

        /* Plays the animation from the specified frame */
        public void PlayLoop(Vector2 StartFrame, int FPS) {
            loop = true;
            SetFrame((int)StartFrame.X);
            startFrame = StartFrame;
            frameTimer = 0;
            frameTime = (1000 / FPS);
            backward = false;
            timesPlayed = 0;
        }

        /// <summary>
        /// Draws the given rectangle of the sheet instead of the current cell.
        /// </summary>
        public void Draw(Vector2 Position, Rectangle rectangle, Color Color, float rotation, Vector2 Origin, float Scale, SpriteEffects SpriteEffects, float LayerDepth) {
            if (active)
                EngineResources.SpriteBatch.Draw(sprite, Position, rectangle, Color, rotation, Origin, Scale, SpriteEffects, LayerDepth);
        }
    }


}
