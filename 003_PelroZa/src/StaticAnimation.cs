/*
 * A looping background animation set up through its public fields: Name, Frames, FrameTime, PosX
 * and PosY. Initialize builds the Animation from those fields, starts it on sprite, and sets the
 * position and visibility. Draw advances and draws it while Visible.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace PelroZa
{
    class StaticAnimation
    {
        public AnimationPlayer sprite;
        public Animation Anim;
        public Vector2 Position;

        public string Name;
        public int Frames;
        public float FrameTime;
        public int PosX;
        public int PosY;

        public bool Visible;

        public StaticAnimation()
        {

        }

        /// <summary>
        /// Name, Frames and FrameTime must be set before this call, because it reads them to build
        /// the animation.
        /// </summary>
        public void Initialize()
        {
            Anim = new Animation("Sprites/BackgroundAnimations/" + Name, Frames);
            Anim.mLoop = true;
            Anim.FrameTime = FrameTime;
            sprite.PlayAnimation(Anim);

            Position = new Vector2(PosX, PosY);
            Visible = true;
        }

        public void Draw(float timestep)
        {
            if(Visible)
                sprite.Draw(timestep, Engine.mSpriteBatch, Position, SpriteEffects.None);
        }
    }
}
