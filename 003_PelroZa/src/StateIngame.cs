/*
 * Hosts gameplay. Enter loads the level, starts music, sets presence and registers
 * controller-disconnect callbacks. Update mirrors pause and result flags from Engine.LevelDetails,
 * updates the level, and hands off to the win, result or pause state. Exit clears the level list,
 * stops coroutines and unregisters the same callbacks.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace PelroZa
{
    class StateIngame : State
    {
        //time for warning about controller being off
        static readonly TimeSpan WarningTime = TimeSpan.FromSeconds(30);

        const int TargetFrameRate = 60;
        const int BackBufferWidth = 1280;
        const int BackBufferHeight = 720;
        const Buttons ContinueButton = Buttons.A;

        public bool Paused;
        public bool LevelDone;

        /// <summary>
        /// Update and Draw read element 0, and Exit clears the list, so the level loaded on Enter
        /// is the one played.
        /// </summary>
        List<Level> LevelList = new List<Level>();
        int levelIndex = -1;
        public Level level;
        private GamePadState gamepadState;
        private GamePadState lastGamepadState;

        public StateIngame()
        {
        }

        void LoadNextLevel()
        {
            // Unload the current level first.
            if (level != null)
                level.Dispose();

            // Load the level.
            level = new Level(Engine.LevelDetails.LevelToLoad, false);

            // The total score resets at level 1 or in survival mode, so later story levels carry
            // the score forward.
            if (Engine.LevelDetails.LevelToLoad == 1 || Engine.LevelDetails.SurvivalMode)
            {
                ScoreHUD.TotalScore = 0;
            }
            LevelList.Add(level);
        }

        void ReloadCurrentLevel()
        {
            --levelIndex;
            LoadNextLevel();
        }

        public override void Input()
        {
            gamepadState = GamePad.GetState(PlayerIndex.One);
            lastGamepadState = GamePad.GetState(PlayerIndex.One);

            base.Input();
        }
        public override void Update(GameTime gameTime)
        {
            Input();
            Paused = Engine.LevelDetails.Paused;
            LevelDone = Engine.LevelDetails.ShowResult;

            // The level is updated only once it reports itself initialized.
            if (level.initialized)
                LevelList[0].Update(Engine.mGameTime);

            // A finished level is handled before pause, so results win over a pause request in the
            // same frame.
            if (LevelDone)
            { 
                // Only the last level cleared without game over leads to the win screen; every
                // other finish, including game over on the last level, goes to results.
                if (Engine.LevelDetails.LevelToLoad == Engine.LevelDetails.MaxLevel && !Engine.LevelDetails.GameOver)
                {
                    
                    Engine.World.Translation = new Vector3(0f, 0f, 0f);
                    //Get rid of shake
                    Engine.ChangeState(StateType.WinningScreen);
                }
                else
                    Engine.PauseState(StateType.ResultScreen);
            }
            else if (Paused)
            {
                Engine.Sound.PlaySound("Menu_Enter");
                Engine.PauseState(StateType.PauseMenu);
            }
        }

        public override void Draw()
        {
            LevelList[0].Draw(Engine.mGameTime, Engine.mSpriteBatch);
        }

        public override void Enter()
        {
            base.Enter();

            // Load the next level.
            LoadNextLevel();

            Engine.Sound.Play("ingame_bgm", true);

            if (Engine.LevelDetails.SurvivalMode)
                Engine.SetGamerPresence(GamerPresenceMode.SurvivalMode);
            else
                Engine.SetGamerPresence(GamerPresenceMode.StoryMode);
            if (Engine.LevelDetails.shooterChosen)
            {
                // Each chosen player's pad gets a disconnect callback; Exit must unregister the
                // same index and handler pair.
                InputManager.RegisterControllerStatus(((PlayerIndex)Engine.LevelDetails.shooterIndex), ControllerDisconnected);
            }
            if (Engine.LevelDetails.cleanerChosen)
            {
                InputManager.RegisterControllerStatus(((PlayerIndex)Engine.LevelDetails.cleanerIndex), ControllerDisconnected);
            }
        }
        public override void Exit()
        {
            LevelList.Clear();
            // Stops coroutines such as explosions so none run after gameplay ends.
            Engine.coroutineManager.StopAllCoroutines();
            base.Exit();
            if (Engine.LevelDetails.shooterChosen)
            {
                InputManager.UnregisterControllerStatus(((PlayerIndex)Engine.LevelDetails.shooterIndex), ControllerDisconnected);
            }
            if (Engine.LevelDetails.cleanerChosen)
            {
                InputManager.UnregisterControllerStatus(((PlayerIndex)Engine.LevelDetails.cleanerIndex), ControllerDisconnected);
            }
        }

        private void ControllerDisconnected(PlayerIndex index, bool connected)
        {
            // Only a disconnect pauses; a reconnect changes nothing, so play resumes through the
            // pause menu.
            if (!connected)
                Engine.LevelDetails.Paused = true;
        }
    }
}
