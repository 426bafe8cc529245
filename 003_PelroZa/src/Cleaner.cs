/*
 * Drives one cleaning character, steered either from a gamepad and keyboard or, when Playable is
 * false, by its own logic that hunts debris and dirt patches while avoiding enemies. Update runs
 * once per frame: it reads input, moves the character through ApplyPhysics and HandleCollisions,
 * and in the computer-controlled case calls Navigate. Navigate's checks run in a fixed order, and
 * each may overwrite the shared direction field that the next ApplyPhysics turns into horizontal
 * velocity. Rays, debris counts and tile spans live in fields so that later checks in a frame read
 * what earlier ones computed. Several one-frame flags (Sweep, Scrub, canScrub, isJumping) are
 * cleared at the end of every Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace PelroZa
{
    class Cleaner
    {
        // Constants for controling horizontal movement
        private const float MaxMoveSpeed = 160.0f;
        // The speed at which the player can run.
        private float JumpLaunchVelocity = -600.0f;
        // The maximum vertical velocity the player can jump.
        private float JumpAI = -1000.0f;
        /// <summary>
        /// Vertical launch speed for player control; negative is upward. ApplyPhysics copies this
        /// or JumpAI into JumpLaunchVelocity on every call, so the launch value depends on Playable
        /// at that moment.
        /// </summary>
        private float JumpPlayable = -800.0f;
        // The maximum vertical velocity the player can
        // achieve while jumping.
        private const float MaxFallSpeed = 400.0f;
        // The maximum vertical velocity the player can
        // achieve while falling. You can make this a really
        // big number (like 999999)to get the player to
        // fall like a rock or some other interesting effect.

        // Constants for controling movement of right control stick
        private const float MoveStickScale = 1.0f;

        /// <summary>
        /// Rotation origin used only by the game-over draw path; DoMarioJump sets it and shifts
        /// Position by the same amount.
        /// </summary>
        Vector2 Origin = Vector2.Zero;
        /// <summary>
        /// Grows by 0.2 each game-over Update, so the sprite spins while it falls.
        /// </summary>
        float Rotation = 0;
        public float startStunTime = 2;
        private int startLife = 100;
        /// <summary>
        /// Interval between repeated sweep sounds while Sweep keeps being requested.
        /// </summary>
        public float sweepTimerStart = 0.1f;

        /// <summary>
        /// Controller overlay shown above the cleaner while BlinkController has DrawController
        /// switched on.
        /// </summary>
        Sprite Controller = new Sprite("Overlays/XboxControllerSmall");
        Vector2 ControllerOffset = new Vector2(40, 10);

        public Animation idleAnimation;
        Animation runAnimation;
        Animation jumpAnimation;
        public Animation scrubAnimation;
        public Animation dieAnimation;
        public Animation winAnimation;
        SpriteEffects flip = new SpriteEffects();
        /// <summary>
        /// Plays the current animation; the state logic in Update, DoJump, OnKilled and the other
        /// animation methods decides which one.
        /// </summary>
        public AnimationPlayer sprite;

        /// <summary>
        /// Counted down by Engine.mDt in Update while Stunned is true; on reaching zero the stun
        /// ends and all animations are made visible again.
        /// </summary>
        public float stunTime = 0;
        public bool Stunned = false;
        public int Life;
        /// <summary>
        /// One-frame request from outside: if it is set before an Update, the sound timer runs
        /// during that Update, and the flag is cleared at the end of it.
        /// </summary>
        public bool Sweep = false;
        /// <summary>
        /// Starts at zero, so the first frame of a sweep plays the sound at once; it is then
        /// reloaded with sweepTimerStart, and it returns to zero on any frame without a sweep.
        /// </summary>
        public float sweepTimer = 0;
        bool DrawController = false;
        /// <summary>
        /// One-frame scrub request, handled exactly like Sweep but with scrubTimer and the "gnugg"
        /// sound.
        /// </summary>
        public bool Scrub = false;
        public float scrubTimer = 0;
        public float scrubTimerStart = 0.3f;
        /// <summary>
        /// Cleared at the end of every Update.
        /// </summary>
        public bool canScrub = false;
        public float checkEnemyTimerStart = 0.07f;
        /// <summary>
        /// Holds whether the previous frame found a jump tile in range; CheckForJump reads it to
        /// act only on the first frame of contact.
        /// </summary>
        bool OnJumpTile = false;
        public float checkEnemyTimer = 0;
        /// <summary>
        /// Set by CheckEnemiesForCleaning; while true, TryCleanWalls does no cleaning.
        /// </summary>
        public bool EnemyClose = false;
        /// <summary>
        /// Ray and Ray2 are shared between checks: CheckNearByEnemies points them along and against
        /// direction, CheckEnemyAirBoxes reuses that forward Ray, and CheckEnemiesForCleaning then
        /// repoints them to +X and -X.
        /// </summary>
        Ray Ray;
        Ray Ray2;
        Vector2 test;
        float? rayDistance;
        float? rayDistance2;
        /// <summary>
        /// Index into Level.EnemyManager.Enemies of the nearest living enemy ahead; it is
        /// meaningful only while robotHit is true.
        /// </summary>
        int robotID;
        bool robotHit;
        /// <summary>
        /// Threshold for the random jump in CheckForJump: mRandom.Next(0, 100) gives 0 to 99, and
        /// only 86 to 99 exceed 85, so the chance is 14 in 100.
        /// </summary>
        float RandomJump = 85;
        /// <summary>
        /// Floor for CleanDistance, which Update clamps to between this value and 300.
        /// </summary>
        float MinCleanDistance = 120;
        /// <summary>
        /// Detection range for enemies that stop cleaning. It grows by 50 each frame an enemy is
        /// inside it and shrinks by 0.05 per Update, so once triggered the range stays wide for a
        /// while.
        /// </summary>
        float CleanDistance = 120;

        /// <summary>
        /// Nearest enemy distance in either direction, reset to 5000 before each scan.
        /// </summary>
        float hitDistance = 1000;
        float robotDistance = 10000;
        float robotDistanceBack = 10000;
        /// <summary>
        /// When an enemy ahead walks the same way, the cleaner turns back only if the nearest enemy
        /// behind is farther than this.
        /// </summary>
        float DangerZoneBack = 200;
        public Level Level;
        /// <summary>
        /// Spawn point that Reset returns to.
        /// </summary>
        private Vector2 startPos;
        public bool IsAlive;

        /// <summary>
        /// Length in seconds of the held-button rise in DoJump.
        /// </summary>
        float MaxJumpTime = 0.4f;

        // Physics state
        public Vector2 Position;
        /// <summary>
        /// Bottom edge of the bounds after the last HandleCollisions; it tells whether the cleaner
        /// came down onto a tile's top from above.
        /// </summary>
        float previousBottom;
        /// <summary>
        /// Velocity captured just before ApplyPhysics; Navigate compares it to spot a landing.
        /// </summary>
        Vector2 previousVelocity;
        Vector2 previousPosition;
        public Vector2 Velocity;

        /// <summary>
        /// True when a person controls the cleaner; false switches Update to Navigate and DoJump to
        /// the one-shot jump.
        /// </summary>
        public bool Playable = true;

        /// <summary>
        /// Ray origin: the centre of a run frame horizontally and 90 pixels below Position.
        /// </summary>
        Vector2 RayPos;

        /// <summary>
        /// Set by TryCleanWalls when scrubbing a patch; Navigate clears it first each frame and
        /// uses it to avoid retargeting while scrubbing.
        /// </summary>
        public bool IsCleaning = false;

        /// <summary>
        /// Horizontal intent of -1, 0 or 1 for the computer; for the player it is the quantised
        /// stick value. ApplyPhysics multiplies it by MaxMoveSpeed, and Draw keeps the last facing
        /// while it is 0.
        /// </summary>
        public float direction = 1;

        TileCollision currentCollision;
        public bool IsOnGround;
        /// <summary>
        /// Quantised stick input from GetInput; Update copies it into direction only under player
        /// control.
        /// </summary>
        float movement;

        /// <summary>
        /// Tile span of the bounds, written by HandleCollisions and again by Navigate;
        /// CheckOnJumpTile reads these fields, not its parameter.
        /// </summary>
        public int leftTile;
        public int rightTile;
        public int topTile;
        public int bottomTile;

        /// <summary>
        /// Previous pad state, compared with gamepadState to detect the first frame of a Y or Start
        /// press.
        /// </summary>
        GamePadState lastGamepadState;
        GamePadState gamepadState;

        /// <summary>
        /// 128 by 128 probes placed by CheckForJump: JumpBox above and ahead, DropBox below and
        /// ahead.
        /// </summary>
        Rectangle JumpBox;
        Rectangle DropBox;

        /// <summary>
        /// Gets a rectangle which bounds this player in world space.
        /// </summary>
        public Rectangle BoundingRectangle
        {
            get
            {
                // Rounds Position before adding the local offset, so the box matches the
                // whole-pixel position that ApplyPhysics keeps.
                int left = (int)Math.Round(Position.X) + localBounds.X;
                int top = (int)Math.Round(Position.Y) + localBounds.Y;

                return new Rectangle(left, top, localBounds.Width, localBounds.Height);
            }
        }

        /// <summary>
        /// wasJumping requires the jump button to be released before a new jump; jumpTime measures
        /// how long the current rise has lasted.
        /// </summary>
        bool wasJumping = false;
        float jumpTime = 0;

        KeyboardState lastKeyBoardState;
        KeyboardState keyboardState;

        /// <summary>
        /// Set by HandleCollisions on a side hit while moving into a wall: 1 for a wall on the
        /// right, -1 on the left. Navigate turns the cleaner away, and Update resets it to 0 before
        /// each computer-controlled move.
        /// </summary>
        float collisionAngle = 0;
        /// <summary>
        /// Constructors
        /// </summary>
        /// <param name="Level"></param>
        /// <param name="position"></param>
        public Cleaner(Level Level, Vector2 position)
        {
            // Level must be assigned before LoadContent, which sizes debrisOnPlane from
            // Level.MapHeight, and startPos must be set before Reset reads it.
            this.Level = Level;
            JumpBox = new Rectangle((int)position.X, (int)position.Y, 128, 128);
            DropBox = new Rectangle((int)position.X, (int)position.Y, 128, 128);
            LoadContent();
            startPos.X = position.X;
            startPos.Y = position.Y;
            Reset();
        }

        /// <summary>
        /// After a computer-controlled jump, jumpTimer is set to 0.85 seconds and MarkTarget will
        /// not change direction until it runs out.
        /// </summary>
        float jumpTimerStart = 0.85f;
        float jumpTimer = 0;

        /// <summary>
        /// Load Animations
        /// </summary>
        public void LoadContent()
        {
            idleAnimation = new Animation("Sprites/Mama/idle", 8);
            idleAnimation.mLoop = true;
            runAnimation = new Animation("Sprites/Mama/run", 12);
            runAnimation.mLoop = true;
            jumpAnimation = new Animation("Sprites/Mama/jump", 1);

            scrubAnimation = new Animation("Sprites/Mama/clean", 9);
            scrubAnimation.mLoop = true;
            scrubAnimation.FrameTime = 0.03f;

            dieAnimation = new Animation("Sprites/Mama/mama_death", 1);
            dieAnimation.mLoop = true;

            winAnimation = new Animation("Sprites/Mama/win", 8);
            winAnimation.mLoop = true;

            // The hit box is 30% of the idle frame width wide, centred, and as tall as 30% of the
            // frame width, sitting on the frame's bottom. For a 256 by 256 frame: width 76, left
            // 90, height 76, top 180.
            int width = (int)(idleAnimation.mFrameWidth * 0.3);
            int left = (idleAnimation.mFrameWidth - width) / 2;
            int height = (int)(idleAnimation.mFrameWidth * 0.30);
            int top = idleAnimation.mFrameHeight - height;
            localBounds = new Rectangle(left, top, width, height);

            // Width & Height.
            Width = width;
            Height = height;

            // One counter per map row; CheckDebrisOverUnder fills it, and Update zeroes it at the
            // end of each frame.
            debrisOnPlane = new int[Level.MapHeight];
        }

        /// <summary>
        /// Reset Cleaner
        /// </summary>
        public void Reset()
        {
            // Restores life, position, velocity, facing, stun and animation visibility, so it can
            // respawn the cleaner at any time after LoadContent.
            Life = startLife;

            Position.X = startPos.X;
            Position.Y = startPos.Y;

            Velocity = Vector2.Zero;

            IsAlive = true;

            direction = 1;

            // Restart Animation.
            sprite.PlayAnimation(idleAnimation);

            Stunned = false;
            stunTime = 0;

            sprite.Animation.rotation = 0;
            sprite.Animation.visible = true;

            idleAnimation.visible = true;
            runAnimation.visible = true;
            jumpAnimation.visible = true;
            scrubAnimation.visible = true;
            winAnimation.visible = true;
            sprite.Animation.visible = true;

            // Row from the raw position; Update later recomputes TileY from the centre of the
            // bounds.
            TileY = (int)Position.Y / Tile.Height;

        }

        /// <summary>
        /// Update Cleaner
        /// </summary>
        /// <param name="timestep">Time passed since the last update</param>
        public void Update(float timestep)
        {

            if (!Engine.LevelDetails.GameOver)
            {
                // Shrinks the enemy range a little every frame; CheckEnemiesForCleaning widens it
                // again when an enemy is near.
                CleanDistance -= 0.05f;
                CleanDistance = MathHelper.Clamp(CleanDistance, MinCleanDistance, 300);
                // Column from the left of Position, not from the bounds, so it can differ from the
                // hit box's column.
                TileX = (int)Position.X / Tile.Width;
                // TileY is measured from the vertical centre of the bounds, in level space like
                // the position, so it names the row the cleaner stands in.
                TileY = BoundingRectangle.Center.Y / Tile.Height;

                if (!Engine.LevelDetails.LevelDone)
                {
                    // No input is read once the level is done, so movement keeps its last value.
                    GetInput();
                }

                if (!Playable)
                {
                    collisionAngle = 0;
                    // Grounded on the tile under the cleaner at the start of the frame.
                    currentCollision = Level.GetCollision(TileX, TileY);

                    if (jumpTimer > 0)
                    {
                        jumpTimer -= timestep;
                    }

                    // Captured before ApplyPhysics so Navigate can compare the velocity before and
                    // after this frame's collisions.
                    previousVelocity = Velocity;

                    // Movement happens before Navigate, so direction changes made by Navigate take
                    // effect on the next frame.
                    ApplyPhysics(timestep);

                    if (!Engine.LevelDetails.LevelDone)
                    {
                        Navigate(timestep);
                    }

                    else
                    {
                        direction = 0;
                    }
                }

                else
                {
                    // Under player control, direction simply follows the quantised stick value.
                    direction = movement;
                    ApplyPhysics(timestep);
                }
            }

            else
            {
                // After game over, physics still runs but HandleCollisions is skipped, so the
                // cleaner falls through tiles while spinning.
                ApplyPhysics(timestep);
                Rotation += 0.2f;
            }

            if (!Engine.LevelDetails.LevelDone)
            {
                previousPosition = Position;

                if (!Engine.LevelDetails.GameOver)
                {
                    // Set animations.
                    if (IsAlive)
                    {
                        if (IsOnGround)
                        {
                            // Anything faster than 0.02 counts as running. When it is idle, a
                            // scrub animation set elsewhere is kept rather than replaced by idle.
                            if (Math.Abs(Velocity.X) - 0.02f > 0)
                            {
                                sprite.PlayAnimation(runAnimation);
                            }
                            else
                            {
                                if (sprite.Animation != scrubAnimation)
                                    sprite.PlayAnimation(idleAnimation);
                            }
                        }
                        else
                        {
                            sprite.PlayAnimation(jumpAnimation);
                        }
                    }
                }
            }

            if (Stunned)
            {
                // Counts down with Engine.mDt rather than the timestep passed to Update.
                stunTime -= Engine.mDt;

                if (stunTime <= 0)
                {
                    stunTime = 0;
                    Stunned = false;

                    idleAnimation.visible = true;
                    runAnimation.visible = true;
                    jumpAnimation.visible = true;
                    scrubAnimation.visible = true;
                    sprite.Animation.visible = true;
                }
            }

            if (Sweep)
            {
                // While sweeping continues every frame, the sound repeats each time this countdown
                // passes zero, that is, about every sweepTimerStart seconds.
                sweepTimer -= Engine.mDt;

                if (sweepTimer <= 0)
                {
                    sweepTimer = sweepTimerStart;
                    Engine.Sound.PlaySound("sweep");
                    Sweep = false;
                }
            }

            else
            {
                // With no sweep this frame, the timer returns to zero so the next sweep sounds at
                // once.
                sweepTimer = 0;
            }

            if (Scrub)
            {
                scrubTimer -= Engine.mDt;

                if (scrubTimer <= 0)
                {
                    scrubTimer = scrubTimerStart;
                    Engine.Sound.PlaySound("gnugg");
                    Scrub = false;
                }

            }

            else
            {
                scrubTimer = 0;
            }

            // Clears the per-row debris counts every frame; they only stay valid within the frame
            // that filled them.
            for (int i = 0; i < debrisOnPlane.Length; i++)
                debrisOnPlane[i] = 0;

            // Clears the one-frame flags; outside code and GetInput must set them again before
            // each Update.
            Scrub = false;
            Sweep = false;
            canScrub = false;
            isJumping = false;
        }

        /// <summary>
        /// The computer's steering for one frame. It first reacts to a landing or a wall, then runs
        /// the checks in order: jump tiles, enemies ahead, air boxes, enemy range, dirt. Each check
        /// may overwrite direction, so later ones win, and a cleaner left standing still and not
        /// cleaning picks a new target.
        /// </summary>
        private void Navigate(float timestep)
        {
            Rectangle box = BoundingRectangle;

            // Ceiling minus one gives the last tile the box overlaps. For example, a box right
            // edge of 128 with 64-pixel tiles gives 2 - 1 = 1.
            leftTile = (int)Math.Floor((float)box.Left / Tile.Width);
            rightTile = (int)Math.Ceiling((float)box.Right / Tile.Width) - 1;
            topTile = (int)Math.Floor((float)box.Top / Tile.Height);
            bottomTile = (int)Math.Ceiling((float)box.Bottom / Tile.Height) - 1;

            IsCleaning = false;

            // After a fall, collision stops the descent and the vertical velocity drops, for
            // example from 300 to 0, while grounded; this counts as a landing and triggers
            // retargeting.
            if (previousVelocity.Y > Velocity.Y && IsOnGround)
            {
                MarkTarget();
            }
            else
            {
                // collisionAngle 1 means a wall on the right, so the cleaner heads left, and -1
                // the reverse.
                if (collisionAngle < 0)
                {
                    direction = 1;
                }
                else if (collisionAngle > 0)
                {
                    direction = -1;
                }
            }

            CheckOnJumpTile(box);
            // Must run before CheckEnemyAirBoxes, which reuses the forward Ray this method builds.
            CheckNearByEnemies();
            CheckEnemyAirBoxes();
            CheckEnemiesForCleaning();
            // Runs last among the checks because it may set direction to 0 to scrub, overriding
            // earlier steering.
            TryCleanWalls(leftTile, rightTile, topTile, bottomTile);

            if (direction == 0)
            {
                if (!IsCleaning)
                {
                    MarkTarget();
                }
            }
        }

        /// <summary>
        /// Casts rays both ways at the same height as CheckNearByEnemies and finds the nearest
        /// living enemy. If that enemy is inside CleanDistance, EnemyClose is set so TryCleanWalls
        /// skips scrubbing this frame.
        /// </summary>
        private void CheckEnemiesForCleaning()
        {
            hitDistance = 5000;

            RayPos.X = Position.X + (runAnimation.mFrameWidth / 2);
            RayPos.Y = Position.Y + 90;

            Ray = new Ray(new Vector3(RayPos.X, RayPos.Y, 0), new Vector3(1, 0, 0));

            Ray2 = new Ray(new Vector3(RayPos.X, RayPos.Y, 0), new Vector3(-1, 0, 0));

            for (int i = 0; i < Level.EnemyManager.Enemies.Count; i++)
            {
                if (Level.EnemyManager.Enemies[i].IsAlive)
                {
                    rayDistance = Level.Intersects(Level.EnemyManager.Enemies[i].BoundingRectangle, Ray);
                    rayDistance2 = Level.Intersects(Level.EnemyManager.Enemies[i].BoundingRectangle, Ray2);

                    // Level.Intersects gives a distance along the ray, or no value on a miss; only
                    // hits count toward the minimum.
                    if (rayDistance.HasValue && rayDistance.Value < hitDistance)
                    {
                        hitDistance = rayDistance.Value;
                    }

                    if (rayDistance2.HasValue && rayDistance2.Value < hitDistance)
                    {
                        hitDistance = rayDistance2.Value;
                    }
                }
            }

            EnemyClose = false;

            // Example: with CleanDistance at 120, an enemy 110 away sets EnemyClose and raises the
            // range to 170. It stays close until the range decays below the enemy's distance;
            // Update's clamp caps the range at 300.
            if (hitDistance < CleanDistance)
            {
                CleanDistance += 50;
                EnemyClose = true;

                // A cleaner stopped to scrub picks a new direction away from the spot when an
                // enemy comes near.
                if (direction == 0)
                {
                    MarkTarget();
                }
            }
        }

        /// <summary>
        /// Steers away from enemy air boxes while grounded. Each box reacts once, because
        /// CleanerCollide is set on the first overlap or sighting. An overlap only steers on a
        /// shallow X depth, and a box seen within 200 along the forward Ray reverses direction and
        /// ends the scan.
        /// </summary>
        private void CheckEnemyAirBoxes()
        {
            Vector2 depth;

            foreach (Enemy enemy in Level.EnemyManager.Enemies)
            {
                if (enemy.airBox.IsActive() && !enemy.airBox.CleanerCollide && IsOnGround)
                {
                    // Depth is the offset that would push the bounds out of the box, the same way
                    // HandleCollisions uses it, so a negative X means the way out is to the left.
                    depth = BoundingRectangle.GetIntersectionDepth(enemy.airBox.BoundingRectangle);

                    if (depth != Vector2.Zero)
                    {
                        enemy.airBox.CleanerCollide = true;

                        // Only shallow side overlaps, under 32 pixels, turn the cleaner; a deeper
                        // overlap only marks the box.
                        if (depth.X < 0 && depth.X > -32)
                        {
                            if (direction >= 0)
                            {
                                direction = -1;
                            }
                        }
                        else if (depth.X > 0 && depth.X < 32)
                        {
                            if (direction <= 0)
                            {
                                direction = 1;
                            }
                        }
                    }
                    else
                    {
                        rayDistance = Level.Intersects(enemy.airBox.BoundingRectangle, Ray);

                        if (rayDistance.HasValue && rayDistance.Value < 200)
                        {
                            enemy.airBox.CleanerCollide = true;

                            // A direction of 0 counts as the else branch and becomes 1.
                            if (direction > 0)
                            {
                                direction = -1;
                                break;
                            }
                            else
                            {
                                direction = 1;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops the cleaner to scrub dirt patches while the player has fired fewer than 30 shots
        /// or an ammo box is active, and no enemy is close. The first pass finds the largest X
        /// overlap with a qualifying patch. The second pass scrubs every active patch touched when
        /// that overlap is over 32, adding the frame's time to its timeScrubbed.
        /// </summary>
        private void TryCleanWalls(int leftTile, int rightTile, int topTile, int bottomTile)
        {
            if (Level.Player.shotsFired < 30 || Level.ammoBox.active)
            {
                if (!EnemyClose)
                {
                    float highestDist = 0;
                    Vector2 depthWidth;

                    for (int k = 0; k < Engine.AnimationManager.Dirtpatches.Count; k++)
                    {
                        if (Engine.AnimationManager.Dirtpatches[k].positionInSpan(leftTile, rightTile, topTile, bottomTile))
                        {
                            if (Engine.AnimationManager.Dirtpatches[k].Active)
                            {
                                // The overlap tested inside does not depend on the tile; the tile
                                // loop only requires at least one tile in the span that is not a
                                // jump tile.
                                for (int y = topTile; y <= bottomTile; ++y)
                                {
                                    for (int x = leftTile; x <= rightTile; ++x)
                                    {
                                        TileCollision collision = Level.GetCollision(x, y);

                                        if (collision != TileCollision.JumpTileLeft &&
                                            collision != TileCollision.JumpTileRight)
                                        {
                                            depthWidth = BoundingRectangle.GetIntersectionDepth(Engine.AnimationManager.Dirtpatches[k].BoundingRectangle);

                                            if (depthWidth != Vector2.Zero)
                                            {
                                                // A patch qualifies when the X overlap exceeds the
                                                // patch's depth or the patch wholly contains the
                                                // cleaner. For example, an overlap of 40 against a
                                                // depth of 20 qualifies.
                                                if (Math.Abs(depthWidth.X) > Engine.AnimationManager.Dirtpatches[k].depth ||
                                                    Engine.AnimationManager.Dirtpatches[k].BoundingRectangle.Contains(BoundingRectangle))
                                                {
                                                    if (Level.Cleaner.IsOnGround && Level.Cleaner.IsAlive)
                                                    {
                                                        // Keeps the largest qualifying overlap, which the
                                                        // second pass compares against 32.
                                                        if (Math.Abs(depthWidth.X) > highestDist)
                                                        {
                                                            highestDist = Math.Abs(depthWidth.X);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Unlike the first pass, this loop is not limited to patches within the tile
                    // span; any active patch with a nonzero X overlap is scrubbed once highestDist
                    // passes 32.
                    for (int i = 0; i < Engine.AnimationManager.Dirtpatches.Count; i++)
                    {
                        if (Engine.AnimationManager.Dirtpatches[i].Active)
                        {
                            depthWidth = BoundingRectangle.GetIntersectionDepth(Engine.AnimationManager.Dirtpatches[i].BoundingRectangle);

                            if (highestDist > 32 && depthWidth.X != 0)
                            {
                                IsCleaning = true;

                                // The cleaner stays put only when grounded and not launched this
                                // frame; CheckNearByEnemies runs earlier and may already have set
                                // isJumping through DoJump.
                                if (IsOnGround && !isJumping)
                                {
                                    direction = 0;
                                }

                                // Horizontal velocity is zeroed at once, even when direction is
                                // not changed.
                                Velocity.X = 0;
                                Level.OnStartedScrubbing();

                                Engine.AnimationManager.Dirtpatches[i].timeScrubbed += Engine.mDt;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Casts a ray along direction and one behind, and records the nearest living enemy ahead
        /// and the nearest distance behind. It then jumps over or turns away from the enemy ahead,
        /// depending on its type, its facing and how near it is.
        /// </summary>
        private void CheckNearByEnemies()
        {
            RayPos.X = Position.X + (runAnimation.mFrameWidth / 2);
            RayPos.Y = Position.Y + 90;
            test = RayPos;

            robotDistance = 10000;
            robotDistanceBack = 10000;
            robotID = 0;
            robotHit = false;

            Ray = new Ray(new Vector3(RayPos.X, RayPos.Y, 0), new Vector3(direction, 0, 0));

            Ray2 = new Ray(new Vector3(RayPos.X, RayPos.Y, 0), new Vector3(-direction, 0, 0));

            // Walks indices up to MaxTotalEnemies, so Enemies must hold at least that many
            // entries.
            for (int i = 0; i < Level.EnemyManager.MaxTotalEnemies; i++)
            {
                if (Level.EnemyManager.Enemies[i].IsAlive)
                {
                    rayDistance = Level.Intersects(Level.EnemyManager.Enemies[i].BoundingRectangle, Ray);
                    rayDistance2 = Level.Intersects(Level.EnemyManager.Enemies[i].BoundingRectangle, Ray2);

                    if (rayDistance.HasValue && rayDistance.Value < robotDistance && Level.EnemyManager.Enemies[i].IsAlive)
                    {
                        robotDistance = rayDistance.Value;
                        robotID = i;
                        robotHit = true;
                    }

                    if (rayDistance2.HasValue && rayDistance2.Value < robotDistanceBack && Level.EnemyManager.Enemies[i].IsAlive)
                    {
                        robotDistanceBack = rayDistance2.Value;
                    }
                }
            }

            if (robotHit)
            {
                // An enemy whose direction is opposite to the cleaner's is walking toward it.
                if (Level.EnemyManager.Enemies[robotID].direction == -direction)
                {
                    // Kangaroos trigger a jump under 31 pixels and end the check. Head and feet
                    // enemies trigger a jump under 40. Other types get no reaction here.
                    if (robotDistance < 31)
                    {
                        if (Level.EnemyManager.Enemies[robotID] is EnemyKangaroo)
                        {
                            DoJump();
                            return;
                        }
                    }

                    if (robotDistance < 40)
                    {
                        if (Level.EnemyManager.Enemies[robotID] is EnemyHead ||
                            Level.EnemyManager.Enemies[robotID] is EnemyFeet)
                        {
                            DoJump();
                        }
                    }
                }
                else if (Level.EnemyManager.Enemies[robotID].direction == direction)
                {
                    // An enemy ahead going the same way within 100 pixels makes the cleaner turn
                    // back if the rear is clear beyond DangerZoneBack. Otherwise it jumps once the
                    // gap is under 20. With no enemy behind, robotDistanceBack stays at 10000, so
                    // the cleaner turns.
                    if (robotDistance < 100)
                    {
                        if (robotDistanceBack > DangerZoneBack)
                        {
                            direction = -direction;
                        }
                        else if (robotDistance < 20)
                        {
                            DoJump();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the tiles in the stored span for jump tiles that face the cleaner's direction and
        /// overlap by a set window: 24 to under 32 for left tiles, -16 to under -13 for right
        /// tiles. For each hit it calls CheckForJump, then records whether any hit occurred.
        /// </summary>
        private void CheckOnJumpTile(Rectangle bounds)
        {
            int n = 0;

            for (int y = topTile; y <= bottomTile; ++y)
            {
                for (int x = leftTile; x <= rightTile; ++x)
                {
                    TileCollision collision = Level.GetCollision(x, y);
                    if (collision == TileCollision.JumpTileLeft && direction < 0)
                    {
                        Rectangle tile = Level.GetBounds(x, y);
                        Vector2 depthWidth = bounds.GetIntersectionDepth(tile);
                        if (depthWidth.X != 0 && depthWidth.X >= 24 && depthWidth.X < 32)
                        {
                            n++;
                            CheckForJump();
                        }
                    }
                    else if (collision == TileCollision.JumpTileRight && direction > 0)
                    {
                        Rectangle tile = Level.GetBounds(x, y);
                        Vector2 depthWidth = bounds.GetIntersectionDepth(tile);
                        if (depthWidth.X != 0 && depthWidth.X != 0 && depthWidth.X >= -16 && depthWidth.X < -13)
                        {
                            n++;
                            CheckForJump();
                        }
                    }
                }
            }

            // Written after the loop, so CheckForJump sees last frame's value and decides only on
            // the first frame the cleaner enters the window.
            if (n > 0)
                OnJumpTile = true;
            else
                OnJumpTile = false;
        }

        /// <summary>
        /// Shared counts: CheckDebrisLeftRight and CheckDebrisLeftRightPlane both write left and
        /// right with different scopes, and whichever ran last is what the reader sees.
        /// </summary>
        int numDebrisLeft = 0;
        int numDebrisRight = 0;

        int numDebrisOver = 0;
        int numDebrisUnder =0;

        int[] debrisOnPlane;

        /// <summary>
        /// Tile column and row recomputed at the start of each Update.
        /// </summary>
        public int TileX;
        public int TileY;

        /// <summary>
        /// Decides at a jump tile whether to jump. Counts of debris on the row ahead can forbid the
        /// jump toward a relay tile. Enemies in JumpBox forbid it, and enemies in DropBox either
        /// turn the cleaner around or push it to jump. Failing that, it jumps when more debris lies
        /// above than below, or at random.
        /// </summary>
        private void CheckForJump()
        {
            if (!OnJumpTile)
            {
                CheckDebrisOverUnder();
                CheckDebrisLeftRightPlane();

                bool allow = true;
                bool atEnemyCluster = false;
                bool dropDown = false;

                if (direction != 0)
                {
                    if (direction < 0)
                    {
                        // Moving left, any relay tile on the current row left of the cleaner
                        // forbids the jump when more than 15 debris pieces lie on this row at or
                        // left of the cleaner's column.
                        for (int i = 0; i < TileX; ++i)
                        {
                            if (Level.GetCollision(i, TileY) == TileCollision.Relay)
                            {
                                if (numDebrisLeft > 15)
                                {
                                    allow = false;
                                }
                            }
                        }
                    }

                    else if (direction > 0)
                    {
                        for (int i = TileX; i < Level.MapWidth; ++i)
                        {
                            if (Level.GetCollision(i, TileY) == TileCollision.Relay)
                            {
                                if (numDebrisRight > 15)
                                {
                                    allow = false;
                                }
                            }
                        }
                    }
                }

                if (direction > 0)
                {
                    // Facing right, JumpBox sits 96 pixels ahead and 128 up, and DropBox 128 ahead
                    // and 96 down. Facing left mirrors the X offsets.
                    JumpBox.X = (int)Position.X + 96;
                    JumpBox.Y = (int)Position.Y - 128;
                    DropBox.X = (int)Position.X + 128;
                    DropBox.Y = (int)Position.Y + 96;
                }
                else
                {
                    JumpBox.X = (int)Position.X - 96;
                    JumpBox.Y = (int)Position.Y - 128;
                    DropBox.X = (int)Position.X - 128;
                    DropBox.Y = (int)Position.Y + 96;
                }

                foreach (Enemy enemy in Level.EnemyManager.Enemies)
                {
                    if (enemy.IsAlive)
                    {
                        if (enemy.BoundingRectangle.Intersects(JumpBox))
                        {
                            allow = false;
                        }

                        // Only enemies on another row count, and only while grounded. On a coin
                        // flip the cleaner turns around; otherwise it marks the cluster and a wish
                        // to drop.
                        if (enemy.BoundingRectangle.Intersects(DropBox) && enemy.TileY != TileY && IsOnGround)
                        {
                            if (Engine.mRandom.Next(0, 2) > 0)
                            {
                                direction = -direction;
                            }
                            else
                            {
                                atEnemyCluster = true;
                                dropDown = true;
                            }
                        }
                    }
                }

                if (!allow)
                {
                    // A forbidden jump together with a drop wish reverses the cleaner and cancels
                    // the cluster jump.
                    if (dropDown)
                    {
                        direction = -direction;
                        atEnemyCluster = false;
                    }
                }

                // Rows with a smaller index are above, so more debris above than at or below
                // favours jumping up.
                if ((numDebrisOver > numDebrisUnder && allow != false) || atEnemyCluster)
                {
                    DoJump();
                    return;
                }
                else if (Engine.mRandom.Next(0, 100) > RandomJump)
                {
                    DoJump();
                    return;
                }
            }
        }

        /// <summary>
        /// Picks a direction toward the side with more active debris across the whole level,
        /// counting the cleaner's own column as right. It keeps the current direction when there is
        /// none, and flips a coin on a tie. It does nothing while jumpTimer runs after a jump. For
        /// example, 3 left and 5 right gives 1.
        /// </summary>
        private void MarkTarget()
        {
            if (jumpTimer <= 0)
            {
                CheckDebrisLeftRight();
                CheckDebrisOverUnder();
                if (numDebrisRight > numDebrisLeft)
                {
                    direction = 1;
                }
                else if (numDebrisLeft > numDebrisRight)
                {
                    direction = -1;
                }
                else if (numDebrisLeft == 0 && numDebrisRight == 0)
                {
                    return;
                }
                else
                {
                    if (Engine.mRandom.Next(0, 2) > 0)
                    {
                        direction = 1;
                    }
                    else
                    {
                        direction = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Counts active debris by the row of each piece's centre: rows above TileY are over, and
        /// the same row or below is under. It also adds each piece to debrisOnPlane, skipping rows
        /// at or past MapHeight so the index stays inside the array.
        /// </summary>
        private void CheckDebrisOverUnder()
        {
            numDebrisOver = 0;
            numDebrisUnder = 0;
            for (int i = 0; i < Level.debrisList.Count; i++)
            {
                if (Level.debrisList[i].active)
                {
                    int tileResult = Level.debrisList[i].BoundingRectangle.Center.Y / Tile.Height;
                    if (tileResult < Level.MapHeight)
                    {
                        debrisOnPlane[tileResult]++;
                    }

                    if (tileResult < TileY)
                    {
                        numDebrisOver++;
                    }
                    else
                    {
                        numDebrisUnder++;
                    }
                }
            }
        }

        /// <summary>
        /// Compares the column of each active piece's Position with TileX; the same column goes to
        /// the right count.
        /// </summary>
        private void CheckDebrisLeftRight()
        {
            numDebrisRight = 0;
            numDebrisLeft = 0;

            for (int i = 0; i < Level.debrisList.Count; i++)
            {
                if (Level.debrisList[i].active)
                {
                    if ((int)Level.debrisList[i].Position.X / Tile.Width < TileX)
                    {
                        numDebrisLeft++;
                    }
                    else
                    {
                        numDebrisRight++;
                    }
                }
            }
        }

        /// <summary>
        /// Counts only debris on the cleaner's row. A piece in the cleaner's own column is added to
        /// both sides, because both tests use an inclusive comparison.
        /// </summary>
        private void CheckDebrisLeftRightPlane()
        {
            numDebrisRight = 0;
            numDebrisLeft = 0;

            for (int i = 0; i < Level.debrisList.Count; i++)
            {
                if (Level.debrisList[i].active)
                {
                    if (Level.debrisList[i].BoundingRectangle.Center.Y / Tile.Height == TileY)
                    {
                        if ((int)Level.debrisList[i].Position.X / Tile.Width <= TileX)
                        {
                            numDebrisLeft++;
                        }
                        if ((int)Level.debrisList[i].Position.X / Tile.Width >= TileX)
                        {
                            numDebrisRight++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set by GetInput for the player and by DoJump for the computer, and cleared at the end of
        /// each Update, so it lasts one frame.
        /// </summary>
        private bool isJumping = false;
        /// <summary>
        /// Moves the position of the player depending on what
        /// keys the user is pressing.
        /// </summary>
        private Rectangle localBounds;
        /// <summary>
        /// Copied from the hit box size in LoadContent.
        /// </summary>
        public int Width, Height;
        /// <summary>
        /// Fills movement and isJumping from input. In hardcore mode the right stick and the right
        /// shoulder or trigger on the PlayerStartIndex pad drive the cleaner. Otherwise the
        /// cleaner's pad and the keyboard do, along with a Y press that hands control over and a
        /// Start press that pauses.
        /// </summary>
        private void GetInput()
        {
            if (Engine.LevelDetails.HardcoreMode)
            {
                gamepadState = GamePad.GetState(Engine.PlayerStartIndex);

                if (!Engine.LevelDetails.GameOver)
                {
                    if (!Engine.LevelDetails.LevelDone)
                    {
                        movement = gamepadState.ThumbSticks.Right.X;
                    }
                    // Snaps the stick to -1, 0 or 1, so the cleaner always moves at full speed or
                    // not at all.
                    if (Math.Abs(movement) < InputManager.Deadzone)
                    {
                        movement = 0;
                    }
                    else if (movement > InputManager.Deadzone)
                    {
                        movement = 1;
                    }
                    else if (movement < -InputManager.Deadzone)
                    {
                        movement = -1;
                    }
                    if (gamepadState.IsButtonDown(Buttons.RightShoulder) || gamepadState.IsButtonDown(Buttons.RightTrigger))
                    {
                        isJumping = true;
                    }
                }
            }

            else
            {
                if (Engine.LevelDetails.cleanerChosen)
                {
                    // gamepadState is only refreshed when a cleaner pad is chosen; otherwise the
                    // previous state is read again.
                    gamepadState = GamePad.GetState((PlayerIndex)Engine.LevelDetails.cleanerIndex);
                }

                keyboardState = Keyboard.GetState();

                // Left stick X is copied even when not Playable, but Update only uses movement
                // under player control.
                movement = gamepadState.ThumbSticks.Left.X;

                if (Playable)
                {
                    if (Math.Abs(movement) < InputManager.Deadzone)
                    {
                        movement = 0;
                    }
                    else if (movement > InputManager.Deadzone)
                    {
                        movement = 1;
                    }
                    else if (movement < -InputManager.Deadzone)
                    {
                        movement = -1;
                    }

                    if (gamepadState.IsButtonDown(Buttons.A) || keyboardState.IsKeyDown(Keys.Up))
                    {
                        isJumping = true;
                    }

                    //Mama is Active controlle
                    if (gamepadState.IsButtonDown(Buttons.Y) && lastGamepadState.IsButtonUp(Buttons.Y)
                        && lastGamepadState.IsConnected && !Engine.LevelDetails.shooterChosen)
                    {
                        Level.SwitchActive = true;
                        Engine.Sound.PlaySound("switch_char_son");
                    }
                }

                if (gamepadState.IsButtonDown(Buttons.Start) && lastGamepadState.IsButtonUp(Buttons.Start))
                {
                    Engine.LevelDetails.Paused = true;
                    // The cleaner's pad becomes the start index so the pause menu listens to the
                    // pad that paused.
                    Engine.PlayerStartIndex = (PlayerIndex)Engine.LevelDetails.cleanerIndex;
                }

                if (Engine.LevelDetails.cleanerChosen)
                {
                    // The previous state is read from the pad again rather than copied, ready for
                    // the next frame's edge tests.
                    lastGamepadState = GamePad.GetState((PlayerIndex)Engine.LevelDetails.cleanerIndex);
                }

                lastKeyBoardState = Keyboard.GetState();
            }
        }

        /// <summary>
        /// Updates the player's velocity and position based on input, gravity, etc.
        /// </summary>
        public void ApplyPhysics(float timestep)
        {
            // Uses Engine.Timestep normally. While FreezeTime is on, the passed timestep is used
            // only when it is not positive, so a zero timestep leaves the cleaner in place.
            float time;

            if (!Level.FreezeTime)
            {
                time = Engine.Timestep;
            }

            else
            {
                time = timestep;

                if (timestep > 0)
                {
                    time = Engine.Timestep;
                }
            }

            if (Engine.LevelDetails.LevelDone)
            {
                direction = 0;
            }

            Vector2 previousPosition = Position;

            // Horizontal speed is set outright each frame from direction, with no acceleration or
            // friction.
            Velocity.X = direction * MaxMoveSpeed;

            if (Playable)
            {
                // The player's jump is handled here inside physics, after gravity, so the rise in
                // DoJump overrides gravity while the button is held.
                JumpLaunchVelocity = JumpPlayable;

                // Full gravity is added to the vertical velocity.
                // This allows for the sensation of "floating" when
                // at the peak of the jump and culminates in more
                // airborne time. The gravity velocity is clamped
                // to a maximum value so that the player does not
                // fall too fast.
                Velocity.Y = MathHelper.Clamp(Velocity.Y +
                Engine.Gravity, -MaxFallSpeed, MaxFallSpeed);

                DoJump();
            }
            else
            {
                // The computer's jump comes later from Navigate and sets the vertical velocity to
                // -1000 directly. The next call adds gravity, which is added once per call and not
                // scaled by time, and clamps upward speed to 800.
                JumpLaunchVelocity = JumpAI;

                // Full gravity is added to the vertical velocity.
                // This allows for the sensation of "floating" when
                // at the peak of the jump and culminates in more
                // airborne time. The gravity velocity is clamped
                // to a maximum value so that the player does not
                // fall too fast.
                Velocity.Y = MathHelper.Clamp(Velocity.Y + Engine.Gravity, -800, MaxFallSpeed);
            }

            // Clamp to the maximum horizontal movement speed.
            // This must be done after the position is moved.
            Velocity.X = MathHelper.Clamp(Velocity.X, -1 * MaxMoveSpeed, MaxMoveSpeed);

            // Move player with Velocity.
            Position += Velocity * time;
            // Position is kept in whole pixels, which is what BoundingRectangle and the stop
            // checks below compare against.
            Position = new Vector2((float)Math.Round(Position.X), (float)Math.Round(Position.Y));

            if (!Engine.LevelDetails.GameOver)
            {
                // Resolve Collisions.
                HandleCollisions();
            }

            // If the collision stopped us from moving, reset the velocity to zero.
            if (Position.X == previousPosition.X)
            {
                // A blocked axis loses its velocity. On flat ground gravity's downward step is
                // pushed back each frame, so the vertical velocity stays at 0.
                Velocity.X = 0;
            }
            if (Position.Y == previousPosition.Y)
            {
                Velocity.Y = 0;
            }
        }

        /// <summary>
        /// The player gets a held-button jump: a fresh press on the ground starts it, and while
        /// held for up to MaxJumpTime the upward velocity eases from JumpLaunchVelocity toward
        /// zero. The computer gets a single launch at JumpLaunchVelocity when grounded and not
        /// already jumping this frame, which also starts jumpTimer.
        /// </summary>
        private void DoJump()
        {
            if (Playable)
            {
                if (isJumping)
                {
                    // A jump in progress (jumpTime above 0) keeps going without touching the
                    // ground; a new one needs the button released since the last frame and the
                    // cleaner grounded.
                    if ((!wasJumping && IsOnGround) || jumpTime > 0)
                    {
                        if (jumpTime == 0)
                        {
                            Engine.Sound.PlaySound("jump");
                            Engine.AnimationManager.AddAnimation("JumpCloud", Position + new Vector2(30, 64));
                        }

                        jumpTime += Engine.mDt;
                        sprite.PlayAnimation(jumpAnimation);
                    }

                    if (0 < jumpTime && jumpTime <= MaxJumpTime)
                        {
                            // Example: at jumpTime 0.1, (0.1/0.4)^0.85 is about 0.31, so the
                            // velocity is about -800 * 0.69 = -554. At 0.4 it reaches 0.
                            Velocity.Y = JumpLaunchVelocity * (1.0f - (float)Math.Pow(jumpTime / MaxJumpTime, 0.85f));
                        }
                        else
                            jumpTime = 0.0f;
                }
                else
                    jumpTime = 0.0f;

                // Remembering the button state means holding it after landing does not start
                // another jump.
                wasJumping = isJumping;
            }
            else
            {
                if (!isJumping && IsOnGround)
                {
                    Velocity.Y = JumpLaunchVelocity;
                    // Marks this frame as jumping so later checks in Navigate neither launch again
                    // nor stop the cleaner to scrub.
                    isJumping = true;

                    Engine.Sound.PlaySound("jump");
                    Engine.AnimationManager.AddAnimation("JumpCloud", Position + new Vector2(30, 64));

                    jumpTimer = jumpTimerStart;
                    sprite.PlayAnimation(jumpAnimation);
                }
            }
        }

        /// <summary>
        /// Detects and resolves all collisions between the player and his neighboring
        /// tiles. When a collision is detected, the player is pushed away along one
        /// axis to prevent overlapping. There is some special logic for the Y axis to
        /// handle platforms which behave differently depending on direction of movement.
        /// </summary>
        private void HandleCollisions()
        {
            // Get the player's bounding rectangle and find neighboring tiles.
            Rectangle bounds = BoundingRectangle;

            // Recomputed after moving, since the tile span fields are shared with Navigate and
            // CheckOnJumpTile.
            leftTile = (int)Math.Floor((float)bounds.Left / Tile.Width);
            rightTile = (int)Math.Ceiling(((float)bounds.Right / Tile.Width)) - 1;
            topTile = (int)Math.Floor((float)bounds.Top / Tile.Height);
            bottomTile = (int)Math.Ceiling(((float)bounds.Bottom / Tile.Height)) - 1;

            // Reset flag to search for ground collision.
            IsOnGround = false;

            // For each potentially colliding tile
            for (int y = topTile; y <= bottomTile; ++y)
            {
                for (int x = leftTile; x <= rightTile; ++x)
                {
                    // Ignore passable and jump tiles
                    TileCollision collision = Level.GetCollision(x, y);
                    // Jump tiles are skipped, so they never block; only CheckOnJumpTile reacts to
                    // them.
                    if (collision == TileCollision.Passable ||
                        collision == TileCollision.JumpTileLeft ||
                        collision == TileCollision.JumpTileRight)
                        continue;

                    // Determine collision depth (with direction) and magnitude.
                    Rectangle tile = Level.GetBounds(x, y);
                    Vector2 depth = bounds.GetIntersectionDepth(tile);
                    if (depth != Vector2.Zero)
                    {
                        float absDepthX = Math.Abs(depth.X);
                        float absDepthY = Math.Abs(depth.Y);

                        // Resolve the collision along the shallow axis.
                        if (absDepthY < absDepthX)
                        {
                            // If we crossed the top of a tile, we are on the ground.
                            if (previousBottom <= tile.Top)
                                IsOnGround = true;

                            // Walls, relays, recycle stations and drop relays block from above and
                            // below. Any other solid type only stops the cleaner when it lands on
                            // it from above, like a one-way platform.
                            if (collision == TileCollision.Wall || IsOnGround ||
                                collision == TileCollision.Relay || collision == TileCollision.RecycleStation ||
                                collision == TileCollision.DropRelay)
                            {
                                // Ignore platforms, unless we are on the ground.
                                // Resolve the collision along the Y axis.
                                Position = new Vector2(Position.X, Position.Y + depth.Y);
                                if (depth.Y > 0)
                                {
                                    // A downward push means the head hit a ceiling. Setting
                                    // jumpTime to the limit makes the next DoJump step pass
                                    // MaxJumpTime and end the rise.
                                    jumpTime = MaxJumpTime; 
                                }

                                // Perform further collisions with the new bounds.
                                bounds = BoundingRectangle;
                            }
                        }
                        else if (collision == TileCollision.Wall || collision == TileCollision.Relay ||
                            collision == TileCollision.RecycleStation)
                        {
                            // Ignore platforms.
                            // Resolve the collision along the X axis.

                            if (bounds.Center.X < tile.Center.X && direction > 0 && bounds.Bottom - absDepthY > tile.Top)
                            {
                                // A side hit while walking into the tile, with the cleaner's
                                // bottom less the vertical overlap still below the tile's top,
                                // marks a wall ahead for Navigate to turn from.
                                collisionAngle = 1;
                            }
                            else if (bounds.Center.X > tile.Center.X && direction < 0 && bounds.Bottom - absDepthY > tile.Top)
                            {
                                collisionAngle = -1;
                            }
                            else
                                collisionAngle = 0;

                            // Drop relays are absent from this list, so they block vertically but
                            // not from the side.
                            Position = new Vector2(Position.X + depth.X, Position.Y);

                            // Perform further collisions with the new bounds.
                            bounds = BoundingRectangle;
                        }
                    }
                }
            }

            // Save the new bounds bottom.
            previousBottom = bounds.Bottom;
        }

        /// <summary>
        /// Called when the player has been killed.
        /// </summary>
        /// <param name="killedBy">
        /// The enemy who killed the player. This parameter is null if the player was
        /// not killed by an enemy (fell into a hole).
        /// </param>
        public void OnKilled(Enemy killedBy)
        {
            // Marks the cleaner dead and shows the death frame; Update stops choosing animations
            // while IsAlive is false.
            IsAlive = false;
            sprite.PlayAnimation(dieAnimation);
        }

        public void DoMarioJump()
        {
            // Moving Position by the same offset as the new Origin lines up the game-over draw,
            // which rotates about Origin.
            Origin = new Vector2(51, 77);
            Position += new Vector2(51, 77);
            
                // An upward kick; with collisions skipped after game over, the cleaner rises and
                // then falls off the screen while Update spins it.
                Velocity.Y = -500;
                sprite.PlayAnimation(dieAnimation);
        }

        public void DoVictoryAnim()
        {
            sprite.PlayAnimation(winAnimation);
        }

        /// <summary>
        /// Draws the animated cleaner, flipped to face its direction.
        /// </summary>
        public void Draw(float timestep, SpriteBatch spriteBatch)
        {
            // With direction 0 the previous flip is kept, so a stopped cleaner keeps facing the
            // way it last moved.
            if (direction > 0)
            {
                flip = SpriteEffects.None;
            }
            
            else if (direction < 0)
            {
                flip = SpriteEffects.FlipHorizontally;
            }

            if (!Engine.LevelDetails.GameOver)
            {
                sprite.Draw(timestep, spriteBatch, Position + Level.Offset, flip);
            }

            else
            {
                // The game-over path draws with Origin and Rotation so the death spin turns about
                // the chosen point.
                sprite.Draw(timestep, spriteBatch, Position + Level.Offset, flip, 1.0f, Origin, Rotation);
            }

            if (DrawController)
            {
                if (Playable)
                {
                    // The overlay follows the cleaner at a 40 by 10 pixel offset and is shown only
                    // under player control.
                    Controller.Position = Position + ControllerOffset;
                    Controller.Draw();
                }
            }
        }

        /// <summary>
        /// Tests only the cleaner's column, as a fractional tile value, against x1 to x2 inclusive.
        /// For example, with 64-pixel tiles, X = 100 gives 1.5625, which lies in the span 1 to 2.
        /// </summary>
        public bool positionInSpan(int x1, int x2, int y1, int y2)
        {
            float checkX = this.Position.X / Tile.Width;
            float checkY = this.Position.Y / Tile.Height;

            if (checkX >= x1 && checkX <= x2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Coroutine that flashes the controller overlay: on 0.2, off 0.2, on 0.2, off 0.2, then on
        /// for 1 before turning it off for good.
        /// </summary>
        public IEnumerator<YieldAction> BlinkController()
        {
            DrawController = true;
            yield return new WaitForUpdate(0.2f);
            DrawController = false;

            yield return new WaitForUpdate(0.2f);
            DrawController = true;
            yield return new WaitForUpdate(0.2f);
            DrawController = false;

            yield return new WaitForUpdate(0.2f);
            DrawController = true;
            yield return new WaitForUpdate(1f);
            DrawController = false;
        }
    }
}
