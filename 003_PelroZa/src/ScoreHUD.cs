/*
 * Keeps the running score in static fields, so the static getters can read it without an instance.
 * It draws the score either centred or on a background panel. Constructing a ScoreHUD zeroes
 * Score, ScrubPoints and KillPoints but leaves TotalScore unchanged.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroZa
{
    class ScoreHUD
    {
        SpriteFont Font;
        static int Score;
        public static int ScrubPoints;
        public static int KillPoints;

        Vector2 Position;
        string hud = string.Empty;
        Level Level;
        public static int TotalScore;

        Texture2D Background;

        public ScoreHUD(Level lev)
        {
            this.Level = lev;
            this.Background = Texture.GetTexture("Overlays/ScoreBG");
            this.Font = Engine.mContentManager.Load<SpriteFont>("Fonts/MenuNormalText");
            // Level.Offset is added only once here, so the HUD keeps the offset it had at
            // construction.
            this.Position = new Vector2(485, 72) + Level.Offset;

            Score = 0;
            ScrubPoints = 0;
            KillPoints = 0;
        }



        public void DrawCentered(GameTime gameTime, SpriteBatch spriteBatch)
        {
            string scorestring = Score.ToString();

            Vector2 textsize = Font.MeasureString(scorestring);
            Vector2 dest = Position;
            // Shifts left by half the text width to centre the string on Position.X. A score 40 px
            // wide starts 20 px left of Position.X.
            dest.X -= (textsize.X / 2);
            spriteBatch.DrawString(Font, scorestring, dest, Color.Black);
        }

        public void DrawHud(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(Background, this.Position, Color.White);
            hud = "Score: " + Score;
            spriteBatch.DrawString(Font, hud, this.Position + new Vector2(25, 10), Color.Black);
        }

        public void AddScore(int add)
        {
            Score += add;
        }

        public static int GetScore()
        {
            return Score;
        }

        public static int GetScrubs()
        {
            return ScrubPoints;
        }

        public static int GetKills()
        {
            return KillPoints;
        }
    }
}
