/*
 * Simulates one spark thrown from a point. It starts with an upward velocity, falls under
 * Engine.Gravity, bounces on tiles of its Level and settles after a set number of landings. Update
 * samples a trailing position every 0.04 seconds and then runs ApplyPhysics, which moves the
 * spark, snaps it to whole pixels and calls HandleCollisions to push it out of walls and count
 * bounces. Draw renders the spark as a coloured line from that trailing point to the current one.
 * Once both velocity components reach zero, done is set so that an owner can drop it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace PelroZa
{
    class Sparkle
    {
        // Constants for controling horizontal movement
        private const float MaxMoveSpeed = 300.0f;
        private const float GroundDragFactor = 0.70f;
        // Constants for controlling vertical movement
        private const float Gravity = 50.0f;
        private const float MaxFallSpeed = 400.0f;

        private float timeSpan = 0;

        private bool collidedWithWall = false;

        public bool done = false;

        int bounces = 0;

        private Color Color;

        /// <summary>
        /// Launch speed set by the constructor; each bounce relaunches upward at half of this
        /// value, not half of the current speed.
        /// </summary>
        private float startVelocityY = 700.0f;
        /// <summary>
        /// Number of landings before the spark counts as on the ground; the fourth landing ends the
        /// bouncing.
        /// </summary>
        private int MaxBounces = 4;
        private Vector2 basePosition;
        private Level level;
        private Vector2 oldPosition;

        public Level Level
        {
            get { return level; }
        }

        public Vector2 Position
        {
            get { return basePosition; }
            set { basePosition = value; }
        }


        private Vector2 velocity;


        public Vector2 Velocity
        {
            get { return velocity; }
            set { velocity = value; }
        }

        /// <summary>
        /// Collision box in world pixels: the rounded Position plus localBounds, so Position (100,
        /// 50) gives a 16 × 16 box from (92, 34) to (108, 50).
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

        public bool IsOnGround
        {
            get { return isOnGround; }
        }

        public Sparkle(Level level, Vector2 position, float velocityX, float velocityY)
        {
            this.level = level;
            basePosition = position;
            startVelocityY = velocityY;

            LoadContent();

            // Next(10) gives 0 to 9: 0 makes the spark red (1 in 10), 1 to 3 white (3 in 10), and
            // any other value yellow (6 in 10).
            int random = Engine.mRandom.Next(10);
            switch (random)
            {
                case 0:
                    Color = Color.Red;
                    break;
                case 1:
                    Color = Color.White;
                    break;
                case 2:
                    Color = Color.White;
                    break;
                case 3:
                    Color = Color.White;
                    break;
                default:
                    Color = Color.Yellow;
                    break;
            }

            // Negative Y is upward, since ApplyPhysics adds gravity to velocity.Y and caps falling
            // at the positive MaxFallSpeed.
            velocity.Y = -startVelocityY;
            velocity.X = velocityX;
        }

        private Rectangle localBounds;
        /// <summary>
        /// Sets up the local collision bounds of the sparkle.
        /// </summary>
        public void LoadContent()
        {
            // Set the sparkle's size
            int width = 16;
            // The box is centred on X and ends at Y, so Position marks the spark's bottom centre.
            int left = -width/2;
            int height = 16;
            int top = -16;
            localBounds = new Rectangle(left, top, width, height);
        }
        float previousBottom;
        bool isOnGround;
        public void Update(GameTime gameTime)
        {
            // Counts down by Engine.mDt and stores the position every 0.04 s; Draw uses that older
            // point as the far end of the trail, so the streak grows with speed.
            timeSpan -= Engine.mDt;
            if (timeSpan <= 0)
            {
                timeSpan = 0.04f;
                oldPosition = Position;
            }
            ApplyPhysics(gameTime);
        }
        private void HandleCollisions()
        {
            // Get the sparkle's bounding rectangle and find neighboring tiles.
            Rectangle bounds = BoundingRectangle;
            // Ceiling minus one leaves out a tile the box only touches: for a tile width of 32,
            // Left 40 and Right 64 give columns 1 to 1, not 1 to 2.
            int leftTile = (int)Math.Floor((float)bounds.Left / Tile.Width);
            int rightTile = (int)Math.Ceiling(((float)bounds.Right / Tile.Width)) - 1;
            int topTile = (int)Math.Floor((float)bounds.Top / Tile.Height);
            int bottomTile = (int)Math.Ceiling(((float)bounds.Bottom / Tile.Height)) - 1;

            // Reset flag to search for ground collision.
            isOnGround = false;

            // Cleared on each pass, so ApplyPhysics keeps horizontal velocity only after a wall
            // hit in this frame.
            collidedWithWall = false;

            // For each potentially colliding tile,
            for (int y = topTile; y <= bottomTile; ++y)
            {
                for (int x = leftTile; x <= rightTile; ++x)
                {
                    // If this tile is collidable,
                    TileCollision collision = Level.GetCollision(x, y);

                    switch (collision)
                    {
                        // Passable and jump tiles never stop a spark; every other kind, platforms
                        // included, goes on to the depth test.
                        case TileCollision.Passable:
                            break;
                        case TileCollision.JumpTileLeft:
                        case TileCollision.JumpTileRight:
                            break;
                        default:
                            // Determine collision depth (with direction) and magnitude.
                            Rectangle tileBounds = Level.GetBounds(x, y);
                            Vector2 depth = bounds.GetIntersectionDepth(tileBounds);
                            if (depth != Vector2.Zero)
                            {
                                float absDepthX = Math.Abs(depth.X);
                                float absDepthY = Math.Abs(depth.Y);

                                if (absDepthY < absDepthX)
                                {
                                    // Only a landing from above counts as a bounce, judged by the
                                    // bottom edge saved at the end of the previous pass.
                                    if (previousBottom <= tileBounds.Top)
                                    {
                                        bounces++;
                                        if (bounces >= MaxBounces)
                                        {
                                            isOnGround = true;
                                        }
                                        else
                                        {
                                            // Relaunches upward at half the start speed, for
                                            // example 350 for a spark launched at 700, on each of
                                            // the first three landings.
                                            velocity.Y = -startVelocityY * 0.5f;
                                        }
                                    }
                                    // The spark is pushed out vertically only for walls or once
                                    // grounded, so on a platform before its last bounce it turns
                                    // upward without being moved out.
                                    if (collision == TileCollision.Wall || IsOnGround)
                                    {
                                        // Resolve the collision along the Y axis.
                                        Position = new Vector2(Position.X, Position.Y + depth.Y);
                                        bounds = BoundingRectangle;
                                    }
                                }
                                else if (collision == TileCollision.Wall)
                                {
                                    // Move sparkle out of the horizontal collision.
                                    Position = new Vector2(Position.X + depth.X, Position.Y);
                                    // Marks the wall hit so ApplyPhysics does not zero the
                                    // reversed, halved X velocity.
                                    collidedWithWall = true;
                                    velocity.X = -velocity.X * 0.5f;
                                    // Update the sparkle's bounding rectangle now that we
                                    // have changed the sparkle's position.
                                    bounds = BoundingRectangle;
                                }
                            }
                            break;
                    }
                }
            }

            // Save the previous bottom of the bounding rectangle.
            previousBottom = bounds.Bottom;
        }

        private IEnumerator<YieldAction> ChangeColor()
        {
            while (Color.B > 32 && Color.G > 64)
            {
                Color.B -= (byte) (2 + Engine.mRandom.Next(3));
                Color.G -= (byte) (1 + Engine.mRandom.Next(2));
                yield return null;
            }
        }

        private void ApplyPhysics(GameTime gameTime)
        {
            // Elapsed time scales only the position step; gravity below is added once per call,
            // with upward speed capped at 800 and fall speed at MaxFallSpeed.
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            Vector2 previousPosition = Position;

            // Base velocity is a combination of horizontal movement and
            // acceleration downward due to gravity.
            velocity.Y = MathHelper.Clamp(velocity.Y + Engine.Gravity, -800.0f, MaxFallSpeed);

            // Drag applies only once grounded: each frame keeps 70% of the X speed, so 100 becomes
            // 70, then 49.
            if (IsOnGround)
                velocity.X *= GroundDragFactor;

            velocity.X = MathHelper.Clamp(velocity.X, -MaxMoveSpeed, MaxMoveSpeed);

            Position += velocity * elapsed;

            // Snapping to whole pixels lets slow movement round to no change, which the checks
            // below turn into zero velocity: at 1/60 s per frame a speed of 20 moves 0.33 px and
            // rounds back.
            Position = new Vector2((float)Math.Round(Position.X), (float)Math.Round(Position.Y));

            {
                HandleCollisions();
            }

            // If the collision stopped us from moving, reset the velocity to zero.
            if (Position.X == previousPosition.X && !collidedWithWall)
                velocity.X = 0;

            // Same deal for the vertical axis
            if (Position.Y == previousPosition.Y)
                velocity.Y = 0;

            if (Velocity == Vector2.Zero)
            {
                done = true;
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // oldPosition stays zero until Update first samples it, so nothing is drawn before
            // then; a spark exactly at Y 0 is also skipped.
            if (oldPosition.Y != 0 && Position.Y != 0)
                Primitives.DrawLine(Engine.mSpriteBatch, Position + Level.Offset, oldPosition + Level.Offset, Color);
        }
    }
}
