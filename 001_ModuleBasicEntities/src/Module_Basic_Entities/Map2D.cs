/*
 * Map that draws with a SpriteBatch, world offset and color stored on it beforehand, as the
 * SpriteBatch extension methods do.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Module_Basic_Entities
{
    public class Map2D : Map
    {
        internal SpriteBatch SpriteBatch { get; set; }
        internal Vector2 WorldPosition { get; set; }
        internal Color Color { get; set; }

        public override void Draw(float gameTime)
        {
            foreach (MapComponent m in _children)
            {
                if (m is Layer2D)
                    ((Layer2D)m).Draw(gameTime, SpriteBatch, WorldPosition, Color);
                else if (m is Map)
                {
                    ((Map2D)m).SpriteBatch = SpriteBatch;
                    ((Map2D)m).WorldPosition = WorldPosition;
                    ((Map2D)m).Color = Color;
                }
            }
            // Calls Draw(gameTime) on every child; the layer version of that overload is empty, so
            // layers are not drawn twice, while nested maps now draw with the state just copied.
            base.Draw(gameTime);
        }

        /// <summary>
        /// The layer index goes straight into _children, so it must point at a Layer2D child;
        /// nested maps are not searched.
        /// </summary>
        public void Draw(float gameTime, int layer)
        {
            ((Layer2D)_children[layer]).Draw(gameTime, SpriteBatch, WorldPosition, Color.White);
        }


        public void Draw(float gameTime, int layer, Rectangle rectangle)
        {
            ((Layer2D)_children[layer]).Draw(SpriteBatch, WorldPosition, rectangle);
        }
    }
}
