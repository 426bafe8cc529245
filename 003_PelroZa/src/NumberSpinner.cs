/*
 * A counter that climbs from 0 toward TargetNumber by 77 per Update, then snaps to the target and
 * reports IsDone. Finish jumps straight to the end. Draw writes CurrentNumber with the menu font
 * at a fixed position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroZa
{
    class NumberSpinner
    {
        SpriteFont Font;
        Vector2 Position;
        bool Done;

        public int CurrentNumber { get; set; }
        public int TargetNumber { get; set; }
        public bool IsDone { get { return Done; } }
        int Increment = 77;

        public NumberSpinner(int targetNumber, Vector2 position)
        {
            TargetNumber = targetNumber;
            Position = position;
            CurrentNumber = 0;
            Font = Engine.mContentManager.Load<SpriteFont>("Fonts/MenuNormalText");
            Font.Spacing = -5;
        }

        public void Update()
        {
            if (!Done)
            {
                // For a target of 154, CurrentNumber goes 77, then 154, and the third call calls
                // Finish. A target of 0 or less finishes on the first call.
                if (CurrentNumber < TargetNumber)
                    CurrentNumber += Increment;
                else
                    Finish();

            }
        }

        public void Draw()
        {
            Engine.mSpriteBatch.DrawString(Font, CurrentNumber.ToString(), Position, Color.White);
        }

        /// <summary>
        /// Finish can be called at any time to end the count early, as the results screen does on a
        /// button press.
        /// </summary>
        public void Finish()
        {
            CurrentNumber = TargetNumber;
            Done = true;
        }
    }
}
