/*
 * Runs one play session. The constructor loads the tile map, the art, the intro, the enemy wave
 * lists and the background animations, and places the shooter, cleaner, spawn hatches, relays and
 * recycle stations from the map layers. Update advances a game clock by a time step that can be
 * frozen or stepped, then drives the characters, debris, enemies, hatches, HUDs and effects.
 * Coroutines sequence the intro, wave deployment, knockdowns, game over and victory; some run on
 * the level's own manager and some on the engine. Event methods such as OnShotFired, OnEnemyKilled
 * and OnCleanerHit change shared state: score, camera shake span, laugh meter and the pooled shell
 * and trash slots. Waves reach spawn hatches by index, in the order LoadTiles found the hatches,
 * so the map must be loaded before waves are assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Module_Basic_Entities;
using System.Xml;

namespace PelroZa
{
    /// <summary>
    /// Dispose has an empty body, so disposing a Level releases nothing; the maps and textures it
    /// uses come from the engine's content manager.
    /// </summary>
    internal class Level : IDisposable
    {
        /// <summary>
        /// Seconds left before the victory sequence once a story level is cleared. Update counts it
        /// down with the game time step, so freezing time also holds it.
        /// </summary>
        private float ClearTimer = 5.0f;

        public static Vector2 Offset = new Vector2(16, 0); // To compensate for transparent bit in the middle
        /// <summary>
        /// Marker for "no position"; exit starts with it and nothing in this class changes it.
        /// </summary>
        private static readonly Point InvalidPosition = new Point(-1, -1);

        /// <summary>
        /// Largest number of enemies one super shot can hit. Enemies are taken in list index order
        /// along the ray, and a value of 0 lifts the limit (see the check in OnShotFired).
        /// </summary>
        private int SuperFireCount = 2;

        /// <summary>
        /// Time controls read at the start of Update: FreezeTime makes the step 0, OneStepForward
        /// forces one normal step and OneStepBack one negative step, with OneStepBack winning if
        /// both are set. The two step flags are cleared at the end of each Update that runs past
        /// the intro.
        /// </summary>
        public bool FreezeTime = false;
        public bool OneStepForward = false;
        public bool OneStepBack = false;

        /// <summary>
        /// Pool sizes. debrisList holds maxDebris (200) Debris objects: slots 0 to maxShells-1
        /// (0..99) carry ejected shells and slots maxShells to maxShells+maxTrash-1 (100..199)
        /// carry trash, so maxShells + maxTrash must not exceed maxDebris.
        /// </summary>
        public static int maxDebris = 200;
        /// <summary>
        /// The constructor replaces maxWave with the story wave count minus one. maxAmmo sizes the
        /// ammo HUD, the ammo box and the shooter, and also wraps ammoCounter.
        /// </summary>
        public int maxWave = 100;
        public int maxAmmo = 100;
        public int MaxSparkles = 100;
        public static int maxShells = 100;
        public static int maxTrash = 100;

        /// <summary>
        /// Shell animations indexed by the shooter's shot count: entries 0..80 use the normal shell
        /// and 81..99 the super shell. Only the first maxShells entries are filled, and OnShotFired
        /// clamps the index to 0..99.
        /// </summary>
        public Animation[] bulletAnimation = new Animation[maxDebris];
        /// <summary>
        /// Trash animations, one per trash slot; each picks a debris sprite at random when the
        /// level is built, so a slot keeps its look for the whole level.
        /// </summary>
        private Animation[] debrisAnimation = new Animation[maxDebris];

        public List<RecycleStation> recycleList = new List<RecycleStation>();
        public List<Relay> relayList = new List<Relay>();
        private List<Vector2> RelayPos = new List<Vector2>();
        /// <summary>
        /// Tile coordinates, not pixels, of every jump tile found by LoadTiles.
        /// </summary>
        public List<Vector2> JumpTileList = new List<Vector2>();
        /// <summary>
        /// Story waves in file order; each is also appended to the Wave list of the hatch named by
        /// its spawnPoint.
        /// </summary>
        public List<EnemyWave> WaveList = new List<EnemyWave>();
        public List<EventAnimation> backgroundAnimations = new List<EventAnimation>();
        public List<Sparkle> sparkles = new List<Sparkle>();
        public List<Debris> debrisList = new List<Debris>(); //for dropping recycling material
        public List<SpawnHatch> SpawnHatches = new List<SpawnHatch>();
        public List<SurvivalLevel> SurvivalLevels = new List<SurvivalLevel>(); //for low level survival play
        public List<StaticAnimation> BGAnimations = new List<StaticAnimation>();

        
        /// <summary>
        /// Intro overlay; while IsInIntro is true, DoIntroStuff updates it and Draw paints it on
        /// top of everything.
        /// </summary>
        private MenuAnimationManager IntroAnimation;
        public int waveCounter = 0;
        public int relayId = 0;
        public bool initialized = false;
        /// <summary>
        /// Set once every story hatch has finished all its waves; together with no living enemy it
        /// marks the level clear.
        /// </summary>
        private bool DeploymentDone = false;

        private bool IsInIntro = false;

        
        /// <summary>
        /// Map layers: index 0 holds collision ids, 1 item ids (it also gives the map size), 2
        /// relay connection ids.
        /// </summary>
        public Map2D mCurrentFloor;
        private Point exit = InvalidPosition;
        /// <summary>
        /// Collision kind for each cell, indexed [x, y], built by LoadTiles and read by the ray
        /// test in OnShotFired and by GetCollision.
        /// </summary>
        public Tile[,] tiles;
        public Layer2D mCollisionLayer;
        public Layer2D mItemLayer;
        public Layer2D mConnectionLayer;

        private Shooter shooter;
        public int SparkleCount = 0;
        private Cleaner cleaner;
        public AmmoBox ammoBox;

        public EnemyManager EnemyManager;

        /// <summary>
        /// Pixel top-left of the last character start tile read; the shooter and cleaner loaders
        /// both write it, so it holds whichever came last.
        /// </summary>
        private Vector2 start;
        public int MapWidth;
        public int MapHeight;

        public CoroutineManager coroutineManager;
        
        /// <summary>
        /// Rises by 1.3 per normal kill, drains one unit per second of game time and is kept within
        /// 0..7; its value picks which laugh a kill can trigger.
        /// </summary>
        public float LaughMeter = 0f;
        private LifeHUD lifeHUD;
        public AmmoHUD ammoHUD;
        /// <summary>
        /// Update resets both points to zero each frame; OnShotFired fills them for the shot being
        /// handled.
        /// </summary>
        private Vector2 shootPos;
        private Vector2 hitPos;

        /// <summary>
        /// Set when story deployment is done and no enemy is alive, or at the end of BossKilled; in
        /// story mode it starts the ClearTimer countdown.
        /// </summary>
        public bool LevelClear = false;

        private bool ShowGameOver;

        private Sprite GameOverScreen;

        /// <summary>
        /// Game clock in seconds. It advances only after the intro, by the possibly frozen or
        /// reversed time step, and wave start times are compared against it.
        /// </summary>
        public float timeInGame = 0.0f;
        /// <summary>
        /// Counts hatch tiles found by LoadTiles, so after loading it equals SpawnHatches.Count.
        /// </summary>
        private int SpawnPoints = 0;

        public int currentWave = 0;
        public int enemiesKilled = 0;
        private SpriteFont font;
        private ScoreHUD Score;
        
        /// <summary>
        /// Static pass-throughs to ScoreHUD's static totals, readable without a Level instance.
        /// </summary>
        public static int GetScore { get { return ScoreHUD.GetScore(); } }
        public static int GetKills { get { return ScoreHUD.GetKills(); } }
        public static int GetScrubs { get { return ScoreHUD.GetScrubs(); } }

        /// <summary>
        /// Smoke emitter groups; emitters flagged ShouldDie are removed at the end of each Update.
        /// </summary>
        public EmitterSpawner CloudEmitter;
        public EmitterSpawner ShellSmokeEmitter;

        /// <summary>
        /// Recomputed each frame by UpdateEnemies: true when at least one of the first MaxEnemies
        /// enemies is alive.
        /// </summary>
        public bool EnemyActive = false;
        /// <summary>
        /// Ring indexes into the pools: shellCounter runs 0..maxShells-1 and trashCounter
        /// 0..maxTrash-1, each wrapping back to 0.
        /// </summary>
        public int debrisCounter = 0;
        public int shellCounter = 0;
        public int trashCounter = 0;
        /// <summary>
        /// A request to swap the playable character; Update performs one swap and clears it.
        /// </summary>
        public bool SwitchActive = false;
        /// <summary>
        /// Wraps to 0 at maxAmmo in OnRecycled.
        /// </summary>
        public int ammoCounter = 0;
        /// <summary>
        /// Camera shake: Span is the current strength, kept within 0..CameraShake and decayed every
        /// 0.04 s. AmplitudeX and AmplitudeY are the random offsets Update derives from it and Draw
        /// applies.
        /// </summary>
        public float AmplitudeY = 0.0f;
        public float AmplitudeX = 0.0f;
        public float Span = 0.0f;

        /// <summary>
        /// Upper limit for Span and for the amplitudes computed in Update; Draw then limits the
        /// amplitudes further to ±10.
        /// </summary>
        public float CameraShake = 20;

        /// <summary>
        /// While true, Update does nothing but tick coroutines; DoIntroStuff clears it when the
        /// intro ends.
        /// </summary>
        private bool CoolDown = true;

        /// <summary>
        /// Index of the last survival level and of the one being played; stepping past the last one
        /// replays it.
        /// </summary>
        private int SurvivalMaxLevel = 0;
        private int CurrentSurvivalLevel = 0;

        /// <summary>
        /// Level-local generator with a constant seed, used for laughs, sparkle offsets and shake
        /// jitter; most other randomness here comes from Engine.mRandom.
        /// </summary>
        public Random random = new Random(354668);
        public int WaveNumber = 0;

        Texture2D Background;
        Texture2D Foreground;

        /// <summary>
        /// Cleared by BossKilled; while false, CheckEnemyWaves does nothing and killed kangaroos
        /// drop no parts.
        /// </summary>
        bool BossAlive = true;

        public Shooter Player
        {
            get { return shooter; }
        }

        public Cleaner Cleaner
        {
            get { return cleaner; }
        }

        /// <summary>
        /// Countdown, in real frame time, to the next shake step. It is reset to 0.04 s, so decay
        /// and jitter happen at most once per frame and about every 0.04 s, even when time is
        /// frozen.
        /// </summary>
        private float slowCheck = 0.1f;

        /// <summary>
        /// Trash pieces thrown from each killed normal enemy.
        /// </summary>
        private int numDebrisSpawned = 3;

        /// <summary>
        /// Handle of the most recently started DeployEnemies coroutine; each new deployment
        /// overwrites it.
        /// </summary>
        ICoroutineID RoutineID;

        /// <summary>
        /// Builds the whole level. LoadTiles must run before waves are handed to hatches, because
        /// it creates SpawnHatches, and EnemyManager must exist before the level 10 boss is added.
        /// Map and intro paths use the level argument, while the background art and the mode checks
        /// read Engine.LevelDetails.LevelToLoad.
        /// </summary>
        public Level(int level, bool survival)
        {
            coroutineManager = new CoroutineManager();
         
            // Clears the shared level flags so the new level starts without game over, pause or
            // result screens.
            Engine.LevelDetails.GameOver = false;
            Engine.LevelDetails.Paused = false;
            Engine.LevelDetails.ShowResult = false;
            Engine.LevelDetails.LevelDone = false;
          
            LevelClear = false;

            GameOverScreen = new Sprite("Overlays/GameOver");
            GameOverScreen.visible = true;
            // Centres the overlay on the point (640, 360).
            GameOverScreen.Position = new Vector2(640.0f - GameOverScreen.Dimensions.X / 2.0f, 360 - GameOverScreen.Dimensions.Y / 2.0f);

            CloudEmitter = new EmitterSpawner(this, EmitterType.EnemySmoke);
            ShellSmokeEmitter = new EmitterSpawner(this, EmitterType.ShellSmoke);

            Engine.AnimationManager.ResetAll();

            // Story levels load Levels/Level<n> and matching art; survival loads one fixed map.
            // Both expect collision, item and connection layers at indexes 0, 1 and 2.
            if (!Engine.LevelDetails.SurvivalMode)
            {
                mCurrentFloor = Engine.mContentManager.Load<Map2D>("Levels/Level" + level);

                mCollisionLayer = mCurrentFloor.GetLayerAt(0) as Layer2D;
                mItemLayer = mCurrentFloor.GetLayerAt(1) as Layer2D;
                mConnectionLayer = mCurrentFloor.GetLayerAt(2) as Layer2D;

                IntroAnimation = new MenuAnimationManager("Content/MenuAnimations/level_" + level);
                Background = Engine.mContentManager.Load<Texture2D>("Backgrounds/level" + Engine.LevelDetails.LevelToLoad + "bg");
                Foreground = Engine.mContentManager.Load<Texture2D>("Backgrounds/level" + Engine.LevelDetails.LevelToLoad + "fg");
                    
            }
            else
            {
                mCurrentFloor = Engine.mContentManager.Load<Map2D>("Levels/Survival/Level_Survival");

                mCollisionLayer = mCurrentFloor.GetLayerAt(0) as Layer2D;
                mItemLayer = mCurrentFloor.GetLayerAt(1) as Layer2D;
                mConnectionLayer = mCurrentFloor.GetLayerAt(2) as Layer2D;

                IntroAnimation = new MenuAnimationManager("Content/MenuAnimations/level_Survival");
                Background = Engine.mContentManager.Load<Texture2D>("Backgrounds/level_Survival_bg");
                Foreground = Engine.mContentManager.Load<Texture2D>("Backgrounds/level_Survival_fg");
            }
            
            // The intro runs on the engine's scheduler, not on coroutineManager, and CoolDown
            // stays true until it ends.
            Engine.StartCoroutine(DoIntroStuff());

            // With maxShells at 100, i from 0 to 80 gets the 8-frame normal shell and 81 to 99 the
            // 1-frame super shell, matching the 80-shot limit for normal fire.
            for (int i = 0; i < maxShells; i++)
            {
                if(i <= 80)
                {
                    bulletAnimation[i] = new Animation("Sprites/Trash/shell_normal", 8);
                    bulletAnimation[i].FrameTime = 0.02f;
                    bulletAnimation[i].mLoop = true;
                }
                else
                {
                    bulletAnimation[i] = new Animation("Sprites/Trash/shell_super", 1);
                    bulletAnimation[i].FrameTime = 0.02f;
                    bulletAnimation[i].mLoop = true;
                }
            }

            for (int i = 0; i < maxTrash; i++)
            {
                // Random.Next(1, 4) returns 1, 2 or 3, choosing one of three debris sprites.
                debrisAnimation[i] = new Animation("Sprites/Trash/debris" + Engine.mRandom.Next(1, 4), 8);
                debrisAnimation[i].FrameTime = 0.08f;
                debrisAnimation[i].mLoop = true;
            }

            EnemyManager = new EnemyManager(this);

            lifeHUD = new LifeHUD();
            ammoHUD = new AmmoHUD(maxAmmo);
            Score = new ScoreHUD(this);

            // Creates every Debris object up front; shells and trash later reuse them by slot
            // index.
            for(int i = 0; i < maxDebris; i++)
            {
                debrisList.Add(new Debris(this, Vector2.Zero, 0.0f, 0.0f));
            }
            
            ammoBox = new AmmoBox(this, Vector2.Zero, 0.0f, 0.0f, maxAmmo);

            LoadTiles();

            // Story levels up to 9 read a per-level spawn list with fixed start times. Survival
            // and level 10 read groups of waves whose start times are set only when each group
            // begins.
            if (!Engine.LevelDetails.SurvivalMode && Engine.LevelDetails.LevelToLoad <= 9)
            {
                XmlDocument spawnList = new XmlDocument();
                // A null XmlResolver stops the document from fetching external resources such as
                // DTDs while it loads.
                spawnList.XmlResolver = null;

                string file = "Content/Levels/spawnList" + level + ".xml";
                spawnList.Load(file);
                XmlNode root = spawnList.SelectSingleNode("SpawnList");
                if (root == null)
                    throw new Exception("Can't find the root node in " + file);

                XmlElement waves = root.SelectSingleNode("EnemyWaves") as XmlElement;
                int counter = 0;
                // Each Wave element needs startTime, spawnPoint, timeout and enemies attributes. A
                // missing attribute reads as an empty string, and the parse then throws.
                XmlNodeList nodes = waves.SelectNodes("Wave");
                foreach (XmlElement node in nodes)
                {
                    EnemyWave wave = new EnemyWave();
                    wave.startTime = float.Parse(node.GetAttribute("startTime"), FileParsing.Culture);
                    wave.spawnPoint = int.Parse(node.GetAttribute("spawnPoint"), FileParsing.Culture);
                    wave.timeout = float.Parse(node.GetAttribute("timeout"), FileParsing.Culture);
                    wave.enemies = StringToInts(node.GetAttribute("enemies"));
                    WaveList.Add(wave);
                    counter++;
                }

                // With n waves, maxWave becomes n - 1, the last index; an empty list gives -1.
                maxWave = counter - 1;
            }
            else
            {
                XmlDocument spawnList = new XmlDocument();
                spawnList.XmlResolver = null;
                string file;
                // Level 10 uses the survival loader with its own wave file.
                if(Engine.LevelDetails.LevelToLoad == 10)
                    file = "Content/Levels/spawnList10.xml";
                else
                    file = "Content/Levels/Survival/Levels.xml";

                spawnList.Load(file);
                XmlNode root = spawnList.SelectSingleNode("SurvivalMode");
                
                XmlNodeList levels = root.SelectNodes("Level");
                int counter = 0;
                foreach (XmlElement lvlNode in levels)
                {
                    SurvivalLevel lvl = new SurvivalLevel();
                    lvl.Waves = new List<EnemyWave>();
                    // Timeout is the delay, in game seconds, from the start of a survival level
                    // until its waves open; these Wave elements carry no startTime.
                    lvl.Timeout = int.Parse(lvlNode.GetAttribute("timeout"), FileParsing.Culture);
                    XmlNodeList nodes = lvlNode.SelectNodes("Wave");
                    foreach (XmlElement node in nodes)
                    {
                        EnemyWave wave = new EnemyWave();
                        wave.timeout = float.Parse(node.GetAttribute("timeout"), FileParsing.Culture);
                        wave.spawnPoint = int.Parse(node.GetAttribute("spawnPoint"), FileParsing.Culture);
                        wave.enemies = StringToInts(node.GetAttribute("enemies"));
                        lvl.Waves.Add(wave);
                    }
                    SurvivalLevels.Add(lvl);
                    counter++;
                }

                // Index of the last survival level; CheckEnemyWaves stops stepping here and
                // replays it.
                SurvivalMaxLevel = counter - 1;
            }

            // Background animation list, one per story level or one shared by survival; each
            // Animation element needs Name, Frames, FrameTime, PosX and PosY.
            XmlDocument animationList = new XmlDocument();
            animationList.XmlResolver = null;
            string animationFile;
            if (!Engine.LevelDetails.SurvivalMode)
                animationFile = "Content/Levels/Animations/BGAnimations" + level + ".xml";
            else
                animationFile = "Content/Levels/Animations/SurvivalAnimations.xml";

            animationList.Load(animationFile);
            XmlNode root2 = animationList.SelectSingleNode("BGAnimations");
            if (root2 == null)
                throw new Exception("Can't find the root node in " + animationFile);

            foreach (XmlElement animation in root2.SelectNodes("Animation"))
            {
                StaticAnimation anim = new StaticAnimation();
                anim.Name = string.Format(FileParsing.Culture, animation.GetAttribute("Name"));
                anim.Frames = int.Parse(animation.GetAttribute("Frames"), FileParsing.Culture);
                anim.FrameTime = float.Parse(animation.GetAttribute("FrameTime"), FileParsing.Culture);
                anim.PosX = int.Parse(animation.GetAttribute("PosX"), FileParsing.Culture);
                anim.PosY = int.Parse(animation.GetAttribute("PosY"), FileParsing.Culture);
                anim.Initialize();
             
                BGAnimations.Add(anim);
            }

            // Survival and level 10 hand the first group's waves to their hatches, each starting
            // at now plus the group timeout; story waves keep their file start times. spawnPoint
            // indexes SpawnHatches in LoadTiles scan order, column by column and top to bottom, so
            // spawnPoint 0 is the first hatch in the leftmost column that has one.
            if (Engine.LevelDetails.SurvivalMode || Engine.LevelDetails.LevelToLoad == 10)
            {
                foreach (EnemyWave wave in SurvivalLevels[CurrentSurvivalLevel].Waves)
                {
                    wave.startTime = timeInGame + SurvivalLevels[CurrentSurvivalLevel].Timeout;
                    SpawnHatches[wave.spawnPoint].Wave.Add(wave);
                }
            }
            else
            {
                foreach (EnemyWave wave in WaveList)
                {
                    SpawnHatches[wave.spawnPoint].Wave.Add(wave);
                }
            }

            // Level 10 adds the boss to the enemy list at a fixed pixel position.
            if(Engine.LevelDetails.LevelToLoad == 10)
            {
                EnemyBoss boss = new EnemyBoss(this, Vector2.Zero, 1, (int)EnemyLife.Boss, "Boss");
                boss.LoadContent();
                boss.Reset(new Vector2(515, 115));
                this.EnemyManager.Enemies.Add(boss);
            }

            // Gives the animation manager a fresh set of MaxDirtpatch dirt patches bound to this
            // level.
            List<Dirtpatch> Patches = new List<Dirtpatch>();
            for (int i = 0; i < Engine.AnimationManager.MaxDirtpatch; i++)
            {
                Patches.Add(new Dirtpatch(this, Vector2.Zero));
            }
            Engine.AnimationManager.CreateDirtpatchList(Patches);

            font = Engine.mContentManager.Load<SpriteFont>("Fonts/ConsoleFont");
            initialized = true;
        }

        /// <summary>
        /// Turns a comma list such as "1,1,2" into [1, 1, 2]. int.Parse here uses the current
        /// culture and accepts spaces around each number; an empty string or an empty item between
        /// commas throws FormatException.
        /// </summary>
        public static List<int> StringToInts(string text)
        {
            string[] parts = text.Split(',');

            List<int> returnList = new List<int>();
            for (int i = 0; i < parts.Length; i++)
            {
                returnList.Add(int.Parse(parts[i]));
            }
            return returnList;
        }


        /// <summary>
        /// Adds four sparkle animations 0.1 s apart, each at a random offset of 0..41 px right and
        /// 0..45 px down from pos.
        /// </summary>
        IEnumerator<YieldAction> SpawnSparkles(Vector2 pos)
        {
            int counter = 0;
            while (counter < 4)
            {
                int XOffset = random.Next(42);
                int YOffset = random.Next(46);

                Vector2 offset = new Vector2(XOffset, YOffset);

                Engine.AnimationManager.AddAnimation("Sparkle", pos + offset);

                yield return new WaitForUpdate(0.1f);
                counter++;
            }

            yield break;
        }

        /// <summary>
        /// Toggles the cleaner's visibility every 0.1 s for as long as Stunned stays true.
        /// </summary>
        IEnumerator<YieldAction> FlickerCleanerSprite()
        {
            while (cleaner.Stunned)
            {
                if (cleaner.sprite.Animation.visible)
                {
                    cleaner.sprite.Animation.visible = false;
                }
                else
                {
                    cleaner.sprite.Animation.visible = true;
                }

                yield return new WaitForUpdate(0.1f);
            }
        }

        /// <summary>
        /// Updates the intro overlay on every resume until it reports done. It then releases
        /// CoolDown and starts each hatch's fill meter toward the start time of that hatch's first
        /// wave.
        /// </summary>
        IEnumerator<YieldAction> DoIntroStuff()
        {
            IsInIntro = true;
           
            Engine.Sound.PlaySound("level_start_swish");
            while (!IntroAnimation.IsDone)
            {
                IntroAnimation.Update();
              
                yield return null;
            }

            IsInIntro = false;

            // Releasing CoolDown lets Update advance timeInGame, so wave timing begins only from
            // here.
            CoolDown = false;

            foreach (SpawnHatch hatch in SpawnHatches)
            {
                if (hatch.Wave.Count > 0)
                {
                    hatch.SetMeter(timeInGame, hatch.Wave[0].startTime);
                }
            }
        }

        /// <summary>
        /// Game-over sequence: it flags GameOver at once, plays both characters' jump and death
        /// sounds, shows the overlay after 2 s and asks for the result screen 2 s later.
        /// </summary>
        public IEnumerator<YieldAction> EndGame()
        {
            Engine.LevelDetails.GameOver = true;
            Engine.Sound.Stop("ingame_bgm");
            cleaner.DoMarioJump();
            shooter.DoMarioJump();
            Engine.Sound.PlaySound("shooter_die");
            Engine.Sound.PlaySound("mama_die");
    
            yield return new WaitForUpdate(2.0f);

            ShowGameOver = true;
            Engine.Sound.PlaySound("game_over");

            yield return new WaitForUpdate(2.0f);
            Engine.LevelDetails.ShowResult = true;
            yield break;
        }

        /// <summary>
        /// Victory: plays the music and both victory animations, then asks for the result screen
        /// after 3 s. Update starts it once, guarded by LevelDone.
        /// </summary>
        IEnumerator<YieldAction> DoVictoryStuff()
        {
            Engine.Sound.Play("levelclear_bgm", false);
            cleaner.DoVictoryAnim();
            Player.DoVictoryAnim();
            yield return new WaitForUpdate(3.0f);
  
            Engine.LevelDetails.ShowResult = true;
            yield break;
        }



        /// <summary>
        /// Builds the tiles and the level's objects from the three map layers in one scan, x outer
        /// and y inner. A collision id of 12 makes a wall. Item ids then replace that tile: 1
        /// shooter, 2 cleaner, 3 hatch, 4-5 relay, 6 drop relay, 7 recycle station, 8-9 jump tiles.
        /// Connection ids 10 and 11 add relays with ID 1 or 2.
        /// </summary>
        private void LoadTiles()
        {
            MapWidth = mCurrentFloor.GetLayerAt(1).MapWidth;
            MapHeight = mCurrentFloor.GetLayerAt(1).MapHeight;

            tiles = new Tile[MapWidth, MapHeight];
      
            for (int x = 0; x < MapWidth; ++x)
            {
                for (int y = 0; y < MapHeight; ++y)
                {
                    int collisionId = mCollisionLayer.Tiles[x][y].Id;
                    int itemId = mItemLayer.tiles[x][y].Id;
                    int connectionId = mConnectionLayer.tiles[x][y].Id;

                    if (collisionId != 0)
                    {
                        switch (collisionId)
                        {
                            case 0:
                                tiles[x, y] = new Tile(TileCollision.Passable);
                                break;
                            case 12:
                                tiles[x, y] = LoadTile(TileCollision.Wall);
                                break;
                        }
                    }

                    // Item ids overwrite the tile chosen from the collision layer, so an item
                    // placed on a wall cell leaves no wall there.
                    switch (itemId)
                    {
                        case 1:
                            tiles[x, y] = LoadShooterTile(x, y);
                            break;
                        case 2:
                            tiles[x, y] = LoadCleanerTile(x, y);
                            break;
                        case 3:
                            // Hatches are numbered in the order they are found here, and that
                            // order is what wave spawnPoint values index.
                            SpawnPoints++;
                            tiles[x, y] = LoadSpawnTile(x, y, "door"); 
                            break;            
                        case 4:
                            tiles[x, y] = LoadTile(TileCollision.Relay); break;
                        case 5:
                            tiles[x, y] = LoadTile(TileCollision.Relay); break;
                        case 6:
                            tiles[x, y] = LoadTile(TileCollision.DropRelay); break;
                        case 7: 
                            recycleList.Add(new RecycleStation(this, x, y, 50));
                            tiles[x, y] = LoadTile(TileCollision.RecycleStation);
                            break;
                        case 8:
                            JumpTileList.Add(new Vector2(x, y));
                            tiles[x, y] = LoadTile(TileCollision.JumpTileRight);
                            break;
                        case 9:
                            JumpTileList.Add(new Vector2(x, y));
                            tiles[x, y] = LoadTile(TileCollision.JumpTileLeft);
                            break;
                    }
                        
                    // Connections only create Relay objects and leave the tile as it is, so a
                    // relay can share a cell with any item.
                    switch(connectionId)
                    {
                        case 10:
                            relayList.Add(new Relay(x, y, 1));
                            break;
                        case 11:
                            relayList.Add(new Relay(x, y, 2));
                            break;
                    }
                }
            }

            // Second pass: each relay on a drop-relay cell becomes an output (IsInput false), and
            // GetDropPosition only returns outputs. It needs a separate pass because all relays
            // must exist first.
            for (int x = 0; x < MapWidth; x++)
            {
                for (int y = 0; y < MapHeight; y++)
                {
                    if (tiles[x, y].Collision == TileCollision.DropRelay)
                    {
                        foreach(Relay r in relayList)
                        {
                            if(r.TileX == x && r.TileY == y)
                            {
                                r.IsInput = false;
                            }
                        }
                    }
                }
            }

            // Only the shooter start is required; a map without item id 1 fails here.
            if (Player == null)
                throw new NotSupportedException("A level must have a starting point.");
        }

        private Tile LoadTile(TileCollision collision)
        {
            return new Tile(collision);
        }

        /// <summary>
        /// Places the shooter at the tile's top-left pixel and lets it take input if the shooter
        /// was chosen; the cell itself stays passable.
        /// </summary>
        private Tile LoadShooterTile(int x, int y)
        {
            start.X = GetBounds(x, y).X;
            start.Y = GetBounds(x, y).Y;

            shooter = new Shooter(this, start, maxAmmo);
            shooter.Playable = Engine.LevelDetails.shooterChosen;

            return new Tile(TileCollision.Passable);
        }

        /// <summary>
        /// Same as LoadShooterTile for the cleaner; cleanerChosen decides whether it takes input.
        /// </summary>
        private Tile LoadCleanerTile(int x, int y)
        {
            start.X = GetBounds(x, y).X;
            start.Y = GetBounds(x, y).Y;

            cleaner = new Cleaner(this, start);
            cleaner.Playable = Engine.LevelDetails.cleanerChosen;
            return new Tile(TileCollision.Passable);
        }

        /// <summary>
        /// Creates a hatch at the tile's pixel corner, (x * Tile.Width, y * Tile.Height), on a
        /// passable cell.
        /// </summary>
        private Tile LoadSpawnTile(int x, int y, string spriteSet)
        {
            SpawnHatch hatch = new SpawnHatch(new Vector2(x * Tile.Width, y * Tile.Height));
            SpawnHatches.Add(hatch);
            return LoadTile(TileCollision.Passable);
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Outside the map on the left or right counts as wall; above or below it counts as
        /// passable. For example, x = -1 gives Wall and y = MapHeight gives Passable.
        /// </summary>
        public TileCollision GetCollision(int x, int y)
        {
            if (x < 0 || x >= MapWidth)
                return TileCollision.Wall;
            if (y < 0 || y >= MapHeight)
                return TileCollision.Passable;
           
            return tiles[x, y].Collision;
        }

        /// <summary>
        /// Pixel rectangle of tile (x, y); for example, tile (2, 3) starts at (2 * Tile.Width, 3 *
        /// Tile.Height) and is one tile in size.
        /// </summary>
        public Rectangle GetBounds(int x, int y)
        {
            return new Rectangle(x * Tile.Width, y * Tile.Height, Tile.Width, Tile.Height);
        }

   

        /// <summary>
        /// Per-frame update. Coroutines tick every frame, but everything else waits until the intro
        /// clears CoolDown. The order inside is: clock and clear timer, shake, actors, waves and
        /// enemies, effects and HUD, then the character swap, pool cleanup and the reset check.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // Opening the platform guide overlay marks the level paused.
            if (Guide.IsVisible)
                Engine.LevelDetails.Paused = true;
            
            float TimeStep;
            if (FreezeTime)
                TimeStep = 0.0f;
            else
                TimeStep = Engine.mDt;

            // The step overrides come after the freeze check, so they still advance or rewind one
            // frame while time is frozen.
            if (OneStepForward)
                TimeStep = Engine.mDt;

            if (OneStepBack)
                TimeStep = -Engine.mDt;

            // The level's own coroutines run even during the intro.
            coroutineManager.Tick();

            if (!CoolDown)
            {
                timeInGame += TimeStep;

                // A clear in story mode waits ClearTimer (5 s) before the victory sequence, which
                // starts once.
                if (this.LevelClear && !Engine.LevelDetails.SurvivalMode)
                {
            
                    ClearTimer -= TimeStep;
                    if (ClearTimer <= 0.0f && !Engine.LevelDetails.LevelDone)
                    {
                        Engine.LevelDetails.LevelDone = true;
                        Engine.StartCoroutine(DoVictoryStuff());
                    }
                }

                shootPos = Vector2.Zero;
                hitPos = Vector2.Zero;

                // Example: three quick kills add 3.9, and the meter drains back to 0 after 3.9 s
                // of game time.
                if (LaughMeter > 0)
                {
                    LaughMeter -= TimeStep;
                }

                LaughMeter = MathHelper.Clamp(LaughMeter, 0, 7);

                // Shake step: every 0.04 s Span moves toward 0, by 1 while it is at least 3 and by
                // 0.5 below that, so Span 5 goes 4, 3, 2, 1.5, 1, 0.5, 0. New amplitudes are Span
                // times a roll from -5 to 4, limited to ±CameraShake.
                Span = MathHelper.Clamp(Span, 0, CameraShake);

                if (slowCheck <= 0.0f)
                {
                    if (Span > 0.0f)
                    {
                        if (Span < 3.0f)
                        {
                            Span -= 0.5f;
                        }
                        else
                        {
                            Span--;
                        }
                    }
                    if (Span < 0.0f)
                    {
                        if (Span > -3.0f)
                        {
                            Span += 0.5f;
                        }
                        else
                        {
                            Span++;
                        }
                    }

                    AmplitudeY = MathHelper.Clamp(Span * random.Next(-5, 5), -CameraShake, CameraShake);
                    AmplitudeX = MathHelper.Clamp(Span * random.Next(-5, 5), -CameraShake, CameraShake);

                    slowCheck = 0.04f;
                }

                // Decrements by real frame time, not TimeStep, so the shake keeps its pace while
                // frozen.
                slowCheck -= Engine.mDt;

                // The characters, wave logic, enemies and dirt patches get TimeStep; debris, the
                // ammo box, sparkles, air boxes, texts and recycle stations get GameTime instead.
                Player.Update(TimeStep);
                Cleaner.Update(TimeStep);
                UpdateDebris(gameTime);
                ammoBox.Update(gameTime);
                UpdateSparkles(gameTime);
                CheckEnemyWaves(TimeStep);
                UpdateEnemies(TimeStep);
                UpdateBoxes(gameTime);
                UpdatePatches(TimeStep);
                UpdateText(gameTime);
                UpdateRecycleList(gameTime);
                UpdateSpawnpoints(gameTime);

                CloudEmitter.Update();
                ShellSmokeEmitter.Update();

                lifeHUD.Update(gameTime, cleaner.Life);
                ammoHUD.Update(gameTime, shooter.shotsFired);

                // On level 10, once the enemy at index 180 has no life left, the three named
                // lightning and light animations are hidden.
                foreach (StaticAnimation b in BGAnimations)
                {
                    if (Engine.LevelDetails.LevelToLoad == 10 && EnemyManager.Enemies[180].Life <= 0)
                    {
                        if (b.Name == "Lightning" || b.Name == "bosslight" || b.Name == "lighting_right")
                        {
                            b.Visible = false;
                        }
                    }
                }

          
                // Story clear condition: all waves deployed and no enemy alive, as counted by
                // UpdateEnemies this frame.
                if (DeploymentDone && !EnemyActive)
                {
                    LevelClear = true;
                }

                // Swaps which character takes input, copies the controller index across and starts
                // the new one's blink; clearing the flag makes one request give one swap.
                if (SwitchActive)
                {
                    if (Engine.LevelDetails.shooterChosen)
                    {
                        Engine.LevelDetails.cleanerChosen = true;
                        Engine.LevelDetails.shooterChosen = false;
                        Engine.LevelDetails.cleanerIndex = Engine.LevelDetails.shooterIndex;
                        this.Player.Playable = false;
                        Cleaner.Playable = true;
                        Engine.StartCoroutine(Cleaner.BlinkController());
                    }
                    else
                    {
                        Engine.LevelDetails.cleanerChosen = false;
                        Engine.LevelDetails.shooterChosen = true;
                        Engine.LevelDetails.shooterIndex = Engine.LevelDetails.cleanerIndex;
                        Cleaner.Playable = false;
                        Player.Playable = true;
                        Engine.StartCoroutine(Player.BlinkController());
                    }
                    SwitchActive = false;
                }

                //remove used emitters
                ShellSmokeEmitter.Emitters.RemoveAll(e => { return e.ShouldDie; });
                CloudEmitter.Emitters.RemoveAll(e => { return e.ShouldDie; });
                sparkles.RemoveAll(s => { return s.done; });
                
                // A reset request restarts the whole engine state; OnReset clears the flag first.
                if (Engine.LevelDetails.Reset)
                {
                    OnReset();
                }
                // A single step lasts one frame.
                OneStepBack = false;
                OneStepForward = false;
            }
        }

        private void UpdateSpawnpoints(GameTime gameTime)
        {
            foreach (SpawnHatch h in SpawnHatches)
            {
                h.Update();
            }
        }

        /// <summary>
        /// Covers the whole enemy list, alive or not; only active air boxes update.
        /// </summary>
        private void UpdateBoxes(GameTime gameTime)
        {
            for (int i = 0; i < EnemyManager.Enemies.Count; i++)
        
                if (EnemyManager.Enemies[i].airBox.IsActive())
                {
                    EnemyManager.Enemies[i].airBox.Update(gameTime);
                }
        }

        private void UpdateRecycleList(GameTime gameTime)
        {
            for (int i = 0; i < recycleList.Count; i++)
            {
                recycleList[i].Update();
            }
        }

        private void UpdateSparkles(GameTime gameTime)
        {
            for (int i = 0; i < sparkles.Count; i++)
            {
                sparkles[i].Update(gameTime);
            }
        }

        /// <summary>
        /// Only active floating texts update.
        /// </summary>
        private void UpdateText(GameTime gameTime)
        {
            foreach (FloatingText ft in Engine.AnimationManager.Texts)
            {
                if (ft.Active)
                {
                    ft.Update(gameTime);
                }
            }
        }

        /// <summary>
        /// Dirt patches stop updating once the level is marked done.
        /// </summary>
        private void UpdatePatches(float timestep)
        {
            if (!Engine.LevelDetails.LevelDone)
            {
                foreach (Dirtpatch d in Engine.AnimationManager.Dirtpatches)
                {
                    if (d.Active)
                        d.Update(timestep);
                }
            }
        }

        /// <summary>
        /// Starts deployments and notices when they are all over. Only hatches that have waves
        /// count. Any such hatch not yet Done keeps the level from counting as finished, and
        /// DeployEnemies starts for it once its current wave's start time has passed and it is not
        /// already deploying. After the boss dies this method does nothing.
        /// </summary>
        private void CheckEnemyWaves(float timestep)
        {
            bool DeploymentStatus = true;
          
            if (BossAlive)
            {
                for (int i = 0; i < SpawnHatches.Count; i++)
                {
                    if (SpawnHatches[i].Wave.Count > 0)
                    {
                        if (!SpawnHatches[i].Done)
                        {
                            DeploymentStatus = false;
                            // The deployed flag, set when DeployEnemies begins, keeps later frames
                            // from starting the same wave again.
                            if (SpawnHatches[i].Wave[SpawnHatches[i].CurrentWave].startTime <= timeInGame && !SpawnHatches[i].deployed)
                            {
                                RoutineID = coroutineManager.StartCoroutine(DeployEnemies(SpawnHatches[i], SpawnHatches[i].CurrentWave));
                                WaveNumber++;
                            }
                        }
                    }
                }
                
                // In survival and level 10, finishing every hatch moves to the next group, capped
                // at the last, which then repeats. Waves are reloaded into the hatches with a
                // fresh start time, Done and enemiesDeployed are reset and the meters restart. In
                // story mode it only records DeploymentDone.
                if (DeploymentStatus)
                {
                    if (Engine.LevelDetails.SurvivalMode || Engine.LevelDetails.LevelToLoad.Equals(10))
                    {
                        //step up

                        CurrentSurvivalLevel++;
                        if (CurrentSurvivalLevel > SurvivalMaxLevel)
                            CurrentSurvivalLevel = SurvivalMaxLevel;

                        foreach (SpawnHatch hatch in SpawnHatches)
                        {
                            hatch.Wave.Clear();
                        }

                        foreach (EnemyWave wave in SurvivalLevels[CurrentSurvivalLevel].Waves)
                        {
                            wave.startTime = timeInGame + SurvivalLevels[CurrentSurvivalLevel].Timeout;
                            SpawnHatches[wave.spawnPoint].Wave.Add(wave);
                            SpawnHatches[wave.spawnPoint].Done = false;
                            // The same EnemyWave objects come back when the last group repeats;
                            // without this reset, DeployEnemies would see them as already
                            // finished.
                            wave.enemiesDeployed = 0;
                            // Wave[0] is the first wave given to this hatch in this loop, because
                            // the lists were just cleared.
                            SpawnHatches[wave.spawnPoint].SetMeter(timeInGame, SpawnHatches[wave.spawnPoint].Wave[0].startTime);
                        }
                    }
                    else
                    {
                        DeploymentDone = true;
                    }
                }
            }
        }

        /// <summary>
        /// Plays a, then switches to b after 0.5 s; used for grow-to-active and shrink-to-inactive.
        /// </summary>
        IEnumerator<YieldAction> PortalAnimation(SpawnHatch h, Animation a, Animation b)
        {
            h.sprite.PlayAnimation(a);
            yield return new WaitForUpdate(0.5f);
         
            h.sprite.PlayAnimation(b);
            yield break;
        }

        /// <summary>
        /// Three-stage portal close: the destroy sound and a, then b after 0.5 s, then c after
        /// another 0.5 s.
        /// </summary>
        public IEnumerator<YieldAction> DeactivatePortal(SpawnHatch h, Animation a, Animation b, Animation c)
        {
            Engine.Sound.PlaySound("portal_destroy");
            h.sprite.PlayAnimation(a);
            yield return new WaitForUpdate(0.5f);

            h.sprite.PlayAnimation(b);
            yield return new WaitForUpdate(0.5f);

            h.sprite.PlayAnimation(c);

            yield break;
        }

        /// <summary>
        /// Opens the hatch and waits 1.5 s. It then spawns each enemy id of wave waveNr as
        /// "Kangaroo_&lt;id&gt;" at the hatch, waiting the wave timeout between spawns but not
        /// after the last. Example: enemies 1,1,2 with timeout 2 spawn 1.5, 3.5 and 5.5 s after the
        /// start.
        /// </summary>
        IEnumerator<YieldAction> DeployEnemies(SpawnHatch h, int waveNr)
        {
            h.deployed = true;
            h.Reset();
            Engine.Sound.PlaySound("portal_open");
           
            coroutineManager.StartCoroutine(PortalAnimation(h, h.Grow, h.Active));

            yield return new WaitForUpdate(1.5f);
            // enemiesDeployed lives on the wave object, so spawn progress is counted per wave.
            while (h.Wave[waveNr].enemiesDeployed < h.Wave[waveNr].enemies.Count)
            {
                Engine.Sound.PlaySound("enemy spawn");
                EnemyManager.AddEnemy("Kangaroo_" + h.Wave[waveNr].enemies[h.Wave[waveNr].enemiesDeployed], h.mPosition);
                h.Wave[waveNr].enemiesDeployed++;

                if (h.Wave[waveNr].enemiesDeployed < h.Wave[waveNr].enemies.Count)
                    yield return new WaitForUpdate(h.Wave[waveNr].timeout);
            }

            h.deployed = false;

            // Survival and level 10: close the hatch and mark it Done after one wave;
            // CheckEnemyWaves refills it for the next group. Story: move on to the next wave and
            // restart the meter, or after the last wave destroy the portal and mark the hatch
            // Done.
            if (Engine.LevelDetails.SurvivalMode || Engine.LevelDetails.LevelToLoad == 10)
            {
                coroutineManager.StartCoroutine(PortalAnimation(h, h.Shrink, h.Inactive));
                h.deployed = false;

                h.Done = true;
            }
            else if (h.CurrentWave < h.Wave.Count - 1)
            {
                h.deployed = false;
                h.CurrentWave++;

                h.SetMeter(timeInGame, h.Wave[h.CurrentWave].startTime);

                coroutineManager.StartCoroutine(PortalAnimation(h, h.Shrink, h.Inactive));

                Engine.Sound.PlaySound("portal_close");
            }
            else
            {
                coroutineManager.StartCoroutine(DeactivatePortal(h, h.Shrink, h.Inactive, h.Desintigrate));
                h.Done = true;
            }
            yield break;
        }

        private void UpdateDebris(GameTime gameTime)
        {
            for (int i = 0; i < debrisList.Count; i++)
            {
                debrisList[i].Update(gameTime);
            }
        }

        /// <summary>
        /// Only indexes below MaxEnemies count toward EnemyActive; on level 10 the enemy at index
        /// 180 is also updated every frame, alive or not.
        /// </summary>
        private void UpdateEnemies(float timestep)
        {
            EnemyActive = false;

            for (int i = 0; i < EnemyManager.MaxEnemies; i++)
            {
                if (EnemyManager.Enemies[i].IsAlive)
                {
                    EnemyActive = true;
                    EnemyManager.Enemies[i].Update(timestep);
                }
            }

            if (Engine.LevelDetails.LevelToLoad == 10)
            {
                EnemyManager.Enemies[180].Update(timestep);
            }
        }

        /// <summary>
        /// Finds the relay ID at the given tile, then returns a drop point on an output relay
        /// (IsInput false) with that ID. If there are several, the last one wins; if none match,
        /// Vector2.Zero is returned. The ID from the last lookup stays in the relayId field.
        /// </summary>
        public Vector2 GetDropPosition(int x, int y)
        {
            // Example: an output relay at tile (3, 5) gives X = 3 * Tile.Width + 8 plus 0..15, and
            // Y = 5 * Tile.Height + 34.
            Vector2 returnPos = Vector2.Zero;
        
            foreach (Relay r in relayList)
            {
                if (r.TileX == x && r.TileY == y)
                {
                    relayId = r.ID;
                }
            }

            foreach (Relay r in relayList)
            {
                if (r.ID == relayId)
                {
                    if (r.IsInput == false)
                    {
                        returnPos.X = r.TileX * Tile.Width + 8 + Engine.mRandom.Next(16);
                        returnPos.Y = r.TileY * Tile.Height + 34;
                    }

                }
             }


            return returnPos;
        }

        /// <summary>
        /// Called when the player has been killed.
        /// </summary>
        public void OnPlayerKilled()
        {
            Player.OnKilled();
        }

        /// <summary>
        /// Ends a scrub: it stops the scrub sound, gives 100 to both the score and the scrub
        /// points, retires the patch and returns the cleaner to idle, then shows a +100 popup and
        /// sparkles up and to the left of the patch.
        /// </summary>
        public void OnDirtScrubbed(Dirtpatch scrubbed)
        {          
            Engine.Sound.Stop("gnugg");
        
            Score.AddScore(100);
            ScoreHUD.ScrubPoints += 100;
            scrubbed.Active = false;
            cleaner.sprite.PlayAnimation(cleaner.idleAnimation);
            Engine.AnimationManager.AddAnimation("Score_100", scrubbed.Position + new Vector2(-8, -16));

            coroutineManager.StartCoroutine(SpawnSparkles(scrubbed.Position + new Vector2(-20, -30)));
        }

        /// <summary>
        /// Matches on tile coordinates, not pixels, and adds one item to every recycle station on
        /// that tile.
        /// </summary>
        public void OnRecycle(int x, int y)
        {
            foreach(RecycleStation r in recycleList)
            {
               if(x == r.TileX && y == r.TileY)
               {
                   r.addItem();
               }
            }
        }

        /// <summary>
        /// Clears the request before restarting, so the next Update does not restart again.
        /// </summary>
        public void OnReset()
        {
            Engine.LevelDetails.Reset = false;
            Engine.RestartState();
        }

        /// <summary>
        /// Puts the wave counter, the game clock and both characters back to their start and clears
        /// the engine's restart flag.
        /// </summary>
        public void ClearStuff()
        {
            currentWave = 0;
            timeInGame = 0;

            shooter.Reset();
            cleaner.Reset();
            Engine.doRestart = false;
        }

        /// <summary>
        /// Refunds ammo by lowering the shot count, which counts up toward the 80-shot normal
        /// limit. The amount comes from the level's own ammoBox, not from the argument. Example: 90
        /// shots and an AmmoCount of 50 leave 40, back in normal fire; 30 shots would stop at 0,
        /// not -20.
        /// </summary>
        public void OnAmmoCollected(AmmoBox ammo)
        {
            ammo.active = false;
            Player.shotsFired -= ammoBox.AmmoCount;

            if (Player.shotsFired < 0)
            {
                Player.shotsFired = 0;
            }

            Engine.Sound.PlaySound("ammobox");
            Engine.AnimationManager.AddAnimation("Ammo", ammo.Position);
        }

        public void OnStartedScrubbing()
        {
            Cleaner.sprite.PlayAnimation(Cleaner.scrubAnimation);
            cleaner.Scrub = true;
        }


        /// <summary>
        /// Runs two level coroutines side by side: sprite flicker while Flicker is set, and the
        /// timed recovery.
        /// </summary>
        public void OnShooterKnockdown()
        {
            coroutineManager.StartCoroutine(DoFlickering());
            coroutineManager.StartCoroutine(DoKnockdownStuff());
        }

        /// <summary>
        /// Recovery timeline: the shooter stops moving and rises after 1.5 s. Another 1.4 s later a
        /// shockwave and a bomb hit strike every living enemy inside a 256 x 196 box that starts
        /// 128 px left of and 64 px above the shooter. Control returns 0.1 s after that.
        /// </summary>
        IEnumerator<YieldAction> DoKnockdownStuff()
        {
            shooter.direction = 0;
            yield return new WaitForUpdate(1.5f);
            Engine.Sound.PlaySound("really recover");
            shooter.Rise();
            yield return new WaitForUpdate(1.4f);

            Vector2 pos = new Vector2(shooter.Position.X - 128, shooter.Position.Y - 64);
            AddShockwave(Player.Position + new Vector2(-Player.Width * 5, -Player.Height));
            Rectangle rect = new Rectangle((int)pos.X, (int)pos.Y, 256, 196);
            for (int i = 0; i < EnemyManager.Enemies.Count; i++)
            {
                if (rect.Intersects(EnemyManager.Enemies[i].BoundingRectangle) && EnemyManager.Enemies[i].IsAlive)
                {
                    EnemyManager.Enemies[i].RegisterHit(BulletType.Bomb, 0f);
                }
            }

            yield return new WaitForUpdate(0.1f);
            shooter.Stunned = false;
            shooter.MarkTarget();
            yield break;
        }

        /// <summary>
        /// Toggles the shooter's visibility once per resume while Flicker is true.
        /// </summary>
        IEnumerator<YieldAction> DoFlickering()
        {
            while (shooter.Flicker)
            {
                if (shooter.sprite.Animation.visible)
                {
                    shooter.sprite.Animation.visible = false;
                }
                else
                {
                    shooter.sprite.Animation.visible = true;
                }
                yield return null;
            }
        }

        /// <summary>
        /// Each hit stuns the cleaner for its start stun time and takes 10 life; reaching 0 or less
        /// kills it and starts EndGame, otherwise the sprite flickers. Example: 25 life survives
        /// two hits and ends on the third.
        /// </summary>
        public void OnCleanerHit(Enemy e)
        {
            Cleaner.Stunned = true;
            Cleaner.stunTime = cleaner.startStunTime;
            Engine.Sound.PlaySound("mama hit");

            cleaner.Life -= 10;

            if (cleaner.Life <= 0)
            {
                cleaner.OnKilled(e);
                coroutineManager.StartCoroutine(EndGame());
            }
            else
            {
                coroutineManager.StartCoroutine(FlickerCleanerSprite());
            }

            AddShockwave(Cleaner.Position + new Vector2(-Cleaner.Width * 4, -Cleaner.Height));
        }

        private void AddShockwave(Vector2 pos)
        {
            Engine.AnimationManager.AddAnimation("Shockwave", pos);
        }

        /// <summary>
        /// Boss-death effect: every 0.4 s it plays a random explosion sound and animation somewhere
        /// in an 1100 x 600 area and adds 5 to the shake. It has no exit, so it runs until the
        /// manager's coroutines are stopped.
        /// </summary>
        IEnumerator<YieldAction> ExplodeAllOver()
        {
            int shake = 5;
            string snd = "explo";
            while (true)
            {
                int soundNumber = random.Next(3) + 1;
                Engine.Sound.PlaySound(snd + soundNumber);
                Engine.AnimationManager.AddAnimation("KillExplosion", new Vector2(Engine.mRandom.Next(0, 1100), Engine.mRandom.Next(0, 600)));
                Span += shake;
                yield return new WaitForUpdate(0.4f);
            }
        }

        /// <summary>
        /// Boss death: clearing BossAlive stops the wave logic and the explosions start. After 2 s
        /// every living enemy is nuked, hatches 0 and 1 are closed and LevelClear is set, so both
        /// hatches must exist.
        /// </summary>
        IEnumerator<YieldAction> BossKilled()
        {
            Engine.Sound.PlaySound("laugh4");
            Player.Stunned = false;
            BossAlive = false;
            coroutineManager.StartCoroutine(ExplodeAllOver());

            yield return new WaitForUpdate(2f);

            foreach (Enemy e in EnemyManager.Enemies)
            {
                if (e.IsAlive)
                {
                    e.RegisterHit(BulletType.Nuke, 1f);
                }
            }
            SpawnHatches[0].visible = false;
            SpawnHatches[1].visible = false;

            // A hatch that is already inactive goes straight to its disintegrate animation; any
            // other plays the full active, shrink, disintegrate close.
            if (SpawnHatches[0].sprite.Animation != SpawnHatches[0].Inactive)
            {
                coroutineManager.StartCoroutine(DeactivatePortal(SpawnHatches[0], SpawnHatches[0].Active, SpawnHatches[0].Shrink, SpawnHatches[0].Desintigrate));
            }
            else
            {
                SpawnHatches[0].sprite.PlayAnimation(SpawnHatches[0].Desintigrate);
            }

            if (SpawnHatches[1].sprite.Animation != SpawnHatches[1].Inactive)
            {
                coroutineManager.StartCoroutine(DeactivatePortal(SpawnHatches[1], SpawnHatches[1].Active, SpawnHatches[1].Shrink, SpawnHatches[1].Desintigrate));
            }
            else
            {
                SpawnHatches[1].sprite.PlayAnimation(SpawnHatches[1].Desintigrate);
            }

            LevelClear = true;
        }

        /// <summary>
        /// A boss kill stops every level coroutine (deployments, flicker, recovery) before the boss
        /// sequence starts. Any other kill adds score, laugh and shake, plays effects, throws trash
        /// and may drop a body part.
        /// </summary>
        public void OnEnemyKilled(Enemy killed)
        {
            if (killed is EnemyBoss)
            {
                coroutineManager.StopAllCoroutines();
                coroutineManager.StartCoroutine(BossKilled());
            }
            else
            {
                LaughMeter += 1.3f;
                Score.AddScore(100);
                ScoreHUD.KillPoints += 100;
                enemiesKilled++;

                AddShockwave(killed.Position + new Vector2(-96,-96) - killed.Origin);
                string snd = "explo";
    
                int soundNumber = random.Next(3) + 1;                
                snd += (soundNumber);
      
                Engine.Sound.PlaySound(snd);
                Engine.AnimationManager.AddAnimation("KillExplosion", killed.Position - new Vector2(96, 150));
                Engine.AnimationManager.AddAnimation("Dirtpatch", killed.Position);        
    
                // 30% chance of a laugh, since Next(0, 10) gives 0..9. The meter picks it: below 2
                // laugh1, between 2 and 3 laugh2, above 3 laugh3, or laugh4 past 80 shots; a meter
                // of exactly 2 or 3 plays nothing.
                if (random.Next(0, 10) < 3)
                {
                    if (LaughMeter < 2)
                    {
                        Engine.Sound.PlaySound("laugh1");
                    }
                    else if (LaughMeter > 2 && LaughMeter < 3)
                    {
                        Engine.Sound.Stop("laugh1");
                        Engine.Sound.PlaySound("laugh2");
                    }
                    else if (LaughMeter > 3 && shooter.shotsFired <= 80)
                    {
                        Engine.Sound.Stop("laugh1");
                        Engine.Sound.Stop("laugh2");
                        Engine.Sound.PlaySound("laugh3");
                    }
                    else if (LaughMeter > 3 && shooter.shotsFired > 80)
                    {
                        Engine.Sound.Stop("laugh1");
                        Engine.Sound.Stop("laugh2");
                        Engine.Sound.Stop("laugh3");
                        Engine.Sound.PlaySound("laugh4");
                    }
                }
    
                random.Next(1);
    
                // Each kill adds 5 to the shake span, which Update caps at CameraShake.
                Span += 5.0f;
    
                Engine.AnimationManager.AddAnimation("Score_100", killed.Position + new Vector2(32, 16) - killed.Origin);
                CloudEmitter.AddEmitter(killed.Position + new Vector2(16, 16) - killed.Origin);
    
                // Throws numDebrisSpawned (3) trash pieces from slots maxShells + trashCounter,
                // wrapping trashCounter at maxTrash. Example: trashCounter 98 uses slots 198, 199
                // and 100 and ends at 1.
                for (int i = 0; i < numDebrisSpawned; i++)
                {
                    debrisList[maxShells + trashCounter].Reset(new Vector2(killed.Position.X, killed.Position.Y),
                        new Vector2(Engine.mRandom.Next(-500, 500), Engine.mRandom.Next(200, 700)),
                        debrisAnimation[trashCounter]);
    
                    trashCounter++;
                    if (trashCounter >= maxTrash)
                    {
                        trashCounter = 0;
                    }
                }

                // Kangaroos killed while the boss lives drop a part when Next(0, 101) is 16 or
                // less, 17 of 101 values. The drop is feet or head at even odds, named after the
                // killed enemy's Type.
                if (killed is EnemyKangaroo && BossAlive && Engine.mRandom.Next(0, 100 + 1) <= 16)
                {
                    if (Engine.mRandom.Next(0, 2) == 0)
                    {
                        EnemyManager.AddEnemy("Feet" + killed.Type, killed.Position - killed.Origin);
                    }
                    else
                    {
                        EnemyManager.AddEnemy("Head" + killed.Type, killed.Position - killed.Origin);
                    }
                }

            }
        }

        /// <summary>
        /// Launches the ammo box from 24 px ahead in dir, with a horizontal speed of 100..119 times
        /// dir and a vertical speed of -200..-1.
        /// </summary>
        public void OnRecycled(Vector2 pos, float dir)
        {
            Engine.Sound.PlaySound("ammobox");
            ammoBox.ResetAmmoBox(new Vector2(pos.X + 24 * dir, pos.Y),
                                 new Vector2(dir * Engine.mRandom.Next(100, 120), Engine.mRandom.Next(-200, 0)));
            ammoCounter++;
            if (ammoCounter >= maxAmmo)
            {
                ammoCounter = 0;
            }
        }

        /// <summary>
        /// Handles one shot. It ejects a shell and casts a horizontal ray from 68 px below the
        /// shooter's position, then finds the nearest wall-like tile on it. It then applies normal
        /// fire for up to 80 shots or super fire above that.
        /// </summary>
        public void OnShotFired(Shooter playerFired)
        {
            float shootDirReversed = shooter.shootDirection;
            shootDirReversed *= -1.0f;

            // The shell in slot shellCounter flies opposite to the shot direction, and its
            // animation is picked by the shot count, so shells past 80 get the super look.
            debrisList[shellCounter].Reset(new Vector2(shooter.Position.X + shooter.Width * 0.5f, shooter.Position.Y + 64),
                                            new Vector2(shootDirReversed * Engine.mRandom.Next(100, 300),
                                                        Engine.mRandom.Next(180, 500)),
                                            bulletAnimation[MathHelper.Clamp(Player.shotsFired, 0, 99)]);

            shellCounter++;
            if (shellCounter >= maxShells)
            {
                shellCounter = 0;
            }

            #region RayShooting

            // Shoot a ray from the shooter and test against the tile collision flags
            float minimumHitDistance = 1000.0f; //magic number for longest possible hit
            // The wall distance stays 2000 when no wall, relay or recycle tile lies on the ray;
            // normal fire also ignores enemies 1000 px or farther away.
            float minimumWallHitDistance = 2000.0f; //magic number for longest possible hit

            int enemyIndexHit = 0;

            bool hasHit = false;

            //Shooter Bullet Position
            shootPos = new Vector2(playerFired.Position.X, playerFired.Position.Y + 68);

            // The ray direction is (shootDirection, 0, 0); with a direction of ±1, Intersects
            // returns distances in pixels along x.
            Ray rayShooter = new Ray(new Vector3(shootPos.X, shootPos.Y, 0.0f),
                                    new Vector3(playerFired.shootDirection,
                                        0.0f, 0.0f));

            // Calculate the point of intersection for both the enemy and terrain.
            for (int i = 0; i < MapWidth; ++i)
            {
                // Scans every tile on each shot; walls, relays and recycle stations all stop
                // bullets.
                for (int j = 0; j < MapHeight; ++j)
                {
                    if (tiles[i, j].Collision == TileCollision.Wall ||
                        tiles[i, j].Collision == TileCollision.Relay ||
                        tiles[i, j].Collision == TileCollision.RecycleStation)
                    {
                        Rectangle boundingWall = this.GetBounds(i, j);
                        float? distanceToWall = Intersects(boundingWall, rayShooter);

                        if (distanceToWall.HasValue &&
                            distanceToWall.Value < minimumWallHitDistance)
                        {
                            minimumWallHitDistance = distanceToWall.Value;
                        }
                    }
                }
            }

            // Up to 80 shots fire normal bullets; later shots use super fire in the else branch.
            if (shooter.shotsFired <= 80)
            {
                Engine.Sound.PlaySound("fire");

                // Normal fire keeps only the nearest living enemy on the ray among the first
                // MaxTotalEnemies.
                for (int i = 0; i < EnemyManager.MaxTotalEnemies; i++)
                {
                    if (EnemyManager.Enemies[i].IsAlive)
                    {
                        float? distanceToEnemy = Intersects(EnemyManager.Enemies[i].BoundingRectangle, rayShooter);

                        if (distanceToEnemy.HasValue && distanceToEnemy.Value < minimumHitDistance)
                        {
                            if (EnemyManager.Enemies[i].IsAlive)
                            {
                                minimumHitDistance = distanceToEnemy.Value;
                                enemyIndexHit = i;
                                hasHit = true;
                            }
                        }
                    }
                }

                // A hit counts only if the enemy is nearer than the nearest wall; otherwise the
                // impact effect goes at the wall.
                if (hasHit && minimumHitDistance < minimumWallHitDistance)
                {
                    hitPos.Y = this.shootPos.Y;
                    hitPos.Y -= Engine.mRandom.Next(6, 16);

                    // The impact x is measured from the shooter position and pulled back half a
                    // tile. Example: direction 1, enemy 300 px away and a Tile.Width of 32 give X
                    // + 300 - 16.
                    if (shooter.shootDirection == -1.0f)
                    {
                        hitPos.X = shooter.Position.X - minimumHitDistance - (Tile.Width / 2);
                    }
                    else
                    {
                        hitPos.X = shooter.Position.X + minimumHitDistance - (Tile.Width / 2);
                    }
                    // For the enemy at index 180, the effect point moves a further 110 px along
                    // the shot.
                    if (enemyIndexHit == 180)
                    {
                        if (Player.shootDirection == -1.0f)
                        {
                            hitPos.X -= 110;
                        }
                        else
                        {
                            hitPos.X += 110;
                        }
                    }

                    EnemyManager.Enemies[enemyIndexHit].RegisterHit(BulletType.Normal, Player.shootDirection);
                    Engine.AnimationManager.AddAnimation("ShootExplosion", hitPos);

                    Vector2 randOffset = Vector2.Zero;
                    Sparkle sparkle;
                    int velocityX;
                    // Boss hits throw a sparkle with a wide random sideways speed and, for rolls
                    // of 3 or 4 out of 0..4, one trash piece. Other enemies get one sparkle at the
                    // hit point shifted by up to half the enemy's size.
                    if (EnemyManager.Enemies[enemyIndexHit] is EnemyBoss)
                    {
                        velocityX = Engine.mRandom.Next(-1000, 1000);
                        randOffset.X = 0;
                        randOffset.Y = Engine.mRandom.Next(-16, 16);

                        sparkle = new Sparkle(this, new Vector2(hitPos.X, hitPos.Y) + randOffset, velocityX, Engine.mRandom.Next(-200, 700));

                        if (Engine.mRandom.Next(0, 5) >= 3)
                        {
                            velocityX = -(int)Player.shootDirection * Engine.mRandom.Next(0, 500);
                            debrisList[maxShells + trashCounter].Reset(new Vector2(hitPos.X, hitPos.Y),
                                new Vector2(velocityX, Engine.mRandom.Next(-200, 700)),
                                debrisAnimation[trashCounter]);

                            trashCounter++;
                            if (trashCounter >= maxTrash)
                            {
                                trashCounter = 0;
                            }

                        }
                    }
                    else
                    {
                        randOffset.X = Engine.mRandom.Next(0, (int)EnemyManager.Enemies[enemyIndexHit].Width / 2);
                        randOffset.Y = Engine.mRandom.Next(0, (int)EnemyManager.Enemies[enemyIndexHit].Height / 2);

                        sparkle = new Sparkle(this, new Vector2(hitPos.X + ((Player.shootDirection * EnemyManager.Enemies[enemyIndexHit].BoundingRectangle.Width) / 2), hitPos.Y) + randOffset, Engine.mRandom.Next(-1000, 1000), Engine.mRandom.Next(400, 700));
                    }
                    sparkles.Add(sparkle);
                }
                else
                {
                    // With no enemy hit before a wall, the effect goes at the wall point, or 2000
                    // px out if the ray meets no wall.
                    hitPos.Y = this.shootPos.Y;

                    if (shooter.shootDirection == -1.0f)
                    {
                        hitPos.X = shooter.Position.X - minimumWallHitDistance - (Tile.Width / 2);
                    }
                    else
                    {
                        hitPos.X = shooter.Position.X + minimumWallHitDistance - (Tile.Width / 2);
                    }

                    Engine.AnimationManager.AddAnimation("ShootExplosion", new Vector2(hitPos.X, hitPos.Y - 10));
                }
            }
            else
            {
                // Super fire passes through enemies: it hits each living enemy on the ray before
                // the wall, up to SuperFireCount, and adds 3 shake. Enemies are taken in list
                // order, not by distance, so with a limit of 2 the first two by index are hit.
                Engine.Sound.PlaySound("super fire");

                Span += 3.0f;

                int hitEnemies = 0;

                for (int i = 0; i < EnemyManager.MaxTotalEnemies; i++)
                {
                    if (EnemyManager.Enemies[i].IsAlive)
                    {
                        float? distanceToEnemy = Intersects(EnemyManager.Enemies[i].BoundingRectangle, rayShooter);
                        if (distanceToEnemy.HasValue && distanceToEnemy.Value < minimumWallHitDistance && EnemyManager.Enemies[i].IsAlive)
                        {
                            hitEnemies++;

                            if (SuperFireCount != 0)
                            {
                                // hitEnemies already counts this enemy, so with the limit at 2 the
                                // loop stops when a third is found.
                                if (hitEnemies > SuperFireCount)
                                {
                                    break;
                                }
                            }

                            hitPos.Y = this.shootPos.Y;
                            hitPos.Y -= Engine.mRandom.Next(6, 16);

                            if (shooter.shootDirection == -1.0f)
                            {
                                hitPos.X = shooter.Position.X - distanceToEnemy.Value - (Tile.Width / 2);
                            }
                            else
                            {
                                hitPos.X = shooter.Position.X + distanceToEnemy.Value - (Tile.Width / 2);
                            }

                            EnemyManager.Enemies[i].RegisterHit(BulletType.SuperFire, Player.shootDirection);
                            Engine.AnimationManager.AddAnimation("ShootExplosion", hitPos);

                            Vector2 randOffset = Vector2.Zero;
                            int velocityX = -(int)Player.shootDirection * Engine.mRandom.Next(0, 1000);
                            Sparkle sparkle;

                            if (EnemyManager.Enemies[i] is EnemyBoss)
                            {
                                randOffset.X = 0;
                                if (Player.shootDirection < 0)
                                    randOffset.X = 16;
                                randOffset.Y = Engine.mRandom.Next(-16, 16);

                                sparkle = new Sparkle(this, new Vector2(hitPos.X, hitPos.Y) + randOffset, velocityX, Engine.mRandom.Next(-200, 700));

                                // Boss super hits throw three trash pieces in 2 of 5 cases.
                                if (Engine.mRandom.Next(0, 5) >= 3)
                                {
                                    for (int j = 0; j < 3; j++)
                                    {
                                        velocityX = -(int)Player.shootDirection * Engine.mRandom.Next(0, 500);
                                        debrisList[maxShells + trashCounter].Reset(new Vector2(hitPos.X, hitPos.Y),
                                            new Vector2(velocityX, Engine.mRandom.Next(-200, 700)),
                                            debrisAnimation[trashCounter]);

                                        trashCounter++;
                                        if (trashCounter >= maxTrash)
                                        {
                                            trashCounter = 0;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                randOffset.X = Engine.mRandom.Next(0, (int)EnemyManager.Enemies[i].Width / 2);
                                randOffset.Y = Engine.mRandom.Next(0, (int)EnemyManager.Enemies[i].Height / 2);

                                sparkle = new Sparkle(this, new Vector2(hitPos.X + ((Player.shootDirection * EnemyManager.Enemies[i].BoundingRectangle.Width) / 2), hitPos.Y) + randOffset, Engine.mRandom.Next(-1000, 1000), Engine.mRandom.Next(400, 700));
                            }


                            sparkles.Add(sparkle);
                        }
                    }
                }

                // Beam visual: one explosion every 50 px from the muzzle to the wall point, plus
                // one at the end; the half-tile pull-back applies only when firing right. Example:
                // direction 1, wall 230 px and a Tile.Width of 32 end at X + 214, with explosions
                // at +50, +100, +150, +200, +250 and then at the end point.
                hitPos.Y = this.shootPos.Y;

                if (shooter.shootDirection == -1.0f)
                {
                    hitPos.X = shooter.Position.X - minimumWallHitDistance;
                }
                else
                {
                    hitPos.X = shooter.Position.X + minimumWallHitDistance - Tile.Width * 0.5f;
                }

                Vector2 rayPos = shootPos;

                if (shooter.shootDirection == -1.0f)
                {
                    while (rayPos.X > hitPos.X)
                    {
                        rayPos.X -= 50;

                        Engine.AnimationManager.AddAnimation("ShootExplosion", new Vector2(rayPos.X, rayPos.Y - 10));
                    }

                }
                else
                {
                    while (rayPos.X < hitPos.X)
                    {
                        rayPos.X += 50;
                        Engine.AnimationManager.AddAnimation("ShootExplosion", new Vector2(rayPos.X, rayPos.Y - 10));
                    }
                }

                Engine.AnimationManager.AddAnimation("ShootExplosion", new Vector2(hitPos.X, hitPos.Y - 10));

            }

            #endregion
        }

        /// <summary>
        /// Slab test of a ray against an axis-aligned rectangle, using only X and Y. It returns the
        /// distance along the ray to first contact, 0 if the origin is inside, or null on a miss or
        /// a rectangle behind the ray. Example: origin x 100 and rectangle x 160..192 give 60 with
        /// direction +1 and null with direction -1.
        /// </summary>
        public static float? Intersects(Rectangle rectangle, Ray ray)
        {
            // The distance till the ray intersects the rectangle.
            float near = 0.0f;
            float far = float.MaxValue;

            // A ray parallel to this axis can only hit if its origin lies between the two edges,
            // edges included.
            if (Math.Abs(ray.Direction.X) < 0.000001f)
            {
                if (ray.Position.X < rectangle.Left || ray.Position.X > rectangle.Right)
                {
                    return null;
                }
            }
            else
            {
                float inv = 1.0f / ray.Direction.X;
                float distanceToEnter = (rectangle.Left - ray.Position.X) * inv;
                float distanceToExit = (rectangle.Right - ray.Position.X) * inv;

                // Swap so that enter is the nearer edge when the direction is negative.
                if (distanceToEnter > distanceToExit)
                {
                    float temp = distanceToEnter;
                    distanceToEnter = distanceToExit;
                    distanceToExit = temp;
                }

                near = MathHelper.Max(distanceToEnter, near);
                far = MathHelper.Min(distanceToExit, far);

                // The slab intervals no longer overlap. A rectangle behind the origin gives a far
                // value below 0 and also ends here.
                if (near > far)
                {
                    return null;
                }
            }

            // Same test on y. Shots have zero y direction, so this only checks that the origin's y
            // lies between the rectangle's top and bottom.
            if (Math.Abs(ray.Direction.Y) < 0.000001f)
            {
                if (ray.Position.Y < rectangle.Top || ray.Position.Y > rectangle.Bottom)
                {
                    return null;
                }
            }
            else
            {
                float inv = 1.0f / ray.Direction.Y;
                float distanceToEnter = (rectangle.Top - ray.Position.Y) * inv;
                float distanceToExit = (rectangle.Bottom - ray.Position.Y) * inv;

                if (distanceToEnter > distanceToExit)
                {
                    float temp = distanceToEnter;
                    distanceToEnter = distanceToExit;
                    distanceToExit = temp;
                }

                near = MathHelper.Max(distanceToEnter, near);
                far = MathHelper.Min(distanceToExit, far);

                if (near > far)
                {
                    return null;
                }
            }

            return near;
        }

        /// <summary>
        /// Draws in painter's order: background, dirt patches, hatches, background events, HUDs,
        /// recycle stations, characters, enemies, effect pools, debris, ammo box, sparkles, static
        /// animations and foreground. Texts, hatch meters, score and the intro and game-over
        /// overlays come last, above the foreground.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            float tempDt = Engine.mDt;
            // Shake offsets are limited to ±10 px here, tighter than Update's ±CameraShake, and
            // set as the world translation.
            AmplitudeX = MathHelper.Clamp(AmplitudeX, -10, 10);
            AmplitudeY = MathHelper.Clamp(AmplitudeY, -10, 10);
            if(AmplitudeY > 15.0f)
                AmplitudeY = 0.0f;

            Engine.World.Translation = new Vector3(AmplitudeX, AmplitudeY, 0);

            spriteBatch.Draw(Background, Vector2.Zero, Color.White);

            foreach (Dirtpatch d in Engine.AnimationManager.Dirtpatches)
            {
                if (d.Active)
                    d.Draw(gameTime, spriteBatch);
            }
            
            foreach (SpawnHatch hatch in SpawnHatches)
            {
                hatch.Draw(gameTime, spriteBatch);
            }
            foreach (EventAnimation e in backgroundAnimations)
            {
                if (e.mSprite.playedOnce == false)
                {
                    e.Draw(tempDt, spriteBatch);
                }
            }

            lifeHUD.Draw(gameTime, spriteBatch);
            ammoHUD.Draw(gameTime, spriteBatch);

            foreach (RecycleStation r in recycleList)
            {
                r.Draw(gameTime, spriteBatch);
            }

            // On level 10 the enemy at index 180 is drawn before the characters, so they appear in
            // front of it; other enemies draw after them.
            if (Engine.LevelDetails.LevelToLoad == 10)
            {
                EnemyManager.Enemies[180].Draw(tempDt, spriteBatch);
            }

            Cleaner.Draw(tempDt, spriteBatch);
            Player.Draw(tempDt, spriteBatch);

            // Only living enemies below MaxEnemies are drawn here.
            for (int i = 0; i < EnemyManager.MaxEnemies; i++)
            {
                if (EnemyManager.Enemies[i].IsAlive)
                {
                    EnemyManager.Enemies[i].Draw(tempDt, spriteBatch);
                }
            }

            foreach (EventAnimation animation in Engine.AnimationManager.ShootExplosions)
            {
                if (animation.visible)
                {
                    animation.Draw(tempDt, spriteBatch);
                }
            }

            foreach (EventAnimation animation in Engine.AnimationManager.Shinies)
            {
                if (animation.visible)
                {
                    animation.Draw(tempDt, spriteBatch);
                }
            }

            foreach (EventAnimation animation in Engine.AnimationManager.JumpClouds)
            {
                if (animation.visible)
                {
                    animation.Draw(tempDt, spriteBatch);
                }
            }

            foreach (EventAnimation animation in Engine.AnimationManager.EnemySmoke)
            {
                if (animation.visible)
                {
                    animation.Draw(tempDt, spriteBatch);
                }
            }

            foreach (EventAnimation animation in Engine.AnimationManager.ShellSmoke)
            {
                if (animation.visible)
                {
                    animation.Draw(tempDt, spriteBatch);
                }
            }

            foreach (EventAnimation e in Engine.AnimationManager.KillExplosion)
            {
                if (e.visible)
                {
                    e.Draw(tempDt, spriteBatch);
                }
            }

            foreach (EventAnimation e in Engine.AnimationManager.Shockwave)
            {
                if (e.visible)
                {
                    e.Draw(tempDt, spriteBatch);
                }
            }

            foreach (Debris d in debrisList)
            {
                d.Draw(tempDt, spriteBatch);
            }

            ammoBox.Draw(tempDt, spriteBatch);

            foreach (Sparkle s in sparkles)
            {
                s.Draw(gameTime, spriteBatch);
            }

            foreach (StaticAnimation s in BGAnimations)
            {
                s.Draw(tempDt);
            }
           
            // The foreground covers everything drawn before it; texts, meters, score and overlays
            // follow so they stay visible.
            spriteBatch.Draw(Foreground, Vector2.Zero, Color.White);

            foreach (FloatingText ft in Engine.AnimationManager.Texts)
            {
                if (ft.Active)
                {
                    ft.Draw(gameTime, spriteBatch);
                }
            }

            foreach (SpawnHatch hatch in SpawnHatches)
            {
                hatch.DrawFillMeters(gameTime, spriteBatch);
            }

            Score.DrawHud(gameTime, spriteBatch);

            if (IsInIntro)
            {
                IntroAnimation.Draw();
            }
            if (ShowGameOver)
            {
                GameOverScreen.Draw();
            }
        }
    }
}
