/*
 * Plays a logo animation, then an intro animation, then switches to the "MainMenu" state. Update
 * drives only the current phase. When the logo reports done, it starts a coroutine that fades the
 * clear colour from white to black, switches to the intro phase and plays the "intermission_bgm"
 * cue. Enter registers input handlers for active gamepads. Exit resets both animations and all
 * flags, so re-entering starts again from the logo.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;

namespace PelroZa
{
    class StateIntro : State
    {
        enum IntroState
        {
            Logo,
            Intro
        }

        /// <summary>
        /// Current phase; Exit puts it back to Logo.
        /// </summary>
        IntroState State = IntroState.Logo;
        MenuAnimationManager Logo;
        MenuAnimationManager Intro;
        /// <summary>
        /// Makes Accept act at most once per phase; cleared when the logo finishes so one more
        /// press can skip the intro.
        /// </summary>
        bool PressedOnce;

        public StateIntro()
        {
            Intro = new MenuAnimationManager("Content/MenuAnimations/intro");
            Logo = new MenuAnimationManager("Content/MenuAnimations/logo");
        }

        void ButtonAccept(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            if (pressed)
            {
                if (PressedOnce == false)
                {
                    PressedOnce = true;

                    switch (State)
                    {
                        case IntroState.Logo:
                            // In the logo phase, Accept moves the logo to its last frame over 0.3
                            // instead of changing state here; the phase change still happens
                            // through the IsDone check in Update.
                            Logo.TransitionToLastFromCurrent(0.3f);
                            break;
                        case IntroState.Intro:
                            Engine.ChangeState("MainMenu");
                            break;
                    }
                }
            }
        }

        void ButtonStart(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            if (pressed)
            {
                // Start leaves for the main menu in either phase and ignores PressedOnce.
                Engine.ChangeState("MainMenu");
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Nothing advances while the Guide overlay is shown, so animations, the phase change
            // and the menu switch all wait.
            if (Guide.IsVisible)
                return;

            switch (State)
            {
                case IntroState.Logo:
                    Logo.Update();

                    if (Logo.IsDone)
                    {
                        PressedOnce = false;
                        Engine.StartCoroutine(FadeScreen());
                        State = IntroState.Intro;
                        Engine.Sound.Play("intermission_bgm", true);
                    }
                    break;
                case IntroState.Intro:
                    Intro.Update();

                    // The intro ends, and the menu is entered, once its animation manager reports
                    // paused rather than done.
                    if (Intro.IsPaused)
                        Engine.ChangeState("MainMenu");
                    break;
            }
        }

        public override void Draw()
        {
            Logo.Draw();
            Intro.Draw();
        }

        public override void Enter()
        {
            Engine.SetClearColor(Microsoft.Xna.Framework.Color.White);

            // Handlers are registered only for slots 0 to 3 whose GamepadActive flag is set; the
            // index is cast to PlayerIndex.
            for (int i = 0; i < 4; ++i)
            {
                if (Engine.GamepadActive[i])
                {
                    InputManager.Register("MenuAccept", ButtonAccept, (PlayerIndex)i);
                    InputManager.Register("Start", ButtonStart, (PlayerIndex)i);
                }
            }
        }

        public override void Exit()
        {
            Logo.Reset();
            Intro.Reset();
            State = IntroState.Logo;
            PressedOnce = false;

            Engine.SetClearColor(Microsoft.Xna.Framework.Color.Black);
        }

        IEnumerator<YieldAction> FadeScreen()
        {
            Microsoft.Xna.Framework.Color start = Microsoft.Xna.Framework.Color.White;
            Microsoft.Xna.Framework.Color end = Microsoft.Xna.Framework.Color.Black;

            float weight = 0;

            while (weight < 1)
            {
                Engine.SetClearColor(Microsoft.Xna.Framework.Color.Lerp(start, end, weight));
                // The step is three times mDt, so with mDt at 0.016 per frame the weight passes 1
                // after 21 frames.
                weight += Engine.mDt * 3;
                yield return null;
            }
            // The loop can stop with the last Lerp short of 1, so the end colour is set exactly.
            Engine.SetClearColor(end);
        }
    }
}
