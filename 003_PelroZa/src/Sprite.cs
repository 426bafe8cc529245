/*
 * Wraps a texture with a position, offset, colour, flip effect and visibility flag, and draws it
 * through Engine.mSpriteBatch. Draw() stretches the texture into a rectangle of its own size at
 * position plus offset. Draw(scale) also adds Level.Offset while the current state is the in-game
 * state. FadeOverTime is a coroutine that eases the alpha toward a target.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroZa
{
    class Sprite
    {
        private Texture2D mTexture;
		private Rectangle mDrawTarget;
        private Vector2 mPosition = new Vector2(0,0);

		public SpriteEffects mEffect;
		public Color mColor = Color.White;

        public Vector2 offset;

        public bool visible = true;

		/// <summary>
		/// This leaves the texture null, so Dimensions and drawing need a texture-loading
		/// constructor instead.
		/// </summary>
		public Sprite()
		{
			mTexture = null;
        }
		
        public Sprite(String textureName)
        {
            mTexture = Texture.GetTexture(textureName);
			// Only X and Y of this rectangle change later, so Draw() always draws at the texture's
			// native size.
			mDrawTarget = new Rectangle(0, 0, mTexture.Width, mTexture.Height);
		}
		
        public Sprite(String textureName, Vector2 position)
        {
            mTexture = Texture.GetTexture(textureName);
			mDrawTarget = new Rectangle(0, 0, mTexture.Width, mTexture.Height);
			mPosition = position;
        }
		
        public void Draw() 
        {
            if (visible)
            {
                // Position and offset are truncated separately: 10.7 plus 0.6 gives 10, not 11.
                mDrawTarget.X = (int)mPosition.X + (int)offset.X;
                mDrawTarget.Y = (int)mPosition.Y + (int)offset.Y;

                Engine.mSpriteBatch.Draw(mTexture, mDrawTarget, null, mColor, 0.0f, Vector2.Zero, mEffect, 0.0f);
            }
        }

        public void Draw(float scale)
        {
            if (visible)
            {
                // The state is matched by its full type name, so renaming that class or its
                // namespace stops the level offset from being applied.
                String stateName = Engine.GetCurrentState().ToString();

                if (stateName == "PelroZa.StateIngame")
                {
                    mDrawTarget.X = (int)mPosition.X + (int)offset.X + (int)Level.Offset.X;
                    mDrawTarget.Y = (int)mPosition.Y + (int)offset.Y + (int)Level.Offset.Y;
                }
                else
                {
                    mDrawTarget.X = (int)mPosition.X + (int)offset.X;
                    mDrawTarget.Y = (int)mPosition.Y + (int)offset.Y;
                }
                // This uses the position-and-scale overload, so the rectangle's size is ignored
                // here.
                Engine.mSpriteBatch.Draw(mTexture, new Vector2(mDrawTarget.X, mDrawTarget.Y), null, mColor, 0.0f, Vector2.Zero, scale, mEffect, 0.0f);
            }   
        }

        public Vector2 Position {
            get { return mPosition; }
            set { mPosition = value; }
        }

        public Vector2 Dimensions {
            get { return new Vector2(mTexture.Width,mTexture.Height); }
        }                

        public System.Collections.Generic.IEnumerator<YieldAction> FadeOverTime(float time, float alpha)
        {            
            // mColor.A is 0..255, so this brings it to 0..1 to match SetAlpha.
            float originalAlpha = mColor.A / 255f;
            float counter = 0;
            float weight = 0;                    

            while(counter <= time)
            {                
                float newAlpha = MathHelper.SmoothStep(originalAlpha, alpha, weight);
                SetAlpha(newAlpha);

                counter += Engine.mDt;
                // The weight reaches 1 after about `time` seconds: with time 0.5 at 60 frames per
                // second, that is about 30 frames. The final SetAlpha sets the exact target.
                weight += ((1 / time)) * Engine.mDt;

                yield return null;
            }
            SetAlpha(alpha);
        }

        public void SetAlpha(float alpha)
        {
            Vector3 RGB = mColor.ToVector3();           
            // RGB is kept and only alpha is replaced, from a float in 0..1.
            mColor = new Color(RGB.X, RGB.Y, RGB.Z, alpha);
        }
    }
}
