/*
 * Extension methods let a SpriteBatch draw a whole Map2D, one of its layers, or a clipped region.
 * Map2D.Draw reads the batch, offset and color from the map's properties, so each method stores
 * them on the map first and then draws.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Module_Basic_Entities
{
    public static class LINQ_Helper_Methods
    {
        public static void Draw(this SpriteBatch spriteBatch, float gameTime, Map2D map2D, Vector2 position, Color color)
        {
            map2D.SpriteBatch = spriteBatch;
            map2D.WorldPosition = position;
            map2D.Color = color;
            map2D.Draw(gameTime);
        }

        public static void Draw(this SpriteBatch spriteBatch, float gameTime, Map2D map2D, int layer, Vector2 position)
        {
            map2D.SpriteBatch = spriteBatch;
            map2D.WorldPosition = position;
            map2D.Color = Color.White;
            map2D.Draw(gameTime, layer);
        }

        public static void Draw(this SpriteBatch spriteBatch, float gameTime, Map2D map2D, int layer, Rectangle rectangle)
        {
            map2D.SpriteBatch = spriteBatch;
            // Negating the corner moves the rectangle's top-left to screen origin: a rectangle at
            // (320,160) gives offset (-320,-160), so a tile at (320,160) draws at (0,0).
            Vector2 pos = new Vector2(-rectangle.X, -rectangle.Y);
            map2D.WorldPosition = pos;
            map2D.Color = Color.White;
            map2D.Draw(gameTime, layer, rectangle);
        }

        public static void Draw(this SpriteBatch spriteBatch, Layer2D layer, Rectangle rectangle)
        {
            Vector2 pos = new Vector2(-rectangle.X, -rectangle.Y);
            layer.Draw(spriteBatch, pos, rectangle);
        }
    }
}
