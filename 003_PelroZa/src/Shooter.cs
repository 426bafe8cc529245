/*
 * Drives the shooter character each frame, either from gamepad and keyboard input when Playable is
 * set or from an AI that steers by ray casts against enemies, walls and enemy air boxes. Update is
 * the entry point: it refreshes facing and muzzle-flash placement, then either reads input or runs
 * physics followed by Navigate, then picks an animation and counts down the flicker and
 * invincibility timers. ApplyPhysics moves the shooter, calls DoJump for player control and
 * resolves tile overlap in HandleCollisions, whose IsOnGround and collisionAngle results the AI
 * reads in the same frame. Navigate chains FindEnemies, CheckOnJump, CheckForStomp and
 * CheckEnemyAirbox, which share the Ray, distance and direction fields, so their order decides
 * which steering choice wins. Draw renders the sprite, the muzzle flash and an optional controller
 * overlay that the BlinkController coroutine toggles.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace PelroZa
{
	class Shooter
	{
		// Constants for controling horizontal movement
        private const float MaxMoveSpeed = 130.0f;

		/// <summary>
		/// Caps downward speed in both modes; for a Playable shooter the same clamp also caps
		/// upward speed before DoJump runs, while the AI clamp allows rises up to 800.
		/// </summary>
		private const float MaxFallSpeed = 400.0f;
		// Scale of gamepad input
		private const float MoveStickScale = 1.0f;

		/// <summary>
		/// Upward launch speed read by DoJump (negative Y is up on screen); ApplyPhysics overwrites
		/// it with JumpPlayable or JumpAI at the start of every step.
		/// </summary>
		private float JumpLaunchVelocity = -600.0f;
		private float JumpAI = -800.0f;
        private float JumpPlayable = -800.0f;
		/// <summary>
		/// Smaller hop used instead of JumpAI for one AI jump after CheckForStomp sets
		/// DoStompEnemy.
		/// </summary>
		private float JumpStomp = -400.0f;
		/// <summary>
		/// Pivot and spin angle used only by the game-over draw; DoMarioJump sets the pivot and
		/// Update adds 0.2 to the angle each game-over frame.
		/// </summary>
		private Vector2 Origin = Vector2.Zero;
		private float Rotation=0;
		private Animation idleAnimation;
		private Animation runAnimation;
		private Animation jumpAnimation;
		private Animation stunAnimation;
		private Animation riseAnimation;
		private Animation shootAnimation;
        private Animation winAnimation;
        private Animation dieAnimation;
        private Sprite Controller = new Sprite("Overlays/XboxControllerSmall");
        private Vector2 ControllerOffset = new Vector2(10, 10);      

        /// <summary>
        /// Chosen each Update from shotsFired: 2 up to 80 shots, 3.5 beyond that; passed to the
        /// muzzle flash draw.
        /// </summary>
        private float muzzleFlashScale = 1f;
        private SpriteEffects flip;
        private SpriteEffects muzzleFlip;
        public AnimationPlayer sprite;
        private Sprite muzzleFlash;

        private System.Random random;
        /// <summary>
        /// Ammunition cap; once shotsFired reaches it, DoShoot plays a click instead of firing.
        /// </summary>
        private int maxShots;
        /// <summary>
        /// The AI branches on this count: below 70 an EnemyFeet is shot on sight, above 80 an
        /// active ammo box becomes the preferred target, from 90 it is marked during navigation,
        /// and from 100 the AI no longer shoots.
        /// </summary>
        public int shotsFired;
        /// <summary>
        /// When set, Update takes movement from input and DoJump runs the held-button jump; when
        /// clear, Navigate steers the shooter.
        /// </summary>
        public bool Playable;

        /// <summary>
        /// Percent thresholds compared with Engine.mRandom.Next(0, 100) in CheckForJump: a roll
        /// above 15 (84 of 100 values) jumps toward a higher target row, and a roll above 85 (14 of
        /// 100) jumps otherwise.
        /// </summary>
        private int RandomJump = 85;
        private int RandomStay = 15;
        private bool EnemyFound = false;
        private bool DrawController = false;

        /// <summary>
        /// Counts down after each AI jump from jumpTimerStart; MarkTarget does nothing until it
        /// reaches zero, so the AI keeps its target for 0.85 seconds after jumping.
        /// </summary>
        private float jumpTimer = 0;
        private float jumpTimerStart = 0.85f;

        /// <summary>
        /// Update sets it to 1 or -1 from the sprite flip, so it keeps the last facing even while
        /// direction is 0; CheckForStomp's ray points along it.
        /// </summary>
        public float shootDirection = 1;

        private Vector2 Offset = Vector2.Zero;

        /// <summary>
        /// Set by DoShoot when a shot actually leaves; Navigate clears it first and only retargets
        /// a stationary shooter on a frame with no shot.
        /// </summary>
        private bool ShotFired = false;
        private bool wasJumping = false;
        /// <summary>
        /// Seconds the Playable jump button has been held in the current jump; HandleCollisions
        /// sets it to MaxJumpTime on a ceiling hit so the rise ends.
        /// </summary>
        private float jumpTime = 0;
        private float MaxJumpTime = 0.4f;
        /// <summary>
        /// Set by HandleCollisions to 1 or -1 when the shooter walks into a wall it faces; the AI
        /// branch of Update resets it to 0 before physics, so Navigate only sees the current
        /// frame's wall hit.
        /// </summary>
        private float collisionAngle = 0f;

		/// <summary>
		/// 10000 means "nothing hit" for ray distances. robotDistance holds the nearest enemy along
		/// the ray; robotDistanceNext holds the smallest stored DisToShooter of an EnemyFeet or
		/// EnemyKangaroo.
		/// </summary>
		private float robotDistance = 10000;
		private float robotDistanceNext = 10000;
		/// <summary>
		/// FindEnemies only turns around for an enemy behind that is more than this far along the
		/// backward ray.
		/// </summary>
		private float MinTurnDistance = 70;

        private int TileX;
        private int TileY;
        private int TargetTileY;
        private Target Target;
        private int startX;
        private int endX;
        public float hitAngle = 0;

        public float EnemiesWithMama=0;

        /// <summary>
        /// Durations in seconds that OnKilled loads into invincibleTime and flickerTime.
        /// </summary>
        public float startInvincibleTime = 2;
        public float startFlickerTime = 0.8f;
        public bool Flicker = true;
        /// <summary>
        /// Minimum seconds between shots; DoShoot reloads timeoutShoot with it after each shot.
        /// </summary>
        public float timeoutShootStart = 0.07f;

        public float direction = 1;

        /// <summary>
        /// FindEnemies rebuilds Ray along direction, then CheckForStomp rebuilds it along
        /// shootDirection; CheckEnemyAirbox reuses the latter, so the order of calls in Navigate
        /// matters.
        /// </summary>
        Ray Ray;
		Ray Ray2;

		bool ChangeDirection = false;
        Vector2 RayPos;
        float? rayDistance;
        float? rayDistance2;

		/// <summary>
		/// Index into Level.EnemyManager.Enemies of the nearest enemy hit by CheckForStomp's ray;
		/// robotHit tells whether any was hit.
		/// </summary>
		int robotID;
		bool robotHit;

        int enemiesOver;
        int enemiesUnder;

        private bool OnJumpTile = false;

        public bool Invincible;
        public float invincibleTime;
        public float flickerTime;

        public bool Stunned;

        float timeoutShoot = 0;

		public Level Level;
		public bool IsAlive;

		public Vector2 Position;
		/// <summary>
		/// Bottom edge of the bounds after the last collision pass; a tile counts as floor only if
		/// the shooter's bottom was at or above the tile's top before this step.
		/// </summary>
		float previousBottom;
		public Vector2 Velocity;
		Vector2 previousVelocity;

		private bool DoStompEnemy = false;

		KeyboardState lastKeyBoardState;
		KeyboardState keyboardState;
		GamePadState gamepadState;
		GamePadState lastGamepadState = new GamePadState();

		Vector2 startPos;
		public float Width;
		public float Height;

		/// <summary>
		/// Tile span covered by the bounding rectangle, recomputed by Navigate and
		/// HandleCollisions; right and bottom use ceiling minus one, so a Right equal to 2 tile
		/// widths gives ceiling(2) - 1 = 1 and the tile starting at that edge is excluded.
		/// </summary>
		public int leftTile;
		public int rightTile;
		public int topTile;
		public int bottomTile;
		
		
		private bool IsShooting = false;
        public bool IsOnGround;
        private float previousDirection = 0;

		float movement;

		public Microsoft.Xna.Framework.Rectangle BoundingRectangle
		{
			get
			{
                
                    // Position is rounded before the local box is added, so the rectangle lands on
                    // whole pixels; the box starts exactly at Position.X and localBounds.Y below
                    // Position.Y.
                    int left = (int)Math.Round(Position.X) + localBounds.X;
                    int top = (int)Math.Round(Position.Y) + localBounds.Y;

                    return new Microsoft.Xna.Framework.Rectangle(left, top, localBounds.Width, localBounds.Height);
                

				
			}
		}
		bool isJumping;
		Rectangle localBounds;
        /// <summary>
        /// 128-pixel squares that CheckForJump moves in front of the shooter: JumpBox ahead and 128
        /// above Position, DropBox one box ahead and starting 96 below Position.
        /// </summary>
        Rectangle JumpBox;
        Rectangle DropBox;
        int jumpTileTriggers;
        

        /// <summary>
        /// max sets the ammunition cap. LoadContent must run before the idle animation is played
        /// because LoadContent creates the animations.
        /// </summary>
        public Shooter(Level Level, Vector2 position, int max)
        {
            DropBox = new Rectangle((int)position.X, (int)position.Y, 128, 128);
            
			this.maxShots = max;
		
			this.Level = Level;
            random = new System.Random(32769314);
            JumpBox = new Rectangle((int)position.X, (int)position.Y, 128, 128);
			LoadContent();
			startPos = position;
			Position = position;
			Velocity = Vector2.Zero;
			IsAlive = true;
			sprite.PlayAnimation(idleAnimation);
			Offset.X = -32;
		}

        // Loads the textures for player animation
		public void LoadContent()
		{

			idleAnimation = new Animation("Sprites/Shooter/idle", 12);
			idleAnimation.mLoop = true;

			runAnimation = new Animation("Sprites/Shooter/run", 12);
			runAnimation.mLoop = true;

			shootAnimation = new Animation("Sprites/Shooter/fire", 4);
			shootAnimation.mLoop = true;

			winAnimation = new Animation("Sprites/Shooter/win", 8);
			winAnimation.mLoop = true;

			jumpAnimation = new Animation("Sprites/Shooter/jumpup", 3);
			stunAnimation = new Animation("Sprites/Shooter/knockdown", 9);
			riseAnimation = new Animation("Sprites/Shooter/recover", 21);
            dieAnimation = new Animation("Sprites/Shooter/shooter_death", 1);

            muzzleFlash = new Sprite("Sprites/Shooter/muzzleflash");
            muzzleFlash.visible = false;

			// The collision box is 25% of the idle frame width and the bottom 40% of its height; a
			// 200x200 frame would give a 50x80 box whose top is 120 below Position.
			int width = (int)(idleAnimation.mFrameWidth * 0.25);
			int left = (idleAnimation.mFrameWidth - width) / 2;
			int height = (int)(idleAnimation.mFrameHeight * 0.4);
            int top = idleAnimation.mFrameHeight - height;

			Height = height;
			Width = width;
			localBounds = new Rectangle(0, top, width, height);
		}


        /// <summary>
        /// Returns to the spawn point recorded by the constructor with no shots used and no
        /// rotation; flicker, invincibility, stun and targeting state are left as they are.
        /// </summary>
        public void Reset()
        {
            Offset.X = 32;
            this.Position = startPos;
            this.Velocity = Vector2.Zero;

            this.IsAlive = true;

            direction = 1;

            this.sprite.PlayAnimation(idleAnimation);
            this.shotsFired = 0;

            this.sprite.Animation.rotation = 0;
            
        }


        // Updates the players actions - i.e. movement and shooting
        public void Update(float timestep)
        {
            // A direction of 0 leaves both flips unchanged, so a stopped shooter keeps facing the
            // way it last moved.
            if (direction > 0)
            {
                flip = SpriteEffects.None;
                muzzleFlip = SpriteEffects.None;
    
            }
            else if (direction < 0)
            {
                flip = SpriteEffects.FlipHorizontally;
                muzzleFlip = SpriteEffects.FlipHorizontally;
            }


            // Change the muzzle flash position according to the amount of shots fired
            if (shotsFired <= 80)
            {
                // Past 80 shots the flash is drawn larger and higher, and when facing left it is
                // pushed further left (-240 instead of -140) to match the larger scale.
                muzzleFlashScale = 2f;
                muzzleFlash.offset.Y = -20;
                if (shootDirection == 1)
                {
                    muzzleFlash.offset.X = 55;
                }
                else
                {
                    muzzleFlash.offset.X = -140;
                }
            }
            else
            {
                muzzleFlashScale = 3.5f;
                muzzleFlash.offset.Y = -40;
                if (shootDirection == 1)
                {
                    muzzleFlash.offset.X = 55;
                }
                else
                {
                    muzzleFlash.offset.X = -240;
                }
            }
            


            // Hidden every frame before input and AI run; DoShoot shows it again only on a frame
            // that fires. Its position uses the bounds from before this frame's movement.
            muzzleFlash.visible = false;
            muzzleFlash.Position = new Vector2(BoundingRectangle.Location.X, BoundingRectangle.Location.Y);
            muzzleFlash.mEffect = muzzleFlip;


                // shootDirection follows the flip just set, so it stays 1 or -1 even when
                // direction is 0.
                if (flip == SpriteEffects.FlipHorizontally)
                {
                    shootDirection = -1;
                }
                else
                {
                    shootDirection = 1;
                }

                if (shootDirection < 0)
                {
                    Offset.X = -32;
                }
                else
                {
				Offset.X = -32;
                }
            


            // After game over no input or AI runs; physics still applies gravity, but ApplyPhysics
            // skips collisions, so the spinning shooter falls.
            if (!Engine.LevelDetails.GameOver)
            {
                IsShooting = false;

                // Calculate tile position
                TileX = (int)Position.X / Tile.Width;
                // TileX comes from Position.X, while TileY uses the vertical centre of the
                // collision box, which lies in the lower part of the sprite.
                TileY = BoundingRectangle.Center.Y / Tile.Height;

                // timeoutShoot counts down by the frame time; DoShoot fires only once it is at or
                // below zero.
                if (timeoutShoot > 0)
                {
                    timeoutShoot -= Engine.mDt;
                }

                // AI branch. GetInput still runs: outside hardcore mode it ignores input unless
                // Playable, but in hardcore mode it reads the stick and buttons, so LeftTrigger
                // can still fire.
                if (!Playable)
                {
                    if (!Engine.LevelDetails.LevelDone)
                    {
                        GetInput();
                    }

                    collisionAngle = 0;

                    if (jumpTimer > 0)
                    {
                        jumpTimer -= Engine.mDt;
                    }


                    // A Cleaner target is dropped once Level.EnemyActive is false; enemy and ammo
                    // box targets persist.
                    if (Target != Target.Enemy && !Level.EnemyActive && Target != Target.AmmoBox)
                    {
                        Target = Target.None;
                    }

                    // Saved before physics so Navigate can detect the frame a fall is stopped: a
                    // previous Y speed greater than the current one while grounded triggers
                    // MarkTarget.
                    previousVelocity = Velocity;

                    ApplyPhysics(timestep);

                    

                    // Navigate runs after physics so it sees this frame's IsOnGround and
                    // collisionAngle; while stunned the AI keeps its last direction, which
                    // OnKilled set to 0.
                    if (!Stunned)
                    {
                        if (!Engine.LevelDetails.LevelDone)
                        {
                            Navigate(timestep);
                        }
                        else
                        {
                            direction = 0;
                        }
                    }

                }
                else
                {
                    if (!Engine.LevelDetails.LevelDone && !Engine.LevelDetails.Paused)
                    {
                        GetInput();
                    }
                    // For a Playable shooter direction is the quantized stick value -1, 0 or 1, so
                    // ApplyPhysics moves at full speed or not at all.
                    direction = movement;
                    ApplyPhysics(timestep);

                }
            }
            else
            {
                // Adds 0.2 radians per Update to the draw rotation used by Draw after game over.
                Rotation += 0.2f;
                ApplyPhysics(timestep);
            }

            if (!Engine.LevelDetails.LevelDone)
            {
                if (!Stunned)
                {
                    if (IsAlive && IsOnGround)
                    {
                        // Running wins over shooting: the fire animation plays only while
                        // horizontal speed is at most 0.02. Only a Playable shooter switches back
                        // to idle here; the AI keeps whichever ground animation last played.
                        if (Math.Abs(Velocity.X) - 0.02f > 0)
                        {
                            sprite.PlayAnimation(runAnimation);
                        }
                        else if (IsShooting && Math.Abs(Velocity.X) - 0.02f <= 0)
                        {
                            
                                sprite.PlayAnimation(shootAnimation);

                           
                        }
                        else if(Playable && !Engine.LevelDetails.GameOver)
                        {
                            sprite.PlayAnimation(idleAnimation);
                        }
                    }
                    else if (IsAlive && !IsOnGround)
                    {
                        sprite.PlayAnimation(jumpAnimation);
                    }
                }
            }

            // When flickerTime runs out, the main animations are forced visible again; Flicker
            // starts true with flickerTime 0, so the first Update simply clears it.
            if (Flicker)
            {
                flickerTime -= Engine.mDt;

                if (flickerTime <= 0)
                {
                    flickerTime = 0;
                    Flicker = false;
                    idleAnimation.visible = true;
                    runAnimation.visible = true;
                    jumpAnimation.visible = true;
                    sprite.Animation.visible = true;
                }

            }

            if (Invincible)
            {
                invincibleTime -= Engine.mDt;

                if (invincibleTime <= 0)
                {
                    Invincible = false;
                    invincibleTime = 0;
                }
            }


            if (Engine.LevelDetails.LevelDone)
            {
                movement = 0;
                direction = 0;
            }
           
            // EnemiesWithMama is only ever added to by CheckEnemiesWithMama and compared with
            // zero, so clearing it here stops counts from carrying into the next frame.
            EnemiesWithMama = 0;

            // isJumping lasts one frame: a Playable shooter needs input to set it again each frame
            // to keep rising, and for the AI it only blocks a second DoJump within the same frame.
            isJumping = false;

            // Remembers the last non-zero walking direction.
            if (direction != 0)
            {
                previousDirection = direction;
            }
            
            
        }

        // Calculates the direction for movement (if not controlled)
		private void Navigate(float timestep)
		{
			// Tile span of the current bounds, shared with CheckOnJump through the leftTile to
			// bottomTile fields.
			Rectangle bounds = BoundingRectangle;

            leftTile = (int)Math.Floor((float)bounds.Left / Tile.Width);
            rightTile = (int)Math.Ceiling(((float)bounds.Right / Tile.Width)) - 1;
            topTile = (int)Math.Floor((float)bounds.Top / Tile.Height);
            bottomTile = (int)Math.Ceiling(((float)bounds.Bottom / Tile.Height)) - 1;

            ShotFired = false;

            // A grounded shooter whose fall was just stopped retargets; otherwise a wall hit
            // reported by HandleCollisions turns it away from the wall.
            if (previousVelocity.Y > Velocity.Y && IsOnGround)
            {
                MarkTarget();
            }
            else if (collisionAngle < 0)
            {
                direction = 1;
            }
            else if (collisionAngle > 0)
            {
                direction = -1;
            }


            // Each step can overwrite direction, so later steps win: FindEnemies may turn toward
            // an enemy behind, CheckOnJump may jump or reverse at jump tiles, CheckForStomp stops
            // to shoot or stomps, and CheckEnemyAirbox turns away from air boxes.
            FindEnemies();

            CheckOnJump(bounds);

                CheckForStomp();


                CheckEnemyAirbox();
            

            
    		// From 90 shots an active ammo box is targeted; from 100 MarkAmmo is called whenever
    		// the box is not already the target, and it does nothing if the box is inactive.
    		if (shotsFired >= 90 && Target != Target.AmmoBox && Level.ammoBox.active)
    		{
               MarkAmmo();
    		}
			if (shotsFired >= 100 && Target != Target.AmmoBox)
    		{
    			MarkAmmo();
    		}

            // A shooter left standing with no enemy in line and no shot this frame picks a new
            // target.
            if (direction == 0 && !ShotFired && !EnemyFound)
            {
                MarkTarget();
            }


            

		}


        /// <summary>
        /// Each enemy air box is acted on only once: ShooterCollide is set on the first overlap or
        /// close ray hit.
        /// </summary>
        private void CheckEnemyAirbox()
        {
            
                foreach (Enemy enemy in Level.EnemyManager.Enemies)
                {
                    if (enemy.airBox.IsActive() && !enemy.airBox.ShooterCollide)
                    {



                        Vector2 depth = RectangleExtensions.GetIntersectionDepth(BoundingRectangle, enemy.airBox.BoundingRectangle);

                        if (depth != Vector2.Zero)
                        {
                            enemy.airBox.ShooterCollide = true;


                            // An X overlap between 32 and 64 pixels turns the shooter the way the
                            // depth points: a negative depth while not moving left turns it left,
                            // a positive depth while not moving right turns it right; other
                            // overlaps only mark the box.
                            if (depth.X < -32 && depth.X > -64 && direction >= 0)
                            {
                                direction = -1;
                            }
                            else if (depth.X > 32 && depth.X < 64 && direction <= 0)
                            {
                                direction = 1;
                            }
                        }

                        else
                        {

                            // Without overlap, Ray as last set by CheckForStomp is tested; a hit
                            // closer than 50 reverses direction, and a stopped shooter starts
                            // moving right.
                            rayDistance = Level.Intersects(enemy.airBox.BoundingRectangle, Ray);

                            if (rayDistance != null)
                            {
                                if (rayDistance.Value < 50)
                                {
                                    enemy.airBox.ShooterCollide = true;

                                    if (direction > 0)
                                        direction = -1;
                                    else
                                        direction = 1;
                                    // Stops scanning after the first close ray hit, so at most one
                                    // air box reverses the shooter by ray per frame.
                                    break;
                                }
                            }
                        }
                    }       
                }
            
        }


        /// <summary>
        /// Picks the nearest living enemy hit by a ray along shootDirection from Position.Y + 90,
        /// checks that no blocking tile on the shooter's row is nearer, then decides by enemy type
        /// whether to stop and shoot, keep walking, stomp-jump or go for ammo.
        /// </summary>
        private void CheckForStomp()
        {
            RayPos.X = Position.X + Width / 2;
            RayPos.Y = Position.Y + 90;
            robotDistance = 10000;
            robotDistanceNext = 10000;
            robotID = 0;
            robotHit = false;
            EnemyFound = false;
            Ray = new Ray(new Vector3(RayPos.X, RayPos.Y, 0), new Vector3(shootDirection, 0, 0));


            // Each time a nearer enemy is found, its DisToShooter is set to the new nearest
            // distance.
            for (int i = 0; i < Level.EnemyManager.MaxTotalEnemies; i++)
            {
                if (Level.EnemyManager.Enemies[i].IsAlive)
                {

                    rayDistance = Level.Intersects(Level.EnemyManager.Enemies[i].BoundingRectangle, Ray);

                    if (rayDistance != null)
                    {
                        if (Level.EnemyManager.Enemies[i].IsAlive)
                        {
                            if (rayDistance.Value < robotDistance)
                            {
                                robotDistance = rayDistance.Value;
                                Level.EnemyManager.Enemies[i].DisToShooter = robotDistance;
                                robotID = i;
                                robotHit = true;
                            }
                        }
                    }
                }
            }

            // robotDistanceNext is the smallest stored DisToShooter among living EnemyFeet and
            // EnemyKangaroo, which decides whether ammunition is spent in the EnemyHead and
            // EnemyFeet branches.
            for (int i = 0; i < Level.EnemyManager.MaxTotalEnemies; i++)
            {
                if (Level.EnemyManager.Enemies[i].IsAlive)
                {
                    if (Level.EnemyManager.Enemies[i] is EnemyFeet || Level.EnemyManager.Enemies[i] is EnemyKangaroo)
                    {
                        if (Level.EnemyManager.Enemies[i].DisToShooter < 10000 && Level.EnemyManager.Enemies[i].DisToShooter < robotDistanceNext)
                            robotDistanceNext = Level.EnemyManager.Enemies[i].DisToShooter;
                    }
                }
            }



            if (robotHit)
            {
                float wallDistance = 10000;

                /*
                * CHECK IF ANY WALLS ARE BETWEEN THE SHOOTER AND ENEMY
                * IF THERE IS A WALL IN BETWEEN THE SHOOTER CANNOT HIT THE ENEMY
                */
                if (shootDirection < 0)
                {
                    startX = 0;
					endX = TileX;
                }
				else if (shootDirection > 0)
                {
					startX = TileX;
                    endX = Level.MapWidth;
                }

				// Scans only the facing half of the shooter's row, columns 0 to TileX - 1 when
				// facing left or TileX to the last column when facing right, for the nearest wall,
				// relay or recycle station hit by the ray.
				for (int i = startX; i < endX; i++)
				{
					if (Level.tiles[i, TileY].Collision == TileCollision.Wall
						|| Level.tiles[i, TileY].Collision == TileCollision.Relay
						|| Level.tiles[i, TileY].Collision == TileCollision.RecycleStation)
					{
						Rectangle wall = Level.GetBounds(i, TileY);
						rayDistance = Level.Intersects(wall, Ray);

						if (rayDistance != null)
						{
							if (rayDistance.Value < wallDistance)
							{
								wallDistance = rayDistance.Value;
							}
						}
					}
				}

				// The enemy counts as found only when it is nearer than every blocking tile;
				// EnemyFound then stops Navigate from retargeting a stationary shooter.
				if (robotDistance < 10000 && robotDistance < wallDistance)
				{
					EnemyFound = true;
                    

                    // Shoots only while some EnemyFeet or EnemyKangaroo has a recorded distance
                    // under 10000 and fewer than 100 shots are used, otherwise keeps walking
                    // toward the enemy; a grounded shooter stops while firing.
                    if (Level.EnemyManager.Enemies[robotID] is EnemyHead)
                    {
                        if (robotDistanceNext < 10000 && shotsFired < 100)//shoot only if enough ammunition left
                        {
                            if (IsOnGround)
                            {
                                direction = 0;
                            }
                            DoShoot();

                        }
                        else
                        {
                            direction = shootDirection;
                        }

                        // The stomp range depends on facing: within 60 when the enemy faces the
                        // other way, within 30 when it faces the same way. At distance 45 with
                        // shootDirection 1 and an enemy facing -1, it stomp-jumps. return ends
                        // only this method, so Navigate still runs CheckEnemyAirbox.
                        if (robotDistance < 60 && Level.EnemyManager.Enemies[robotID].direction != shootDirection && IsOnGround)
                        {
                            DoStompEnemy = true;
                            DoJump();
                            return;
                        }
                        else if (robotDistance < 30 && shootDirection == Level.EnemyManager.Enemies[robotID].direction && IsOnGround)
                        {
                            DoStompEnemy = true;
                            DoJump();
                            return;
                        }


                    }







                    else if (Level.EnemyManager.Enemies[robotID] is EnemyFeet)
                    {
                        
                        // Below 70 shots an EnemyFeet is shot at once, after saving the walking
                        // direction, and the stomp checks below are skipped.
                        if (shotsFired < 70)
                        {
                            if (IsOnGround)
                            {
                                if (direction != 0)
                                {
                                    previousDirection = direction;
                                }
                                direction = 0;
                            }

                            DoShoot();
                            return;
                        }
                            
                        else if (robotDistanceNext < 10000 && shotsFired < 100)//shoot only if enough ammunition left
                        {
                            if (IsOnGround)
                            {
                                direction = 0;
                            }
                            DoShoot();

                        }
                        else
                        {
                            direction = shootDirection;
                        }

                        // Unlike the EnemyHead case, the enemy's facing does not affect the stomp
                        // range here.
                        if (robotDistance < 60 && robotDistance > 30 && IsOnGround)
                        {
                            DoStompEnemy = true;
                            DoJump();
                            return;
                        }
                        else if (robotDistance < 30 && IsOnGround)
                        {
                            DoStompEnemy = true;
                            DoJump();
                            return;
                        }
                    }
					else //mama or jet (flying)
					{
						// jump if cannot shoot
						if (robotDistance < 40 && shotsFired >= 100)
						{
                            
							// For any other enemy type: with ammunition left the shooter stops and
							// fires; without it the shooter jumps when closer than 40, and
							// otherwise retargets, which picks the ammo box when it is active.
							DoJump();
                            return;
								
						}
						// if it is flying and can still shoot then stop
                        else if (shotsFired < 100)
                        {
                            if(IsOnGround)
                            {
                                direction = 0;
                            }
                            DoShoot();
                        }
                        // go for ammo Box
						else
						{
						    MarkTarget();
						}
					}
                    
				}
            }
            else
            {
                // No enemy in line: a stopped shooter starts walking the way it faces.
                if(direction == 0)
                {
                    direction = shootDirection;
                }
            }

        }


        /// <summary>
        /// Checks the tiles under the bounds for jump tiles matching the walking direction (left
        /// tiles while moving left, right tiles while moving right) and calls CheckForJump when the
        /// horizontal overlap depth is 10 to 16 pixels, negative for right tiles.
        /// </summary>
        private void CheckOnJump(Rectangle bounds)
        {
            
            for (int y = topTile; y <= bottomTile; ++y)
            {
                for (int x = leftTile; x <= rightTile; ++x)
                {
                    int i = Engine.mRandom.Next(0, 100);
                    TileCollision collision = Level.GetCollision(x, y);

                    if (collision == TileCollision.JumpTileLeft && direction < 0 && !OnJumpTile)
                    {
                        Rectangle wall = Level.GetBounds(x, y);
                        Vector2 depth = RectangleExtensions.GetIntersectionDepth(bounds, wall);

                        if (depth.X != 0f && depth.X > 10 && depth.X < 16)
                        {
                            jumpTileTriggers += 1;
                            CheckForJump();
                        }
                    }

                    else if (collision == TileCollision.JumpTileRight && direction > 0 && !OnJumpTile)
                    {

                        Rectangle wall = Level.GetBounds(x, y);
                        Vector2 depth = RectangleExtensions.GetIntersectionDepth(bounds, wall);

                        if (depth.X != 0f && depth.X < -10 && depth.X > -16)
                        {
                            jumpTileTriggers += 1;
                            CheckForJump();
                        }
                    }
                }
            }

            // jumpTileTriggers counts jump tiles triggered this frame. OnJumpTile stays set while any
            // trigger occurs, which blocks CheckForJump from firing again in the following frames.
            if (jumpTileTriggers != 0)
            {
                OnJumpTile = true;
            }
            else
            {
                OnJumpTile = false;
            }

            jumpTileTriggers = 0;
        }


        /// <summary>
        /// Runs only while grounded: casts one ray forward along direction and one backward, finds
        /// the nearest blocking tile on the shooter's row in each direction, and turns around when
        /// an unobstructed enemy is behind and none is ahead.
        /// </summary>
        private void FindEnemies()
        {

			if (IsOnGround)
			{
				ChangeDirection = false;
        		RayPos.X = Position.X + Width / 2;
        		RayPos.Y = Position.Y + 90;
        		robotDistance = 10000;
				robotID = 0;
				robotHit = false;
				Ray = new Ray(new Vector3(RayPos.X, RayPos.Y, 0), new Vector3(direction, 0, 0));
				Ray2 = new Ray(new Vector3(RayPos.X, RayPos.Y, 0), new Vector3(-direction, 0, 0));

				float wallDistance = 10000;
				float wallDistance2 = 10000;
        		for (int i = 0; i < Level.MapWidth; i++)
        		{
					if (Level.tiles[i, TileY].Collision == TileCollision.Wall
						|| Level.tiles[i, TileY].Collision == TileCollision.Relay
						|| Level.tiles[i, TileY].Collision == TileCollision.RecycleStation)
					{
						Rectangle wall = Level.GetBounds(i, TileY);
						rayDistance = Level.Intersects(wall, Ray);
						rayDistance2 = Level.Intersects(wall, Ray2);
	
						if (rayDistance != null)
						{
							if (rayDistance.Value < wallDistance)
							{
								wallDistance = rayDistance.Value;
							}
						}
						if (rayDistance2 != null)
						{
							if (rayDistance2.Value < wallDistance2)
							{
								wallDistance2 = rayDistance2.Value;
							}
						}
					}
				}

				// An unobstructed enemy ahead ends the scan with ChangeDirection false, overriding
				// any enemy behind found earlier in the array; enemies behind within
				// MinTurnDistance or past a wall are ignored.
				for (int i = 0; i < Level.EnemyManager.MaxTotalEnemies; i++)
				{
					if (Level.EnemyManager.Enemies[i].IsAlive)
					{

						rayDistance = Level.Intersects(Level.EnemyManager.Enemies[i].BoundingRectangle, Ray);
                        rayDistance2 = Level.Intersects(Level.EnemyManager.Enemies[i].BoundingRectangle, Ray2);
                        
                            if (rayDistance != null)
                            {
                                if (wallDistance > rayDistance.Value)
							{
									ChangeDirection = false;
									break;
        		}
							}
                        if (rayDistance2 != null)
                        {
                            if (rayDistance2.Value > MinTurnDistance)
                            {
                                if (wallDistance2 > rayDistance2.Value)
                                {
                                    ChangeDirection = true;
                                    robotDistance = rayDistance2.Value;
							}
							}
							}
						
						}
					}

				// Heading for the ammo box takes priority over turning toward an enemy behind.
				if (ChangeDirection)
				{
					if (Target != Target.AmmoBox)
					{
						direction = -direction;
        		}
				}
			}
        }
        

        

        /// <summary>
        /// Reached from CheckOnJump at a jump tile. It first picks a target and TargetTileY (ammo
        /// box above 80 shots, the Cleaner's row if enemies share it, otherwise one row toward most
        /// enemies), then uses JumpBox and DropBox to decide whether to jump, reverse or carry on.
        /// </summary>
        private void CheckForJump()
        {
            
            if (!OnJumpTile)
            {

            CheckEnemiesWithMama();
                    
                    

                if (shotsFired > 80 && Level.ammoBox.active)
                {
                    Target = Target.AmmoBox;
                    TargetTileY = Level.ammoBox.TileY;
                }

                
                else if (EnemiesWithMama > 0)
                {
                    Target = Target.Cleaner;
                    TargetTileY = Level.Cleaner.TileY;
                }

                else if (Level.EnemyActive)
                {
                    Target = Target.Enemy;
                    FindClosestEnemyPlane();
        		}
        		else
                {
                    Target = Target.None;
                }




                if (Target == Target.Enemy)
                {
                    FindClosestEnemyPlane();
                }
                


                // With Target None, TargetTileY keeps its previous value and still drives the
                // random choice below.
                bool shouldJump = true;
                bool dropDown = false;
                bool goBack = false;

                // Facing right, JumpBox starts 60 ahead of Position.X; facing left it starts 135
                // behind it. Both sit 128 above, while DropBox sits a full box width to the side
                // and 96 below.
                if (direction > 0)
                {
                    JumpBox.X = (int)Position.X + 60;
                    JumpBox.Y = (int)Position.Y - 128;
                    DropBox.X = (int)Position.X + 128;
                    DropBox.Y = (int)Position.Y + 96;
                }
                else
                {
                    JumpBox.X = (int)Position.X - 135;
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
                            shouldJump = false;
                        }

                        // For a living enemy ahead and below on another row while grounded, a coin
                        // flip either reverses now or marks a drop-down, which only takes effect
                        // if the jump is also blocked.
                        if (enemy.BoundingRectangle.Intersects(DropBox) && enemy.TileY != TileY && IsOnGround)
                        {
                            if (Engine.mRandom.Next(0, 2) > 0)
                            {
                                direction = -direction;
                            }
                            else
                            {
                                goBack = true;
                                dropDown = true;
                            }
                        }
                    }
                }
                // When an enemy occupies the landing area, a pending drop-down reverses direction;
                // without one the shooter just walks on.
                if (!shouldJump)
                {
                    if (dropDown)
                    {
                        direction = -direction;
                        goBack = false; //we are not going back just dropping down
                    }
                }
                
                else
                {
                    if (shouldJump)
                    {

                        int randomNumber = Engine.mRandom.Next(0, 100);

                        // A smaller tile Y is higher up. A target above makes a jump likely, on
                        // rolls 16 to 99 (84%); otherwise only rolls 86 to 99 jump (14%).
                        if (TargetTileY < TileY)
                        {
                            if (randomNumber > RandomStay)
                            {
                                DoJump();
                            }
                        }
                        else if (randomNumber > RandomJump)
                        {
                            DoJump();
                        }
                    }
                    else if (goBack)
                    {
                        DoJump();
                    }
                }
            }
        }
        


        // Finds the closes enemy to the player
        private void FindClosestEnemy()
        {
            // Only while grounded: finds the living enemy with the smallest column gap under 100
            // and walks toward it. At TileX 10 with enemies in columns 14 then 7, distance becomes
            // -4 and then 3, so direction is -1. An enemy in the same column, or none in range,
            // sets Target None.
            if (!Stunned)
            {
                if (IsOnGround)
                {
                    Target = Target.Enemy;
                    int distance = 100;

                    foreach (Enemy enemy in Level.EnemyManager.Enemies)
                    {
                        if (enemy.IsAlive)
                        {

                            if (Math.Abs(TileX - enemy.TileX) < Math.Abs(distance))
                            {
                                distance = TileX - enemy.TileX;
                            }
                        }
                    }

                    if (distance < 0)
                    {
                        direction = 1;
                    }
                    else if (distance > 0 && distance < 100)
                    {
                        direction = -1;
                    }
                    else
                    {
                        Target = Target.None;
                    }
                }

            }
        }


        /// <summary>
        /// Counts living enemies above against those on or below the shooter's row and sets
        /// TargetTileY one row toward the larger group; ties, including none, go down. Target
        /// becomes Enemy if any enemy is alive.
        /// </summary>
        private void FindClosestEnemyPlane()
        {
            if (!Stunned)
            {
                enemiesUnder = 0;
                enemiesOver = 0;

                foreach (Enemy enemy in Level.EnemyManager.Enemies)
                {

                    if (enemy.IsAlive)
                    {
                        if (enemy.TileY < TileY)
                        {

                            enemiesOver += 1;
                            Target = Target.Enemy;
                        }
                        else
                        {
                            enemiesUnder += 1;
                            Target = Target.Enemy;
                        }
                    }
                }

                if (enemiesOver > enemiesUnder)
                {
                    TargetTileY = TileY - 1;
                }
                else
                {
                    TargetTileY = TileY + 1;
                }
            }
        }


        /// <summary>
        /// Ignored while jumpTimer runs. Priority: the ammo box above 80 shots when active, then
        /// the Cleaner if enemies share its row, then the nearest enemy while under 100 shots, else
        /// None.
        /// </summary>
        public void MarkTarget()
        {
            if (jumpTimer <= 0)
            {
                CheckEnemiesWithMama();

                if (shotsFired > 80 && Level.ammoBox.active)
                {
                    MarkAmmo();
                }
                else if (EnemiesWithMama > 0)
                {
                    MarkMama();
                }
                else if (Level.EnemyActive && shotsFired < 100)
                {
                    FindClosestEnemy();
				}
				else
                {
                    Target = Target.None;
                }
            }
        }
        
        /// <summary>
        /// Walks toward the Cleaner's column; when already in that column it goes left.
        /// </summary>
        private void MarkMama()
        {
            
            Target = Target.Cleaner;
            TargetTileY = Level.Cleaner.TileY;

            if (Level.Cleaner.TileX > TileX)
            {
                direction = 1;
            }
            else
            {
                direction = -1;
            }
            
        }

        /// <summary>
        /// Walks toward the ammo box column, going left when already in it; nothing changes when
        /// the box is inactive.
        /// </summary>
        private void MarkAmmo()
        {
            if (Level.ammoBox.active)
            {
                Target = Target.AmmoBox;
                TargetTileY = Level.ammoBox.TileY;
                if (Level.ammoBox.TileX > TileX)
                {

                    direction = 1;
                }
                else
                {
                    direction = -1;
                }
            }
            
        }

        /// <summary>
        /// Adds to, rather than sets, the count of living enemies on the Cleaner's row; Update
        /// zeroes the total each frame.
        /// </summary>
        private void CheckEnemiesWithMama()
        {
            foreach (Enemy enemy in Level.EnemyManager.Enemies)
            {
                if (enemy.IsAlive)
                {
                    if (enemy.TileY == Level.Cleaner.TileY)
                    {
                        EnemiesWithMama += 1;
                    }
                }
            }
        }




        /// <summary>
        /// Turns one controller and the keyboard into movement, the one-frame isJumping flag and
        /// shots.
        /// </summary>
        public void GetInput()
        {
            

            // Hardcore mode uses the controller at Engine.PlayerStartIndex, with LeftShoulder to
            // jump and LeftTrigger to fire, whether or not the shooter is Playable.
            if (Engine.LevelDetails.HardcoreMode)
            {
                gamepadState = GamePad.GetState(Engine.PlayerStartIndex);

                if (!Stunned && !Engine.LevelDetails.GameOver)
                {
                    if (!Engine.LevelDetails.LevelDone)
                    {
                        this.movement = gamepadState.ThumbSticks.Left.X;
                    }

                    // The stick is quantized: a reading smaller than the deadzone gives 0 and one
                    // beyond it gives 1 or -1, so speed is all or nothing.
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

                    if (gamepadState.IsButtonDown(Buttons.LeftShoulder))
                    {
                        isJumping = true;
                    }

                    if (gamepadState.IsButtonDown(Buttons.LeftTrigger))
                    {
                        DoShoot();
                    }

                }

                // Pause fires on the press edge of Start, compared with the state saved at the end
                // of the previous call.
                if (gamepadState.IsButtonDown(Buttons.Start) && lastGamepadState.IsButtonUp(Buttons.Start))
                {
                    Engine.LevelDetails.Paused = true;
                }

                lastGamepadState = GamePad.GetState(Engine.PlayerStartIndex);
            }
            else
            {
                // Without a chosen shooter player, gamepadState keeps its last value and
                // lastGamepadState is not refreshed.
                if (Engine.LevelDetails.shooterChosen)
                {
                    gamepadState = GamePad.GetState((PlayerIndex)Engine.LevelDetails.shooterIndex);
                }
                keyboardState = Keyboard.GetState();
                if (!Engine.LevelDetails.GameOver && this.Playable)
                {
                    if (!Stunned)
                    {

                        if (!Engine.LevelDetails.LevelDone)
                        {
                            this.movement = gamepadState.ThumbSticks.Left.X;
        }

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


						if (gamepadState.IsButtonDown(Buttons.A) || keyboardState.IsKeyDown(Keys.W))
						{
							isJumping = true;
						}

						if (gamepadState.IsButtonDown(Buttons.X)
							|| gamepadState.IsButtonDown(Buttons.RightTrigger)
							|| Keyboard.GetState().IsKeyDown(Keys.Space))
						{
							DoShoot();
						}

					}

            
					// Y on its press edge, with the previous state connected and no player
					// controlling the Cleaner, flags Level.SwitchActive and plays the switch
					// sound.
					if (gamepadState.IsButtonDown(Buttons.Y)
						&& lastGamepadState.IsButtonUp(Buttons.Y)
						&& lastGamepadState.IsConnected
						&& !Engine.LevelDetails.cleanerChosen)
					{
						
						Level.SwitchActive = true;
						Engine.Sound.PlaySound("switch_char_mama");
            }
				}

				// Pausing also makes the shooter's controller the starting player index.
				if (gamepadState.IsButtonDown(Buttons.Start) && lastGamepadState.IsButtonUp(Buttons.Start))
             {
					Engine.LevelDetails.Paused = true;
					Engine.PlayerStartIndex = (PlayerIndex)Engine.LevelDetails.shooterIndex;
				}

				if (Engine.LevelDetails.shooterChosen)
             {
					lastGamepadState = GamePad.GetState((PlayerIndex)Engine.LevelDetails.shooterIndex);
				}
				lastKeyBoardState = Keyboard.GetState();
			}
		}


		/// <summary>
		/// IsShooting is set on every call, so the fire animation plays even during the cooldown. A
		/// shot counts only when the cooldown has expired and shotsFired is below maxShots; it then
		/// notifies Level.OnShotFired, restarts the cooldown and shows the flash. When empty, the
		/// cooldown is not restarted, so the click can repeat on every call.
		/// </summary>
		void DoShoot()
        {
            IsShooting = true;
            if (timeoutShoot <= 0)
            {
                if (shotsFired < maxShots)
                {
                    shotsFired += 1;
					Level.OnShotFired(this);
                    timeoutShoot = timeoutShootStart;
                    muzzleFlash.visible = true;
                    ShotFired = true;
                    
                }
                else
                {
                    Engine.Sound.PlaySound("gunclick");
                }
			}
		}


		/// <summary>
		/// Horizontal speed is direction times 130, so direction -1 with a 0.02 step moves 2.6
		/// pixels left before rounding.
		/// </summary>
		public void ApplyPhysics(float timestep)
        {
            float time;

            // Moves by Engine.Timestep; with Level.FreezeTime set, a zero timestep halts movement
            // and a positive one still uses Engine.Timestep.
            if (!this.Level.FreezeTime)
                time = Engine.Timestep;
            else
            {
                time = timestep;
                if (timestep > 0.0)
                    time = Engine.Timestep;
            }
            Vector2 previousPosition = Position;
            Velocity.X = direction * MaxMoveSpeed;

            if (Playable)
            {
                JumpLaunchVelocity = JumpPlayable;
                // DoJump runs after this clamp, so a Playable jump's upward speed of up to 800
                // applies unclamped for this step; once the jump ends, the next clamp limits the
                // rise to 400.
                Velocity.Y = MathHelper.Clamp(Velocity.Y + Engine.Gravity, -MaxFallSpeed, MaxFallSpeed);
                DoJump();
            }
            else
            {
                JumpLaunchVelocity = JumpAI;
                // The AI may rise at up to 800, matching JumpAI.
                Velocity.Y = MathHelper.Clamp(Velocity.Y + Engine.Gravity, -800f, MaxFallSpeed);
            }
            Velocity.X = MathHelper.Clamp(Velocity.X, -MaxMoveSpeed, MaxMoveSpeed);
            Position += Velocity * time;
                // Rounding to whole pixels keeps BoundingRectangle and tile maths on integers; a
                // per-step move under half a pixel is lost.
                Position = new Vector2((float) Math.Round(Position.X), (float) Math.Round(Position.Y));
            // After game over, collisions are skipped and the shooter falls through the level.
            if (!Engine.LevelDetails.GameOver)
                HandleCollisions();
            // An axis that ends where it started, as when a floor pushes the shooter back up, has
            // its speed zeroed, so gravity does not build up while grounded.
            if (Position.X == previousPosition.X)
                Velocity.X = 0.0f;
            if (Position.Y == previousPosition.Y)
                Velocity.Y = 0.0f;
		}

        /// <summary>
        /// In player mode, while isJumping is set each frame, jumpTime grows and upward speed
        /// shrinks from JumpLaunchVelocity toward 0 over MaxJumpTime; releasing the button or
        /// running past MaxJumpTime resets jumpTime. In AI mode there is a single fixed launch,
        /// allowed once per frame and only from the ground.
        /// </summary>
        private void DoJump()
        {
            if(Playable)
            {
			if (this.isJumping)
			{
				// A jump starts only on the first held frame while grounded (wasJumping clear) and
				// continues while jumpTime is positive; the sound and dust animation play once, at
				// jumpTime 0.
				if (!this.wasJumping && this.IsOnGround || this.jumpTime > 0.0)
				{
					if (this.jumpTime == 0.0)
					{
						Engine.Sound.PlaySound("jump");
						Engine.AnimationManager.AddAnimation("JumpCloud", this.Position + new Vector2(0.0f, 64f));
					}
					this.jumpTime += Engine.mDt;
					this.sprite.PlayAnimation(this.jumpAnimation);
				}
				if (0.0f < this.jumpTime && this.jumpTime <= this.MaxJumpTime)
				{
					// Held for 0.2 of 0.4 seconds: 0.5^0.85 is about 0.555, so the speed is -800
					// times 0.445, about -356.
					this.Velocity.Y = this.JumpLaunchVelocity * (1.0f - (float)Math.Pow(this.jumpTime / this.MaxJumpTime, 0.85f));
				}
				else
					this.jumpTime = 0.0f;
			}
			else
				this.jumpTime = 0.0f;
			this.wasJumping = this.isJumping;
		}
            else
            {
                // Because Update clears isJumping at the end of each frame, this check only blocks
                // a second AI jump within the same frame.
                if (this.isJumping || !this.IsOnGround)
                    return;
            
                if (DoStompEnemy)
                {
                    
                    Velocity.Y = JumpStomp;
                    DoStompEnemy = false;
                }
                else
                {
                    this.Velocity.Y = this.JumpLaunchVelocity;
                }
                this.isJumping = true;
                Engine.Sound.PlaySound("jump");
                Engine.AnimationManager.AddAnimation("JumpCloud", this.Position + new Vector2(0.0f, 64f));
                this.sprite.PlayAnimation(this.jumpAnimation);
                // Starts the 0.85-second pause during which MarkTarget does nothing.
                this.jumpTimer = this.jumpTimerStart;
            }
		}

		/// <summary>
		/// Pushes the shooter out of every non-passable tile its bounds touch, one tile at a time
		/// along the shallower axis, and recomputes IsOnGround from scratch. Bounds are refreshed
		/// after each push so later tiles see the corrected position.
		/// </summary>
		private void HandleCollisions()
		{
			Rectangle bounds = this.BoundingRectangle;

            this.leftTile = (int)Math.Floor((float)bounds.Left / Tile.Width);
            this.rightTile = (int)Math.Ceiling((float)bounds.Right / Tile.Width) - 1;
            this.topTile = (int)Math.Floor((float)bounds.Top / Tile.Height);
            this.bottomTile = (int)Math.Ceiling((float)bounds.Bottom / Tile.Height) - 1;

            IsOnGround = false;


            for (int y = topTile; y <= bottomTile; y++)
            {
                for (int x = leftTile; x <= rightTile; x++)
				{

                    TileCollision collision = Level.GetCollision(x, y);

                    if (collision != TileCollision.Passable)
					{
                        // Get the rectangle bounds of the tile
                        Rectangle wall = Level.GetBounds(x, y);

                        // Calculate how deep the player is in the tile
                        Vector2 depth = RectangleExtensions.GetIntersectionDepth(bounds, wall);

                        if (depth != Vector2.Zero)
						{

                            float absDepthX = Math.Abs(depth.X);
                            float absDepthY = Math.Abs(depth.Y);

                            // Resolve the collision along the shallower axis
                            if (absDepthY < absDepthX)
							{

                                // Less overlap in the Y axis which means top/bottom collision, check for ground as well
                                if (previousBottom <= wall.Top &&
                                        (collision != TileCollision.JumpTileLeft &&
                                         collision != TileCollision.JumpTileRight))
									{
                                    // Jump tiles never count as ground; any other tile does when
                                    // the shooter's bottom was at or above its top before this
                                    // step, and once IsOnGround is set, vertical overlaps with
                                    // later tiles are resolved too.
                                    IsOnGround = true;
                                }
                                // Only resolve if "wall", on the ground or special collision
                                if (collision == TileCollision.Wall || IsOnGround ||
                                        collision == TileCollision.Relay || collision == TileCollision.RecycleStation ||
                                        collision == TileCollision.DropRelay)
                                {
                                    // A positive Y depth pushes the shooter down, meaning it
                                    // struck a tile from below; setting jumpTime to MaxJumpTime
                                    // ends a Playable jump's rise on the next frame.
                                    if (depth.Y > 0)
                                    {
                                        jumpTime = MaxJumpTime;
                                    }
                                    Position = new Vector2(Position.X, Position.Y + depth.Y);
                                    // Recalculate the bounds if the position is updated
                                    bounds = this.BoundingRectangle;
                                }
							}
							else
							{

                                if (collision == TileCollision.Wall || collision == TileCollision.Relay || collision == TileCollision.RecycleStation)
                                {
                                    // Hit wall on the side
                                    if (bounds.Center.X < wall.Center.X && this.shootDirection > 0 && bounds.Bottom - absDepthY > wall.Top)
                                    {
                                        // collisionAngle is set only when the shooter faces toward
                                        // the wall and the wall's top is higher than its feet by
                                        // more than the vertical overlap; Navigate then turns the
                                        // AI away.
                                        collisionAngle = 1;
                                    }
                                    else if (bounds.Center.X > wall.Center.X && this.shootDirection < 0 && bounds.Bottom - absDepthY > wall.Top)
                                    {
                                        collisionAngle = -1;
                                    }
                                    else
                                    {
                                        collisionAngle = 0;
                                    }
                                
                                    // Only walls, relays and recycle stations block sideways
                                    // movement; other tiles can be walked through.
                                    Position = new Vector2(Position.X + depth.X, Position.Y);
                                    // Recalculate the bounds if the position is updated
                                    bounds = this.BoundingRectangle;
                                }
							}
						}
					}
				}
			}
            // Save the new bounds
            previousBottom = bounds.Bottom;
        }

		/// <summary>
		/// Ignored while stunned or invincible. Knocks the shooter down, stops it, notifies
		/// Level.OnShooterKnockdown and starts the flicker and invincibility timers (0.8 and 2
		/// seconds by default) that Update counts down.
		/// </summary>
		public void OnKilled()
        {
			if (!Stunned && !Invincible)
            {
				Stunned = true;
				this.Flicker = true;
				flickerTime = startFlickerTime;
				sprite.PlayAnimation(stunAnimation);

				Level.OnShooterKnockdown();
				Invincible = true;
				movement = 0;
				direction = 0;
				invincibleTime = startInvincibleTime;
                Engine.Sound.PlaySound("really knockdown");
			}


		}

		// Called when the player has been knocked down and will rise
		public void Rise()
        {
			sprite.PlayAnimation(riseAnimation);
		}
        // Called when the player is defeated by an enemy
        public void DoMarioJump()
        {
            // Moving Position by the same amount as the new pivot keeps the sprite in place while
            // the game-over rotation turns it about that point; the -500 pops it upward before it
            // falls.
            Origin = new Vector2(52f, 73f);
            this.Position += new Vector2(52f, 73);
            this.Velocity.Y = -500;

            this.sprite.PlayAnimation(dieAnimation);
        }
        // Called when the player has won the level for the special victory animation
        public void DoVictoryAnim()
        {
            sprite.PlayAnimation(winAnimation);
        }
        // Draws the player character
        public void Draw(float timestep, SpriteBatch spriteBatch)
        {

			// After game over, the draw uses scale 1 with the death pivot and the accumulated spin
			// angle.
			if (!Engine.LevelDetails.GameOver)
			{
				sprite.Draw(timestep, spriteBatch, Position + Offset + Level.Offset, flip);
			}
			else
			{
				sprite.Draw(timestep, spriteBatch, Position + Offset + Level.Offset, flip, 1.0f, Origin, Rotation);
			}

            // The muzzle flash draws itself and is visible only on frames where DoShoot fired.
            muzzleFlash.Draw(muzzleFlashScale);

            // Draw the flashing controller sprite for "player 2, you try!"
            if (DrawController && Playable)
            {
                Controller.Position = Position + ControllerOffset;
                Controller.Draw();


            }
        }



        /// <summary>
        /// Converts Position to fractional tile column and row and returns true when the column
        /// lies within x1 to x2 inclusive; y1, y2 and the row are not consulted.
        /// </summary>
        public bool positionInSpan(int x1, int x2, int y1, int y2)
        {
            float thisX = Position.X / Tile.Width;
            float thisY = Position.Y / Tile.Height;

            if (thisX >= x1 && thisX <= x2)
            {
                return true;
            }

            return false;
        }



        /// <summary>
        /// Coroutine that shows and hides the controller overlay in 0.2-second steps, holds it on
        /// for a final 1.0, then hides it, about 1.8 seconds in all; Draw only shows it for a
        /// Playable shooter.
        /// </summary>
        public IEnumerator<YieldAction> BlinkController()
        {
            DrawController = true;
            yield return new WaitForUpdate(.2f);
            DrawController = false;
            yield return new WaitForUpdate(.2f);
            DrawController = true;
            yield return new WaitForUpdate(.2f);
            DrawController = false;
            yield return new WaitForUpdate(.2f);
            DrawController = true;
            yield return new WaitForUpdate(1.0f);
            DrawController = false;
        }
	}
}
