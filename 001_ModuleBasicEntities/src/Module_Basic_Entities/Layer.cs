using Design_Pattners.Composite;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Module_Basic_Entities
{
    /// <summary>
    /// Main object of the game...it's used in the MapLoader as a list of 2D strings
    /// </summary>
    public class Layer : MapComponent, ILeaf
    {
        #region Init
        // Variables
        protected List<Rectangle> tileSourceRectangles;
        /// <summary>
        /// Temporary list with tiles
        /// </summary>
        public List<List<Tile>> tiles;

        public Vector2 helperPosition = new Vector2();

        protected List<BLKSTR> blocks;

        /// <summary>
        /// The tile list is kept as passed, not copied, so later changes by the caller show in this
        /// layer.
        /// </summary>
        public Layer(List<List<Tile>> list, int mapWidth, int mapHeight, List<BLKSTR> blocks)
        {
            this.tiles = list;
            this.MapWidth = mapWidth;
            this.MapHeight = mapHeight;
            this.blocks = blocks;
            // A layer counts itself as one layer, which Map.NumChildLayers adds up.
            NumChildLayers = 1;
        }
        #endregion

        public override void Init()
        {

        }
        /// <summary>
        /// A leaf takes no children, so Add and Remove do nothing here.
        /// </summary>
        public override void Add<T>(T c)
        {
        }
        public override void Remove<T>(T c)
        {
        }

        public int MapWidth { get; set; }
        public int MapHeight { get; set; }

        /// <summary>
        /// Array of Tiles
        /// </summary>
        public List<List<Tile>> Tiles
        {
            get { return tiles; }
            set { tiles = value; }
        }

        /// <summary>
        /// Texture used for drawing tiles
        /// </summary>
        public Texture2D TileStripTexture { get; set; }

        /// <summary>
        /// Builds a source rectangle for each tile on the TileSet defined by the user
        /// </summary>
        public void BuildSourceRectanglesTileStrip(int linhas, int colunas)
        {
            // Call this again after TileStripTexture changes, because the rectangles come from its
            // size.
            this.tileSourceRectangles = new List<Rectangle>();

            // One cell's width: a 256-pixel-wide sheet with 8 columns gives 32-pixel cells.
            int tileStripWidth = TileStripTexture.Width / colunas;

            int tileStripHeight = TileStripTexture.Height / linhas;

            // Cells are added row by row, left to right, so cell index = row * colunas + column;
            // pixels left over at the right or bottom edge make no cell.
            for (int y = 0; y + tileStripHeight <= TileStripTexture.Height; y += tileStripHeight)
            {
                for (int x = 0; x + tileStripWidth <= TileStripTexture.Width; x += tileStripWidth)
                {
                    tileSourceRectangles.Add(new Rectangle(x, y, tileStripWidth, tileStripHeight));
                }
            }
        }

        /// <summary>
        /// Returns the source rectangle list on a index defined by the user
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Rectangle GetTileSourceRectangle(int id)
        {
            // Id 0 is the empty tile; ids from 1 up are one-based cell numbers.
            if (id == 0)
                return Rectangle.Empty;
            if (id - 1 >= 0 && id - 1 <= tileSourceRectangles.Count)
                id--;
            return tileSourceRectangles[id];
        }

        /// <summary>
        /// Returns null for any id outside the block list, including negative ids.
        /// </summary>
        public BLKSTR? GetBlockInformation(int id)
        {
            if (id >= 0 && id < blocks.Count)
                return blocks[id];
            else
                return null;
        }
        public override void Draw(float gameTime)
        {

        }
    }
}
