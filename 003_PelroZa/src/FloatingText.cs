/*
 * A sprite that rises one pixel per Update from its start point until it has climbed past
 * TravelLength, then marks itself Done and stops drawing. Instances are built inactive; Reset
 * reuses one by rolling a new distance and activating it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroZa
{
    public class FloatingText
    {
        Vector2 StartPosition;
        Sprite Image;
        public bool Active;
        public Vector2 Position;

        public float TravelLength;
        float TravelSpeed = 1f;
        public bool Done;

        public string Text;
                
        
        public FloatingText(Vector2 pos, string image)
        {
            
            // TravelLength is 40..59 pixels.
            TravelLength = 40 + Engine.mRandom.Next(20);
            StartPosition = pos;
            Vector2 offset = new Vector2(-10 + Engine.mRandom.Next(20), -5 + Engine.mRandom.Next(20));
            Position = StartPosition;
            Image = new Sprite("Sprites/Effects/" + image);
            Done = false;
            Active = false;
        }

        public void Reset(Vector2 pos)
        {
            TravelLength = 40 + Engine.mRandom.Next(20);
            StartPosition = pos;
            Vector2 offset = new Vector2(-10 + Engine.mRandom.Next(20), -5 + Engine.mRandom.Next(20));
            Position = StartPosition;            
            Done = false;
            Active = true;
        }
        
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Nothing draws until Reset has set Active, and nothing draws once Done is set.
            if(Active && !Done && Image != null)
            {
                Image.Position = Position;
                Image.Draw();
            }
        }

        public void Update(GameTime gameTime)
        {
            if (Active)
            {
                // It keeps moving while the climb is at most TravelLength: with 45, it moves until
                // it is 46 pixels up, and the next call finds 46 > 45 and calls Destroy.
                if (StartPosition.Y - Position.Y <= TravelLength)
                {
                    Position.Y -= TravelSpeed;
                }
                else
                    Destroy();
            }                       
        }

        void Destroy()
        {
            Done = true;
        }
        
    }
}
