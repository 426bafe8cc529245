/*
 * Runs the game loop and works as a global hub. Static fields hand the sprite batch, content
 * manager, sound, coroutines and other shared services to the rest of the program. Initialize sets
 * up graphics and services, fills a table of named states and enters the intro. Each frame, Update
 * polls input and then updates sound, highscores, the current state and coroutines, in that order.
 * Draw renders the current state inside one sprite batch. States are switched by name through
 * ChangeState, PauseState and ResumeState. Each of these clears input listeners and then registers
 * the two global bindings again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace PelroZa
{
    class Engine : Microsoft.Xna.Framework.Game
    {
        #region Fields
        public static float Gravity = 35.0f;
        public static GraphicsDeviceManager mGraphicsDeviceManager;
        public static SpriteBatch mSpriteBatch;
        public static ContentManager mContentManager;
        public static float FrameTime = 1f / 60f;
        public static float Timestep = 0.02f;
        /// <summary>
        /// Seconds since the last update, refreshed at the start of every Update. Fades and
        /// coroutines read it for per-frame steps.
        /// </summary>
        public static float mDt;

        public static GameTime mGameTime;
        public static Sound Sound;
        public static Game game;
        public static Matrix World;

        /// <summary>
        /// State that receives Update and Draw each frame. It is null only until the first
        /// ChangeState.
        /// </summary>
        private static State mCurrentState;
        /// <summary>
        /// State suspended by PauseState. ResumeState restores it, and ChangeState exits and drops
        /// it.
        /// </summary>
        public static State previousState;
        public static PlayerIndex PlayerStartIndex = PlayerIndex.One;
        public static CoroutineManager coroutineManager;
        public static AnimationManager AnimationManager;
        public static LevelDetails LevelDetails;
        private static Texture2D TVSafe;
        public static Highscore Highscore;
        public static GamerServicesComponent gameService;

        /// <summary>
        /// One object per state name, created once and reused. Entering a state again enters the
        /// same object, so its fields carry over between visits unless Enter or Exit resets them.
        /// </summary>
        public static Dictionary<string, State> mStateMap = new Dictionary<string, State>();

        private static Color mClearColor = Color.Black;
        /// <summary>
        /// Per-pad switch read by the input poll. Pads set to false raise no button events.
        /// </summary>
        public static bool[] GamepadActive = new bool[4];

        public static bool doRestart = false;
        public static Random mRandom = new Random();
        public static DateTime StandardDate = new DateTime(1988, 8, 26);
        #endregion



        public Engine()
        {
            // Framework initializations
            mGraphicsDeviceManager = new GraphicsDeviceManager(this);
            coroutineManager = new CoroutineManager();
            game = this;

            // The gamer services component backs the guide and the signed-in gamer list used
            // elsewhere.
            gameService = new GamerServicesComponent(game);
            game.Components.Add(gameService);

            for (int i = 0; i < 4; i++)
                GamepadActive[i] = true;
        }





        // ==============================================================
        #region Functions
        // ==============================================================

        protected override void Initialize()
        {
            base.Initialize();
            World = Matrix.Identity;

            // General setup
            mContentManager = base.Content;
            // Asset names such as "Fonts/ConsoleFont" are resolved under this folder.
            mContentManager.RootDirectory = "Content";
            mSpriteBatch = new SpriteBatch(GraphicsDevice);
            mGraphicsDeviceManager.SynchronizeWithVerticalRetrace = true;
            mGraphicsDeviceManager.IsFullScreen = false;
            
            mGraphicsDeviceManager.SynchronizeWithVerticalRetrace = true;
            mGraphicsDeviceManager.PreferredBackBufferWidth = 1280;
            mGraphicsDeviceManager.PreferredBackBufferHeight = 720;

            // The preferred 1280x720 size and vsync take effect only when ApplyChanges runs.
            mGraphicsDeviceManager.ApplyChanges();

            // Texture must be given the device before TVSafe and any state constructor load
            // textures.
            Texture.Initialize(mGraphicsDeviceManager.GraphicsDevice);
            TVSafe = Texture.GetTexture("Overlays/TV Safe");

            Sound = new Sound();
            Window.Title = "Mama & Son: Clean House";

            // Setup game states
            mStateMap.Add("Intro", new StateIntro());
            // These states are built eagerly here. Other names are created by AddState on first
            // request.
            mStateMap.Add("Ingame", new StateIngame());
            mStateMap.Add("MainMenu", new StateMainMenu());
            mStateMap.Add("PauseMenu", new StatePause());
            mStateMap.Add("ResultScreen", new StateResult());
            mStateMap.Add("PlayerSelect", new StatePlayerSelect());
            mStateMap.Add("BuyScreen", new StateBuy());
            mStateMap.Add("Highscore", new StateHighscore());
            mStateMap.Add("Credits", new StateCredits());
            mStateMap.Add("WinningScreen", new StateWin());
            mStateMap.Add("ControlGuide", new StateControlGuide());

            AnimationManager = new AnimationManager();
            LevelDetails = new LevelDetails();
            Highscore = new Highscore();

            // Entering the first state also registers the global TV-safe and music bindings.
            ChangeState("Intro");
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Delta time and game time are stored before anything else runs, so states and
            // coroutines see this frame's values.
            mDt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            mGameTime = gameTime;
            // Input is polled first. Listener callbacks therefore fire, and may switch states,
            // before the current state updates in the same frame, so the state updated below can
            // be one chosen moments ago.
            InputManager.CheckInput();
            Sound.Update();
            Highscore.Update(gameTime);
            mCurrentState.Update(gameTime);
            // Coroutines advance once per frame, after the state update.
            coroutineManager.Tick();
        }

        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            GraphicsDevice.Clear(mClearColor);
            // Immediate mode draws in call order, so later draws land on top. Non-premultiplied
            // blending suits colours that carry their own alpha, such as the debug red. Every draw
            // is transformed by World.
            mSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, null, null, World);
            
            mCurrentState.Draw();
            // The TV-safe overlay is drawn last, above the state, while its debug flag is on.
            if (Debug.GetFlag("TVSafe"))
                mSpriteBatch.Draw(TVSafe, Vector2.Zero, Color.White);

            mSpriteBatch.End();
        }


        /// <summary>
        /// Creates a state on demand. Dictionary.Add throws if the name already exists, so callers
        /// check the map first. Names without a case throw an exception.
        /// </summary>
        private static void AddState(string stateName)
        {
            switch (stateName)
            {
                case "Intro":
                    mStateMap.Add(stateName, new StateIntro());
                    break;
                case "Ingame":
                    mStateMap.Add(stateName, new StateIngame());
                    break;
                case "MainMenu":
                    mStateMap.Add(stateName, new StateMainMenu());
                    break;
                case "PauseMenu":
                    mStateMap.Add(stateName, new StatePause());
                    break;
                case "ResultScreen":
                    mStateMap.Add(stateName, new StateResult());
                    break;
                case "PlayerSelect":
                    mStateMap.Add(stateName, new StatePlayerSelect());
                    break;
                case "BuyScreen":
                    mStateMap.Add(stateName, new StateBuy());
                    break;
                case "Highscore":
                    mStateMap.Add(stateName, new StateHighscore());
                    break;
                case "StoryIntro":
                    mStateMap.Add(stateName, new StateStoryIntro());
                    break;
                case "StoryMode":
                    mStateMap.Add(stateName, new StateStoryMode());
                    break;
                default:
                    throw new Exception("State " + stateName + " is not defined");
            }
        }

        public static void ResumeState()
        {

            // The restored state is not entered again; clearing input removes the paused state's
            // listeners, and the global bindings are registered again.
            mCurrentState.Exit();
            mCurrentState = previousState;
            previousState = null;
            InputManager.Clear();
            InputManager.Register("ToggleTVSafe", ToggleTVSafe, PlayerIndex.One);
            InputManager.Register("TurnOffMusic", TurnOffMusic, PlayerIndex.One);
        }

        public static void PauseState(string state)
        {
            // The pause target is created on first use.
            if (!mStateMap.ContainsKey(state))
                AddState(state);

            // The current state is not exited, but its listeners are cleared, so only the pause
            // state and the global bindings get input.
            previousState = mCurrentState;
            InputManager.Clear();
            mCurrentState = mStateMap[state];
            mCurrentState.Enter();
            InputManager.Register("ToggleTVSafe", ToggleTVSafe, PlayerIndex.One);
            InputManager.Register("TurnOffMusic", TurnOffMusic, PlayerIndex.One);
        }

        public static void ChangeState(string stateName)
        {
            // The outgoing state is exited and all listeners cleared before the new state enters.
            // The entered state therefore registers its listeners onto an empty set.
            if (mCurrentState != null)
            {
                mCurrentState.Exit();
                InputManager.Clear();                
            }

            if (!mStateMap.ContainsKey(stateName))
                AddState(stateName);
            // A state beneath a pause is exited too. Switching away from a pause menu closes both
            // the pause state and the paused one.
            if (previousState != null)
            {
                previousState.Exit();
                previousState = null;
            }
            mCurrentState = mStateMap[stateName];
            mCurrentState.Enter();

            // Global bindings are added after Enter and listen to player one only.
            InputManager.Register("ToggleTVSafe", ToggleTVSafe, PlayerIndex.One);
            InputManager.Register("TurnOffMusic", TurnOffMusic, PlayerIndex.One);
        }

        /// <summary>
        /// Re-runs Exit and then Enter on the same object without clearing input. Registrations
        /// made by Enter are added to the listeners already present.
        /// </summary>
        public static void RestartState()
        {
            mCurrentState.Exit();
            mCurrentState.Enter();
        }

        public static State GetCurrentState()
        {
            return mCurrentState;
        }

        public static State GetState(string state)
        {
            // Creates the state on first request, so it can be fetched before it has ever been
            // entered.
            if (!mStateMap.ContainsKey(state))
                AddState(state);

            return mStateMap[state];
        }

        public void SetWindowCaption(string caption)
        {
            Window.Title = caption;
        }

        public static void QuitGame()
        {
            game.Exit();
        }

        public static void SetClearColor(Color color)
        {
            mClearColor = color;
        }



        public static ICoroutineID StartCoroutine(System.Collections.Generic.IEnumerator<YieldAction> routine)
        {
            return coroutineManager.StartCoroutine(routine);
        }

        public static void StopCoroutine(ICoroutineID id)
        {
            coroutineManager.StopCoroutine(id);
        }

        private static void ToggleTVSafe(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            // Acts on press only. Release events from the same binding are ignored.
            if (pressed)
                Debug.ToggleFlag("TVSafe");
        }

        private static void TurnOffMusic(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            if (pressed)
                Sound.killMusic();
        }


        public static void SetGamerPresence(GamerPresenceMode mode)
        {
            // Applies the presence mode to each signed-in gamer. With no one signed in, nothing
            // changes.
            foreach (var s in SignedInGamer.SignedInGamers)
                s.Presence.PresenceMode = mode;
        }

        #endregion        
    }
}
