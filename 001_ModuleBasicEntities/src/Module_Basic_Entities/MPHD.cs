/*
 * Plain header record of map and block dimensions, block counts and further settings, with no
 * behavior of its own.
 */
namespace Module_Basic_Entities
{
    public struct MPHD
    {
        public char MapVerHigh;
        public char MapVerLow;

        public char Lsb;

        public char MapType;

        /// <summary>
        /// MapWidth and MapHeight are shorts, so sizes above 32767 cannot be held.
        /// </summary>
        public short MapWidth;

        public short MapHeight;

        public short Reserved1;

        public short Reserved2;

        public short BlockWidth;

        public short BlockHeight;

        public short BlockDepth;

        public short BlockStrSize;

        public short NumBlockStr;

        public short NumBlockGfx;

        public byte Ckey8bit;

        public byte CkeyRed;

        public byte CkeyGreen;

        public byte CkeyBlue;

        public short BlockGapX;

        public short BlockGapY;

        public short BlockStaggerX;

        public short BlockStaggerY;

        public short ClickMask;

        public short Pillars;
    }
}
