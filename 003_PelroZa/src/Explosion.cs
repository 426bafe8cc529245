/*
 * One explosion effect. It picks a sound name from explo1 to explo3, offsets its draw position by
 * (-32,-32), and starts a 7-frame big-explosion animation that Draw renders each frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroZa
{
    class Explosion
    {
        Animation ExplosionAnimation;
        AnimationPlayer Player = new AnimationPlayer();
        Vector2 Position;
        Vector2 Offset = new Vector2(-32, -32);
        string Sound;
        public Explosion(Vector2 pos)
        {
            Sound = "explo";
            Random rnd = new Random();
            // Next(3) returns 0, 1 or 2, so the suffix is 1, 2 or 3.
            int soundNumber =  rnd.Next(3) + 1;
            Sound += soundNumber.ToString();

            Position = pos + Offset;

            ExplosionAnimation = new Animation("Sprites/Effects/big_explosion", 7);
            Player.PlayAnimation(ExplosionAnimation);
        }

        public void Update()
        {

        }

        public void Draw(float timestep, SpriteBatch sb)
        {
            Player.Draw(timestep, sb, Position, SpriteEffects.None);
        }
   
    }
}
