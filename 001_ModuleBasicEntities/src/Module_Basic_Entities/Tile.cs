using Microsoft.Xna.Framework;

namespace Module_Basic_Entities
{
    /// <summary>
    /// Tile Structure...you can simply define it as a struct on main and fill out the information
    /// in the main Update() method. Declare it like do this: 
    /// Tile newTile = new Tile(); 
    /// </summary>
    public struct Tile
    {
        /// <summary>
        /// Id 0 means no tile and draws with an empty source rectangle; any other id n uses
        /// tile-sheet cell n-1.
        /// </summary>
        public int Id { get; set; }

        public bool Walkable { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public Vector2 Position { get; set; }

        /// <summary>
        /// This one rectangle is static, so every Tile shares it and each DestRect read overwrites
        /// it before returning a copy.
        /// </summary>
        private static Rectangle rect;

        private Rectangle DestRect
        {
            get
            {
                // Position is cut to int, so (10.7, 3.2) with size 32x32 gives the rectangle (10,
                // 3, 32, 32).
                rect.X = (int)this.Position.X;
                rect.Y = (int)this.Position.Y;
                rect.Width = this.Width;
                rect.Height = this.Height;
                return rect;
            }
        }

        /// <summary>
        /// Returns true if the entities(the player, mobs) rectangle intersects a tile
        /// </summary>
        /// <param name="objDestRect"></param>
        /// <returns></returns>
        public static bool Intersects(Rectangle objDestRect, Tile a)
        {
            if (objDestRect.Intersects(a.DestRect))
                return true;
            return false;
        }

        public static bool Contains(Vector2 point, Tile a)
        {
            // The point is cut to int the same way before the test, so both sides use whole
            // pixels.
            return a.DestRect.Contains((int)point.X, (int)point.Y);
        }

        public override string ToString()
        {
            return "Tile Informations:\nId: " + Id + "\nWalkable: " + Walkable + "\nPosition: " + Position + "\n";
        }
    }

}
