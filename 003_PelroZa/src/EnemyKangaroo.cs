/*
 * A kangaroo enemy that chooses its run and jump sprites from a difficulty name and uses a hitbox
 * narrower than its frame. On each reset it grows from 0.3 scale to full size through a coroutine.
 * Touching a player who is not stunned records a hit angle and kills the player; touching a
 * cleaner who is not stunned reports the hit to the level. Navigate turns it on wall contacts and,
 * while its Life is above HurtLimit, may jump when it overlaps a jump tile that faces its
 * direction.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PelroZa
{
    class EnemyKangaroo : Enemy
    {
        /// <summary>
        /// LoadContent reads Type, so it has to be set here before any content is loaded.
        /// </summary>
        public EnemyKangaroo(Level Level, Vector2 pos, int index, int life, string type)
            : base(Level, pos, index, life)
        {         
            Type = type;      
        }

        public override void LoadContent()
        {
            int frames;
            string jumpName, runName;
            

            // The comparison is exact and case-sensitive; any value other than "Easy", "Medium" or
            // "Hard" throws below.
            if (Type == "Easy")
            {
                runName = "blue_run";
                jumpName = "blue_jump_up";
                frames = 8;
            }
            else if (Type == "Medium")
            {
                runName = "gold_run";
                jumpName = "gold_jump_up";
                frames = 8;
            }
            else if (Type == "Hard")
            {
                runName = "run";
                jumpName = "jump_up";
                frames = 8;
            }
            else
            {
                throw new Exception("Enemy " + Type + " is not defined");
            }
            
            runAnimation = new Animation("Sprites/Kangaroo/"+runName, frames);
            runAnimation.mLoop = true;
            // Every type uses the same three-frame, non-looping jump, whatever frame count its run
            // animation has.
            jumpAnimation = new Animation("Sprites/Kangaroo/"+jumpName, 3);
            jumpAnimation.mLoop = false;
            sprite.PlayAnimation(runAnimation);

            // The hitbox covers the middle 20% of the frame's width and its bottom 40%: a 100×120
            // frame gives width 20, left 40, height 48, top 72.
            int width = (int)(runAnimation.mFrameWidth * 0.2);
            int left = (runAnimation.mFrameWidth - width) / 2;
            int height = (int)(runAnimation.mFrameHeight * 0.4);
            int top = runAnimation.mFrameHeight - height;

            localBounds = new Rectangle(left, top, width, height);
            Width = width;
            Height = height;
            // This is called last, after localBounds, Width and Height are set.
            base.LoadContent();
        }

        public override void Reset(Vector2 pos)
        {
            // The grow-in coroutine starts before base.Reset runs and then runs alongside the
            // enemy's updates.
            this.Level.coroutineManager.StartCoroutine(ScaleEnemy());

            base.Reset(pos);
        }

        /// <summary>
        /// Each update adds 0.07 to the scale, so it reaches 1.0 in about ten steps; the last line
        /// snaps the scale to exactly 1.0 to absorb float rounding.
        /// </summary>
        public System.Collections.Generic.IEnumerator<YieldAction> ScaleEnemy()
        {
            Scale = 0.3f;

            while (Scale < 1.0f)
            {
                Scale += 0.07f;
                yield return null;
            }
            Scale = 1.0f;
        }

        public override void Update(float timestep)
        {
            base.Update(timestep);

            Rectangle rect = BoundingRectangle;

            if (rect.Intersects(Level.Player.BoundingRectangle) && !Level.Player.Stunned)
            {
                // The angle is in degrees, runs from the player's centre to this enemy's centre,
                // and lies in -180..180. An enemy directly to the right gives 0; one directly
                // below (larger Y) gives 90.
                Level.Player.hitAngle = (float)Math.Atan2(this.BoundingRectangle.Center.Y - Level.Player.BoundingRectangle.Center.Y, this.BoundingRectangle.Center.X - Level.Player.BoundingRectangle.Center.X) * 180 / (float)Math.PI;
                Level.OnPlayerKilled();
            }
                
            if(BoundingRectangle.Intersects(Level.Cleaner.BoundingRectangle) && !Level.Cleaner.Stunned)
            {
                Level.OnCleanerHit(this);
            }
        }

        protected override void Navigate(float timestep)
        {
            // Ceiling minus one leaves out a tile the box only touches at its edge: with 32-pixel
            // tiles, Right = 64 gives ceil(2) - 1 = 1, so tile 2 is not checked.
            Rectangle bounds = BoundingRectangle;
            leftTile = (int)Math.Floor((float)bounds.Left / Tile.Width);
            rightTile = (int)Math.Ceiling(((float)bounds.Right / Tile.Width)) - 1;
            topTile = (int)Math.Floor((float)bounds.Top / Tile.Height);
            bottomTile = (int)Math.Ceiling(((float)bounds.Bottom / Tile.Height)) - 1;

            // A drop in vertical velocity while on the ground calls MarkTarget. Otherwise the sign
            // of collisionAngle sets the direction: negative turns it right (1) and positive turns
            // it left (-1).
            if (previousVelocity.Y > Velocity.Y && IsOnGround)
                MarkTarget();

            else if (collisionAngle < 0)
                direction = 1;
            else if (collisionAngle > 0)
                direction = -1;

            int rand = Engine.mRandom.Next(0, 100);

            // Jump-tile handling only runs while Life is above HurtLimit.
            if (Life > HurtLimit)
            {
                int hit = 0;
                //Look for start collision
                for (int y = topTile; y <= bottomTile; ++y)
                {                   
                    for (int x = leftTile; x <= rightTile; ++x)
                    {
                        TileCollision collision = Level.GetCollision(x, y);

                        if(collision == TileCollision.JumpTileLeft && direction < 0)
                        {                        
                            Rectangle rect = Level.GetBounds(x, y);
                            Vector2 depth = bounds.GetIntersectionDepth(rect);
                            // A left jump tile only counts when moving left and the horizontal
                            // overlap depth is in [1, 5).
                            if (depth.X != 0 && depth.X >= 1 && depth.X < 5)
                            {
                                hit++;                                

                                // If the target is above (smaller Y), RandomStay is the threshold;
                                // otherwise RandomJump is. Next(0,100) gives 0..99, so a threshold
                                // of 70 jumps on 71..99, about 29% of checks.
                                if (TargetPos.Y < Position.Y)
                                {
                                    if (Engine.mRandom.Next(0, 100) > RandomStay)
                                        JumpFromTile();
                                }
                                else
                                {                                    
                                    if (Engine.mRandom.Next(0, 100) > RandomJump)
                                        JumpFromTile();
                                }
                            }
                        }
                        else if (collision == TileCollision.JumpTileRight && direction > 0)
                        {
                            Rectangle rect = Level.GetBounds(x, y);
                            Vector2 depth = bounds.GetIntersectionDepth(rect);
                            // A right jump tile only counts when moving right, with an overlap
                            // depth in [-16, -13).
                            if (depth.X != 0 && depth.X >= -16 && depth.X < -13)
                            {
                                hit++;

                                if (TargetPos.Y < Position.Y)
                                {
                                    if (Engine.mRandom.Next(0, 100) > RandomStay)
                                        JumpFromTile();
                                }
                                else
                                {
                                    if (Engine.mRandom.Next(0, 100) > RandomJump)
                                        JumpFromTile();
                                }
                            }
                        }
                        
                    }
                }

                // OnJumpTile is true when at least one tile in this frame met the depth window,
                // whether or not a jump happened.
                if (hit != 0)
                {
                    OnJumpTile = true;
                }
                else
                {
                    OnJumpTile = false;
                }
            }
        }

    }
}
