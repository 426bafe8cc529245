/*
 * Plays two outro scenes in order. A scene advances when its animation pauses or when Accept is
 * pressed. Forward on the last scene, or Back or Start at any time, runs Skip. Skip starts a
 * coroutine that jumps the current animation to its end and then pauses into the result screen.
 * DidOnce limits that coroutine to one start per Enter.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
namespace PelroZa
{
    class StateWin : State
    {
        List<MenuAnimationManager> Animations = new List<MenuAnimationManager>();

        bool DidOnce;
        int CurrentScene;
        public StateWin()
        {
            Animations.Add(new MenuAnimationManager("Content/MenuAnimations/outro1"));
            Animations.Add(new MenuAnimationManager("Content/MenuAnimations/outro2"));
        }

        public override void Update(GameTime gameTime)
        {
            Animations[CurrentScene].Update();

            // Auto-advances once the scene's animation reports itself paused.
            if (Animations[CurrentScene].IsPaused)
                Forward();
        }

        public override void Draw()
        {
            Animations[CurrentScene].Draw();
        }

        public override void Enter()
        {
            InputManager.Register(InputMapping.MenuBack, SkipButton, Engine.PlayerStartIndex);
            InputManager.Register(InputMapping.Start, SkipButton, Engine.PlayerStartIndex);

            InputManager.Register(InputMapping.MenuAccept, ForwardButton, Engine.PlayerStartIndex);

            foreach (MenuAnimationManager manager in Animations)
            {
                manager.Reset();
            }

            CurrentScene = 0;

            // Cleared on each Enter so the outro can be skipped again.
            DidOnce = false;

            Engine.Sound.Play("intermission_bgm", true);
        }
        private void ForwardButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            if (pressed)
            {
                Forward();
            }
        }

        private void SkipButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            if (pressed)
            {
                Skip();
            }
        }
        void Skip()
        {
            // Repeated skips or forwards after the first do nothing until the next Enter.
            if (!DidOnce)
            {
                DidOnce = true;

                Engine.Sound.PlaySound("Menu_Back");

                Engine.StartCoroutine(Continue());
            }
        }

        void Forward()
        {
            // With two scenes, Forward moves from 0 to 1; at scene 1 it skips instead.
            if (CurrentScene < Animations.Count - 1)
            {
                CurrentScene++;
            }
            else
            {
                Skip();
            }
        }

        System.Collections.Generic.IEnumerator<YieldAction> Continue()
        {
            Animations[CurrentScene].TransitionToLastFromCurrent(0.1f);

            // Yields null once per frame until the end transition finishes.
            while (!Animations[CurrentScene].IsDone)
            {
                yield return null;
            }

            Engine.PauseState(StateType.ResultScreen);
        }
    }
}
