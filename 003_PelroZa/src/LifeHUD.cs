/*
 * Draws a vertical life bar. The bar is scaled from the top down by an integer life, and its
 * fill's bottom edge stays fixed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelroZa
{
    class LifeHUD
    {
        private Texture2D lifeBackground;
        private Texture2D lifeSprite;
        private Vector2 Scale = Vector2.One;
        private Vector2 Offset = Vector2.Zero;

        private Vector2 Position;
        private Vector2 PositionHealth;
        private float Life;

        private float scaleFactor = 1f;


        /// <summary>
        /// Creates a new LifeHUD.
        /// </summary>
        public LifeHUD()
        {
            Position = new Vector2(1086, 150);

            lifeSprite = Texture.GetTexture("Overlays/MamaHealthBG");
            lifeBackground = Texture.GetTexture("Overlays/MamaHealth");

            PositionHealth = Position + new Vector2(16, 52);
        }
        /// <summary>
        /// Updates the scale and offset of the life bar
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="life"></param>
        public void Update(GameTime gameTime, int life)
        {
            Life = life;

            // Together with the next step, the scale is life / 100; for example, life 50 gives
            // 0.5.
            Life = Life * 0.1f;

            scaleFactor = Life / 10f;

            Scale.Y = scaleFactor;
            // Pushes the shortened fill down by the height it lost, so it stays anchored to the
            // bottom of the frame.
            Offset.Y = (1 - scaleFactor) * lifeSprite.Height;
        }
        /// <summary>
        /// Draws the life bar
        /// </summary>
        /// <param name="gameTime"></param>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(lifeSprite, PositionHealth + Offset + Level.Offset, null, Color.White, 0f, new Vector2(0, 0), Scale, SpriteEffects.None, 0f);
            // The frame is drawn after the fill, so it overlays it.
            spriteBatch.Draw(lifeBackground, Position + Level.Offset, null, Color.White, 0f, new Vector2(0, 0), 1f, SpriteEffects.None, 0f);
        }
    }
}
