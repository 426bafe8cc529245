/*
 * Runs the main menu as a small state machine over MainMenuState: a splash screen, then a list of
 * five entries, then a handoff to another engine state. The button handlers registered in Enter
 * only start outgoing animations and record NextState. Update keeps playing the current animation
 * and calls GoToNextState once it reports IsDone; that method applies NextState, resets the menu
 * animations and calls Engine.ChangeState where needed. Enter also clears the score and player
 * choices left from earlier play and binds the menu buttons on all four controllers.
 */
#region Using Statements


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion

namespace PelroZa
{
	class StateMainMenu : State
	{
		#region Fields
		/// <summary>
		/// Selection runs from 1 to Selections and wraps at both ends: 1 story, 2 survival, 3
		/// highscore, 4 credits, 5 exit or buy.
		/// </summary>
		int Selection = 1;
		int Selections = 5;

		//menu variables
		private MainMenuState State;
		/// <summary>
		/// Target state recorded by the button handlers; it takes effect only in GoToNextState,
		/// after the current animation finishes.
		/// </summary>
		private MainMenuState NextState;
		#endregion

		#region Objects
		MenuAnimationManager Background;
		MenuAnimationManager Splash;
		MenuAnimationManager Main;
		MenuAnimationManager PressY;
		Sprite Marker;
		#endregion

		#region Constructor
		public StateMainMenu()
		{
			Background = new MenuAnimationManager("Content/MenuAnimations/menu_bg_in");
			Splash = new MenuAnimationManager("Content/MenuAnimations/menu_splash");
			Main = new MenuAnimationManager("Content/MenuAnimations/menu_main");
            PressY = new MenuAnimationManager("Content/MenuAnimations/menu_pressY");
			Marker = new Sprite("Sprites//MainMenu/marker");
			Marker.SetAlpha(0);
		}
		#endregion

		//Y-Button
		private void BuyButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
		{
			if (pressed)
			{
				// In trial mode, Y leaves through the same outgoing transition as confirm, heading
				// for the buy screen; outside trial mode it does nothing.
				if (Guide.IsTrialMode)
				{
					Main.TransitionToLastFromCurrent(0.1f);
                    PressY.TransitionToLastFromCurrent(0.1f);
					NextState = MainMenuState.Buy;
				}
			}
		}

		//Start-Button
		private void ConfirmButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
		{
			if (pressed)
			{
				Engine.Sound.PlaySound("Menu_Enter");
				if(Selection != 5)
				{
					Engine.Sound.PlaySound("MenuFadeIn");
				}
				// The controller that confirms becomes the starting player, and StatePlayerSelect
				// and StateStoryIntro bind their inputs to it.
				Engine.PlayerStartIndex = gamePadIndex;
				switch (State)
				{
					case MainMenuState.Splash:
						// Leaving the splash fades the marker in while the splash plays out;
						// NextState Main is applied once Splash is done.
						Splash.TransitionToLastFromCurrent(0.1f);
						NextState = MainMenuState.Main;
						Engine.StartCoroutine(Marker.FadeOverTime(0.2f, 1));
						break;

					case MainMenuState.Main:
						Main.TransitionToLastFromCurrent(0.1f);
                        PressY.TransitionToLastFromCurrent(0.1f);
						Engine.StartCoroutine(Marker.FadeOverTime(0.2f, 0));
						// The background plays out too, so the whole menu leaves before the chosen
						// state is entered.
						Background.TransitionToLastFromCurrent(0.3f);

						switch (Selection)
						{
							case 1:	
								NextState = MainMenuState.Story;
								break;

							case 2:
								NextState = MainMenuState.Survival;
                                break;

                            case 3:
                                NextState = MainMenuState.Highscore;
                                break;

							case 4:
								NextState = MainMenuState.Credits;
								break;

							case 5:
                                // In trial mode, exit goes through the buy screen with
                                // StateBuy.ExitGame set; otherwise the game exits at once, without
                                // waiting for the transitions started above.
                                if (Guide.IsTrialMode)
                                {
                                    NextState = MainMenuState.Buy;
                                    StateBuy.ExitGame = true;
                                }
                                else
                                {
                                    Engine.game.Exit();
                                }
								break;
						}
						break;
				}
			}
		}
		
		//B-Button
		private void BackButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
		{
			if (pressed)
			{
				switch (State)
				{
					case MainMenuState.Splash:
						break;

					case MainMenuState.Main:
						Engine.Sound.PlaySound("MenuFadeOut");
						Engine.Sound.PlaySound("Menu_Back");
						Main.TransitionToLastFromCurrent(0.1f);
                        PressY.TransitionToLastFromCurrent(0.1f);
						Engine.StartCoroutine(Marker.FadeOverTime(0.2f, 0));
						NextState = MainMenuState.Splash;
						break;
				}
			}
		}
		
		private void UpButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
		{
			if (pressed)
			{
				switch (State)
				{
					case MainMenuState.Splash:
						break;

					case MainMenuState.Main:
						Engine.Sound.PlaySound("Menu_Select");
						// Up wraps from 1 to 5, and down wraps from 5 to 1.
						if (Selection > 1)
						{
							Selection--;
						}
						else
						{
							Selection = Selections;
						}
						break;
				}
			}
		}
		private void DownButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
		{
			if (pressed)
			{
				switch (State)
				{
					case MainMenuState.Splash:
						break;

					case MainMenuState.Main:
						if (Selection < Selections)
						{
							Selection++;
						}
						else
						{
							Selection = 1;
						}
						Engine.Sound.PlaySound("Menu_Select");
						break;
				}
			}

        }
		
		//normaler Update
		public override void Update(GameTime gameTime)
		{
			Background.Update();
			switch (State)
			{
				case MainMenuState.Splash:
					Splash.Update();
					if (Splash.IsDone)
					{
						GoToNextState();
					}
					break;

				case MainMenuState.Main:
					// The marker moves 50 pixels per entry: entry 1 sits at y 400 and entry 5 at y
					// 600.
					Marker.Position = new Vector2(600, 350 + (50 * Selection));
					Main.Update();
                    PressY.Update();
					if (Main.IsDone)
					{
						GoToNextState();
					}
					break;
			}
        }
		private void GoToNextState()
		{
			Engine.Sound.PlaySound("menu_swish");
			// State is set first, and the switch then overwrites it for every target that hands
			// off to another engine state, so the menu shows the main list when entered again.
			// Instructions falls back to the splash. NextState Main matches no case and stays as
			// set.
			State = NextState;
			Splash.Reset();
			Main.Reset();
            PressY.Reset();
			switch (NextState)
			{
				case MainMenuState.Splash:
					State = MainMenuState.Splash;
					break;

				case MainMenuState.Story:
					Engine.LevelDetails.LevelToLoad = 1;
					Engine.LevelDetails.SurvivalMode = false;
					Engine.ChangeState("StoryMode");
					State = MainMenuState.Main;
					break;

				case MainMenuState.Survival:
					Engine.LevelDetails.LevelToLoad = 1;
					Engine.LevelDetails.SurvivalMode = true;
					Engine.ChangeState("PlayerSelect");
					State = MainMenuState.Main;
					break;

				case MainMenuState.Instructions:
					State = MainMenuState.Splash;
					break;

				case MainMenuState.Credits:
					Engine.ChangeState("Credits");
					State = MainMenuState.Main;
					break;

				case MainMenuState.Highscore:
                    // Opens the highscore screen in its menu mode.
                    StateHighscore.State = Highscorestate.Menu;
					Engine.ChangeState("Highscore");
					State = MainMenuState.Main;
					break;

                case MainMenuState.Buy:
                    Engine.ChangeState("BuyScreen");
                    State = MainMenuState.Main;
                    break;
			}
		}
		
		//normaler Draw
		public override void Draw()
		{
			Background.Draw();
            Main.Draw();
			Marker.Draw();
			// The splash is drawn over the main list while it is shown, and the Y prompt appears
			// only in trial mode on the main list.
			if (State == MainMenuState.Splash)
            {
                Splash.Draw();
            }
            if (Guide.IsTrialMode && State == MainMenuState.Main)
            {
                PressY.Draw();
            }
        }

        //nur ausführen, wenn zu diesem State gewechselt wird
        public override void Enter()
        {
			Engine.Highscore.TrySetupNetworkHighScore();

			Engine.Sound.Play("menu_bgm", true);
			Engine.Sound.PlaySound("menu_swish");
			Engine.LevelDetails.Score = 0;
			ScoreHUD.TotalScore = 0;
			

			// Every controller is marked active, so the loop below binds the menu buttons for all
			// four.
			for (int i = 0; i < 4; i++)//erstmal alle controller aktivieren
			{
				Engine.GamepadActive[i] = true;
			}
			for (int i = 0; i < 4; i++)
			{
				if (Engine.GamepadActive[i])//wenn sie aktiv sind
				{
                    InputManager.Register("MenuAccept", new InputDelegate(ConfirmButton), (PlayerIndex)i);
					InputManager.Register("Start", new InputDelegate(ConfirmButton), (PlayerIndex)i);
                    InputManager.Register("MenuBack", new InputDelegate(BackButton), (PlayerIndex)i);
					InputManager.Register("MenuUp", new InputDelegate(UpButton), (PlayerIndex)i);
					InputManager.Register("MenuDown", new InputDelegate(DownButton), (PlayerIndex)i);
                    InputManager.Register("Buy", new InputDelegate(BuyButton), (PlayerIndex)i);
				}
			}
			// When the menu is entered again with State still Main, the marker is faded back in,
			// because it was faded out on leaving.
			if (State == MainMenuState.Main) {
				Engine.StartCoroutine(Marker.FadeOverTime(0.2f, 1));
			}

			// Clears the role choices made on the player select screen in an earlier run.
			Engine.LevelDetails.shooterChosen = false;
			Engine.LevelDetails.cleanerChosen = false;
			Engine.LevelDetails.SecondaryChosen = false;
			Engine.LevelDetails.SecondaryID = 0;
			Engine.SetGamerPresence(GamerPresenceMode.AtMenu);
		}

		public override void Exit()
		{
			// Resetting here leaves the animations at their start for the next Enter.
			Splash.Reset();
			Main.Reset();
            PressY.Reset();
		}
	}
}
