using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics; 

namespace PelroZa
{
    /// <summary>
    /// Playback state for one sprite strip laid out horizontally; it is a struct, so a copy
    /// advances independently of the original and holders must store it back or keep it in a field.
    /// </summary>
    struct AnimationPlayer
    {
        // Fields.
        private Animation animation;
        private int frameIndex;
        public float time;
        public bool playedOnce;// bool to figure out if the animation played once or not
        

        // Gets the animation that is currently playing.
        public Animation Animation { get { return animation; } }

        public int FrameIndex
        {
            get { return frameIndex; }
            set { frameIndex = value; }
        }

        public Vector2 Origin
        {
            // Origin is the bottom centre of a frame, e.g. a 64x48 frame gives (32, 48), so
            // sprites stand on their position.
            get { return new Vector2(Animation.mFrameWidth / 2f, Animation.mFrameHeight); }
        }

        // Begins or continues playback of an animation.
        public void PlayAnimation(Animation animation)
        {
            // If this animation is already running, do not restart it.
            if (Animation == animation)
                return;
            else if (Animation != animation)
                playedOnce = false;
            // Start the new animation.
            this.animation = animation;
            // Frame and time reset only when a different animation is given; passing the same one
            // keeps its progress.
            this.frameIndex = 0;
            this.time = 0.0f;
        }

        /// <summary>
        /// Time is not cleared here, so leftover time carries into the restarted frame.
        /// </summary>
        public void Restart()
        {
            this.frameIndex = 0;
            this.playedOnce = false;
        }

        public void Pause()
        {
            // Paused lives on the shared Animation, so pausing affects every player drawing that
            // same animation.
            Animation.Paused = true;
        }

        public void Resume()
        {
            Animation.Paused = false;
        }

        // Designed for Bosses ONLY!!
        public void Draw(float timestep, SpriteBatch spriteBatch, Vector2 position, SpriteEffects spriteEffects, float scale, Vector2 origin, float rotation)
        {
            if (Animation == null)
                throw new NotSupportedException("No animation is currently playing.");
            // While the level or the animation is paused, time stops accumulating but the current
            // frame is still drawn.
            if (!(Engine.LevelDetails.Paused || animation.Paused))
            {
                // Process passing time.
                time += timestep;
                // The loop catches up on several frames after a long step, e.g. frame time 0.1 and
                // a 0.25 step advance two frames with 0.05 left over.
                while (time > Animation.FrameTime)
                {
                    time -= Animation.FrameTime;

                    // Advance the frame index; looping or clamping as appropriate.
                    if (Animation.mLoop)
                    {
                        // Looping wraps to frame zero, e.g. with 4 frames index 3 becomes 0.
                        frameIndex = (frameIndex + 1) % Animation.Frames;
                    }
                    else
                    {
                        // Non-looping animations hold on the last frame instead of running past
                        // the strip.
                        frameIndex = Math.Min(frameIndex + 1, Animation.Frames - 1);
                    }
                }
            }
            // Calculate the source rectangle of the current frame.
            Rectangle source = new Rectangle(FrameIndex * Animation.mFrameWidth, 0, Animation.mFrameWidth, Animation.mFrameHeight);

            // Draw the current frame.
            if(Animation.visible)
                spriteBatch.Draw(Animation.mTexture, position + Level.Offset, source, Color.White, rotation, origin, scale, spriteEffects, 0.0f);

            // A non-looping animation has played once when its last frame is drawn.
            if (frameIndex == Animation.Frames - 1 && !Animation.mLoop)
                playedOnce = true;
        }
        // To Be Used For General Purposes
        public void Draw(float timestep, SpriteBatch spriteBatch, Vector2 position, SpriteEffects spriteEffects)
        {
            if (Animation == null)
                throw new NotSupportedException("No animation is currently playing.");
            if (!(Engine.LevelDetails.Paused || animation.Paused))
            {
                // Process passing time.
                time += timestep;
                while (time > Animation.FrameTime)
                {
                    time -= Animation.FrameTime;

                    // Advance the frame index; looping or clamping as appropriate.
                    if (Animation.mLoop)
                    {
                        frameIndex = (frameIndex + 1) % Animation.Frames;
                    }
                    else
                    {
                        frameIndex = Math.Min(frameIndex + 1, Animation.Frames - 1);
                    }
                }
            }

            // Calculate the source rectangle of the current frame.
            Rectangle source = new Rectangle(FrameIndex * Animation.mFrameWidth, 0, Animation.mFrameWidth, Animation.mFrameHeight);
            // Draw the current frame.
            if (Animation.visible)
                spriteBatch.Draw(Animation.mTexture, position, source, Color.White, animation.rotation, Vector2.Zero, 1.0f, spriteEffects, 0.0f);
            
            // A non-looping animation has played once when its last frame is drawn.
            if (frameIndex == Animation.Frames - 1 && !Animation.mLoop)
                playedOnce = true;
        }
    }
}
