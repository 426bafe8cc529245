namespace PelroZa
{
    enum TileCollision
    {
        /// <summary>
        /// A passable tile is one which does not hinder player motion at all.
        /// </summary>
        Passable = 0,

        /// <summary>
        /// An impassable tile is one which does not allow the player to move through
        /// it at all. It is completely solid.
        /// </summary>
        Wall = 1,

        /// <summary>
        /// A platform tile is one which behaves like a passable tile except when the
        /// player is above it. A player can jump up through a platform as well as move
        /// past it to the left and right, but can not fall down through the top of it.
        /// </summary>
        Platform = 2,

        /// <summary>
        /// An platform tile is one which is only passabel on the left side.
        /// </summary>
        JumpTileLeft = 3,

        /// <summary>
        /// An platform tile is one which is only passabel on the right side.
        /// </summary>
        JumpTileRight = 4,

        /// <summary>
        /// No summary; the spark collision code stops a sparkle on this tile kind.
        /// </summary>
        Relay = 5,

        /// <summary>
        /// No summary; the spark collision code stops a sparkle on this tile kind.
        /// </summary>
        DropRelay = 6,

        /// <summary>
        /// A specific tile to refill ammo.
        /// </summary>
        RecycleStation = 7
    }
}
