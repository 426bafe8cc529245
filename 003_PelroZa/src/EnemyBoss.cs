/*
 * Runs a boss enemy that stays in place. It loses life to bullet hits, moves through a series of
 * machine sprites as its life falls past thresholds, and draws a horizontal life bar while alive.
 * Update recomputes the bar fraction from Life and MaxLife, kills the player or reports a cleaner
 * hit on overlap, and ticks the companion EvilKangaroo. RegisterHit subtracts damage and calls
 * CheckState, which starts an explosion coroutine and a kangaroo reaction on each stage change.
 * LoadContent must run before Update or Draw, because it creates the kangaroo, textures and
 * animations those methods use.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroZa
{
    class EnemyBoss : Enemy
    {
        /// <summary>
        /// Only X is rewritten each update, to the fraction of life left; Y stays 1, so the fill
        /// shrinks horizontally only.
        /// </summary>
        private Vector2 ScaleBar = new Vector2(1, 1);

        private int MaxLife;
        private Texture2D backgroundMeter;
        private Texture2D lifeMeter;
        private Vector2 PositionBar;
        private Vector2 PositionHealth;
        private Vector2 Offset;

        private BossStates BossState;

        private Animation Healthy;
        private Animation Medium;
        private Animation Dying;
        private Animation Dead;

        private EvilKangaroo EvilKangaroo;

        private float scaleFactor;

        public EnemyBoss(Level Level, Vector2 pos, int index, int life, string type)
            : base(Level, pos, index, life)
        {
            PositionBar = new Vector2(534, 136);
            // The health fill sits 5 px right of and 4 px below the bar background.
            PositionHealth = PositionBar + new Vector2(5, 4);

            // The starting life is kept as the denominator of the bar fraction.
            MaxLife = life;
            Type = type;
            BossState = BossStates.Healthy;
        }
        public override void LoadContent()
        {
            this.EvilKangaroo = new EvilKangaroo(Level);
            
            backgroundMeter = Texture.GetTexture("Overlays/BossMeterBG");
            lifeMeter = Texture.GetTexture("Overlays/BossMeter");
            Healthy = new Animation("Sprites/Kangaroo/bossmachine1", 1);
            Healthy.mLoop = true;

            Medium = new Animation("Sprites/Kangaroo/bossmachine2", 1);
            Medium.mLoop = true;

            Dying = new Animation("Sprites/Kangaroo/bossmachine3", 1);
            Dying.mLoop = true;

            Dead = new Animation("Sprites/Kangaroo/bossmachine4", 1);
            Dead.mLoop = true;

            sprite.PlayAnimation(Healthy);

            // Calculate bounds within texture size.
            int width = (int)(Healthy.mFrameWidth * 0.90);
            // The hitbox is 90% of the frame width, centred; a 200 px frame gives width 180 and
            // left 10.
            int left = (Healthy.mFrameWidth - width) / 2;
            // The height is 40% of the frame, starting at a fixed 100 px from the frame top.
            int height = (int)(Healthy.mFrameHeight * 0.4);
            int top = 100;
            localBounds = new Rectangle(left, top, width, height);
            Width = width;
            Height = height;
            TileY = 4;
            base.LoadContent();
        }

        public override void Reset(Vector2 pos)
        {
            base.Reset(pos);
        }

        public override void Update(float timestep)
        {
            // For example, Life 30 of MaxLife 60 gives 0.5, so the fill is drawn at half width.
            scaleFactor = (float)Life / (float)MaxLife;
            ScaleBar.X = scaleFactor;
            Offset.X = (1 - scaleFactor) * lifeMeter.Width;
            // Contact checks run only while alive, but the kangaroo below keeps updating after
            // death so its reactions still play.
            if (Life > 0)
            {
                Rectangle enemyBounds = BoundingRectangle;

                if (enemyBounds.Intersects(Level.Player.BoundingRectangle) && !Level.Player.Stunned)
                {
                    // Atan2 of the player-to-boss vector, converted from radians to degrees; with
                    // screen Y pointing down, 90 means the boss centre is directly below the
                    // player.
                    Level.Player.hitAngle = (float)Math.Atan2(BoundingRectangle.Center.Y - Level.Player.BoundingRectangle.Center.Y, BoundingRectangle.Center.X - Level.Player.BoundingRectangle.Center.X) * 180 / MathHelper.Pi;
                    Level.OnPlayerKilled();
                }

                if (BoundingRectangle.Intersects(Level.Cleaner.BoundingRectangle) && !Level.Cleaner.Stunned)
                {
                    Level.OnCleanerHit(this);
                }
            }
            this.EvilKangaroo.Update(timestep);
        }

        protected override void Navigate(float timestep)
        {

        }

        public override void RegisterHit(BulletType type,float dir)
        {
            // Damage equals the bullet type's enum value cast to int; any other type, such as
            // Stomp, removes no life.
            if (type == BulletType.Normal)
                Life -= (int)BulletType.Normal;
            else if (type == BulletType.SuperFire)
                Life -= (int)BulletType.SuperFire;
            else if (type == BulletType.Bomb)
                Life -= (int)BulletType.Bomb;

            // The stage check runs before the death block, so the final stage change is triggered
            // on the killing hit.
            CheckState();
            if (Life <= 0)
            {
                this.EvilKangaroo.DoMarioJump();
                IsAlive = false;
                airBox.Deactivate();
                Level.OnEnemyKilled(this);
            }
        }

        void CheckState()
        {
            // The thresholds are BossStates values cast to int, and each branch requires the
            // current stage. So one hit advances at most one stage, even if life drops past two
            // thresholds; the next hit then advances the second.
            if (Life <= (int)BossStates.Medium && BossState == BossStates.Healthy)
            {
                ChangeBossState(BossStates.Medium);
            }
            else if (Life <= (int)BossStates.Dying && BossState == BossStates.Medium)
            {
                ChangeBossState(BossStates.Dying);
            }
            else if (Life <= 0 && BossState == BossStates.Dying)
            {
                // Passing Healthy here reaches the switch case that plays the Dead animation, and
                // BossState is then set to Healthy.
                ChangeBossState(BossStates.Healthy);
            }
        }
        void ChangeBossState(BossStates state)
        {
            // Every stage change, including the final one, starts a burst of explosions.
            Level.coroutineManager.StartCoroutine(Explode());

            switch (state)
            {
                case BossStates.Healthy:
                    sprite.PlayAnimation(Dead);
                    break;
                case BossStates.Medium:
                    // Starts the kangaroo coroutine with its Spooked and Idle animations and 1.5.
                    Level.coroutineManager.StartCoroutine(this.EvilKangaroo.DoSpooked(this.EvilKangaroo.Spooked, this.EvilKangaroo.Idle, 1.5f));
                    sprite.PlayAnimation(Medium);
                    break;
                case BossStates.Dying:
                    Level.coroutineManager.StartCoroutine(this.EvilKangaroo.DoDesperate(this.EvilKangaroo.Spooked, this.EvilKangaroo.Desperate, 1.5f));
                    sprite.PlayAnimation(Dying);
                    break;
            }
            BossState = state;
        }

        /// <summary>
        /// draws all the bars
        /// </summary>
        /// <param name="timestep"></param>
        /// <param name="spriteBatch"></param>
        public override void Draw(float timestep, SpriteBatch spriteBatch)
        {
            sprite.Draw(timestep, spriteBatch, Position, SpriteEffects.None, Scale, Origin, 0f);

            this.EvilKangaroo.Draw(timestep);

            if (Life > 0)
            {
                spriteBatch.Draw(backgroundMeter, PositionBar + Level.Offset, null, Color.White, 0f, new Vector2(0, 0), 1f, SpriteEffects.None, 0f);
                // With origin (0,0) the scale keeps the fill's left edge fixed, so lost life
                // disappears from the right.
                spriteBatch.Draw(lifeMeter, PositionHealth + Level.Offset, null, Color.White, 0f, new Vector2(0, 0), ScaleBar, SpriteEffects.None, 0f);
            }
        }

        /// <summary>
        /// Plays a laugh, then five explosions 0.4 s apart. Each explosion plays explo1 to explo3
        /// at random and spawns a KillExplosion at x 400–649, y 0–99. Each one adds 5 to
        /// Level.Span, 25 in all. The fifth breaks out without waiting, so the burst lasts about
        /// 1.6 s.
        /// </summary>
        System.Collections.Generic.IEnumerator<YieldAction> Explode()
        {
            Engine.Sound.PlaySound("laugh4");

            int shake = 5;
            string snd = "explo";

            int count = 0;

            while (true)
            {
                count++;
                int index = Engine.mRandom.Next(3) + 1;

                Engine.Sound.PlaySound(snd + index);
                Engine.AnimationManager.AddAnimation("KillExplosion", new Vector2(Engine.mRandom.Next(400, 650), Engine.mRandom.Next(0, 100)));
                Level.Span += shake;

                if (count >= 5)
                    break;

                yield return new WaitForUpdate(0.4f);
            }
        }
    }
}
