/*
 * An enemy that walks at a fixed speed, trails sparkles at random and settles contact outcomes
 * itself. LoadContent picks the sprite from Type and shrinks the hit box. Update runs the base
 * update, then spawns sparkles, handles contact with the player (a stomp or a kill) and handles
 * contact with the cleaner. Navigate refreshes the tile span, marks a target when vertical
 * velocity drops on the ground, and otherwise turns on collision.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroZa
{
    class EnemyHead : Enemy
    {
        private Vector2 jitter;
        private Vector2 SparkOffset = Vector2.Zero;
        public EnemyHead(Level Level, Vector2 pos, int index, int life, string type)
            : base(Level, pos, index, life)
        {
            ConstantSpeed = true;
            MaxMoveSpeed = 70;
            this.Type = type;
        }

        public override void LoadContent()
        {
            string spriteName = "";
            // Type must be Easy, Medium or Hard; any other value throws.
            if (Type == "Easy")
            {
                spriteName = "blue_upper_half";
            }
            else if (Type == "Medium")
            {
                spriteName = "gold_upper_half";
            }
            else if (Type == "Hard")
            {
                spriteName = "upper_half";
            }
            else
            {
                throw new Exception("Enemy " + Type + " is not defined");
            }
            runAnimation = new Animation("Sprites/Kangaroo/" + spriteName,10);
            runAnimation.mLoop = true;
            sprite.PlayAnimation(runAnimation);

            // Calculate bounds within texture size.            
            int width = (int)(runAnimation.mFrameWidth * 0.2);
            int left = (runAnimation.mFrameWidth - width) / 2;
            int height = (int)(runAnimation.mFrameHeight * 0.2);
            int top = runAnimation.mFrameHeight - height;
            localBounds = new Rectangle(left, top, width, height);

            Width = width;
            Height = height;

            // Called only after localBounds, Width and Height already hold the reduced box.
            base.LoadContent();
           
        }

        public override void Update(float timestep)
        {
            
            base.Update(timestep);
            jitter.X = Engine.mRandom.Next(0,4);
            jitter.Y = Engine.mRandom.Next(0, 4);

            if (direction < 0)
            {
                SparkOffset.X = 8;
                SparkOffset.Y = 8;
            }
            else
            {
                SparkOffset.X = -14;
                SparkOffset.Y = 8;
            }

            // In about 5 of every 100 updates, a sparkle spawns near the box's top-left, jittered.
            // Its third argument has the opposite sign to direction.
            if (Engine.mRandom.Next(0, 100) < 5)
            {
                Sparkle sparkle = new Sparkle(this.Level, new Vector2(this.BoundingRectangle.X, this.BoundingRectangle.Y) + this.SparkOffset + jitter, Engine.mRandom.Next(0, 200) * -direction, Engine.mRandom.Next(300, 500));
                this.Level.sparkles.Add(sparkle);
            }
            Rectangle EnemyRect = this.BoundingRectangle;

            if (EnemyRect.Intersects(this.Level.Player.BoundingRectangle) && !this.Level.Player.Stunned)
            {
                // Gives the angle from the player's centre to the enemy's centre in degrees.
                // Screen Y grows downward, so a player straight above the enemy gives 90.
                this.Level.Player.hitAngle = (float)Math.Atan2(this.BoundingRectangle.Center.Y - this.Level.Player.BoundingRectangle.Center.Y, this.BoundingRectangle.Center.X - this.Level.Player.BoundingRectangle.Center.X) * 180 / MathHelper.Pi;
                // Between 40 and 140 degrees the player came from above and stomps the enemy.
                // Contact at any other angle kills the player.
                if (this.Level.Player.hitAngle > 40 && this.Level.Player.hitAngle < 140)
                {
                    this.RegisterHit(BulletType.Stomp, 1);
                }
                else
                {
                    this.Level.OnPlayerKilled();
                }
            }

            if (this.BoundingRectangle.Intersects(this.Level.Cleaner.BoundingRectangle) && !this.Level.Cleaner.Stunned)
            {
                this.Level.OnCleanerHit(this);
            }
        }


        protected override void Navigate(float timestep)
        {
            // Calculate tile position based on the side we are walking towards.
            Rectangle bounds = this.BoundingRectangle;
            this.leftTile = (int)Math.Floor((float)bounds.Left / Tile.Width);
            this.rightTile = (int)Math.Ceiling((float)bounds.Right / Tile.Width) - 1;
            this.topTile = (int)Math.Floor((float)bounds.Top / Tile.Height);
            this.bottomTile = (int)Math.Ceiling((float)bounds.Bottom / Tile.Height) - 1;

            // A drop in vertical velocity while on the ground marks a target and skips the turn
            // checks for this call. Otherwise a negative collisionAngle sets direction to 1, a
            // positive one sets it to -1, and zero leaves it unchanged.
            if (this.previousVelocity.Y > this.Velocity.Y && this.IsOnGround)
            {
                this.MarkTarget();
            }
            else if (this.collisionAngle < 0)
            {
                this.direction = 1;
            }
            else if (this.collisionAngle > 0)
            {
                this.direction = -1;
            }

        }

    }
}
