/*
 * Runs a walking enemy whose sprite strip is chosen by a difficulty string and that moves at a
 * constant 85 units. Each update it occasionally emits a sparkle, can be stomped by a player
 * landing on it, kills the player on other contact, and reports cleaner hits. Navigate recomputes
 * the tiles it overlaps and turns away from collisions.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroZa
{
    class EnemyFeet : Enemy
    {
        Vector2 jitter;
        Vector2 SparkOffset = Vector2.Zero;

        public EnemyFeet(Level Level, Vector2 pos, int index, int life, string type)
            : base(Level, pos, index, life)
        {
            ConstantSpeed = true;
            MaxMoveSpeed = 85f;
            Type = type;
        }

        public override void LoadContent()
        {
            string typename;
            // Type must be Easy, Medium or Hard, or LoadContent throws.
            if (Type == "Easy")
            {
                typename = "blue_lower_half";
            }
            else if (Type == "Medium")
            {
                typename = "gold_lower_half";
            }
            else if (Type == "Hard")
            {
                typename = "lower_half";
            }
            else
                throw new Exception("Enemy " + Type + " is not defined");

            runAnimation = new Animation("Sprites/Kangaroo/" + typename, 8);
            runAnimation.mLoop = true;

            sprite.PlayAnimation(runAnimation);

            // Calculate bounds within texture size.
            int width = (int)(runAnimation.mFrameWidth * 0.2);
            // The hitbox is a narrow strip at the bottom of the frame. For a 100×80 frame: width
            // 20, left 40, height 32, top 48.
            int left = (runAnimation.mFrameWidth - width) / 2;
            int height = (int)(runAnimation.mFrameHeight * 0.4);
            int top = runAnimation.mFrameHeight - height;
            localBounds = new Rectangle(left, top, width, height);
            Width = width;
            Height = height;

            base.LoadContent();
        }

        public override void Update(float timestep)
        {
            base.Update(timestep);

            // Next's upper bound is exclusive, so each axis jitters by 0–2 px.
            jitter.X = Engine.mRandom.Next(0, 3);
            jitter.Y = Engine.mRandom.Next(0, 3);

            // When moving left, the spark origin shifts 16 px left.
            if (direction < 0) { SparkOffset.X = -16; }
            else { SparkOffset.X = 0; }

            // Next(0,100) < 5 gives about a 5% chance of a sparkle per update.
            if (Engine.mRandom.Next(0, 100) < 5)
            {
                Sparkle sparkle = new Sparkle(Level, new Vector2(BoundingRectangle.X, BoundingRectangle.Y) + SparkOffset + jitter, Engine.mRandom.Next(-200, 200), Engine.mRandom.Next(300, 500));
                Level.sparkles.Add(sparkle);
            }

            if (BoundingRectangle.Intersects(Level.Player.BoundingRectangle) && !Level.Player.Stunned)
            {
                Level.Player.hitAngle = (float)Math.Atan2(BoundingRectangle.Center.Y - Level.Player.BoundingRectangle.Center.Y, BoundingRectangle.Center.X - Level.Player.BoundingRectangle.Center.X) * 180 / MathHelper.Pi;
                // An angle strictly between 40 and 140 degrees means the enemy centre is below the
                // player's, so the player landed on it and the enemy takes a stomp. Directly below
                // gives 90. Side or upward contact kills the player.
                if (Level.Player.hitAngle > 40 && Level.Player.hitAngle < 140)
                { RegisterHit(BulletType.Stomp, 1); }
                else
                    Level.OnPlayerKilled();
            }

            if (BoundingRectangle.Intersects(Level.Cleaner.BoundingRectangle) && !Level.Cleaner.Stunned)
            {
                Level.OnCleanerHit(this);
            }
        }

        protected override void Navigate(float timestep)
        {
            Rectangle bounds = BoundingRectangle;

            // Ceiling minus one keeps an edge lying exactly on a tile boundary out of the next
            // tile. For example, Right 64 with tile width 32 gives ceil(2) − 1 = 1.
            leftTile = (int)Math.Floor((float)bounds.Left / Tile.Width);
            rightTile = (int)Math.Ceiling(((float)bounds.Right / Tile.Width)) - 1;
            topTile = (int)Math.Floor((float)bounds.Top / Tile.Height);
            bottomTile = (int)Math.Ceiling(((float)bounds.Bottom / Tile.Height)) - 1;
            //fix for not entering into the target that is on the ground
            if (previousVelocity.Y > Velocity.Y  && IsOnGround)
            { MarkTarget(); return; }

            // A zero collisionAngle leaves the direction unchanged.
            if (collisionAngle < 0)
                direction = 1;
            else if (collisionAngle > 0)
                direction = -1;
        }
    }
}
