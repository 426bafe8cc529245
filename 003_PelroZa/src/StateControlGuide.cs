/*
 * The controls screen shown before play. It draws the co-op animation when both cleaner and
 * shooter are chosen and the solo one otherwise, while updating both every frame. The first
 * MenuAccept press plays a sound and switches to "Ingame"; Exit resets both animations.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PelroZa
{
    class StateControlGuide:State
    {
        MenuAnimationManager Solo;
        MenuAnimationManager Coop;

        /// <summary>
        /// This is cleared in Enter so that later presses before the state change do not switch
        /// again.
        /// </summary>
        bool PressedOnce;

        public StateControlGuide()
        {            
            Solo = new MenuAnimationManager("Content/MenuAnimations/menu_controls_single");
            Coop = new MenuAnimationManager("Content/MenuAnimations/menu_controls_coop");
        }

        public override void Update(GameTime gameTime)
        {
            Solo.Update();
            Coop.Update();
        }

        public override void Draw()
        {
            if (Engine.LevelDetails.cleanerChosen && Engine.LevelDetails.shooterChosen)
                Coop.Draw();
            else
                Solo.Draw();
        }

        public override void Enter()
        {
            PressedOnce = false;
            InputManager.Register("MenuAccept", Accept, Engine.PlayerStartIndex);
        }

        public override void Exit()
        {
            Solo.Reset();
            Coop.Reset();
        }

        void Accept(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            // Only a press counts, not a release, and only the first one per visit.
            if (pressed && !PressedOnce)
            {
                Engine.Sound.PlaySound("Menu_Back");
                Engine.ChangeState("Ingame");
                PressedOnce = true;
            }
        }
    }
}
