/*
 * Spawns short-lived effect animations over time. The Emitter base stores the level, a position, a
 * shared random source and animation details, and its Update does nothing. EmitterShellSmoke adds
 * up Engine.mDt and adds one "ShellSmoke" animation at its position through
 * Engine.AnimationManager each time the total reaches TimeBetweenSpawn. Once its spawn count is
 * used up, the next Update sets ShouldDie.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PelroZa
{
    class Emitter
    {
        protected Level level;
        protected Vector2 Position;

        protected int Spawns;
        protected int CurrentSpawn;
        protected float Counter;

        public bool ShouldDie;

        protected float TimeBetweenSpawn = 0.04f;

        protected List<Vector2> Spawners = new List<Vector2>();
        protected System.Random random;

        protected string AnimationName;
        protected int AnimationFrameCount;
        protected float FrameTime;
        public Emitter(Level lvl, Vector2 pos, System.Random ran, string animName, int animLength)
        {
            level = lvl;
            Position = pos;
            random = ran;
            AnimationName = animName;
            AnimationFrameCount = animLength;
        }

        public virtual void Update() { }
    }






    class EmitterShellSmoke : Emitter
    {
        public EmitterShellSmoke(Level lvl, Vector2 pos, System.Random ran, string animName, int animLength):base (lvl, pos, ran, animName, animLength)
        {
            Spawners.Add(Position);
            
            FrameTime = 0.03f;
			
            // With two spawns and a 0.04 s gap, the first smoke appears on the first frame where
            // the timer reaches 0.04 s and the second 0.04 s later. The Update after that marks
            // the emitter dead.
            Spawns = 2;
        }
        public override void Update()
        {
            if (Spawns > CurrentSpawn)
            {
                Counter += Engine.mDt;
                if (Counter >= TimeBetweenSpawn)
                {
                    Engine.AnimationManager.AddAnimation("ShellSmoke", Position);
                    CurrentSpawn++;
                    // Resetting to zero instead of subtracting discards any extra time, so spawns
                    // never come faster than one per frame.
                    Counter = 0;
                }
            }
            else
                this.ShouldDie = true;
        }
    }

}
