/*
 * Runs the highscore screen: a three-entry menu and the score lists it opens. The static State
 * field chooses what is shown and keeps its value between visits, and Enter opens a list directly
 * when State is not Menu. Button listeners move the selection and start transitions. GoBack runs
 * as a coroutine that waits for the shown animation to finish and then either leaves for another
 * screen or returns to the menu. Once back at the menu, every animation is reset. Update and Draw
 * choose the list animation and score texts from State, and FadeOverTime fades the shared score
 * text colour.
 */
using System.Collections.Generic;
using Highscores2;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PelroZa
{
    class StateHighscore : State
    {
        MenuAnimationManager Background;
        MenuAnimationManager Foreground;
        MenuAnimationManager Story;
        MenuAnimationManager SurvivalOffline;
        MenuAnimationManager SurvivalOnline;
        MenuAnimationManager Refresh;
        Sprite OverlayTop;
        Sprite OverlayBottom;
        /// <summary>
        /// Static, so it survives between visits. GoBack returns it to Menu after a list closes.
        /// </summary>
        public static Highscorestate State = Highscorestate.Menu;
        Sprite Marker;
        /// <summary>
        /// Ranges from 1 to Selections. The confirm handler reads 1 as story, 2 as offline survival
        /// and 3 as online survival.
        /// </summary>
        int Selection = 1;
        int Selections = 3;

        /// <summary>
        /// While false, the Foreground animation is still drawn but no longer updated.
        /// </summary>
        bool ShowMenu = true;

        public StateHighscore()
        {
            // Animations are loaded once and reused. Exit and GoBack reset them between uses.
            Background = new MenuAnimationManager("Content/MenuAnimations/menu_bg_out");
            Foreground = new MenuAnimationManager("Content/MenuAnimations/menu_highscore");
            Refresh = new MenuAnimationManager("Content/MenuAnimations/menu_highscore_refresh");
            Story = new MenuAnimationManager("Content/MenuAnimations/menu_highscore_story");
            SurvivalOffline = new MenuAnimationManager("Content/MenuAnimations/menu_highscore_survival");
            SurvivalOnline = new MenuAnimationManager("Content/MenuAnimations/menu_highscore_online");
            OverlayTop = new Sprite("Sprites/Highscore/OverlayTop", new Vector2(200, 120));
            OverlayBottom = new Sprite("Sprites/Highscore/OverlayBottom", new Vector2(200, 602));
            Marker = new Sprite("Sprites/MainMenu/marker");

            // The marker starts hidden and Enter fades it in over 0.3 s when the menu shows.
            Marker.SetAlpha(0);

        }

        public override void Enter()
        {
            Engine.Sound.Play("menu_bgm", true);
            
            // The marker fades in only over the menu; a list opened directly keeps it hidden.
            if (State == Highscorestate.Menu)
                Engine.StartCoroutine(Marker.FadeOverTime(0.3f, 1));

            // Only the starting player's input reaches these handlers.
            InputManager.Register("MenuAccept", ConfirmButton, Engine.PlayerStartIndex);
            InputManager.Register("MenuBack", BackButton, Engine.PlayerStartIndex);
            InputManager.Register("MenuUp", UpButton, Engine.PlayerStartIndex);
            InputManager.Register("MenuDown", DownButton, Engine.PlayerStartIndex);

            // The overlays stay hidden until a list animation pauses in Update.
            OverlayTop.visible = false;
            OverlayBottom.visible = false;

            if (State != Highscorestate.Menu)
            {
                // A list opened directly turns highlighting on and fades the score text in over
                // one second.
                Engine.Highscore.Highlight = true;
                Engine.StartCoroutine(FadeOverTime(1, 1));
            }
            else
                Engine.Highscore.Highlight = false;
            
            if (State != Highscorestate.Menu)
                ShowMenu = false;
            else
                ShowMenu = true;

            // When a mode has no stored entries, default values are added before any list is
            // built.
            if (Highscores2.Storage.Instance.QueryHighscores(null, "Survival").Length <= 0)
                Engine.Highscore.AddDefaultValues("Survival");
            if (Highscores2.Storage.Instance.QueryHighscores(null, "Story").Length <= 0)
                Engine.Highscore.AddDefaultValues("Story");
        }

        public override void Exit()
        {
            // Resets the marker and menu animations but not State or the list animations. Those
            // are reset only by GoBack.
            Marker.SetAlpha(0);
            Background.Reset();
            Foreground.Reset();
        }

        void ConfirmButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            if (pressed)
            {
                Engine.Sound.PlaySound("Menu_Enter");
                Engine.Sound.PlaySound("menu_swish");

                switch (State)
                {
                    case Highscorestate.Menu:
                        // Each list choice sets the mode filter and the local or online scope
                        // before BuildHighscoreTexts runs, so the rebuilt texts use the new
                        // settings.
                        if (Selection == 1)
                        {
                            Engine.Highscore.ModeFilter = "Story";
                            Engine.Highscore.LocalOnly = true;
                            Engine.Highscore.BuildHighscoreTexts();
                            State = Highscorestate.Story;
                            Foreground.TransitionToLastFromCurrent(0.1f);

                            Engine.StartCoroutine(Marker.FadeOverTime(0.2f, 0));
                            Engine.StartCoroutine(FadeOverTime(1, 1));
                        }
                        else if (Selection == 2)
                        {
                            Engine.Highscore.ModeFilter = "Survival";
                            Engine.Highscore.LocalOnly = true;
                            Engine.Highscore.BuildHighscoreTexts();
                            State = Highscorestate.SurvivalOffline;
                            Foreground.TransitionToLastFromCurrent(0.1f);

                            Engine.StartCoroutine(Marker.FadeOverTime(0.2f, 0));
                            Engine.StartCoroutine(FadeOverTime(1, 1));
                        }
                        else if (Selection == 3)
                        {
                            // In trial mode the online list is not opened. State becomes
                            // DisplayBuyScreen, and GoBack moves to the buy screen once the menu
                            // transition is done.
                            if (Guide.IsTrialMode)
                            {
                                State = Highscorestate.DisplayBuyScreen;
                                Engine.StartCoroutine(GoBack());
                                break;
                            }

                            // Refresh is reset so its animation starts over on each visit to the
                            // online list.
                            Refresh.Reset();
                            Engine.Highscore.ModeFilter = "Survival";
                            Engine.Highscore.LocalOnly = false;
                            Engine.Highscore.BuildHighscoreTexts();
                            State = Highscorestate.SurvivalOnline;
                            Foreground.TransitionToLastFromCurrent(0.1f);

                            Engine.StartCoroutine(Marker.FadeOverTime(0.2f, 0));
                            Engine.StartCoroutine(FadeOverTime(1, 1));
                        }
                        break;
                    default:
                        // In any list view, confirm closes the list as back does.
                        Engine.StartCoroutine(GoBack());
                        break;
                }
            }
        }

        void UpButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            // Ignored outside the menu, so list views cannot change the selection.
            if (pressed)
                if (State == Highscorestate.Menu)
                {
                    Engine.Sound.PlaySound("Menu_Select");
                    // Wraps around. Up from 1 goes to 3, and down from 3 goes back to 1.
                    if (Selection > 1)
                        Selection--;
                    else
                        Selection = Selections;
                }
        }

        void DownButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            if (pressed)
                if (State == Highscorestate.Menu)
                {
                    Engine.Sound.PlaySound("Menu_Select");
                    if (Selection < Selections)
                        Selection++;
                    else
                        Selection = 1;
                }
        }

        void BackButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            if (pressed)
            {
                // Highlighting is turned off before any transition starts.
                Engine.Highscore.Highlight = false;

                Engine.Sound.PlaySound("Menu_Back");
                if(State != Highscorestate.Menu)
                    Engine.Sound.PlaySound("menu_swish");

                // Only the starting player can go back.
                if (gamePadIndex == Engine.PlayerStartIndex)
                {
                    switch (State)
                    {
                        case Highscorestate.Menu:
                            Engine.StartCoroutine(GoBack());
                            break;
                        case Highscorestate.Story:
                            Engine.StartCoroutine(GoBack());
                            break;
                        case Highscorestate.SurvivalOffline:
                            Engine.StartCoroutine(GoBack());
                            break;
                        case Highscorestate.SurvivalOnline:
                            // The refresh animation runs its transition too as the online list
                            // closes.
                            Refresh.TransitionToLastFromCurrent(0.2f);
                            Engine.StartCoroutine(GoBack());
                            break;
                        default:
                            // DisplayBuyScreen lands here, so back does nothing while the
                            // buy-screen transition runs.
                            break;
                    }
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            Refresh.Update();
            Background.Update();
            if (ShowMenu) { 
                Foreground.Update();
            }
            // The marker row follows the selection: 1 gives y = 402, 2 gives 452 and 3 gives 502.
            Marker.Position = new Vector2(590, 352 + (50) * Selection);
            Engine.Highscore.Update(gameTime);

            switch (State)
            {
                case Highscorestate.Story:
                    Story.Update();
                    // The overlays appear once the list animation pauses and stay until GoBack
                    // hides them.
                    if (Story.IsPaused)
                    {
                        OverlayTop.visible = true;
                        OverlayBottom.visible = true;
                    }
                    break;
                case Highscorestate.SurvivalOffline:
                    SurvivalOffline.Update();
                    if (SurvivalOffline.IsPaused)
                    {
                        OverlayTop.visible = true;
                        OverlayBottom.visible = true;
                    }
                    break;
                case Highscorestate.SurvivalOnline:
                    SurvivalOnline.Update();
                    if (SurvivalOnline.IsPaused)
                    {
                        OverlayTop.visible = true;
                        OverlayBottom.visible = true;
                    }
                    break;
                default:
                    break;
            }
        }

        public override void Draw()
        {
            Background.Draw();
            Foreground.Draw();
            Marker.Draw();

            // Refresh shows only in the online list, and only while online highscores are enabled.
            if (Engine.Highscore.OnlineEnabled && (State == Highscorestate.SurvivalOnline))
                Refresh.Draw();

            // Score texts are drawn after their list animation. The overlays and highscore events
            // are drawn after the texts, so they appear above them.
            switch (State)
            {
                case Highscorestate.Story:
                    Story.Draw();
                    Engine.Highscore.Draw(Engine.mGameTime);
                    break;
                case Highscorestate.SurvivalOffline:
                    SurvivalOffline.Draw();
                    Engine.Highscore.Draw(Engine.mGameTime);
                    break;
                case Highscorestate.SurvivalOnline:
                    SurvivalOnline.Draw();
                    Engine.Highscore.Draw(Engine.mGameTime);
                    break;
                default:
                    break;
            }
            OverlayTop.Draw();
            OverlayBottom.Draw();
            Engine.Highscore.DrawEvents();
        }

        /// <summary>
        /// Hides the overlays, shows the menu again and fades the marker back in. It then polls
        /// IsDone once per frame until the current transition ends. Menu and DisplayBuyScreen
        /// switch screens; a list view returns to the menu. The resets and the move to Menu below
        /// run in every case, including after a screen change, so the next visit starts at the
        /// menu.
        /// </summary>
        IEnumerator<YieldAction> GoBack()
        {
            OverlayTop.visible = false;
            OverlayBottom.visible = false;
            ShowMenu = true;
            Engine.StartCoroutine(Marker.FadeOverTime(0.2f, 1));
            switch (State)
            {
                case Highscorestate.DisplayBuyScreen:
                    Foreground.TransitionToLastFromCurrent(0.1f);
                    while (!Foreground.IsDone)
                        yield return null;
                    Engine.ChangeState("BuyScreen");
                    break;
                case Highscorestate.Menu:
                    Foreground.TransitionToLastFromCurrent(0.1f);
                    while (!Foreground.IsDone)
                        yield return null;
                    Engine.ChangeState("MainMenu");
                    break;
                case Highscorestate.SurvivalOffline:
                    SurvivalOffline.TransitionToLastFromCurrent(0.1f);
                    while (!SurvivalOffline.IsDone)
                        yield return null;
                    break;
                case Highscorestate.SurvivalOnline:
                    SurvivalOnline.TransitionToLastFromCurrent(0.1f);
                    while (!SurvivalOnline.IsDone)
                        yield return null;
                    break;
                case Highscorestate.Story:
                    Story.TransitionToLastFromCurrent(0.1f);
                    while (!Story.IsDone)
                        yield return null;
                    break;
            }
            Foreground.Reset();
            Story.Reset();
            SurvivalOffline.Reset();
            SurvivalOnline.Reset();
            State = Highscorestate.Menu;
        }

        /// <summary>
        /// Fades the static score text colour from alpha 0 to the target along a smooth-step curve,
        /// one step per frame. Weight grows by mDt / time. With time 1 at 60 fps it gains about
        /// 0.0167 per frame and reaches about 1 after 60 frames. The loop ends once the elapsed
        /// time passes time. The exact target is set afterwards because the last weight may fall
        /// short of 1.
        /// </summary>
        public IEnumerator<YieldAction> FadeOverTime(float time, float alpha)
        {
            float originalAlpha = 0;
            float counter = 0;
            float weight = 0;

            while (counter <= time)
            {
                float newAlpha = MathHelper.SmoothStep(originalAlpha, alpha, weight);

                Highscore.TextColor = new Color(0, 0, 0, newAlpha);

                counter += Engine.mDt;
                weight += 1 / time * Engine.mDt;
                yield return null;
            }

            Highscore.TextColor = new Color(0, 0, 0, alpha);
        }
    }
}
