/*
 * Plays a story intro of eleven scenes, one animation each, then moves on to the game or its
 * control guide. Update advances when the current scene pauses, MenuAccept advances by hand, and
 * Back or Start skip; advancing past the last scene also skips. A skip plays the current scene out
 * in a coroutine, then changes state to "Ingame" in hardcore mode or to "ControlGuide" otherwise.
 */
#region Using Statements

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
	class StateStoryIntro : State 
	{
		#region Fields
        private List<MenuAnimationManager> IntroAnimation = new List<MenuAnimationManager>();
		int CurrentScene;
		/// <summary>
		/// Set on the first skip, so later presses or paused scenes cannot start a second Continue
		/// coroutine.
		/// </summary>
		private bool DidOnce;
		#endregion

		#region Constructor
		public StateStoryIntro()
		{
			for (int i = 1; i <= 11; i++) {
				IntroAnimation.Add(new MenuAnimationManager("Content/MenuAnimations/intro" + i.ToString()));
			}
		}
		#endregion

		// normale Update
		public override void Update(GameTime gameTime)
		{
			IntroAnimation[CurrentScene].Update();
			if (IntroAnimation[CurrentScene].IsPaused)
			{
				Forward();
			}
		}
		// normale Draw
		public override void Draw()
		{
			IntroAnimation[CurrentScene].Draw();
		}

		// nur ausführen, wenn zu diesem State gewechselt wird
		public override void Enter() //Wird aufgerufen wenn der State aktiviert wird
		{
			InputManager.Register("MenuBack", new InputDelegate(SkipButton), Engine.PlayerStartIndex);
			InputManager.Register("Start", new InputDelegate(SkipButton), Engine.PlayerStartIndex);
			InputManager.Register("MenuAccept", new InputDelegate(ForwardButton), Engine.PlayerStartIndex);
			// The scenes and the index are reset on every entry, so the intro always starts from
			// intro1.
			foreach (MenuAnimationManager menu in IntroAnimation)
			{
				menu.Reset();
			}
			CurrentScene = 0;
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
				SkipIntro();
			}
		}

		private void Forward()
		{
			// With 11 scenes, CurrentScene stops at 10, and one more advance skips instead.
			if (CurrentScene < IntroAnimation.Count - 1)
			{
				CurrentScene++;
			}
			else
			{
				SkipIntro();
			}
		}

		private void SkipIntro()
		{
			if (!DidOnce)
			{
				DidOnce = true;
				Engine.Sound.PlaySound("Menu_Back");
				Engine.StartCoroutine(Continue());
			}
		}
		private System.Collections.Generic.IEnumerator<YieldAction> Continue()
		{
			IntroAnimation[CurrentScene].TransitionToLastFromCurrent(0.1f);

			while (!IntroAnimation[CurrentScene].IsDone)
                yield return null;

			if (Engine.LevelDetails.HardcoreMode)
				Engine.ChangeState("Ingame");
			else
				Engine.ChangeState("ControlGuide");
		}
	}
}
