/*
 * Base enemy that walks across the tile map and jumps. It starts dead and only becomes active
 * after Reset. While alive, Update removes enemies that wander too far and picks a speed from
 * remaining life. It then runs ApplyPhysics (gravity, movement, tile collision) before the virtual
 * Navigate, so subclasses see fresh ground and wall state. Subclasses supply animations and
 * Navigate and can call MarkTarget, DoJump and JumpFromTile. RegisterHit subtracts damage and
 * reports deaths to Level.OnEnemyKilled.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroZa
{
    class Enemy
    {
        protected int RandomJump = 80;
        protected int RandomStay = 16;

        /// <summary>
        /// Overwritten on every Update from MaxMoveSpeedNormal or MaxMoveSpeedHurt unless
        /// ConstantSpeed is set.
        /// </summary>
        protected float MaxMoveSpeed = 100;
        protected float MaxFallSpeed = 400;

        protected float MaxMoveSpeedNormal = 100;
        protected float MaxMoveSpeedHurt = 75;

        /// <summary>
        /// Negative because Y grows downward. Velocity.Y is clamped between this value and
        /// MaxFallSpeed.
        /// </summary>
        protected float JumpForce = -900;

        public string Type;

        public Level Level;

        public Vector2 Position;
        protected Rectangle localBounds;
        public Vector2 Origin;
        protected float collisionAngle;

        protected Animation runAnimation;
        protected Animation jumpAnimation;

        public AnimationPlayer sprite;

        public float direction;
        private float jumpTimer;
        /// <summary>
        /// DoJump sets jumpTimer to this value. MarkTarget does nothing until the timer runs out,
        /// so direction stays fixed for 0.7 s after a jump.
        /// </summary>
        private static float jumpTimerStart = 0.7f;

        public float Width;
        public float Height;

        private int mark;

        public bool IsAlive;
        public int HurtLimit = 20; //damage limit before speed slows

        protected float previousBottom;
        protected Vector2 previousPosition;
        protected Vector2 previousVelocity;
        public Vector2 Velocity;
        public bool IsOnGround;
        public int TileX;
        public int TileY;
        public Rectangle BoundingRectangle
        {
            get
            {
                // Takes Origin off the position and adds the localBounds offset, both rounded.
                // Position (100,200), Origin (48,64) and localBounds at (16,8) give a rectangle
                // starting at (68,152).
                int left = (int)Math.Round(Position.X) + localBounds.X - (int)Math.Round(Origin.X);
                int top = (int)Math.Round(Position.Y) + localBounds.Y - (int)Math.Round(Origin.Y);


                return new Rectangle(left, top, localBounds.Width, localBounds.Height);
            }
        }
        protected bool isJumping;

        protected int startLife;
        public int Life;

        public float Scale = 1;

        protected Target Target;
        protected Vector2 TargetPos;

        /// <summary>
        /// Reset to 10000 at the start of every Update.
        /// </summary>
        public float DisToShooter = 10000;

        public int leftTile;
        public int rightTile;
        public int topTile;
        public int bottomTile;
        protected int Index;


        protected bool OnJumpTile = false;


        public AirBox airBox;
        protected bool ConstantSpeed; // used for special cases

        public Enemy(Level Level, Vector2 pos, int index, int life)
        {
            this.Level = Level;
            this.Position = pos;
            this.startLife = life;
            this.Life = this.startLife;
            // Not alive until Reset is called, so Update and Draw skip a newly built enemy.
            this.IsAlive = false;
            this.Index = index;
            this.airBox = new AirBox(Vector2.Zero, Index);
            this.Origin = new Vector2(48, 64);
        }

        public virtual void LoadContent() { }

        public virtual void Reset(Vector2 pos)
        {
            Position = pos;
            // Shifts the spawn point by (32,48) before the enemy appears.
            Position.X += 32;
            Position.Y += 48;

            this.IsAlive = true;
            this.Life = startLife;

            // Next(0, 2) yields 0 or 1, and 0 is turned into -1, so direction is always ±1 after
            // Reset.
            direction = Engine.mRandom.Next(0, 2);;
            if (direction == 0) direction = -1;
            jumpTimer = 0;
            this.Velocity = Vector2.Zero;
            previousVelocity = Vector2.Zero;

            airBox.Deactivate();
        }

        public virtual  void Update(float timestep)
        {
            if (IsAlive)
            {
                //if enemy reach too far, kill
                if (BoundingRectangle.X < -2000 || BoundingRectangle.X > 2000
                    || BoundingRectangle.Y < -2000 || BoundingRectangle.Y > 2000)
                {
                    IsAlive = false;
                }

                DisToShooter = 10000;
                collisionAngle = 0;

                //Adjust speed depending on life
                if (!ConstantSpeed)
                {
                    if (Life > HurtLimit)
                        MaxMoveSpeed = MaxMoveSpeedNormal;
                    else
                        MaxMoveSpeed = MaxMoveSpeedHurt;
                }

                float timer = timestep;

                if (jumpTimer > 0)
                    jumpTimer -= timer;

                // The cast happens before the division. TileX comes from the origin point's X,
                // while TileY comes from the rectangle's bottom edge.
                TileX = (int)Position.X / Tile.Width;
                TileY = this.BoundingRectangle.Bottom / Tile.Height;

                previousVelocity = Velocity;
                ApplyPhysics(timestep);
                // Navigate runs after collisions so it works with this frame's IsOnGround and
                // collisionAngle.
                Navigate(timestep);

                //Update airBox
                if (!IsOnGround)
                {
                    if (!airBox.IsActive())
                        airBox.Activate();

                    // The air box points -1 while falling (Velocity.Y > 0) and 1 while rising or
                    // level.
                    if (Velocity.Y > 0)
                        airBox.direction = -1;
                    else
                        airBox.direction = 1;

                }
                else
                {
                    airBox.Deactivate();
                }


                // Stored after physics. The next ApplyPhysics compares against it to tell whether
                // vertical movement was blocked.
                previousPosition = Position;

                //Target = Shooter
                if (this.Target == PelroZa.Target.Shooter)
                {
                    TargetPos.Y = this.Level.Player.BoundingRectangle.Bottom;
                }
                else
                {
                    TargetPos.Y = this.Level.Cleaner.BoundingRectangle.Bottom;
                }

                // The run animation only replaces the jump animation once the enemy has landed.
                if (IsOnGround && !isJumping)
                    sprite.PlayAnimation(runAnimation);

                airBox.Position = Position;
            }
        }
        protected virtual  void Navigate(float timestep)
        {
        }
        protected void MarkTarget()
        {
            // Nothing changes while a jump is still timing out.
            if (jumpTimer <= 0)
            {
                mark += 1;

                Vector2 playerPos = this.Level.Player.Position;
                Vector2 cleanerPos = this.Level.Cleaner.Position;

                float playerDis = Math.Abs(playerPos.X - Position.X);
                float cleanerDis = Math.Abs(cleanerPos.X - Position.X);

                // Picks whoever is nearer horizontally. A stunned player is never chosen, and a
                // tie goes to the Cleaner. A target at exactly the same X makes the enemy face
                // right (direction 1).
                if (playerDis < cleanerDis && !this.Level.Player.Stunned)
                {
                    this.Target = Target.Shooter;
                    TargetPos = this.Level.Player.Position;
                    TargetPos.Y += this.Level.Player.Height;

                    if (playerPos.X < Position.X)
                        direction = -1;
                    else
                        direction = 1;
                }
                else
                {
                    this.Target = Target.Cleaner;
                    TargetPos = this.Level.Cleaner.Position;
                    TargetPos.Y += this.Level.Cleaner.Height;

                    if (cleanerPos.X < Position.X)
                        direction = -1;
                    else
                        direction = 1;

                }
            }
        }

        /// <summary>
        /// Damage equals the numeric value of the BulletType. Normal and SuperFire also push the
        /// enemy 2 or 16 pixels in the sign of dir (no push if dir is 0). Nuke sets life straight
        /// to zero. Any other type changes nothing.
        /// </summary>
        public virtual void RegisterHit(BulletType type,float dir) {
            if (type == BulletType.Normal)
            {
                Life -= (int)BulletType.Normal;
                Position.X += Math.Sign(dir) * 2;
            }
            else if (type == BulletType.SuperFire)
            {
                Life -= (int)BulletType.SuperFire;
                Position.X += Math.Sign(dir) * 16;
            }
            else if (type == BulletType.Bomb)
            {
                Life -= (int)BulletType.Bomb;
            }
            else if (type == BulletType.Stomp)
            {
                Life -= (int)BulletType.Stomp;
            }
            else if (type == BulletType.Nuke)
            {
                Life = 0;
            }

            // At zero or below, the enemy is marked dead, its air box is turned off, and the level
            // is notified.
            if (Life <= 0)
            {
                IsAlive = false;
                airBox.Deactivate();
                this.Level.OnEnemyKilled(this);
            }
        
        }

        public void ApplyPhysics(float timestep)
        {
            float elapsed = timestep;

            // The cast truncates direction to a whole number before it scales the speed.
            float dir = (int)direction;

            Velocity.X = dir * MaxMoveSpeed;
            // Gravity is added once per call, not scaled by the timestep. Right after a jump
            // Velocity.Y is -900 and rises toward the 400 cap as frames pass.
            Velocity.Y = MathHelper.Clamp(Velocity.Y + Engine.Gravity, JumpForce,
                    MaxFallSpeed);
            Velocity.X = MathHelper.Clamp(Velocity.X,
                    -MaxMoveSpeed, MaxMoveSpeed);

            Position += (Velocity * elapsed);
            // Rounding to whole pixels keeps the bounding rectangle and the collision depths on
            // integer values.
            Position = new Vector2((float)System.Math.Round(Position.X),
                    (float)System.Math.Round(Position.Y));

            HandleCollisions();

            // If collision left the Y position where it was last frame, vertical speed is cleared,
            // except while Level.FreezeTime is set.
            if (Position.Y == previousPosition.Y && !Level.FreezeTime)
                Velocity.Y = 0;
        }

        protected void JumpFromTile()
        {
            // A jump here is skipped whenever OnJumpTile is true.
            if (!OnJumpTile)
                DoJump();
        }
        protected void DoJump()
        {
            // Jumps need the enemy on the ground and not already jumping. Otherwise the call has
            // no effect.
            if (!isJumping)
            {
                if (IsOnGround)
                {
                    //Play jump animation if there is one
                    if (jumpAnimation != null)
                        sprite.PlayAnimation(jumpAnimation);

                    Velocity.Y = JumpForce;
                    isJumping = true;
                    jumpTimer = jumpTimerStart;
                }
            }
        }


        protected void HandleCollisions()
        {
            Rectangle bounds = BoundingRectangle;
            // Finds the range of tiles that overlap the bounds. With 32-pixel tiles, bounds from
            // 68 to 100 give leftTile 2 and rightTile ceil(3.125) - 1 = 3.
            leftTile = (int)Math.Floor((float)bounds.Left / Tile.Width);
            rightTile = (int)Math.Ceiling(((float)bounds.Right / Tile.Width)) - 1;
            topTile = (int)Math.Floor((float)bounds.Top / Tile.Height);
            bottomTile = (int)Math.Ceiling(((float)bounds.Bottom / Tile.Height)) - 1;

            // Cleared here and only set again by a landing found below.
            IsOnGround = false;

            
            for (int y = topTile; y <= bottomTile; ++y)
            {
                for (int x = leftTile; x <= rightTile; ++x)
                {
                    TileCollision collision = Level.GetCollision(x, y);
                    if (collision == TileCollision.Wall ||
                        collision == TileCollision.Relay ||
                        collision == TileCollision.DropRelay ||
                        collision == TileCollision.RecycleStation)
                    {
                        Rectangle tileBounds = Level.GetBounds(x, y);
                        Vector2 depth = RectangleExtensions.GetIntersectionDepth(bounds, tileBounds);

                        if (depth != Vector2.Zero)
                        {
                            float absDepthX = Math.Abs(depth.X);
                            float absDepthY = Math.Abs(depth.Y);

                            // Resolve the collision along the shallow axis.
                            if (absDepthY < absDepthX)
                            {
                                // If we crossed the top of a tile, we are on the ground.
                                if (previousBottom <= tileBounds.Top)
                                {
                                    IsOnGround = true;
                                    isJumping = false;
                                }

                                // Ignore platforms, unless we are on the ground.
                                if (collision == TileCollision.Wall || IsOnGround || 
                                                                collision == TileCollision.Relay || 
                                                                collision == TileCollision.DropRelay ||
                                                                collision == TileCollision.RecycleStation)
                                {
                                    // Resolve the collision along the Y axis.
                                    Position = new Vector2(Position.X, Position.Y + depth.Y);
                                    isJumping = false;

                                    // Perform further collisions with the new bounds.
                                    bounds = BoundingRectangle;
                                }
                            }
                            else
                            {
                                if (collision == TileCollision.Wall ||
                                    collision == TileCollision.Relay ||
                                    collision == TileCollision.DropRelay ||
                                    collision == TileCollision.RecycleStation)
                                
                                {
                                    // Side hits do not move the enemy. They only record
                                    // collisionAngle for Navigate: 1 when walking right into a
                                    // tile on its right, -1 when walking left into one on its
                                    // left, 0 otherwise. Both cases need the tile's top to be
                                    // above the bottom edge minus the overlap depth.
                                    if (bounds.Center.X < tileBounds.Center.X && direction > 0 && bounds.Bottom - absDepthY > tileBounds.Top)
                                    {
                                        collisionAngle = 1;
                                    }
                                    else if (bounds.Center.X > tileBounds.Center.X && direction < 0 && bounds.Bottom - absDepthY > tileBounds.Top)
                                    {
                                        collisionAngle = -1;
                                    }
                                    else
                                        collisionAngle = 0;
                                    isJumping = false;
                                    bounds = BoundingRectangle;
                                }
                            }
                        }
                    }
                }
            }
            // Saved for the landing test in the next frame's collision pass.
            previousBottom = bounds.Bottom;
        }

        public bool positionInSpan( int x1, int x2, int y1, int y2)
        {
            // Converts X to fractional tile units and tests it against x1..x2 inclusive.
            float x = Position.X / Tile.Width;

            if (x < x1 || x > x2 )
                return false;

            return true;
        }


        public virtual void Draw(float timestep, SpriteBatch spriteBatch)
        {
            if (IsAlive)
            {
                SpriteEffects effect;
                // The sprite is mirrored when moving left. Scale and Origin are passed through,
                // and rotation is always 0.
                if (direction < 0)
                    effect = SpriteEffects.FlipHorizontally;
                else
                    effect = SpriteEffects.None;

                sprite.Draw(timestep, spriteBatch, Position, effect, Scale, Origin, 0);
            }
        }
    }

}
