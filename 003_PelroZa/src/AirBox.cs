/*
 * Holds a 128 by 128 box that, on each Update, moves 16 units left and either 64 up (positive
 * direction) or 96 down, then rebuilds its bounding rectangle from the new position. Activate
 * clears both collision flags so a reused box starts fresh.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroZa
{
    class AirBox
    {
        public Vector2 Position;
        private bool Active = false;
        public float direction = 0;
        public bool ShooterCollide = false, CleanerCollide = false;
        public Rectangle BoundingRectangle;
        public int Width, Height;
        public float offsetUp = -64, offsetDown = 96, offsetLeft = -16;
        
        public AirBox(Vector2 pos, float dir)
        {
            Position = pos;
            Width = 128;
            Height = 128;
            direction = dir;
            Active = false;
        }
           

        public void Activate()
        {
            Active = true;
            CleanerCollide = false;
            ShooterCollide = false;
            
        }

        public void Deactivate()
        {
            Active = false;
        }

        public bool IsActive()
        {
            return Active;
        }

        /// <summary>
        /// Movement adds up over calls: starting at (100, 200) with direction 1, one Update gives
        /// (84, 136) and a rectangle with its corner there.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (direction > 0)
            {
                Position.X += offsetLeft;
                Position.Y += offsetUp;
            }
            else
            {
                Position.X += offsetLeft;
                Position.Y += offsetDown;
            }

            BoundingRectangle = new Rectangle((int)Position.X, (int)Position.Y, Width, Height);   
        }
    }
}
