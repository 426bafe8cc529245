/*
 * Plays one non-looping sprite animation at a world position, as a restartable effect. Each
 * constructor builds the Animation from a sprite name and frame count. Two overloads start it at
 * once, one adding an offset to the position and one setting a custom frame time, while the
 * playnow overload can leave it stopped. Draw renders it shifted by Level.Offset and hides it when
 * the player reaches the last frame. Reset moves it, makes it visible and rewinds the player to
 * frame 0 before playing again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroZa
{
    class EventAnimation
    {
        public Animation mAnimation;
        public AnimationPlayer mSprite;
        public bool disappearing = true;

        Vector2 Position;
        public bool visible = true;

        int frames;
        string name;

        public EventAnimation()
        {
        }
        
        public EventAnimation(Vector2 position, string _name, int _frames, bool playnow)
            : this()
        {
            frames = _frames;
            name = _name;
            mAnimation = new Animation(name, frames);
            Position = position;
            mAnimation.mLoop = false;
            if (playnow)
            {
                mSprite.PlayAnimation(mAnimation);
            }
        }

        public EventAnimation(Vector2 position, string _name, int _frames, Vector2 offset)
            : this()
        {
            frames = _frames;
            name = _name;
            mAnimation = new Animation(name, frames);
            Position = position + offset;
            mAnimation.mLoop = false;
            mSprite.PlayAnimation(mAnimation);
        }


        public EventAnimation(Vector2 position, string _name, int _frames, float frameTime)
            : this()
        {
            frames = _frames;
            name = _name;
            mAnimation = new Animation(name, frames);
            Position = position;
            mAnimation.mLoop = false;
            mAnimation.FrameTime = frameTime;
            mSprite.PlayAnimation(mAnimation);
        }
        public void Draw(float timestep, SpriteBatch spritebatch)
        {
            if (visible)
                mSprite.Draw(timestep, spritebatch, Position + Level.Offset, SpriteEffects.None);

            // Checked after drawing, so the last frame is drawn once before the effect hides; with
            // disappearing false the effect stays visible.
            if (mSprite.FrameIndex == mAnimation.Frames - 1 && disappearing == true)
            {
                visible = false;
            }
        }

        public void Reset(Vector2 position)
        {
            Position = position;
            visible = true;
            mSprite.playedOnce = false;
            mSprite.time = 0;
            mSprite.FrameIndex = 0;
            mSprite.PlayAnimation(mAnimation);
        }
    }
}
