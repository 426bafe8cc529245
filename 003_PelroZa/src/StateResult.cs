/*
 * The end-of-level results screen, run as a ResultState machine: a one-second PrePhase, a kills
 * counter, a scrubs counter (each driven by a SpinAndWait coroutine), a highscore check, then
 * Ready. In Ready, confirm plays the exit transitions and NextLevel picks the next state. Confirm
 * presses skip ahead one phase at a time. Each Update recomputes FinalScore from
 * ScoreHUD.TotalScore plus both counters' current values, and Exit writes it back to TotalScore.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PelroZa {
    class StateResult:State {
        Sprite Background;
        MenuAnimationManager Foreground;
        SpriteFont Font;

        AnimationPlayer Continue;
        Animation anim;

        /// <summary>
        /// Counter is the time spent in PrePhase, compared against Time (1 second).
        /// </summary>
        float Counter;
        float Time = 1.0f;

        NumberSpinner Score;
        NumberSpinner Dirtyness;
                
        int FinalScore;
        ResultState State;

        /// <summary>
        /// Exiting hides the numbers and prompt, and lets Update call NextLevel once the foreground
        /// transition is done.
        /// </summary>
        bool Exiting;

        /// <summary>
        /// CheckOnce makes CheckHighscore run once per visit.
        /// </summary>
        bool CheckOnce;
        bool HighscoreFound;
        MenuAnimationManager HighscoreText;
        /// <summary>
        /// IsSpinning is true while a SpinAndWait is running, so Update does not start another one
        /// every frame.
        /// </summary>
        bool IsSpinning;

        public StateResult() {
            Background = new Sprite("Sprites/ResultScreen/Background");  
            Foreground = new MenuAnimationManager("Content/MenuAnimations/results");
            HighscoreText = new MenuAnimationManager("Content/MenuAnimations/results_highscore");

            Font = Engine.mContentManager.Load<SpriteFont>("Fonts/MenuNormalText");
            Font.Spacing = -5;

            Continue = new AnimationPlayer();
            anim = new Animation("Sprites/ResultScreen/Continue", 2);
            anim.mLoop = true;
            anim.FrameTime = 0.3f;
        }

        void ConfirmButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed) {
            if (pressed) {
                switch (State) {
                    case ResultState.Time:
                        break;
                    // A press here skips the rest of the one-second wait.
                    case ResultState.PrePhase:
                        State = ResultState.ReallyScore;
                        break;
                    // An already running SpinAndWait sets its own next state after its wait only
                    // where no press has gone past it.
                    case ResultState.ReallyScore:
                        // Finish makes the running coroutine see IsDone on its next step and leave
                        // its loop.
                        Score.Finish();
                        State = ResultState.MamaScore;
                        break;
                    case ResultState.MamaScore:
                        Dirtyness.Finish();
                        State = ResultState.Highscore;
                        break;
                    // A press here goes to Ready without waiting for the highscore animation.
                    case ResultState.Highscore:                        
                        State = ResultState.Ready;
                        break;

                    case ResultState.Ready:
                        Engine.Sound.PlaySound("Menu_Enter");
                        Exiting = true;

                        // Both animations head to their last frame; Update then moves on once
                        // Foreground reports IsDone.
                        HighscoreText.TransitionToLastFromCurrent(0.2f);
                        Foreground.TransitionToLastFromCurrent(0.2f);                         
                        break;

                }
            }
        }

        void BackButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed) {

        }

        public override void Update(GameTime gameTime) {
            switch (State) {
                case ResultState.PrePhase:
                    // At 60 frames per second, this takes about 60 frames before moving to
                    // ReallyScore.
                    if (Counter < Time)
                        Counter += Engine.mDt;                    
                    else
                        State = ResultState.ReallyScore;

                    break;

                case ResultState.ReallyScore:
                    if (!IsSpinning)
                    {
                        // The coroutine moves State to MamaScore after its counter finishes and
                        // 0.5 seconds pass.
                        Engine.StartCoroutine(SpinAndWait(Score, 0.5f, ResultState.MamaScore));                        
                    }
                    break;

                case ResultState.MamaScore:
                    if (!IsSpinning)
                    {
                        Engine.StartCoroutine(SpinAndWait(Dirtyness, 0.5f, ResultState.Highscore));                        
                    }
                    Counter = 0;
                    break;

                case ResultState.Highscore:
                    if (!CheckOnce)
                    {
                        CheckHighscore();  
                        CheckOnce = true;                     
                    }

                    // With a highscore, Ready waits until the highscore text animation finishes.
                    if (HighscoreFound)
                    {
                        if (HighscoreText.IsDone)
                        {
                            State = ResultState.Ready;
                        }
                    }
                    else
                    {
                        State = ResultState.Ready;
                    }
                    break;

                case ResultState.Ready:
                    if (Exiting && Foreground.IsDone) {
                        NextLevel();
                    }
                    break;
            }

            Foreground.Update();
            HighscoreText.Update();

            // FinalScore is recomputed every frame: a TotalScore of 1000 with the kills counter at
            // 154 and scrubs at 0 gives 1154.
            FinalScore = ScoreHUD.TotalScore + Score.CurrentNumber + Dirtyness.CurrentNumber;
        }

        public override void Draw() {
            // The previous state is drawn first, so the results appear over the last game frame.
            Engine.previousState.Draw();
            Background.Draw();

            Foreground.Draw();
            if(HighscoreFound)
                HighscoreText.Draw();

            if (!Exiting)
            {
                // A counter stays hidden while it reads 0; a zero target keeps it, and the
                // FinalScore text, hidden.
                if (Score.CurrentNumber > 0)
                {
                    Score.Draw();
                    Engine.mSpriteBatch.DrawString(Font, FinalScore.ToString(), new Vector2(720, 480), Color.White);
                }

                if(Dirtyness.CurrentNumber > 0)
                    Dirtyness.Draw();
               
                
                // The looping Continue prompt appears only once every phase is done.
                if (State == ResultState.Ready) {
                    Continue.PlayAnimation(anim);
                    Continue.Draw(Engine.mDt, Engine.mSpriteBatch, new Vector2(850, 570), SpriteEffects.None);
                }
            }
        }

        public override void Enter() {
            Foreground.Reset();
            HighscoreFound = false;
            CheckOnce = false;
            HighscoreText.Reset();
            InputManager.Register("MenuAccept", ConfirmButton, Engine.PlayerStartIndex);
            InputManager.Register("MenuBack", BackButton, Engine.PlayerStartIndex);

            // New counters are built on each visit from the level's kill and scrub counts.
            Score = new NumberSpinner(Level.GetKills, new Vector2(720, 270));
            Dirtyness = new NumberSpinner(Level.GetScrubs, new Vector2(720, 350));
            Counter = 0;
            Exiting = false;
            State = ResultState.PrePhase;

            // The highscore is submitted on entry when the game is over or LevelToLoad is 10,
            // using the running total plus the HUD's current score.
            if (Engine.LevelDetails.GameOver || Engine.LevelDetails.LevelToLoad == 10)
            {
                Engine.LevelDetails.Score = ScoreHUD.TotalScore + ScoreHUD.GetScore();
                Engine.LevelDetails.Time = DateTime.Now;
                Engine.Highscore.AddHighscore();
            }
            Engine.Sound.PlaySound("result_swish");
        }

        public override void Exit() {
            // This carries the displayed total into the next level or screen.
            ScoreHUD.TotalScore = FinalScore;
        }

        IEnumerator<YieldAction> SpinAndWait(NumberSpinner spinner, float wait, ResultState nextState)
        {
            IsSpinning = true;
            // The counter sound only plays when there is something to count.
            if(spinner.TargetNumber > 0)
                Engine.Sound.PlaySound("result_counter");
            while(!spinner.IsDone)
            {
                spinner.Update();
                yield return null;
            }
            Engine.Sound.Stop("result_counter");
            // After the count, the coroutine pauses `wait` seconds before moving on.
            yield return new WaitForUpdate(wait);
            // The comparison uses ResultState's declared order, so a press that already moved
            // State past nextState is not undone.
            if (State < nextState)
                State = nextState;
            IsSpinning = false;
        }

        void CheckHighscore()
        {            
            if(Engine.Highscore.CheckIfHighscore())
            {
                HighscoreFound = true;
                Engine.Sound.PlaySound("highscore_found");
            }

            // The highscore text is reset so it plays from its start whether or not a highscore
            // was found.
            HighscoreText.Reset();
        }

        void NextLevel()
        {
            if(!Engine.LevelDetails.GameOver)
            {
                // If the game is not over and levels remain, the next level loads. After the last
                // level it goes to the story highscore table if a highscore was found, and to the
                // main menu if not.
                if (Engine.LevelDetails.LevelToLoad < Engine.LevelDetails.MaxLevel)
                {
                    Engine.LevelDetails.LevelToLoad++;
                    Engine.ChangeState("Ingame");
                }
                else 
                {
                    if(HighscoreFound)
                    {
                        Engine.Highscore.ModeFilter = "Story";
                        Engine.Highscore.LocalOnly = true;

                        Engine.Highscore.BuildHighscoreTexts();

                        StateHighscore.State = Highscorestate.Story;

                        Engine.ChangeState("Highscore");
                    }
                    else 
                    {
                        Engine.ChangeState("MainMenu");
                    }                   
                }
            }
            else
            {
                if (HighscoreFound)
                {
                    // On game over, the highscore table is filtered to the mode played, local
                    // entries only.
                    if (Engine.LevelDetails.SurvivalMode)
                    {
                        Engine.Highscore.ModeFilter = "Survival";
                        Engine.Highscore.LocalOnly = true;
                        Engine.Highscore.BuildHighscoreTexts();
                        StateHighscore.State = Highscorestate.SurvivalOffline;

                    }
                    else
                    {
                        Engine.Highscore.ModeFilter = "Story";
                        Engine.Highscore.LocalOnly = true;
                        Engine.Highscore.BuildHighscoreTexts();
                        StateHighscore.State = Highscorestate.Story;
                    }

                    Engine.ChangeState("Highscore");
                }
                else
                {
                    Engine.ChangeState("MainMenu");
                }
                
            }

            // Whichever branch runs, the pause flag is cleared.
            Engine.LevelDetails.Paused = false;            
        }
    }    
}
