/*
 * Tracks collected items for a recycle station placed on a tile and draws them as a horizontal
 * meter that fills toward the ammo box's AmmoCount. addItem raises the count and plays a sound;
 * Update clamps the count, rescales the fill bar and, once full, either launches through
 * level.OnRecycled or backs the count off by one while the ammo box is active.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroZa
{
    class RecycleStation
    {
        private Texture2D backgroundMeter, debrisMeter;
        private Vector2 PositionBarBG, PositionBarFill;
        public int TileX, TileY, collectedStuff = 50;
        private Vector2 Position = Vector2.Zero;
        private float Direction = 1; //1 = right, -1 = left
      
        private Level level;
        private Vector2 Scale = new Vector2(0.5f, 1.0f);
        private float scaleFactor;

        public RecycleStation(Level lev, int x, int y, int startValue)
        {
            TileX = x;
            TileY = y;
            level = lev;
            Position.X = TileX * Tile.Width;
            Position.Y = TileY * Tile.Height;
            collectedStuff = startValue;
            // LoadContent must follow the Position assignments, since both bar positions are
            // derived from Position here once and not recomputed.
            LoadContent();
        }

        private void LoadContent()
        {
            debrisMeter = Texture.GetTexture("Overlays/RecycleMeterFill");
            backgroundMeter = Texture.GetTexture("Overlays/RecycleMeterBG");

            //Some offsets
            PositionBarBG = Position + new Vector2(0, -8);
            PositionBarFill = PositionBarBG + new Vector2(1, 1);
        }

        public void Update()
        {
            //First of all, append max ammo - so it cannot exceed max value
            if (collectedStuff > level.ammoBox.AmmoCount)
            {
                //Limit it
                collectedStuff = level.ammoBox.AmmoCount;
            }
            
            //Then calculate the scaleFactor
            scaleFactor = (float)collectedStuff / (float)level.ammoBox.AmmoCount;
            Scale.X = scaleFactor;

            //Check if we have to launch anything
            if (collectedStuff >= level.ammoBox.AmmoCount)
            {
                //start launching something (change direction if it's blocked)
                if(level.GetCollision(TileX + 1, TileY) == TileCollision.Wall)
                {
                    Direction = -1;
                }


                // Launching spends a full load, so the count drops back toward zero; while the box
                // is active the count goes to AmmoCount minus one, e.g. 10 to 9, holding the meter
                // just short of full until the next item arrives.
                if (!level.ammoBox.active == true)
                {
                    collectedStuff -= level.ammoBox.AmmoCount;  //Remove ammo count from collected stuff
                    level.OnRecycled(Position, Direction);
                }
                else
                {
                    collectedStuff -= 1;  //Remove one item from collected stuff
                }

            }
        
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {

            spriteBatch.Draw(backgroundMeter, PositionBarBG + Level.Offset, null, Color.White, 0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, 0f);
            spriteBatch.Draw(debrisMeter, PositionBarFill + Level.Offset, null, Color.White, 0f, new Vector2(0, 0), Scale, SpriteEffects.None, 0f);
           
        }

        public void addItem()
        {
            collectedStuff += 1;
            //Play Recycle sound
            Engine.Sound.PlaySound("recycle");
        }
    }
}
