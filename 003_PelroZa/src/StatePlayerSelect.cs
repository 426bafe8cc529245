/*
 * Runs the screen where the starting player picks a role and a second controller may join before a
 * game starts. Enter binds the full controls to Engine.PlayerStartIndex and only join and back to
 * the other three controllers; Left and Right swap the two markers between the columns at x 288
 * and x 720. A Regular and a Hardcore sub-state decide which buttons act. Confirm or back runs
 * TransitionState, which waits for the foreground animation and then changes engine state. Exit
 * turns the final marker columns into shooter and cleaner choices and copies names and guest flags
 * into Engine.LevelDetails.
 */
#region Using Statements

using System;
using System.Collections.Generic;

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
	class StatePlayerSelect : State 
	{
		#region Fields
		/// <summary>
		/// Column x positions; Exit treats a marker at ReallyX as the shooter and a marker anywhere
		/// else as the cleaner.
		/// </summary>
		int ReallyX = 288;
		int MamaX = 720;
		/// <summary>
		/// Fixed rows: Marker1 is the starting player, and Marker2 is the second player or the AI
		/// slot.
		/// </summary>
		int Marker1Y = 485;
		int Marker2Y = 545;

		enum PlayerselectState
		{
			Regular,
			Hardcore,
			Story
		}

		PlayerselectState State;
		/// <summary>
		/// Records the sub-state left last; Update uses it to keep playing HardcoreMenu's outgoing
		/// animation after returning from Hardcore.
		/// </summary>
		PlayerselectState PreviousState;

		/// <summary>
		/// Guards TransitionState so a second confirm or back press cannot start another
		/// transition.
		/// </summary>
		bool InTransition;
		#endregion

		#region Objects
		MenuAnimationManager Background;
		MenuAnimationManager Foreground;
		MenuAnimationManager HardcoreText;
		MenuAnimationManager HardcoreMenu;
		MenuAnimationManager StateIndicatorStory;
		MenuAnimationManager StateIndicatorSurvival;

		PlayerSelectMarker Marker1;
		PlayerSelectMarker Marker2;
		#endregion

		#region Constructor
		public StatePlayerSelect()
		{
			State = PlayerselectState.Regular;

			Background = new MenuAnimationManager("Content/MenuAnimations/menu_bg_out");
			Foreground = new MenuAnimationManager("Content/MenuAnimations/menu_playerselect");
			HardcoreText = new MenuAnimationManager("Content/MenuAnimations/menu_playerselect_hardcore");
			HardcoreMenu = new MenuAnimationManager("Content/MenuAnimations/menu_playerselect_hardcore_menu");

			Marker1 = new PlayerSelectMarker(Marker1Y, ReallyX);
			Marker2 = new PlayerSelectMarker(Marker2Y, MamaX);

			StateIndicatorSurvival = new MenuAnimationManager("Content/MenuAnimations/menu_playerselect_survival");
			StateIndicatorStory = new MenuAnimationManager("Content/MenuAnimations/menu_playerselect_story");
		}
		#endregion

		public override void Enter()
		{
			
			Engine.LevelDetails.HardcoreMode = false;

			PreviousState = PlayerselectState.Story;
			State = PlayerselectState.Regular;

			//Spielernummer umsetzen
			int playernumber = 1;
			// SetIcon takes 1 to 4 for a controller and 0 for the AI, so PlayerIndex.One becomes
			// 1, and so on.
			switch (Engine.PlayerStartIndex)
			{
				case PlayerIndex.One:
					playernumber = 1;
					break;
				case PlayerIndex.Two:
					playernumber = 2;
					break;
				case PlayerIndex.Three:
					playernumber = 3;
					break;
				case PlayerIndex.Four:
					playernumber = 4;
					break;
				default:
					throw new Exception("unrecognized player index");
			}

			//Marker 1 initialisieren, setzt alles auf Anfang
			Marker1.SetIcon(playernumber);
			Marker1.SetAlpha(0);
			// Only Y is reset; X keeps the column from the last visit.
			Marker1.Position.Y = Marker1Y;
			StateIndicatorStory.Reset();
			StateIndicatorSurvival.Reset();
			Engine.StartCoroutine(Marker1.FadeOverTime(0.3f, 1));

			//Marker 2 initialisieren
			if (!Engine.LevelDetails.SecondaryChosen) {
				Marker2.SetIcon(0);
			}
			else {
				Marker2.SetIcon(Engine.LevelDetails.SecondaryID + 1);
			}
			Marker2.Position.Y = Marker2Y;
			Marker2.SetAlpha(0);
			Engine.StartCoroutine(Marker2.FadeOverTime(0.3f, 1));

			HardcoreText.Reset();

			//Eingaben verarbeiten
			InputManager.Register("MenuAccept", new InputDelegate(ConfirmButton), Engine.PlayerStartIndex);
			InputManager.Register("Start", new InputDelegate(ConfirmButton), Engine.PlayerStartIndex);
			InputManager.Register("MenuBack", new InputDelegate(BackButton), Engine.PlayerStartIndex);
			InputManager.Register("MenuLeft", new InputDelegate(LeftButton), Engine.PlayerStartIndex);
			InputManager.Register("MenuRight", new InputDelegate(RightButton), Engine.PlayerStartIndex);
			InputManager.Register("HardcoreMenu", new InputDelegate(HardcoreButton), Engine.PlayerStartIndex);

			//Joiner-Buttons für alle anderen Controller setzen
			for (int i = 0; i < 4; i++)
			{
				// Other controllers can only join or leave, while confirm, movement and hardcore
				// stay with the starting player.
				if (i != (int)Engine.PlayerStartIndex)
				{
					InputManager.Register("Start", new InputDelegate(JoinButton), (PlayerIndex)i);
					InputManager.Register("MenuBack", new InputDelegate(BackButton), (PlayerIndex)i);
				}
			}

		}

		public override void Exit()
		{
			//Animation in Originalzustand zurücksetzen
			HardcoreMenu.Reset();
			HardcoreText.Reset();
			Foreground.Reset();
			Background.Reset();


			//Spieler zuweisen
			if (!Engine.LevelDetails.HardcoreMode)
			{
				// The exact comparison works because the slide coroutines end by setting X to the
				// target.
				if (Marker1.Position.X == ReallyX)
				{
					Engine.LevelDetails.shooterChosen = true;
					Engine.LevelDetails.shooterIndex = (int)Engine.PlayerStartIndex;
				}
				else
				{
					Engine.LevelDetails.cleanerChosen = true;
					Engine.LevelDetails.cleanerIndex = (int)Engine.PlayerStartIndex;
				}
				// Without a joined player, the second role stays unchosen.
				if (Engine.LevelDetails.SecondaryChosen)
				{
					if (Marker2.Position.X == ReallyX)
					{
						Engine.LevelDetails.shooterChosen = true;
						Engine.LevelDetails.shooterIndex = Engine.LevelDetails.SecondaryID;
					}
					else
					{
						Engine.LevelDetails.cleanerChosen = true;
						Engine.LevelDetails.cleanerIndex = Engine.LevelDetails.SecondaryID;
					}
				}
			}
			else
			{
				// Hardcore can be chosen only without a second player, and both roles are marked
				// chosen without setting any index here.
				Engine.LevelDetails.shooterChosen = true;
				Engine.LevelDetails.cleanerChosen = true;
			}

			//Namen setzen
			Engine.LevelDetails.Player1Name = Marker1.PlayerName;
			Engine.LevelDetails.Player2Name = Marker2.PlayerName;
			Engine.LevelDetails.Player1IsGuest = Marker1.IsGuest;
			Engine.LevelDetails.Player2IsGuest = Marker2.IsGuest;
		}

		//Start-Button
		void ConfirmButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
		{
			if (pressed)
			{
				Engine.Sound.PlaySound("Menu_Enter");
				Engine.Sound.PlaySound("menu_swish");
				switch (State)
				{
					case PlayerselectState.Regular:
						// In sub-state Hardcore, HardcoreMode is set before the same transition
						// starts, and TransitionState reads it to pick the next state.
						if (!InTransition)
						{
							Engine.StartCoroutine(TransitionState("Ingame"));
						}
						break;

					case PlayerselectState.Hardcore://Y
						Engine.LevelDetails.HardcoreMode = true;
						if (!InTransition)
						{
							Engine.StartCoroutine(TransitionState("Ingame"));
						}
						break;
				}
			}
		}
		
		//Y-Button
		void HardcoreButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
		{
			if (pressed)
			{
				Engine.Sound.PlaySound("Menu_Enter");
				Engine.Sound.PlaySound("menu_swish");
				// Hardcore is offered only while no second player has joined and the regular view
				// is shown; it swaps the regular layout and both markers out for HardcoreMenu.
				if (!Engine.LevelDetails.SecondaryChosen && State == PlayerselectState.Regular)
				{
					State = PlayerselectState.Hardcore;
					PreviousState = PlayerselectState.Regular;
					HardcoreMenu.Reset();
					Foreground.TransitionToLastFromCurrent(0.1f);
					StateIndicatorStory.TransitionToLastFromCurrent(0.1f);
					StateIndicatorSurvival.TransitionToLastFromCurrent(0.1f);
					HardcoreText.TransitionToLastFromCurrent(0.1f);
					Engine.StartCoroutine(Marker1.FadeOverTime(0.2f, 0));
					Engine.StartCoroutine(Marker2.FadeOverTime(0.2f, 0));
				}
			}
		}

		void JoinButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
		{
			if (pressed)
			{
				Engine.Sound.PlaySound("Menu_Enter");
				if (State == PlayerselectState.Regular && !Engine.LevelDetails.SecondaryChosen)
				{
					HardcoreText.TransitionToLastFromCurrent(0.1f);
					Engine.LevelDetails.SecondaryChosen = true;
					Engine.LevelDetails.SecondaryID = (int)gamePadIndex;
					Marker2.SetIcon(Engine.LevelDetails.SecondaryID + 1);
				}
			}
		}

        //B-Button
		void BackButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
		{
			if (pressed)
			{
                Engine.Sound.PlaySound("Menu_Back");
				// Back from the starting player leaves the screen or closes the hardcore view;
				// back from another controller only removes that controller if it is the one that
				// joined.
				if (gamePadIndex == Engine.PlayerStartIndex)
				{
					switch (State)
					{
						case PlayerselectState.Regular:
							if (!InTransition)
							{
								Engine.StartCoroutine(TransitionState("MainMenu"));
							}
							break;

						case PlayerselectState.Hardcore:
							Engine.Sound.PlaySound("menu_swish");
							// Closing the hardcore view restores the regular layout at once while
							// HardcoreMenu plays out, and Update keeps driving it through
							// PreviousState.
							HardcoreMenu.TransitionToLastFromCurrent(0.1f);
							State = PlayerselectState.Regular;
							PreviousState = PlayerselectState.Hardcore;
							Foreground.Reset();
							StateIndicatorStory.Reset();
							StateIndicatorSurvival.Reset();
							HardcoreText.Reset();
							Engine.StartCoroutine(Marker1.FadeOverTime(0.2f, 1));
							Engine.StartCoroutine(Marker2.FadeOverTime(0.2f, 1));
							break;
					}
				}
				else
				{
					switch (State)
					{
						case PlayerselectState.Regular://wenn es ein B-Presser ist
							if (Engine.LevelDetails.SecondaryChosen)
							{
								if (Engine.LevelDetails.SecondaryID == (int)gamePadIndex)
								{
									Engine.LevelDetails.SecondaryChosen = false;
									Marker2.SetIcon(0);
									HardcoreText.Reset();
								}
							}
							break;
					}
				}
			}
		}

		void LeftButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
		{
			if (pressed)
			{
				Engine.Sound.PlaySound("Menu_Select");
				switch (State)
				{
					case PlayerselectState.Regular:
						// Left puts the starting player in the ReallyX column and the other marker
						// in the MamaX column, and Right swaps them. A marker already sliding
						// ignores the new target.
						Marker1.SetX(ReallyX);
						Marker2.SetX(MamaX);
						break;
				}
			}
		}

		void RightButton(Buttons buttons, PlayerIndex gamePadIndex, Keys key, bool pressed)
		{
			if (pressed)
			{
				Engine.Sound.PlaySound("Menu_Select");
				switch (State)
				{
					case PlayerselectState.Regular:
						Marker2.SetX(ReallyX);
						Marker1.SetX(MamaX);
						break;
				}
			}
		}

		//normaler Update
		public override void Update(GameTime gameTime)
		{
			Background.Update();
			Foreground.Update();
			HardcoreText.Update();
			StateIndicatorStory.Update();
			StateIndicatorSurvival.Update();
			// HardcoreMenu advances while Hardcore is shown, and after leaving it until its
			// outgoing animation is done.
			if ((State == PlayerselectState.Regular && !HardcoreMenu.IsDone && PreviousState == PlayerselectState.Hardcore) || State == PlayerselectState.Hardcore)
				HardcoreMenu.Update();
		}

		//normaler Draw
		public override void Draw()
		{
			Background.Draw();
			Foreground.Draw();
            HardcoreText.Draw();
			Marker1.Draw();
			Marker2.Draw();
			HardcoreMenu.Draw();
			// Only the indicator for the current mode is drawn, though both are updated.
			if (Engine.LevelDetails.SurvivalMode)
				StateIndicatorSurvival.Draw();
			else
				StateIndicatorStory.Draw();
		}

		private System.Collections.Generic.IEnumerator<YieldAction> TransitionState(string nextState)
		{
			InTransition = true;
			
			// Only the way into the game also plays out the background; a return to the main menu
			// keeps it.
			if (nextState == "Ingame")
			{
				Background.TransitionToLastFromCurrent(0.2f);
			}

			if (!HardcoreText.IsDone)
			{
				HardcoreText.TransitionToLastFromCurrent(0.1f);
			}

			Foreground.TransitionToLastFromCurrent(0.2f);
			StateIndicatorStory.TransitionToLastFromCurrent(0.2f);
			StateIndicatorSurvival.TransitionToLastFromCurrent(0.2f);
			Engine.StartCoroutine(Marker1.FadeOverTime(0.2f, 0));
			Engine.StartCoroutine(Marker2.FadeOverTime(0.2f, 0));

			// Waits until the foreground has played out before changing state.
			while (!Foreground.IsDone)
				yield return null;

			// Story mode goes through StoryIntro with or without hardcore, and regular survival
			// goes through ControlGuide. Hardcore survival and a return to the main menu use
			// nextState as given; for example, survival with hardcore goes straight to "Ingame".
			if (nextState == "Ingame" && !Engine.LevelDetails.HardcoreMode)
			{
                if (!Engine.LevelDetails.SurvivalMode)
                    Engine.ChangeState("StoryIntro");
                else
                    Engine.ChangeState("ControlGuide");
			}
            else if (!Engine.LevelDetails.SurvivalMode && Engine.LevelDetails.HardcoreMode)
            {
                Engine.ChangeState("StoryIntro");
            }
			else
			{
				Engine.ChangeState(nextState);
			}

			InTransition = false;
		}
	}
}
