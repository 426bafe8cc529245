/*
 * Shows a level-select menu laid out as two columns of five rows. Arrow handlers move Selection
 * (wrapping vertically) and Collumn (clamped). Update places the marker from them. Confirm turns
 * them into LevelToLoad and moves to player selection. Enter fades the marker in, clears survival
 * mode and registers the six input handlers; Exit resets the marker and animations.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroZa
{
    class StateStoryMode : State
    {
        MenuAnimationManager Background;
        MenuAnimationManager StoryMode;

        /// <summary>
        /// Selection runs 1–5 and Collumn 0–1; together they address levels 1–10.
        /// </summary>
        int Selection = 1;
        int Collumn;
        int Selections = 5;

        Sprite Marker;
        public StateStoryMode()
        {
            Background = new MenuAnimationManager("Content/MenuAnimations/menu_bg_out");
            StoryMode = new MenuAnimationManager("Content/MenuAnimations/menu_storymode");
            Marker = new Sprite("Sprites/MainMenu/marker");
            Marker.SetAlpha(0f);
        }

        public override void Enter()
        {
            // Fades the marker from transparent to full alpha over 0.3 s.
            Engine.StartCoroutine(Marker.FadeOverTime(0.3f, 1f));

            Engine.LevelDetails.SurvivalMode = false;

            InputManager.Register(InputMapping.MenuAccept, ConfirmButton, Engine.PlayerStartIndex);
            InputManager.Register(InputMapping.MenuBack, BackButton, Engine.PlayerStartIndex);
            InputManager.Register(InputMapping.MenuUp, UpButton, Engine.PlayerStartIndex);
            InputManager.Register(InputMapping.MenuDown, DownButton, Engine.PlayerStartIndex);
            InputManager.Register(InputMapping.MenuLeft, LeftButton, Engine.PlayerStartIndex);
            InputManager.Register(InputMapping.MenuRight, RightButton, Engine.PlayerStartIndex);
        }

        public override void Exit()
        {
            Marker.SetAlpha(0f);
            Background.Reset();
            StoryMode.Reset();
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            Background.Update();
            StoryMode.Update();

            // For example, Collumn 1 and Selection 3 place the marker at (840, 502).
            Marker.Position = new Vector2(590 + (250 * Collumn), 352 + (50 * Selection));
        }

        public override void Draw()
        {
            Background.Draw();
            StoryMode.Draw();

            Marker.Draw();
        }

        private void ConfirmButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            if (pressed)
            {
                // For example, Selection 3 in Collumn 1 loads level 3 + 5 = 8.
                Engine.LevelDetails.LevelToLoad = Selection + (Selections * Collumn);

                Engine.ChangeState(StateType.PlayerSelect);
                
            }
        }

        private void BackButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            if (pressed)
            {
                Engine.ChangeState(StateType.MainMenu);
            }
        }

        private void UpButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            if (pressed)
            {
                // Moving up from row 1 wraps to row 5; Down wraps back to 1.
                if (Selection > 1)
                    Selection--;
                else
                    Selection = Selections;
            }
        }

        private void DownButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            if (pressed)
            {
                if (Selection < Selections)
                    Selection++;
                else
                    Selection = 1;
            }
        }

        private void LeftButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            if (pressed)
            {
                // Horizontal moves do not wrap; each handler acts only from the other column.
                if (Collumn == 1)
                    Collumn = 0;
            }
        }
        private void RightButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            if (pressed)
            {
                if (Collumn == 0)
                    Collumn = 1;
            }
        }
    }
}
