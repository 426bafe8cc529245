/*
 * Spawns a short burst of "EnemySmoke" animations that drift outward and sink around the emitter's
 * position. The constructor picks two or three spawner offsets, sets the total puff count to 15–19
 * and spawns the first cloud at once. After that, Update spawns one puff per spawner each time
 * Counter reaches TimeBetweenSpawn, until CurrentSpawn reaches Spawns, and then sets ShouldDie.
 */
using System;
using Microsoft.Xna.Framework;

namespace PelroZa
{
    class EmitterEnemySmoke : Emitter
    {
        public EmitterEnemySmoke(Level lvl, Vector2 pos, Random ran, string animName, int animLength)
            : base(lvl, pos, ran, animName, animLength)
        {
            // The bound is rolled again on each pass, but it is only true at i = 2 when that roll
            // is 1, so there are always two or three spawners.
            for (int i = 0; i < 2 + random.Next(2); i++)
            {
                // x falls in -8..7 and y in -9..2, since Next(16) returns 0..15 and Next(12)
                // returns 0..11.
                float x = (-8 + (float)random.Next(8 * 2));
                float y = 2 - random.Next(12);
                Spawners.Add(new Vector2(x, y));
            }
            Spawns = 15 + random.Next(5);
            SpawnCloud();
        }

        public override void Update()
        {
            if (Spawns > CurrentSpawn)
            {
                Counter += Engine.mDt;
                if (Counter >= TimeBetweenSpawn)
                {
                    SpawnCloud();
                    Counter = 0;
                }
            }
            else
                ShouldDie = true;
        }

        void SpawnCloud()
        {
            foreach (Vector2 p in Spawners)
            {
                // The spread widens with every puff: for p.X = 4, CurrentSpawn 0 gives 20 and
                // CurrentSpawn 10 gives 60, before a random jitter of -10..9.
                float xDir = p.X * (CurrentSpawn + 5);
                float Offset = -10 + random.Next(10 * 2);
                float yDir = ((CurrentSpawn * CurrentSpawn) / 4);
                // Each puff starts at its spawner's height and sinks further with each spawn.
                Vector2 pos = new Vector2(xDir + Offset, p.Y + yDir);
                pos = pos + Position;
                Engine.AnimationManager.AddAnimation("EnemySmoke", pos);
                // The counter advances per puff, not per cloud, so Spawns limits the total number
                // of puffs across all spawners.
                CurrentSpawn++;
            }
        }
    }
}
