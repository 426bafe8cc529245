using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Linq;

namespace Module_Basic_Entities
{
    public class Layer2D : Layer
    {

        /// <summary>
        /// Tile width and height are stored as given; tile positions are not worked out from them.
        /// </summary>
        public Layer2D(List<List<Tile>> list, int mapWidth, int mapHeight, int tileWidth, int tileHeight, List<BLKSTR> blocks) : base(list, mapWidth, mapHeight, blocks)
        {
            this.TileWidth = tileWidth;
            this.TileHeight = tileHeight;
        }

        public int TileWidth { get; set; }

        public int TileHeight { get; set; }
        #region Intersector Tile

        /// <summary>
        /// Returns a list on interesected tiles
        /// </summary>
        /// <param name="objDestRect"></param>
        /// <returns></returns>
        public List<Tile> IntersectTiles(Rectangle objDestRect)
        {
            // Checks every tile in the layer, with no early stop.
            var result = from ts in Tiles
                         from t in ts
                         where Tile.Intersects(objDestRect, t)
                         select t;

            // Returns null rather than an empty list when nothing intersects, so callers must
            // check for null.
            if (result.Count() == 0) { return null; }

            return result.ToList();
        }

        /// <summary>
        /// Returns a Tile if Vector2 contains one in the layer
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public Tile? ContainsTile(Vector2 pos)
        {
            // When tiles overlap, the first match in row order is returned.
            var tile = from ts in Tiles from t in ts
                       where Tile.Contains(pos, t) select t;

            if (tile.Count() == 0) { return null; }

            return tile.First();
        }
        #endregion

        #region Layout drawer

        /// <summary>
        /// Easy! Pass your object2D's definitions as in routine example:
        /// <code>
        ///public void Draw(float gameTime)
        ///{
        ///    foreach (Layer l in ml.Layers)
        ///    {
        ///        l.Draw(gameTime, spriteBatch, Player.position - new Vector2(400, 240));
        ///    }
        ///    }spriteBatch.Draw(spritetex, Player.position, null, Color.White);
        ///
        ///public void Draw(float gameTime, SpriteBatch spriteBatch, Vector2 worldPosition)
        ///{
        ///    worldPosition = new Vector2((float)Math.Round(worldPosition.X), (float)Math.Round(worldPosition.Y));
        ///    foreach (Layer l in ml.Layers)
        ///    {
        ///        l.Draw(gameTime, spriteBatch, worldPosition);
        ///    }
        ///}
        /// </code>
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="spriteBatch"></param>
        /// <param name="worldPosition"></param>
        /// <param name="color"></param>
        public void Draw(float gameTime, SpriteBatch spriteBatch, Vector2 worldPosition, Color color)
        {

            // Draws every tile with no clipping, row by row.
            foreach (List<Tile> ts in Tiles)
            {
                foreach (Tile t in ts)
                {
                    spriteBatch.Draw(TileStripTexture, worldPosition + t.Position,
                        GetTileSourceRectangle(t.Id), color);
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 worldPosition, Rectangle drawRect)
        {
            foreach (List<Tile> ts in Tiles)
            {
                foreach (Tile t in ts)
                {
                    // Check if rectangle and tile intesect...
                    if ((t.Position.X >= drawRect.X && t.Position.X < drawRect.X + drawRect.Width) &&
                        (t.Position.Y >= drawRect.Y && t.Position.Y < drawRect.Y + drawRect.Height))
                    {
                        // Always white here, whatever Color was set on the map.
                        spriteBatch.Draw(TileStripTexture, worldPosition + t.Position,
                        GetTileSourceRectangle(t.Id), Color.White);
                    }
                }
            }
        }
        #endregion
    }
}
