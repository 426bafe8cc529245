/*
 * Holds one map cell's collision kind, along with the shared 48-pixel tile size used to turn pixel
 * positions into tile indices.
 */
using Microsoft.Xna.Framework;

namespace PelroZa
{
    struct Tile
    {
        public TileCollision Collision;

        public static readonly int Width = 48;
        public static readonly int Height = 48;
        public static readonly int HalfWidth = 24;
        public static readonly int HalfHeight = 24;
        public static readonly Vector2 Size = new Vector2(Width, Height);

        public Tile(TileCollision collision)
        {
            Collision = collision;
        }
    }
}
