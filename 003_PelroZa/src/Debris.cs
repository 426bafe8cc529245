/*
 * Simulates one piece of debris as a reusable bouncing sprite. Reset revives it with a position, a
 * launch velocity and an animation, and Update then runs each frame while active is set. Update
 * sets the animation speed and emits a short smoke trail. It then calls ApplyPhysics, which adds
 * gravity and drag, moves the debris in whole pixels and calls HandleCollisions. HandleCollisions
 * scans the tiles under the bounding box to bounce off floors, push out of walls, teleport at
 * relay tiles, deactivate at a recycle station, and let the level's Cleaner shove the debris along
 * the ground. The bounce count, previousBottom and IsOnGround carry state from one frame to the
 * next.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PelroZa
{
    /// <summary>
    /// A piece of debris that bounces around the level
    /// </summary>
    class Debris
    {
        #region Constant
        private const float MaxMoveSpeed = 500.0f;
        private const float Gravity = 50.0f;
        private const float MaxFallSpeed = 600.0f;
        /// <summary>
        /// The constructor replaces this with 0.92, so ground drag keeps 92% of horizontal speed
        /// each frame: 500 becomes 460, then 423.2.
        /// </summary>
        float GroundDragFactor = 0.7f;
        /// <summary>
        /// Holds the upward launch speed. Every bounce sets Velocity.Y back to its negative, so the
        /// debris rebounds as high as it was first thrown.
        /// </summary>
        float startVelocity = 600;
        #endregion

        #region Fields

        Animation animation;
        AnimationPlayer animationPlayer;

        /// <summary>
        /// Counts down in Update and is refilled from smokeTimerStart whenever the debris moves
        /// sideways. The constructor seeds it with a random value in [0, 1).
        /// </summary>
        float smokeTimer;
        float smokeTimerStart = 0.5f;

        /// <summary>
        /// Seconds left in the hot phase, which Reset sets to 3; smoke may only be emitted while
        /// this is positive.
        /// </summary>
        float HotTimer;
        /// <summary>
        /// HotTimerSmokeTime is the interval between smoke chances (0.4 s) and HotTimerSmokeTimer
        /// the time gathered toward it. The timer starts at 0.3 s, so the first chance comes 0.1 s
        /// after Reset.
        /// </summary>
        float HotTimerSmokeTime;
        float HotTimerSmokeTimer;

        /// <summary>
        /// HandleCollisions recomputes these every pass. collidedWithWall means a side hit reversed
        /// the horizontal speed; collideWithCleaner means the Cleaner pushed the debris.
        /// </summary>
        public bool collidedWithWall;
        public bool collideWithCleaner;

        /// <summary>
        /// Only active debris updates and draws. Reset sets this flag and touching a recycle
        /// station clears it.
        /// </summary>
        public bool active;
        public bool collidedWithFloor;

        /// <summary>
        /// Bottom edge at the end of the previous collision pass. A floor hit counts as a landing
        /// only if this was at or above the tile's top.
        /// </summary>
        float previousBottom;
        public bool IsOnGround;
        /// <summary>
        /// Landings since launch. Up to MaxBounces of them bounce; the next one leaves the debris
        /// resting on the ground.
        /// </summary>
        public int bounces;
        int MaxBounces = 1;

        /// <summary>
        /// Angle in degrees from the tile's center to the debris's center at the last side hit.
        /// Screen Y grows downward, so a positive value means the debris center is lower than the
        /// tile center.
        /// </summary>
        public float collisionAngle;

        Vector2 prevDepth = Vector2.Zero;
        Vector2 depth = Vector2.Zero;

        /// <summary>
        /// Vector2 to render the shell offset from the sprite sheet.  This is necessary
        /// due to the fact that the offset moved during the export from zwoptex
        /// </summary>
        public Vector2 offset = new Vector2(0, 5);

        /// <summary>
        /// The level that the debris is inside of.
        /// </summary>
        public Level Level;

        /// <summary>
        /// The position of the shell in the game world.
        /// </summary>
        public Vector2 Position;

        public Vector2 prevVelocity = Vector2.Zero;

        /// <summary>
        /// The speed and direction of the shell.
        /// </summary>
        public Vector2 Velocity;

        //Bounding Box - variable to set the local bounds of the agent
        private Rectangle localBounds;
        /// <summary>
        /// Box in level space: the position rounded to whole pixels plus localBounds, which
        /// LoadContent sets. Example: at (100.6, 50.2) with localBounds (20, 40, 24, 24), the box
        /// is (101, 90, 24, 24).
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

        public int Width;
        public int Height;

        // Collision
        // 1. Accessors for the left-most side of the bounding rectangle
        public int leftTile;
        /// <summary>
        /// Together with leftTile, these give the inclusive tile range the box overlapped in the
        /// last collision pass; the Cleaner test reuses it.
        /// </summary>
        public int rightTile;
        public int topTile;
        public int bottomTile;
        public int TileY;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new piece of debris.
        /// </summary>
        public Debris(Level Level, Vector2 pos, float VelocityX, float VelocityY)
        {
            this.Level = Level;
            this.Position = pos;
            startVelocity = VelocityY;
            // Screen Y grows downward, so a positive VelocityY launches the debris upward. A
            // debris built here stays inactive until Reset.
            Velocity.Y = -startVelocity;
            Velocity.X = VelocityX;

            smokeTimer = Math.Abs((float)Engine.mRandom.NextDouble());

            active = false;
            GroundDragFactor = 0.92f;
        }

        public void LoadContent()
        {
            // Needs animation to be set already; Reset assigns it before calling this.
            animationPlayer.PlayAnimation(animation);

            // Calculate bounds within texture size.
            // The debris is 24 pixels by 24 pixels, centered horizontally at the
            // bottom of the animation frame.
            int width = 24;
            // Centers the 24-pixel box in the frame and puts it on the frame's bottom edge: a
            // 64x64 frame gives left 20 and top 40.
            int left = (animation.mFrameWidth - width) / 2;
            int height = 24;
            int top = animation.mFrameHeight - height;

            localBounds = new Rectangle(left, top, width, height);

            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// Resets the debris to reuse it
        /// </summary>
        public void Reset(Vector2 pos, Vector2 vel, Animation anim)
        {
            Position = pos;

            startVelocity = vel.Y;
            Velocity.Y = -startVelocity;
            Velocity.X = vel.X;

            // Clears the bounce count and restarts the hot phase, so a reused piece behaves like a
            // new one. LoadContent then restarts the animation and recomputes the bounds for the
            // new frame size.
            active = true;
            HotTimer = 3;
            HotTimerSmokeTime = 0.4f;
            HotTimerSmokeTimer = 0.3f;
            bounces = 0;
            animation = anim;
            LoadContent();
        }
        #endregion

        #region Update and Draw
        /// <summary>
        /// Debris update method
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (active)
            {
                // The row is measured from the bounding box center, in level space.
                TileY = this.BoundingRectangle.Center.Y / Tile.Height;



                // Slower movement plays the animation slower. Frame time is (500 − |Velocity.X|) ×
                // 0.0001, clamped to 0.02–0.04 s: a speed of 0 gives 0.05, clamped to 0.04; 250
                // gives 0.025; 400 gives 0.01, clamped to 0.02.
                animation.FrameTime = MathHelper.Clamp(((MaxMoveSpeed - Math.Abs(Velocity.X)) * 0.0001f), 0.02f, 0.04f);
                //Update the hot smoke emitter, that creates some smoke continously as a meteorite
                if (HotTimer > 0)
                {
                    HotTimer -= Engine.mDt;
                    HotTimerSmokeTimer += Engine.mDt;
                    // Every 0.4 s of the hot phase there is a 1-in-4 chance (Next(4) returns 0 to
                    // 3) to start a smoke emitter at the debris position.
                    if (HotTimerSmokeTimer >= HotTimerSmokeTime)
                    {
                        HotTimerSmokeTimer = 0;
                        if (Engine.mRandom.Next(4) == 1)
                        {
                            Level.ShellSmokeEmitter.AddEmitter(Position);
                        }
                    }
                }

                //Apply the physics - this controls the movement on the meteorites
                ApplyPhysics(gameTime);

                smokeTimer -= Engine.mDt;
                // Falling again after coming to rest, for example off a ledge, resets the bounce
                // count, so the next landing bounces again.
                if (Velocity.Y > 0 && bounces > MaxBounces)
                {
                    bounces = 0;
                }
                if (Math.Abs(Velocity.X) > 0 && smokeTimer <= 0)
                {
                    smokeTimer = smokeTimerStart;
                }
                // The animation runs only while the debris moves sideways faster than 100 or is
                // falling; otherwise it freezes on its current frame.
                if (Math.Abs(Velocity.X) > 100 || Velocity.Y > 0)
                {
                    animationPlayer.Resume();
                }
                else
                {

                    animationPlayer.Pause();

                }
            }
        }

        #region Collision
        /// <summary>
        /// Checks if there has been collisions with the structures in the level.
        /// </summary>
        private void HandleCollisions()
        {
            // Get the debris's bounding rectangle and find neighboring tiles.

            Rectangle myBounds = BoundingRectangle;

            // Inclusive tile range under the box. With 40-pixel tiles, Left 30 and Right 54 give
            // tiles 0 to 1. Right 80 gives ceil(2) − 1 = 1, so an edge lying exactly on a tile
            // boundary does not pull in the next tile.
            leftTile = (int)Math.Floor((float)myBounds.Left / Tile.Width);
            rightTile = (int)Math.Ceiling(((float)myBounds.Right / Tile.Width)) - 1;
            topTile = (int)Math.Floor((float)myBounds.Top / Tile.Height);
            bottomTile = (int)Math.Ceiling(((float)myBounds.Bottom / Tile.Height)) - 1;

            // Reset flag to search for ground collision.
            IsOnGround = false;
            // These flags describe this pass only, so they are cleared before the scan.
            collidedWithWall = false;
            collideWithCleaner = false;
            // For each potentially colliding tile,
            for (int y = topTile; y <= bottomTile; ++y)
            {
                for (int x = leftTile; x <= rightTile; ++x)
                {
                    // If this tile is collidable,
                    TileCollision collision = Level.GetCollision(x, y);
                    // A relay tile catches the debris: it is moved to the level's drop position
                    // for that tile and stopped. The break leaves only the x loop, so the
                    // remaining rows are still scanned with the recomputed bounds.
                    if (collision == TileCollision.Relay)
                    {
                        Rectangle tileBounds = Level.GetBounds(x, y);
                        Vector2 depth = RectangleExtensions.GetIntersectionDepth(myBounds, tileBounds);
                        if (depth != Vector2.Zero)
                        {
                            Position = Level.GetDropPosition(x, y);
                            myBounds = BoundingRectangle;
                            Velocity = Vector2.Zero;
                            bounces = 0;
                            break;
                        }

                    }

                    // A recycle station reports the hit to the level and deactivates the debris.
                    // The rest of the scan still runs in this frame.
                    if (collision == TileCollision.RecycleStation)
                    {
                        Rectangle tileBounds = Level.GetBounds(x, y);
                        Vector2 depth = RectangleExtensions.GetIntersectionDepth(myBounds, tileBounds);
                        if (depth != Vector2.Zero)
                        {
                            Level.OnRecycle(x, y);
                            active = false;
                            break;

                        }

                    }

                    // Walls block from every side, while drop relays block only vertically. Each
                    // overlap is resolved along its shallower axis.
                    if (collision == TileCollision.Wall || collision == TileCollision.DropRelay)
                    {
                        // Determine collision depth (with direction) and magnitude.
                        Rectangle tileBounds = Level.GetBounds(x, y);
                        Vector2 depth = RectangleExtensions.GetIntersectionDepth(myBounds, tileBounds);
                        if (depth != Vector2.Zero)
                        {
                            float absDepthX = Math.Abs(depth.X);
                            float absDepthY = Math.Abs(depth.Y);

                            // Resolve the collision along the shallow axis.
                            if (absDepthY < absDepthX)
                            {
                                // Only a landing from above counts. With MaxBounces at 1, the
                                // first downward landing makes bounces 1 and relaunches the debris
                                // with −startVelocity. The second makes it 2, sets IsOnGround and
                                // leaves the debris resting. The sound plays for 9 of the 30
                                // random values, about 30% of bounces.
                                if (previousBottom <= tileBounds.Top)
                                {
                                    if (bounces <= MaxBounces && Velocity.Y > 0)
                                        bounces++;

                                    if (bounces > MaxBounces)
                                        IsOnGround = true;

                                    if (bounces <= MaxBounces)
                                    {
                                        Velocity.Y = -startVelocity;
                                        if (Engine.mRandom.Next(0, 30) < 9)
                                        { Engine.Sound.PlaySound("shell"); }
                                    }
                                }

                                if (collision == TileCollision.Wall || collision == TileCollision.DropRelay || IsOnGround)
                                {
                                    // Pushes the debris out vertically by the overlap depth. The
                                    // box is refreshed so later tiles in the scan test the
                                    // corrected position.
                                    Position = new Vector2(Position.X, Position.Y + depth.Y);
                                    myBounds = BoundingRectangle;
                                }

                            }
                            else if (collision == TileCollision.Wall) // Ignore platforms.
                            {
                                // Side hit: the debris is pushed out horizontally. If its center
                                // is 20 px right of and 5 px below the tile center, atan2(5, 20) ≈
                                // 14°, so it rebounds at half speed (400 becomes −200). A center
                                // above the tile's center gives a negative angle and only the
                                // push-out.
                                Position = new Vector2(Position.X + depth.X, Position.Y);

                                collisionAngle = (float)(Math.Atan2(myBounds.Center.Y - tileBounds.Center.Y, myBounds.Center.X - tileBounds.Center.X) * 180 / Math.PI);

                                if (collisionAngle > 0)
                                {
                                    if (Engine.mRandom.Next(0, 30) < 9)
                                    { Engine.Sound.PlaySound("shell"); }
                                    Velocity.X = -Velocity.X * 0.5f;
                                    collidedWithWall = true;
                                }
                                myBounds = BoundingRectangle;
                            }
                        }
                    }
                }
            }


            // The Cleaner can push only resting debris whose tile range it occupies. The Cleaner's
            // direction picks which sign of depth.X counts: moving right needs a positive depth.X,
            // moving left a negative one.
            if (Level.Cleaner.positionInSpan(leftTile, rightTile, topTile, bottomTile) && IsOnGround)
            {
                depth = RectangleExtensions.GetIntersectionDepth(myBounds, Level.Cleaner.BoundingRectangle);
                if (Level.Cleaner.direction > 0)
                {
                    if (depth.Y != 0 && depth.X > 0)
                    {
                        // Checks the tile just ahead of the debris on its bottom row. If that tile
                        // is open, the debris moves by depth.X and gets the Cleaner's speed plus
                        // 150–249 in the Cleaner's direction (Next's upper bound is exclusive).
                        // The Cleaner is flagged as sweeping only when it is moving.
                        int bottomRow = (int)Math.Ceiling(((float)myBounds.Bottom / Tile.Height)) - 1;
                        TileCollision newTile = Level.GetCollision(rightTile + (int)Level.Cleaner.direction, bottomRow);
                        if (newTile != TileCollision.Wall)
                        {
                            Position = new Vector2(Position.X + depth.X, Position.Y);
                            Velocity.X = Level.Cleaner.Velocity.X + Engine.mRandom.Next(150, 250) * Level.Cleaner.direction;
                            collideWithCleaner = true;
                            if (Level.Cleaner.Velocity.X != 0)
                                Level.Cleaner.Sweep = true;
                        }
                        else
                        {
                            // Against a wall the debris is set back by its own width and stopped,
                            // instead of being pushed into the wall.
                            Position.X -= Width;
                            Velocity.X = 0;
                        }
                    }
                    else
                    {
                        collideWithCleaner = false;
                    }

                }
                else if (Level.Cleaner.direction < 0)
                {
                    if (depth.Y != 0 && depth.X < 0)
                    {
                        // Mirrors the rightward case: it checks the tile left of leftTile, and the
                        // added speed is 150–199.
                        int bottomRow = (int)Math.Ceiling(((float)myBounds.Bottom / Tile.Height)) - 1;
                        TileCollision newTile = Level.GetCollision(leftTile - 1, bottomRow);
                        if (newTile != TileCollision.Wall)
                        {
                            Position = new Vector2(Position.X + depth.X, Position.Y);
                            Velocity.X = Level.Cleaner.Velocity.X + Engine.mRandom.Next(150, 200) * Level.Cleaner.direction;
                            collideWithCleaner = true;
                            if (Level.Cleaner.Velocity.X != 0)
                                Level.Cleaner.Sweep = true;
                        }
                        else
                        {
                            // Here the debris is moved right by the Cleaner's width and stopped.
                            Position.X += Level.Cleaner.Width;
                            Velocity.X = 0;
                        }
                    }
                    else
                    { collideWithCleaner = false; }

                }
            }

            prevDepth = depth;
            // Saved for the landing test in the next pass.
            previousBottom = myBounds.Bottom;
        }
        #endregion

        /// <summary>
        /// Updates the position of the shell and calculates its velocity.
        /// </summary>
        /// <param name="gameTime"></param>
        private void ApplyPhysics(GameTime gameTime)
        {
            // Movement uses the fixed Engine.Timestep, while gravity is added once per call
            // without scaling, so both act per frame.
            float elapsed = Engine.Timestep;

            Vector2 previousPosition = Position;
            // Snapshot before this frame's changes. Vertical speed is then kept between −1200
            // (upward) and MaxFallSpeed (downward).
            prevVelocity = Velocity;
            // Base velocity is a combination of horizontal movement control and
            // acceleration downward due to gravity.
            Velocity.Y = MathHelper.Clamp(Velocity.Y + Engine.Gravity, -1200, MaxFallSpeed);

            // IsOnGround still holds the previous frame's result here. Ground friction keeps 92%
            // of horizontal speed per frame and air drag keeps 99%, both applied before the ±500
            // clamp.
            if (IsOnGround)
            {
                Velocity.X *= GroundDragFactor;
            }
            else
            {
                Velocity.X *= 0.99f;
            }

            Velocity.X = MathHelper.Clamp(Velocity.X, -MaxMoveSpeed, MaxMoveSpeed);

            // Apply velocity.
            Position += Velocity * elapsed;
            // Keeps positions on whole pixels, matching the rounded BoundingRectangle.
            Position = new Vector2((float)Math.Round(Position.X), (float)Math.Round(Position.Y));

            HandleCollisions();

            // If the collision stopped us from moving, reset the velocity to zero.
            if (Position.X == previousPosition.X)
                Velocity = new Vector2(0, Velocity.Y);

            // The same rule applies vertically: if a floor pushed the debris back to its starting
            // height, Velocity.Y is cleared, so resting debris does not build up gravity speed.
            if (Position.Y == previousPosition.Y)
                Velocity = new Vector2(Velocity.X, 0);
            
            
            
        }

        /// <summary>
        /// Draws the animated debris.
        /// </summary>
        public void Draw(float timestep, SpriteBatch spriteBatch)
        {
            // Draw that sprite.
            if (active)
            {
                // The sprite is drawn at the position plus Level.Offset and the fixed offset
                // field.
                animationPlayer.PlayAnimation(animation);
                animationPlayer.Draw(timestep, spriteBatch, Position + Level.Offset + offset, SpriteEffects.None);
            }
        }

        #endregion
    }
}
