/*
 * A dirt patch that the cleaner must scrub away. It is placed with random jitter, rotation and
 * tint, and while Active its Update counts how long the cleaner stands still on it. Time builds up
 * only while the cleaner is in the patch's tile columns, overlaps it, is motionless, grounded,
 * alive and playable. Once that time reaches timeNeeded, the Level is told through OnDirtScrubbed.
 * The constructor leaves the patch inactive, so it takes part in Update and Draw only after Reset
 * places it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace PelroZa
{
    class Dirtpatch
    {
        public bool Active = false;
        Texture2D sprite;
        public float timeScrubbed = 0;
        float timeNeeded = 2.0f;
        float lastTime = 300f;
        Level Level;
        public Vector2 Position;
        public static bool scrubbing = false;
        

        Rectangle localBounds;
        /// <summary>
        /// Subtracting half the sprite size centres the rectangle on Position, which matches the
        /// rotation origin that Draw uses.
        /// </summary>
        public Rectangle BoundingRectangle
        {
            get
            {
                int left = (int)Math.Round(Position.X) - (int)Math.Round(center.X);
                int top = (int)Math.Round(Position.Y) - (int)Math.Round(center.Y);

                return new Rectangle(left, top, localBounds.Width, localBounds.Height);
            }
        }
        // Variables for drawing.
        public int leftTile = 0;
        public int rightTile = 0;
        public int topTile = 0;
        public int bottomTile = 0;
        public float depth;
        Color color;
        float rotation;
        Vector2 center;

        public Dirtpatch(Level lev, Vector2 position)
        {
            this.Level = lev;
            sprite = Texture.GetTexture("Sprites/Effects/dirtpatch");
            Position = position;
            Position.X += Engine.mRandom.Next(-7, 7);
            Position.Y += Engine.mRandom.Next(-7, 7);
            this.localBounds = new Rectangle(0, 0, sprite.Width, sprite.Height);
            depth = Engine.mRandom.Next(0,60);
            float alpha = 0.5f + (float)Engine.mRandom.NextDouble();
            color = new Color(1.0f, 1.0f, 1.0f, alpha);

            // Initialize the angle and position, which are random.
            rotation = (float)Engine.mRandom.NextDouble();
            rotation *= MathHelper.TwoPi;

            center = new Vector2(sprite.Width / 2, sprite.Height / 2);
            Active = false;
            timeScrubbed = 0;
        }

        /// <summary>
        /// Repeats the constructor's random placement at a new point. Unlike the constructor, it
        /// turns the patch on and clears scrub progress.
        /// </summary>
        public void Reset(Vector2 pos)
        {
            Position = pos;
            Position.X += Engine.mRandom.Next(-7, 7);
            Position.Y += Engine.mRandom.Next(-7, 7);
            this.localBounds = new Rectangle(0, 0, sprite.Width, sprite.Height);
            depth = Engine.mRandom.Next(0, 60);
            float alpha = 0.5f + (float)Engine.mRandom.NextDouble();
            color = new Color(1.0f, 1.0f, 1.0f, alpha);

            // Initialize the angle and position, which are random.
            rotation = (float)Engine.mRandom.NextDouble();
            rotation *= MathHelper.TwoPi;

            center = new Vector2(sprite.Width / 2, sprite.Height / 2);
            Active = true;
            timeScrubbed = 0;

        }

        public void Update(float timestep)
        {
            if (Active)
            {
                Rectangle DirtRect = this.BoundingRectangle;
                // Right and Bottom are exclusive edges, hence Ceiling minus one. With 48-px tiles,
                // Left 100 and Right 148 give columns 2 to 3.
                leftTile = (int)Math.Floor((float)DirtRect.Left / Tile.Width);
                rightTile = (int)Math.Ceiling((float)DirtRect.Right / Tile.Width) - 1;
                topTile = (int)Math.Floor((float)DirtRect.Top / Tile.Height);
                bottomTile = (int)Math.Ceiling((float)DirtRect.Bottom / Tile.Height) - 1;
                // Progress changes only while the cleaner is inside these columns. Outside them,
                // timeScrubbed keeps whatever it had built up.
                if (this.Level.Cleaner.positionInSpan(leftTile, rightTile, topTile, bottomTile))
                {
                    Vector2 depth = DirtRect.GetIntersectionDepth(this.Level.Cleaner.BoundingRectangle);
                    if (depth != Vector2.Zero && this.Level.Cleaner.Velocity.X == 0.0f && this.Level.Cleaner.IsOnGround && this.Level.Cleaner.IsAlive)
                    {
                            if (this.Level.Cleaner.Playable)
                            {
                                // This is called on every frame of scrubbing, not just the first.
                                this.Level.OnStartedScrubbing();
                                this.timeScrubbed += timestep;
                            }
                    }
                    else
                    {
                        // Progress resets if the overlap is lost or the cleaner is moving,
                        // airborne or dead. A cleaner that meets every condition but is not
                        // playable neither adds time nor resets it.
                        this.timeScrubbed = 0;
                    }
                }
                // With timeNeeded 2.0, this fires once the summed timesteps reach 2. It is checked
                // on every active Update, so it fires again each frame while timeScrubbed stays at
                // or above that value.
                if (this.timeScrubbed >= this.timeNeeded)
                {
                    this.Level.OnDirtScrubbed(this);
                }
                lastTime = timeScrubbed;
            }
        }

        /// <summary>
        /// Determines whether [is in span x] [the specified x1].
        /// </summary>
        /// <param name="x1">The x1.</param>
        /// <param name="x2">The x2.</param>
        /// <returns>
        ///   <c>true</c> if [is in span x] [the specified x1]; otherwise, <c>false</c>.
        /// </returns>
        public bool positionInSpan(int x1, int x2, int y1, int y2)
        {
            // Converts Position to tile units and tests the column range only, inclusive at both
            // ends.
            float posX = Position.X / Tile.Width;
            float posY = Position.Y / Tile.Height;

            if (posX >= x1 && posX <= x2)
            {
                return true;
            }
            return false;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Draw the dirt patch.
            if (Active)
            {
                // The destination's top-left is Position itself. Because the origin passed is the
                // sprite centre, the image is centred on Position and rotated about it.
                Rectangle destinationRectangle = new Rectangle(
                    (int)Position.X + (int)Level.Offset.X,
                    (int)Position.Y + (int)Level.Offset.Y,
                    this.BoundingRectangle.Width,
                    this.BoundingRectangle.Height);
                spriteBatch.Draw(sprite, destinationRectangle, null, color, rotation, center, SpriteEffects.None, 0);
            }
        }
    }
}
