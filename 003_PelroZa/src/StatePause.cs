/*
 * Pause menu state that draws the paused game under an overlay and lets the starting player pick
 * one of four entries. Enter pauses the in-game music, resets the menu animation and selection,
 * and registers the input handlers. The handlers move Selection, show or hide the controls view,
 * or start MainPause's closing transition. Update waits until that transition reports IsDone and
 * then acts on Selection: entries 1 and 3 resume, 2 resumes with a level reset, and 4 goes to the
 * main menu. Exit resumes the music unless the main menu was chosen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PelroZa
{
    class StatePause : State
    {
        /// <summary>
        /// Set only when the main menu entry is chosen; Exit reads it to leave the in-game music
        /// paused.
        /// </summary>
        bool ExitToMenu;
        PauseState State;
        Sprite Background;
        MenuAnimationManager MainPause;
        MenuAnimationManager Solo;
        MenuAnimationManager Coop;
        MenuAnimationManager Hardcore;
        Sprite Marker;
        /// <summary>
        /// ControlsShown tracks whether the controls view is open; DrawControls stays true once
        /// first opened, so the overlay keeps being drawn while it transitions back out.
        /// </summary>
        bool ControlsShown;
        bool DrawControls;
        /// <summary>
        /// Entries run from 1 to Selections and also set the marker's height in Update.
        /// </summary>
        int Selection = 1;
        int Selections = 4;

        public StatePause()
        {
            Background = new Sprite("Sprites/PauseMenu/Overlay");
            MainPause = new MenuAnimationManager("Content/MenuAnimations/pause");
            Solo = new MenuAnimationManager("Content/MenuAnimations/menu_controls_single");
            Coop = new MenuAnimationManager("Content/MenuAnimations/menu_controls_coop");
            Hardcore = new MenuAnimationManager("Content/MenuAnimations/menu_playerselect_hardcore_menu");
            Marker = new Sprite("Sprites/MainMenu/marker");
            Marker.SetAlpha(1.0f);
        }
        
        /// <summary>
        /// Bound to both Start and MenuBack. With the controls view open it only closes that view;
        /// otherwise it closes the menu with Selection forced to 1, so Update resumes the game.
        /// </summary>
        private void Resume(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            if (pressed)
            {
                Engine.Sound.PlaySound("menu_swish");
                Engine.Sound.PlaySound("Menu_Back");
                if (Selection == 3 && ControlsShown)
                {
                    Coop.TransitionToLastFromCurrent(0.1f);
                    Solo.TransitionToLastFromCurrent(0.1f);
                    Hardcore.TransitionToLastFromCurrent(0.1f);
                    ControlsShown = false;
                    return;
                }
                MainPause.TransitionToLastFromCurrent(0.1f);
                Engine.StartCoroutine(Marker.FadeOverTime(0.2f, 1f));
                Selection = 1;
            }
        }

        /// <summary>
        /// Entry 3 toggles the controls view; any other entry starts the closing transition, and
        /// Update carries out the choice once that finishes.
        /// </summary>
        private void ConfirmButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            if (pressed)
            {
                Engine.Sound.PlaySound("Menu_Enter");
                Engine.Sound.PlaySound("menu_swish");
                switch (State)
                {
                    case PauseState.MainPause:
                        if (Selection == 3)
                        {
                            if (!ControlsShown)
                            {
                                DrawControls = true;
                                // The three overlays are reset together because Draw picks only
                                // one of them depending on the game mode.
                                Solo.Reset();
                                Coop.Reset();
                                Hardcore.Reset();
                                ControlsShown = true;
                            }
                            else
                            {
                                Coop.TransitionToLastFromCurrent(0.1f);
                                Solo.TransitionToLastFromCurrent(0.1f);
                                Hardcore.TransitionToLastFromCurrent(0.1f);
                                ControlsShown = false;
                            }
                        }
                        else
                        {
                            // Nothing happens yet; Update acts on Selection once MainPause.IsDone.
                            MainPause.TransitionToLastFromCurrent(0.1f);
                            Engine.StartCoroutine(Marker.FadeOverTime(0.2f, 1f));
                        }                      
                        break;
              
                }
            }
        }
        private void UpButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            if (pressed)
            {
                Engine.Sound.PlaySound("Menu_Select");
                switch (State)
                {
                    case PauseState.MainPause:
                        // Selection wraps between 1 and Selections, and stays on the controls
                        // entry while its view is shown.
                        if (ControlsShown)
                            break;
                        if (Selection > 1)
                        {
                            Selection--;
                        }
                        else
                        { Selection = Selections; }
                        break;
                }
            }
        }

        private void DownButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            if (pressed)
            {
                Engine.Sound.PlaySound("Menu_Select");
                switch (State)
                {
                    case PauseState.MainPause:
                        if (ControlsShown)
                            break;
                        // Moves down and wraps from the last entry back to 1, staying on the
                        // controls entry while its view is open.
                        if (Selection < Selections)
                        {
                            Selection++;
                        }
                        else
                        { Selection = 1; }
                        break;
 
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            switch (State)
            {
                case PauseState.MainPause:
                    // The marker moves 60 px per entry: Selection 2 places it at (520, 390).
                    Marker.Position = new Vector2(520, 270 + 60 * Selection);
                    MainPause.Update();
                    Solo.Update();
                    Coop.Update();
                    Hardcore.Update();

                    // IsDone becomes true after a closing transition started by Resume or
                    // ConfirmButton, so the chosen action runs only after the menu has animated
                    // out.
                    if (MainPause.IsDone)
                    {
                        switch (Selection)
                        {
                            case 1:
                                Engine.LevelDetails.Paused = false;
                                Engine.ResumeState();
                                break;
                            // Resumes the game, restarts the in-game music and sets the level's
                            // Reset flag.
                            case 2:
                                Engine.LevelDetails.Paused = false;
                                Engine.ResumeState();
                                Engine.Sound.Play("ingame_bgm", true);
                                Engine.LevelDetails.Reset = true;
                                break;
                            case 3:
                                Engine.LevelDetails.Paused = false;
                                Engine.ResumeState();
                                break;
                            case 4:
                                // Set before changing state so that Exit skips resuming the
                                // in-game music.
                                ExitToMenu = true;
                                Engine.ChangeState("MainMenu");
                                break;
                        }
                    }
                    break;
            }
        }

        public override  void Draw(){
            // The paused game is drawn first so the overlay and menu appear on top of it.
            Engine.previousState.Draw();
            Background.Draw();
            switch (State)
            {
                case PauseState.MainPause:
                    if (!ControlsShown)
                    {
                        Marker.Draw();
                        MainPause.Draw();
                    }                   
                    if (DrawControls)
                    {
                        // Hardcore mode takes priority, then co-op when both cleaner and shooter
                        // are chosen, otherwise the single-player controls.
                        if (Engine.LevelDetails.HardcoreMode)
                        {
                            Hardcore.Draw();
                        }
                        else if (Engine.LevelDetails.cleanerChosen && Engine.LevelDetails.shooterChosen)
                        {
                            Coop.Draw();
                        }
                        else
                        { Solo.Draw(); }
                    }                
                    break;
            }
        }

        public override void Enter()
        {
            // Flags and Selection are reset on every entry because the same instance is reused
            // each time the game is paused.
            ExitToMenu = false;
            ControlsShown = false;
            DrawControls = false;
            Engine.Sound.Pause("ingame_bgm");
            // Sound effects are stopped and the in-game music is paused rather than stopped, so
            // Exit can resume it.
            Engine.Sound.killSoundEffects();
            Engine.Sound.PlaySound("menu_swish");
            State = PauseState.MainPause;
            MainPause.Reset();
            Selection = 1;
            // Start and MenuBack share the Resume handler; only the starting player's input is
            // registered.
            InputManager.Register("Start", Resume, Engine.PlayerStartIndex);
            InputManager.Register("MenuAccept", ConfirmButton, Engine.PlayerStartIndex);
            InputManager.Register("MenuBack", Resume, Engine.PlayerStartIndex);
            InputManager.Register("MenuUp", UpButton, Engine.PlayerStartIndex);
            InputManager.Register("MenuDown", DownButton, Engine.PlayerStartIndex);
            
        }

        public override void Exit()
        {
            // Resumes the paused in-game music unless the main menu entry led out of this state.
            if (!ExitToMenu)
            {
                Engine.Sound.Resume("ingame_bgm");
            }
        }
    }
}
