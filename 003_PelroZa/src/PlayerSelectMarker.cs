/*
 * Shows one player slot on the selection screen: a background, an icon for a controller or for the
 * AI, and a name cut to fit 210 pixels. SetIcon picks the icon and looks up the gamertag. SetX
 * starts a coroutine that slides the marker sideways, and callers pass FadeOverTime to
 * Engine.StartCoroutine to ease the alpha; both advance one step each time they resume. The
 * sprites take Position only through UpdatePositions, so it must run after Position changes, while
 * the text reads Position directly.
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
	class PlayerSelectMarker
	{
		#region Fields
		/// <summary>
		/// Slide speed, multiplied by Engine.mDt to get each step's distance.
		/// </summary>
		int Speed = 4000;
		int MaxTextWidth = 210;
		float Alpha = 1;
		Vector2 TextOffset = new Vector2(60, 6);
		#endregion

		#region Objects
		Sprite Background;
		Sprite IconAI;
		Sprite[] IconArray;
		Sprite Icon;
		SpriteFont Font;
		#endregion

		#region Fields
		public Vector2 Position;

		public string DisplayText;
		public string PlayerName;
		public bool IsGuest;
		/// <summary>
		/// Set while a slide coroutine runs; SetX ignores new targets until it clears, so two
		/// slides never overlap.
		/// </summary>
		private bool InTransition;
		#endregion
		

		#region Constructor
		public PlayerSelectMarker(int y, int x)
		{
			Position = new Vector2(x, y);

			IconArray = new Sprite[4];

			Background = new Sprite("Sprites/SelectPlayer/Background");
			IconAI = new Sprite("Sprites/SelectPlayer/IconAI");
			IconArray[0] = new Sprite("Sprites/SelectPlayer/Icon1");
			IconArray[1] = new Sprite("Sprites/SelectPlayer/Icon2");
			IconArray[2] = new Sprite("Sprites/SelectPlayer/Icon3");
			IconArray[3] = new Sprite("Sprites/SelectPlayer/Icon4");

			Font = Engine.mContentManager.Load<SpriteFont>("Fonts/ProfileMarkerFont");

            UpdatePositions();
            PlayerName = "Not set";
		}
		#endregion

		//gamerprofile holen
		public void SetIcon(int player)
		{
			// 0 selects the AI icon and prompt text, and 1 to 4 select IconArray[player - 1] and
			// the signed-in gamer whose PlayerIndex is player - 1. PlayerName is left unchanged
			// for 0.
			if (player == 0) 
			{
				Icon = IconAI;
				DisplayText = "Press Start";
			}
			else
			{
				int i = player - 1;
                Icon = IconArray[i];
                Icon.mColor = Color.White;

				bool foundsomething = false;
				foreach (SignedInGamer gamer in Gamer.SignedInGamers)
				{
					if ((int)gamer.PlayerIndex == player - 1)
					{
						PlayerName = gamer.Gamertag;
						DisplayText = PlayerName;
						foundsomething = true;
						IsGuest = gamer.IsGuest;
					}
				}
				// With no signed-in gamer on that controller the slot is named after its number
				// and counted as a guest; for example, player 3 shows "Player 3".
				if (!foundsomething)
				{
					DisplayText = "Player " + player;
					PlayerName = DisplayText;
					IsGuest = true;
				}
			}
			// Only the chosen icon is moved here, and UpdatePositions covers the other sprites.
			Icon.Position = Position;

			// Characters are removed from the end until the text with "..." added is no wider than
			// 210 pixels.
			if (Font.MeasureString(DisplayText).X > MaxTextWidth)
			{
				while (Font.MeasureString(DisplayText + "...").X > MaxTextWidth)
				{
					DisplayText = DisplayText.Remove(DisplayText.Length - 1, 1);
				}
				DisplayText = DisplayText + "...";
			}
		}

		//Zeichnen
		public void Draw()
		{
			Background.Draw();
			Icon.Draw();
			Engine.mSpriteBatch.DrawString(Font, DisplayText, Position + TextOffset, new Color(1,1,1,Alpha));
		}

		//Positionen hierhin auslagern, erleinctert die Sache enorm
		private void UpdatePositions()
		{
			Background.Position = Position;
			IconAI.Position = Position;
			IconArray[0].Position = Position;
			IconArray[1].Position = Position;
			IconArray[2].Position = Position;
			IconArray[3].Position = Position;
		}



		//Position setzen
		public void SetX(int x)
		{
			// When Position.X already equals x, the left branch runs and just snaps to x.
			if (!InTransition){
				if (Position.X < x)
				{
					Engine.StartCoroutine(MoveRight(x));
				}
				else
				{
					Engine.StartCoroutine(MoveLeft(x));
				}
			}
		}

		//Positionsbewegung hier
		private System.Collections.Generic.IEnumerator<YieldAction> MoveRight(int target)
		{
			InTransition = true;
			// Steps until less than one step remains, then sets X to the int target exactly, which
			// is what StatePlayerSelect.Exit compares against.
			while (Position.X < target - Speed * Engine.mDt)
			{
				Position.X += Speed * Engine.mDt;
				UpdatePositions();
				yield return null;
			}
			Position.X = target;
			UpdatePositions();
			InTransition = false;
		}
		private System.Collections.Generic.IEnumerator<YieldAction> MoveLeft(int target)
		{
			InTransition = true;
			while (Position.X > target + Speed * Engine.mDt)
			{
				Position.X -= Speed * Engine.mDt;
				UpdatePositions();
				yield return null;
			}
			Position.X = target;
			UpdatePositions();
			InTransition = false;
		}

		//Alpha setzen
		public void SetAlpha(float alpha)
		{
			Alpha = alpha;
			Icon.SetAlpha(Alpha);
			Background.SetAlpha(Alpha);
		}

		//Alpha setzen über Zeit, Kopie von Unterstützungscode
		public System.Collections.Generic.IEnumerator<YieldAction> FadeOverTime(float time, float alpha)
		{
			float counter = 0;
			float weight = 0;

			// weight grows by mDt/time each step and reaches 1 about when counter passes time.
			// Alpha is re-read after every SetAlpha, so the start of the smooth-step moves along
			// with the fade. The final SetAlpha makes sure the exact goal is reached.
			while (counter <= time)
			{
				float newAlpha = MathHelper.SmoothStep(Alpha, alpha, weight);
				SetAlpha(newAlpha);

				counter += Engine.mDt;
				weight += (1.0f / time) * Engine.mDt;

				yield return null;
			}
			SetAlpha(alpha);


		}
	}
}
