/*
 * Runs a level's kangaroo boss: it holds the boss's animations, position and velocity, draws it
 * each frame, and runs timed coroutines that switch its animation. The boss stays still until
 * DoMarioJump marks it dead; after that, Update makes it fall under gravity. DoDesperate keeps
 * spawning smoke and sparks at the boss until that same flag is set.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace PelroZa
{
    class EvilKangaroo
    {

        public Animation Idle;
        public Animation Spooked;
        public Animation Desperate;
        public AnimationPlayer sprite;
        /// <summary>
        /// Set only by DoMarioJump; it gates the falling motion in Update and ends the effect loop
        /// in DoDesperate.
        /// </summary>
        bool Dead = false;

        Vector2 Velocity;
        Vector2 Position;
        
        /// <summary>
        /// Velocity.Y is clamped to plus or minus this value on each update, so the jump speed of
        /// -800 already sits at the upward limit.
        /// </summary>
        float MaxFallSpeed = 800f;

        Level Level;
        public EvilKangaroo(Level lev)
        {
            Level = lev;
            Initialize();
        }
        public void Initialize()
        {
            Position = new Vector2(590, 195);
            Idle = new Animation("Sprites/Kangaroo/boss_idle1",10);
            Idle.mLoop = true;
            Desperate = new Animation("Sprites/Kangaroo/boss_idle2",12);
            Desperate.mLoop = true;
            Spooked = new Animation("Sprites/Kangaroo/boss_hit", 1);
            Spooked.mLoop = true;
            // Idle stays on screen until one of the coroutines switches the animation.
            sprite.PlayAnimation(Idle);
        }
        public void Update(float timestep)
        {
           if (Dead)
                {
                    // Gravity is added once per update and is not scaled by timestep.
                    Velocity.Y = MathHelper.Clamp(Velocity.Y + Engine.Gravity, -MaxFallSpeed, MaxFallSpeed);
                    Position += Velocity * timestep;
                    // Rounding keeps the drawn position on whole pixels; for example, 590.6
                    // becomes 591.
                    Position = new Vector2((float)Math.Round(Position.X), (float)Math.Round(Position.Y));
                }
        }
        public void DoMarioJump()
        { 
            Dead = true;
            // Launches the boss up and to the right, and Update then pulls it back down.
            Velocity.Y = -800;
            Velocity.X = 160;
        }
        public void Draw(float timestep)
        {
            sprite.Draw(timestep, Engine.mSpriteBatch, Position, SpriteEffects.None);
        }

        /// <summary>
        /// Shows a, waits timeBetween through WaitForUpdate, then switches to b for good.
        /// </summary>
        public IEnumerator<YieldAction> DoSpooked(Animation a, Animation b, float timeBetween)
        {
            sprite.PlayAnimation(a);
            yield return new WaitForUpdate(timeBetween);
            sprite.PlayAnimation(b);
        }

        public IEnumerator<YieldAction> DoDesperate(Animation a, Animation b, float timeBetween)
        {
            sprite.PlayAnimation(a);
            yield return new WaitForUpdate(timeBetween);
            sprite.PlayAnimation(b);
            Engine.AnimationManager.AddAnimation("KillExplosion", Position + new Vector2(-50, -70));
            // Repeats every 0.6 seconds until Dead is set, and both sparks in one pass share the
            // same jitter.
            while(!Dead)
            {
                Level.ShellSmokeEmitter.AddEmitter(Position + new Vector2(30, 55));
                jitter.X = Engine.mRandom.Next(-5, 5);
                jitter.Y = Engine.mRandom.Next(-5, 5);
                Sparkle spark = new Sparkle(Level, Position + new Vector2(15, 55) + jitter, (Engine.mRandom.Next(-200, 200)), (Engine.mRandom.Next(300, 500)));
                Level.sparkles.Add(spark);
                spark = new Sparkle(Level, Position + new Vector2(15, 55) + jitter, (Engine.mRandom.Next(-200, 200)), (Engine.mRandom.Next(300, 500)));
                Level.sparkles.Add(spark);
                yield return new WaitForUpdate(0.6f);
            }
        }

        /// <summary>
        /// Scratch offset that each DoDesperate pass overwrites.
        /// </summary>
        Vector2 jitter;
    }
}
