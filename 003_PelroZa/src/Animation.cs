/*
 * Holds a horizontal sprite-strip texture split into equal-width frames, plus public playback
 * settings (frame time, looping, pause, flip, rotation, visibility) that other code reads and
 * changes. The constructor loads the texture through Texture.GetTexture and sets the first frame
 * rectangle from it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroZa
{
    public class Animation
    {
        public Texture2D mTexture;
        private Rectangle mDrawTarget;
        public Rectangle mCurrentFrame;
        public int mFrameWidth;
        public int mFrameHeight;
        private int mFrames;
        private int mFrame;
        public bool mLoop;
        public float FrameTime = 0.07f;
        private String mAssetName;
        public SpriteEffects mEffect;
        public float rotation;
        public bool visible = true;
        public bool Paused;

        public Animation(String filename, int frames)
        {
            mAssetName = filename;
            mTexture = Texture.GetTexture(mAssetName);
            mFrames = frames;

            mFrameHeight = mTexture.Height;
            // Integer division drops any leftover pixels: a 450-pixel strip with 7 frames gives
            // 64-pixel frames and ignores the last 2 pixels.
            mFrameWidth = (mTexture.Width / mFrames);

            mCurrentFrame = new Rectangle(0, 0, mFrameWidth, mFrameHeight);

            mDrawTarget = mCurrentFrame;
            // Frame counting starts at 1, so a fresh 7-frame animation reports "name - 1/7" from
            // ToString.
            mFrame = 1;
        }
        public int Frame
        {
            get { return mFrame; }
            set
            {
                   mFrame = value;
            }
        }
        public int Frames
        {
            get { return mFrames; }
        }

        // Debug
        public override string ToString()
        {
            string s = mAssetName;
                s += " - " + mFrame + "/" + mFrames;
            return s;
        }
    }
}
