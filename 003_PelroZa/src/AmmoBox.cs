/*
 * Simulates a dropped ammo pickup that falls, lands on level tiles, can be shoved along by the
 * level's cleaner and is collected when it touches the player. Update runs ApplyPhysics only while
 * active is set. ApplyPhysics moves the box by its velocity, rounds it to whole pixels and then
 * calls HandleCollisions to push it out of tiles. HandleCollisions counts landings, sets
 * IsOnGround once enough have happened, and stores previousBottom for the next call's landing
 * test, so these steps must run in that order each frame. The constructor leaves active false, so
 * the box neither moves nor draws until ResetAmmoBox sets it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroZa
{
    class AmmoBox
    {
        /// <summary>
        /// Velocity.X is clamped to ±500 in ApplyPhysics, after drag has been applied.
        /// </summary>
        private const float MaxMoveSpeed = 500.0f;
        private const float Gravity = 50.0f;
        /// <summary>
        /// Caps downward speed at 600; upward speed is capped separately at 1200 in ApplyPhysics.
        /// </summary>
        private const float MaxFallSpeed = 600.0f;
        /// <summary>
        /// Horizontal velocity is multiplied by this each step while the box is on the ground; the
        /// constructor sets it to 0.92, replacing this initializer.
        /// </summary>
        private float GroundDragFactor = 0.7f;
        private float startVelocity = 600f;
        private Animation animation;
        private AnimationPlayer animationPlayer;
        private System.Random random;
        /// <summary>
        /// With 2, the third downward landing is the one that sets IsOnGround.
        /// </summary>
        private int MaxBounces = 2;
        /// <summary>
        /// These two flags are cleared at the start of every HandleCollisions call, so they
        /// describe only the latest step.
        /// </summary>
        public bool collidedWithWall;
        public bool collideWithCleaner;
        public bool active;
        /// <summary>
        /// Counts downward landings on tile tops; it is set back to 0 when a relay tile moves the
        /// box.
        /// </summary>
        private int bounces;
        /// <summary>
        /// TileX comes from the left edge and TileY from the vertical centre of the box, both
        /// recomputed after each physics step.
        /// </summary>
        public int TileX;
        public int TileY;
        public int Width;
        public int Height;
        public int AmmoCount;

        public Level Level;
        public Vector2 Position;
        public Vector2 Velocity;

        private Rectangle localBounds;

        /// <summary>
        /// depth holds the last overlap with the cleaner and keeps its value between calls; it is
        /// copied into prevDepth at the end of HandleCollisions.
        /// </summary>
        private Vector2 prevDepth = Vector2.Zero;
        private Vector2 depth = Vector2.Zero;
        /// <summary>
        /// Bottom edge at the end of the previous collision pass; a tile contact counts as a
        /// landing only if this was at or above the tile's top.
        /// </summary>
        private float previousBottom;

        public bool IsOnGround;
        /// <summary>
        /// Tile span covered by the box, recomputed by HandleCollisions and also passed to the
        /// cleaner's and player's positionInSpan checks.
        /// </summary>
        public int leftTile;
        public int rightTile;
        public int topTile;
        public int bottomTile;


        /// <summary>
        /// Position is rounded before the offset is added; with the (0,0) offset from LoadContent
        /// the rectangle starts at the rounded position and is one animation frame in size.
        /// </summary>
        public Rectangle BoundingRectangle
        {
            get
            {
                int left = (int)Math.Round(Position.X) + localBounds.X;
                int top = (int)Math.Round(Position.Y) + localBounds.Y;
                return new Rectangle(left, top, localBounds.Width, localBounds.Height);
            }
        }
        
        /// <summary>
        /// VelocityY is negated, so a positive value launches the box upward: 400 gives Velocity.Y
        /// = -400, because screen Y grows downward.
        /// </summary>
        public AmmoBox(Level Level, Vector2 pos, float VelocityX, float VelocityY, int ammo)
        {
            AmmoCount = ammo;
            this.Level = Level;
            LoadContent();
            Position = pos;
            startVelocity = VelocityY;
            Velocity.Y = -startVelocity;
            Velocity.X = VelocityX;
            random = new System.Random();
            GroundDragFactor = 0.92f;
        }

        /// <summary>
        /// With ratio 1 the collision box matches the animation frame exactly; Width is also used
        /// when the cleaner pushes the box back past itself.
        /// </summary>
        public void LoadContent()
        {
            animation = new Animation("Sprites/Trash/ammobox", 30);
            animation.FrameTime = 0.07f;
            animation.mLoop = true;
            animationPlayer.PlayAnimation(animation);
            float ratio = 1.0f;
            int width = (int)(animation.mFrameWidth * ratio);
            int height = (int)(animation.mFrameHeight * ratio);
            Width = width;
            Height = height;
            localBounds = new Rectangle(0, 0, width, height);
        }

        /// <summary>
        /// Uses the same sign rule as the constructor and sets active, which lets Update and Draw
        /// run.
        /// </summary>
        public void ResetAmmoBox(Vector2 pos, Vector2 vel)
        {
            Position = pos;
            startVelocity = vel.Y;
            Velocity.Y = -startVelocity;
            Velocity.X = vel.X;
            active = true;
        }

        public void Update(GameTime gameTime)
        {
            if (active)
            {
                ApplyPhysics(gameTime);
            }
        }

        /// <summary>
        /// Scans every tile under the box, teleports it on relay tiles, pushes it out of solid
        /// tiles along the shallower overlap axis, then handles being pushed by the cleaner and
        /// finally checks for pickup by the player.
        /// </summary>
        private void HandleCollisions()
        {
            Rectangle bounds = BoundingRectangle;
            // Right and Bottom are exclusive edges, so Ceiling minus 1 gives the last tile
            // touched: if Tile.Width were 40, a box spanning x 50 to 90 covers tiles 1 to 2, while
            // one ending exactly at 80 covers only tile 1.
            leftTile = (int)Math.Floor((float)bounds.Left / Tile.Width);
            rightTile = (int)Math.Ceiling((float)bounds.Right / Tile.Width) - 1;
            topTile = (int)Math.Floor((float)bounds.Top / Tile.Height);
            bottomTile = (int)Math.Ceiling((float)bounds.Bottom / Tile.Height) - 1;

            IsOnGround = false;
            collidedWithWall = false;
            collideWithCleaner = false;
            // For each potentially colliding tile,
            for (int y = topTile; y <= bottomTile; ++y)
            {
                for (int x = leftTile; x <= rightTile; ++x)
                {
                    // If this tile is collidable,
                    TileCollision collision = Level.GetCollision(x, y);

                    // A relay tile moves the box to the level's drop position for that tile and
                    // stops it; the bounds are refreshed so later tiles are tested at the new
                    // place.
                    if (collision == TileCollision.Relay)
                    {
                        Rectangle tileBounds = Level.GetBounds(x, y);
                        Vector2 depth = bounds.GetIntersectionDepth(tileBounds);
                        if (depth != Vector2.Zero)
                        {
                            Position = Level.GetDropPosition(x, y);
                            bounds = BoundingRectangle;

                            Velocity = Vector2.Zero;
                            bounces = 0;
                            // This leaves only the inner loop; the remaining rows are still tested
                            // against the new bounds, using the tile span computed before the
                            // move.
                            break;
                        }
                    }

                    else if (collision == TileCollision.Wall || collision == TileCollision.DropRelay || collision == TileCollision.RecycleStation)
                    {
                        // Determine collision depth (with direction) and magnitude.
                        Rectangle tileBounds = Level.GetBounds(x, y);
                        Vector2 depth = bounds.GetIntersectionDepth(tileBounds);

                        if (depth != Vector2.Zero)
                        {
                            float absDepthX = Math.Abs(depth.X);
                            float absDepthY = Math.Abs(depth.Y);

                            // Resolve the collision along the shallow axis.
                            if (absDepthY < absDepthX)
                            {
                                
                                // Landing trace with MaxBounces 2: the first three downward
                                // contacts raise bounces to 1, 2, 3, and the third sets
                                // IsOnGround; after that bounces stays at 3 and every top contact
                                // sets IsOnGround.
                                if (previousBottom <= tileBounds.Top)
                                {
                                    if (bounces <= MaxBounces && Velocity.Y > 0.0f)
                                    {
                                        bounces++;
                                    }
                                    if (bounces > MaxBounces)
                                    {
                                        IsOnGround = true;
                                    }
                                }
                                // Wall and DropRelay tiles always stop the box vertically, but a
                                // RecycleStation tile does so only once the box is on the ground.
                                if (collision == TileCollision.Wall || collision == TileCollision.DropRelay || IsOnGround)
                                {
                                    Position = new Vector2(Position.X, Position.Y + depth.Y);
                                    bounds = BoundingRectangle;
                                }
                                
                                // If we crossed the top of a tile, we are on the ground.
                            }
                            else if (collision == TileCollision.Wall || collision == TileCollision.RecycleStation)
                            {
                                // Only Wall and RecycleStation tiles push the box sideways; a
                                // DropRelay overlap that is deeper vertically is left unresolved.
                                Position = new Vector2(Position.X + depth.X, Position.Y);
                                Velocity.X = 0;
                                collidedWithWall = true;
                                bounds = BoundingRectangle;
                            }
                            // Ignore collisions on the bottom side of the tile.
                        }
                    }
                }
            }

            // The cleaner can only push a box that is resting on the ground and lies within the
            // cleaner's tile span.
            if (Level.Cleaner.positionInSpan(leftTile, rightTile, topTile, bottomTile) && IsOnGround)
            {
                depth = bounds.GetIntersectionDepth(Level.Cleaner.BoundingRectangle);
                if (Level.Cleaner.direction > 0f)
                {
                    if (depth.Y != 0f && depth.X > 0)
                    {

                        // Recomputed from bounds rather than reusing bottomTile, because vertical
                        // resolution above may have moved the box.
                        int bottomRow = (int)Math.Ceiling((float)bounds.Bottom / Tile.Height) - 1;
                        // Looks at the tile just beyond the box's right edge in the cleaner's
                        // direction to see whether the box would be pushed into something solid.
                        TileCollision res = Level.GetCollision(rightTile + (int)Level.Cleaner.direction, bottomRow);
                        if (res == TileCollision.Wall || res == TileCollision.RecycleStation)
                        {
                            // When blocked, the box is moved back past the cleaner by the
                            // cleaner's width plus its own, and stops.
                            Position.X -= Level.Cleaner.Width + Width;
                            Velocity.X = 0f;
                        }
                        else
                        {
                            Position = new Vector2(Position.X + depth.X, Position.Y);
                            // Example: cleaner moving at 150 with direction 1 and a random 120
                            // gives Velocity.X 270; the next ApplyPhysics multiplies this by the
                            // ground drag and clamps it to ±500.
                            Velocity.X = Level.Cleaner.Velocity.X + Engine.mRandom.Next(100, 200) * Level.Cleaner.direction;
                            collideWithCleaner = true;
                            if (Level.Cleaner.Velocity.X != 0)
                            {
                                // Sweep is set only while the cleaner is actually moving.
                                Level.Cleaner.Sweep = true;
                            }
                        }
                    }
                     else
                    {
                        collideWithCleaner = false;
                    }
                }
                else if (Level.Cleaner.direction < 0f)
                {
                    if (depth.Y != 0f && depth.X < 0)
                    {
                        int bottomRow = (int)Math.Ceiling((float)bounds.Bottom / Tile.Height) - 1;
                        // Mirror of the rightward case: the tile left of leftTile decides whether
                        // the box is moved back to the right of the cleaner.
                        if (Level.GetCollision(this.leftTile - 1, bottomRow) == TileCollision.Wall || Level.GetCollision(this.leftTile - 1, bottomRow) == TileCollision.RecycleStation)
                        {
                            Position.X += Level.Cleaner.Width + Width;
                            Velocity.X = 0f;
                        }
                        else
                        {
                            Position = new Vector2(Position.X + depth.X, Position.Y);
                            Velocity.X = Level.Cleaner.Velocity.X + Engine.mRandom.Next(100, 200) * Level.Cleaner.direction;
                            collideWithCleaner = true;
                            if (Level.Cleaner.Velocity.X != 0)
                            {
                                Level.Cleaner.Sweep = true;
                            }
                        }
                    }
                    else
                    {
                        collideWithCleaner = false;
                    }
                }
            }

            prevDepth = depth;
            // Saved for the next call's landing test at the top-contact check.
            previousBottom = bounds.Bottom;
            // The box is collected only if it overlaps the player and the player's shotsFired
            // count is not zero.
            if (this.Level.Player.positionInSpan(this.leftTile, this.rightTile, this.topTile, this.bottomTile) && bounds.Intersects(this.Level.Player.BoundingRectangle) && this.Level.Player.shotsFired != 0)
            {
                Level.OnAmmoCollected(this);
            }
        }

        /// <summary>
        /// Updates the ammo box's velocity and position.
        /// </summary>
        private void ApplyPhysics(GameTime gameTime)
        {
            // Position advances by Velocity times Engine.Timestep, while gravity is added once per
            // call without that scaling.
            float elapsed = Engine.Timestep;

            Vector2 previousPosition = Position;

            // Base velocity is a combination of horizontal movement control and
            // acceleration downward due to gravity.
            Velocity.Y = MathHelper.Clamp(Velocity.Y + Engine.Gravity, -1200, MaxFallSpeed);

            // IsOnGround here comes from the previous collision pass. Example on the ground: 300
            // becomes 276, then 253.92.
            if (IsOnGround)
            {
                Velocity.X *= GroundDragFactor;
            }
            else
            {
                Velocity.X *= 0.99f;
            }

            Velocity.X = MathHelper.Clamp(Velocity.X, -MaxMoveSpeed, MaxMoveSpeed);

            // Update the position based on velocity.
            Position += Velocity * elapsed;
            // Rounding keeps the box on whole pixels, so a step of under half a pixel leaves it in
            // place; if the timestep were 1/60, a Velocity.X of 20 moves 0.33 px, rounds back, and
            // the check below zeroes it.
            Position = new Vector2((float)Math.Round(Position.X), (float)Math.Round(Position.Y));

            // If the box is now colliding with the level, separate them.
            HandleCollisions();
            // Integer division by the tile size; TileY uses the centre of the bounds rather than
            // Position.
            TileX = (int)Position.X / Tile.Width;
            TileY = BoundingRectangle.Center.Y / Tile.Height;

            // If the collision stopped us from moving, reset the velocity to zero.
            if (Position.X == previousPosition.X)
            {
                // Zeroed whenever there is no net horizontal movement, whether a tile blocked it
                // or the step rounded away.
                Velocity.X = 0;
            }

            if (Position.Y == previousPosition.Y)
            {
                // A resting box is pushed back up each step, so this zeroing keeps gravity from
                // building up speed while it rests.
                Velocity.Y = 0;
            }
        }

        /// <summary>
        /// Draws the animated ammo box.
        /// </summary>
        public void Draw(float timestep, SpriteBatch spriteBatch)
        {
            // The box is drawn with the level's scroll offset and only while active.
            if (active)
            {
                animationPlayer.PlayAnimation(animation);
                animationPlayer.Draw(timestep, spriteBatch, Position + Level.Offset, SpriteEffects.None);
            }
        }
    }
}
