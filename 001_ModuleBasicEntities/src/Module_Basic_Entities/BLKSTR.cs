/*
 * Plain per-block record of four offset fields and seven user fields; Layer.GetBlockInformation
 * hands one out by index, and ToString prints only User1 and User2.
 */
namespace Module_Basic_Entities
{
    /// <summary>
    /// Block Structure...also used in the MapLoader
    /// </summary>
    public struct BLKSTR
    {
        public int bgoff;
        public int fgoff;
        public int fgoff2;
        public int fgoff3;

        public uint User1;
        public uint User2;
        public ushort User3;
        public ushort User4;
        public byte User5;
        public byte User6;
        public byte User7;

        public override string ToString()
        {
            return "Block Informations:\nUser1: " + User1 + "\nUser2: " + User2 + "\n";
        }
    }
}
