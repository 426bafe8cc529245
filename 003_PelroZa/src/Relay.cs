/*
 * Stores a relay's tile coordinates and ID. IsInput starts true but can be changed.
 */
namespace PelroZa
{
    public class Relay
    {
        public int TileX;
        public int TileY;
        public int ID;
        public bool IsInput = true;

        public Relay(int x, int y, int id)
        {
            TileX = x;
            TileY = y;
            ID = id;
        }

    }

}
