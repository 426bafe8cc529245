using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace PelroZa
{
    /// <summary>
    /// Requests the player to buy the full verion of the game
    /// </summary>
    class StateBuy : State
    {
        MenuAnimationManager Background;
        MenuAnimationManager Foreground;
        MenuAnimationManager ThankYou;
        MenuAnimationManager LiveNeeded;
        AnimationPlayer YButton = new AnimationPlayer();
        Animation anim;

        // Whether to exit the game when the player backs out
        public static bool ExitGame = false;

        // Flag to pause all input when the player is in the purchase screen
        // and the UI should not perturb anything.
        bool IsInPurchaseScreen = false;

        // Flag to check if the player has purchased the game
        bool HasPurchased = false;

        // Flag to determine whether to show the thank you screen
        private bool ShowThankYou = false;

        // Flag to determine whether to show the Live requirement
        private bool ShowLive = false;
        private ICoroutineID ShowLiveID = null;

        // Constructs StateBuy
        public StateBuy()
        {
            Background = new MenuAnimationManager("Content/MenuAnimations/menu_bg_out");
            Foreground = new MenuAnimationManager("Content/MenuAnimations/menu_buy");
            ThankYou = new MenuAnimationManager("Content/MenuAnimations/menu_buy_thanks");
            LiveNeeded = new MenuAnimationManager("Content/MenuAnimations/menu_buy_needlive");
            anim = new Animation("Sprites/BuyScreen/YButtonAnimation", 2);
            anim.FrameTime = .2f;
            anim.mLoop = true;
        }

        /// <summary>
        /// Called when the state is entered
        /// </summary>
        public override void Enter()
        {
            // for each player
            for (int i = 0; i <= (int)PlayerIndex.Four; i++)
            {
                // register it for input
                InputManager.Register("Buy", this.BuyButton, (PlayerIndex)i);
                // Accept and Back both go to BackButton, so either one leaves the screen.
                InputManager.Register("MenuAccept", this.BackButton, (PlayerIndex)i);
                InputManager.Register("MenuBack", this.BackButton, (PlayerIndex)i);
            }

            // update foreground to get rid of first frame collapse
            Foreground.Update();

            // Restart animation and hide it so it doesn't start in the middle
            YButton.PlayAnimation(anim);
            // The Y animation stays hidden until ShowButton turns it on half a second later.
            YButton.Animation.visible = false;

            // Fade in the button
            Engine.StartCoroutine(ShowButton(true));

            // Reset flags
            IsInPurchaseScreen = false;
            HasPurchased = false;
            ShowThankYou = false;
            ShowLive = false;
            // The handle is dropped so Exit only stops a Live-needed sequence from this visit.
            ShowLiveID = null;
        }

        /// <summary>
        /// Called when the state is exited
        /// </summary>
        public override void Exit()
        {
            // intro and prompt
            Foreground.Reset();
            ThankYou.Reset();
            LiveNeeded.Reset();
            YButton.Animation.visible = false;
            
            // Stop the animation
            if (ShowLiveID != null)
            {
                // A sequence stopped part-way leaves ShowLive as it was; Enter resets it on the
                // next visit.
                Engine.StopCoroutine(ShowLiveID);
            }
        }

        /// <summary>
        /// A button was hit in the menu screen
        /// </summary>
        /// <param name="pressed"></param>
        void BuyButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            // If we are showing live is needed, do nothing
            if (ShowLive)
            {
                // Input is ignored while the Live-needed sequence runs, and that sequence clears
                // ShowLive when it ends.
                return;
            }

            // If the button was Y and we are not busy with a purchase
            if (pressed && this.IsInPurchaseScreen == false)
            {
                Engine.Sound.PlaySound("Menu_Enter");

                // if the player has purchased
                if (HasPurchased)
                {
                    // just go back
                    Engine.ChangeState("MainMenu");
                }
                // if the player is eligible for a purchase
                else if (gamePadIndex.CanPurchaseContent())
                {
                    // Input stays blocked from here until Update sees that the Guide is no longer
                    // visible.
                    Guide.ShowMarketplace(gamePadIndex);
                    IsInPurchaseScreen = true;
                }
                else if (Gamer.SignedInGamers[gamePadIndex] != null)
                {
                    // if we are already saying Live is needed, we want to process the back action at this point
                    // and ignore everything else.
                    if (ShowLive == false)
                    {
                        // otherwise, the player is not eligible
                        ShowLiveID = Engine.StartCoroutine(ShowLiveNeeded());
                    }
                }
                else
                {
                    // There is no signed-in gamer for this pad, so the sign-in panel opens for one
                    // pane, with online profiles not required.
                    Guide.ShowSignIn(1, false);
                }
            }
        }

        /// <summary>
        /// A button was hit in the menu screen
        /// </summary>
        /// <param name="pressed"></param>
        void BackButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
        {
            // The same lock as in BuyButton, so the Live-needed sequence cannot be cut off
            // half-finished.
            if (ShowLive)
            {
                return;
            }

            // if the back button was pressed and we are not busy with a purchase
            if (pressed && this.IsInPurchaseScreen == false)
            {
                // play the back sound
                Engine.Sound.PlaySound("Menu_Back");

                // If we are supposed to exit the game, do the exit sequence
                if (ExitGame)
                {
                    Engine.StartCoroutine(GoToState(BuyState.ExitGame));
                }
                // go back to the MainMenu (or buy again)
                else
                {
                    Engine.StartCoroutine(GoToState(BuyState.GoToMenu));
                }
            }
        }        
        
        /// <summary>
        /// Updates the state
        /// </summary>
        /// <param name="gameTime">The current update tick time</param>
        public override void Update(GameTime gameTime)
        {
            // always update background
            Background.Update();

            // update the thank you screen
            if (ShowThankYou)
            {
                ThankYou.Update();
            }
            else
            {
                Foreground.Update();
            }

            // if we are in a purchase screen
            if (IsInPurchaseScreen)
            {
                // determine if the player bought the game
                // can't be in thank you state because then we would be calling this
                // line so late in the game that we would always be in trail mode
                if (Guide.IsTrialMode == false)
                {
                    // Purchasing clears ExitGame, so later backing out returns to the menu and
                    // does not quit.
                    HasPurchased = true;
                    ExitGame = false;
                }

                // if we aren't showing the symbol anymore
                if (!Guide.IsVisible)
                {
                    // we are out of the purchase screen and don't want to block input anymore
                    IsInPurchaseScreen = false;
                }
            }

            // if they purchased in this run
            if (HasPurchased && (ShowThankYou == false) && (IsInPurchaseScreen == false))
            {
                // start showing the thanks sequence
                Engine.StartCoroutine(GoToState(BuyState.ShowThankYou));
            }
        }

        /// <summary>
        /// Draws the state
        /// </summary>
        public override void Draw()
        {
            Background.Draw();

            if (ShowThankYou)
            {
                ThankYou.Draw();
            }
            else
            {
                this.Foreground.Draw();

                YButton.Draw(Engine.mDt, Engine.mSpriteBatch, new Vector2(272, 290), SpriteEffects.None);

                if (ShowLive)
                {
                    LiveNeeded.Draw();
                }
            }
        }

        /// <summary>
        /// Shows the Live needed portion of the screen
        /// </summary>
        private IEnumerator<YieldAction> ShowLiveNeeded()
        {
            ShowLive = true;

            // set up the LiveNeeded screen
            LiveNeeded.Reset();
            // This clears the shared Animation's flag; ShowButton turns it back on.
            anim.visible = false;

            // transition and hide the old one
            Foreground.TransitionToLastFromCurrent(.1f);

            // wait until the transition is done, updating
            while (Foreground.IsDone == false)
            {
                Foreground.Update();
                // Update also advances Foreground, so here it moves twice per frame.
                yield return null;
            }

            // go to and wait on the correct frame
            while (LiveNeeded.IsPaused == false)
            {
                LiveNeeded.Update();
                yield return null;
            }

            // wait 2 seconds
            yield return new WaitForUpdate(2);

            // transition it out
            LiveNeeded.TransitionToLastFromCurrent(.2f);

            // update until we are done
            while (LiveNeeded.IsDone == false)
            {
                LiveNeeded.Update();
                yield return null;
            }

            // reset the new transition in
            Foreground.Reset();

            // start fading in our button again
            Engine.StartCoroutine(ShowButton(false));
            // ShowButton(false) ignores ShowLive, which stays true until this loop ends, so the
            // button still comes back.
            while (Foreground.IsPaused == false)
            {
                Foreground.Update();
                yield return null;
            }

            // get rid of this screen
            ShowLive = false;
            LiveNeeded.Reset();
        }

        /// <summary>
        /// Displays the Press Y animation
        /// </summary>
        /// <param name="canBreak">If true, this function
        /// breaks if the ShowLive flag is set. False will always show the button</param>
        /// <returns></returns>
        private IEnumerator<YieldAction> ShowButton(bool canBreak)
        {
            // wait .5 seconds
            yield return new WaitForUpdate(.5f);

            // Possibly we want the function to break for better behavior
            // when the player hits Y and we are currently showing LiveNeeded
            if (canBreak && ShowLive)
            {
                // Without this break, the Enter-time button could appear on top of the Live-needed
                // panel.
                yield break;
            }

            // otherwise show the animation
            anim.visible = true;
        }

        /// <summary>
        /// Goes to a given state, transitioning out of the Foreground
        /// </summary>
        /// <param name="state">The BuyState to go to</param>
        private IEnumerator<YieldAction> GoToState(BuyState state)
        {
            // hide our button
            anim.visible = false;

            switch (state)
            {
                case BuyState.ShowThankYou:
                    // show the thankyou
                    ShowThankYou = true;

                    // play super sound
                    Engine.Sound.PlaySound("really recover");

                    // hide ourselves
                    Foreground.TransitionToLastFromCurrent(.2f);
                    while (Foreground.IsDone == false)
                    {
                        // Update advances Foreground only while ShowThankYou is false; after
                        // ShowThankYou is set above it advances ThankYou, so this loop relies on
                        // IsDone becoming true another way.
                        yield return null;
                    }

                    break;

                case BuyState.ExitGame:
                    // hide
                    Foreground.TransitionToLastFromCurrent(.2f);
                    while (Foreground.IsDone == false)
                    {
                        yield return null;
                    }

                    // exit the game
                    Engine.game.Exit();
                    break;

                case BuyState.GoToMenu:
                    
                    // based on showing thanks or not
                    if (ShowThankYou)
                    {
                        ThankYou.TransitionToLastFromCurrent(.2f);
                        while (ThankYou.IsDone == false)
                        {
                            yield return null;
                        }
                    }
                    else
                    {
                        // hide
                        Foreground.TransitionToLastFromCurrent(.2f);
                        while (Foreground.IsDone == false)
                        {
                            yield return null;
                        }
                    }

                    // beam us up
                    Engine.ChangeState("MainMenu");

                    break;

                case BuyState.ShowUSPs:
                    break;
                
                default:
                    // should never be here
                    break;
            }
        }
    }
}
