/*
 * The credits screen, drawn as a foreground animation over a background one. On Enter it binds
 * three menu actions to one handler and resets the foreground. The first press plays a sound and
 * starts GoBack, which transitions the foreground to its last frame, waits until it is done, then
 * changes to "MainMenu".
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PelroZa
{
    class StateCredits:State
    {
        MenuAnimationManager Background;
        MenuAnimationManager Foreground;
        bool Leaving;

        public StateCredits()
        {            
            Background = new MenuAnimationManager("Content/MenuAnimations/menu_bg_out");
            Foreground = new MenuAnimationManager("Content/MenuAnimations/menu_credits");
        }

        public override void Update(GameTime gameTime)
        {
            Background.Update();
            Foreground.Update();
        }

        public override void Draw()
        {
            Background.Draw();
            Foreground.Draw();
        }

        public override void Enter()
        {
            // Enter is bound to both MenuAccept and Start, so one Enter press can reach AnyButton
            // twice; Leaving absorbs the second call.
            InputManager.Register("MenuAccept", AnyButton, Engine.PlayerStartIndex);
            InputManager.Register("Start", AnyButton, Engine.PlayerStartIndex);
            InputManager.Register("MenuBack", AnyButton, Engine.PlayerStartIndex);

            Foreground.Reset();
            // Leaving is reset here so that each visit accepts a new first press.
            Leaving = false;
        }

        public override void Exit() {}

        void AnyButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            if (pressed && !Leaving)
            {
                Engine.Sound.PlaySound("Menu_Back");
                // Only the first press starts GoBack.
                Leaving = true;
                Engine.StartCoroutine(GoBack());
            }
        }

        System.Collections.Generic.IEnumerator<YieldAction> GoBack()
        {
            // 0.1 is passed as the transition duration.
            Foreground.TransitionToLastFromCurrent(0.1f);          

            // The coroutine polls once per yield until the foreground reports IsDone.
            while (!Foreground.IsDone)
            {
                yield return null;
            }

            Engine.ChangeState("MainMenu");
        }
    }
}
