/*
 * Turns an FMP map stored in an .xnb into a Map2D, with one Layer2D per layer chunk in file order.
 * The FORM body is read into memory whole and walked chunk by chunk. MPHD fills the header and
 * picks the byte order, BKDT becomes the BLKSTR list, and each BODY or LYR chunk becomes a flat
 * array of cells. The BKDT and layer branches use BlockStrSize, MapWidth, MapHeight and the byte
 * order from the header, so MPHD must come before them in the file. After the walk, every layer's
 * cells are regrouped into columns of Tiles sized in pixels, and all layers share the one block
 * list.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Module_Basic_Entities
{
    /// <summary>
    /// Reads a Mappy FMP map (a FORM....FMAP file) from an .xnb into a Map2D. The header (MPHD), the
    /// block structures (BKDT) and the layers (BODY, then LYR1..LYR7) are read; other chunks are
    /// skipped. Each layer becomes one Layer2D child, in file order, whose Tiles[x][y] hold the block
    /// ids. The .xnb names this reader as "Module_Basic_Entities.MapLoader, ModuleBasicEntities".
    /// </summary>
    public class MapLoader : ContentTypeReader<Map2D>
    {
        protected override Map2D Read(ContentReader input, Map2D existingInstance)
        {
            // Chunk lengths are big-endian whatever the data order is.
            if (Encoding.ASCII.GetString(input.ReadBytes(4)) != "FORM")
                throw new InvalidDataException(input.AssetName + " is not an FMP map: no FORM header.");
            // The FORM length is read as a big-endian int, and that many bytes are taken as the
            // form body. The body starts with the FMAP tag, so the chunks begin at offset 4.
            byte[] form = input.ReadBytes(BinaryPrimitives.ReadInt32BigEndian(input.ReadBytes(4)));
            if (form.Length < 4 || Encoding.ASCII.GetString(form, 0, 4) != "FMAP")
                throw new InvalidDataException(input.AssetName + " is not an FMP map: no FMAP form.");

            MPHD header = new MPHD();
            bool lsb = true;
            List<BLKSTR> blocks = new List<BLKSTR>();
            List<short[]> layers = new List<short[]>();

            // Each chunk is a 4-byte name, a 4-byte big-endian length and then its payload. The
            // loop stops once fewer than 8 bytes remain for another chunk header. Example: a
            // 24-byte MPHD at pos 4 moves pos to 4 + 8 + 24 = 36.
            for (int pos = 4; pos + 8 <= form.Length; )
            {
                string name = Encoding.ASCII.GetString(form, pos, 4);
                int length = BinaryPrimitives.ReadInt32BigEndian(form.AsSpan(pos + 4));
                byte[] chunk = form.AsSpan(pos + 8, length).ToArray();
                pos += 8 + length;

                if (name == "MPHD")
                {
                    header.MapVerHigh = (char)chunk[0];
                    header.MapVerLow = (char)chunk[1];
                    header.Lsb = (char)chunk[2];
                    header.MapType = (char)chunk[3];
                    // Header byte 2 equal to 1 means little-endian fields. Until MPHD is read, lsb
                    // stays true.
                    lsb = header.Lsb == 1;
                    header.MapWidth = ReadShort(chunk, 4, lsb);
                    header.MapHeight = ReadShort(chunk, 6, lsb);
                    header.BlockWidth = ReadShort(chunk, 12, lsb);
                    header.BlockHeight = ReadShort(chunk, 14, lsb);
                    header.BlockDepth = ReadShort(chunk, 16, lsb);
                    header.BlockStrSize = ReadShort(chunk, 18, lsb);
                    header.NumBlockStr = ReadShort(chunk, 20, lsb);
                    header.NumBlockGfx = ReadShort(chunk, 22, lsb);
                }
                else if (name == "BKDT")
                {
                    // Each block structure takes BlockStrSize bytes, and its fields are read at
                    // fixed offsets 0 to 30 within it. Trailing bytes too short for a whole
                    // structure are skipped. Example: with BlockStrSize 32 and a 100-byte chunk, b
                    // is 0, 32 and 64, which gives 3 blocks.
                    for (int b = 0; b + header.BlockStrSize <= chunk.Length; b += header.BlockStrSize)
                    {
                        BLKSTR block = new BLKSTR();
                        block.bgoff = ReadInt(chunk, b, lsb);
                        block.fgoff = ReadInt(chunk, b + 4, lsb);
                        block.fgoff2 = ReadInt(chunk, b + 8, lsb);
                        block.fgoff3 = ReadInt(chunk, b + 12, lsb);
                        block.User1 = (uint)ReadInt(chunk, b + 16, lsb);
                        block.User2 = (uint)ReadInt(chunk, b + 20, lsb);
                        block.User3 = (ushort)ReadShort(chunk, b + 24, lsb);
                        block.User4 = (ushort)ReadShort(chunk, b + 26, lsb);
                        block.User5 = chunk[b + 28];
                        block.User6 = chunk[b + 29];
                        block.User7 = chunk[b + 30];
                        blocks.Add(block);
                    }
                }
                else if (name == "BODY" || name.StartsWith("LYR"))
                {
                    // The array holds one 16-bit cell per map square, MapWidth * MapHeight of
                    // them, whatever the chunk's own length is.
                    short[] cells = new short[header.MapWidth * header.MapHeight];
                    for (int i = 0; i < cells.Length; i++)
                        cells[i] = ReadShort(chunk, i * 2, lsb);
                    layers.Add(cells);
                }
            }

            Map2D map = new Map2D();
            map.Init();
            foreach (short[] cells in layers)
            {
                // Cells are stored row by row. Map type 0 (FMP 0.5) stores a still block as its
                // byte offset into BKDT, index * BlockStrSize; later types store the index itself.
                // The block index is the tile id the game reads (0 empty, 12 wall, ...).
                List<List<Tile>> tiles = new List<List<Tile>>();
                // The outer list runs over x and the inner one over y, which gives Tiles[x][y].
                // The flat index is row-major, so with MapWidth 10 the cell (x 3, y 2) is
                // cells[23].
                for (int x = 0; x < header.MapWidth; x++)
                {
                    List<Tile> column = new List<Tile>();
                    for (int y = 0; y < header.MapHeight; y++)
                    {
                        int id = cells[y * header.MapWidth + x];
                        // Example: with BlockStrSize 32, a stored 384 becomes id 12.
                        if (header.MapType == 0)
                            id /= header.BlockStrSize;

                        Tile tile = new Tile();
                        tile.Id = id;
                        // The pixel position is the grid coordinate times the block size, so x 3
                        // with BlockWidth 32 is placed at 96.
                        tile.Position = new Vector2(x * header.BlockWidth, y * header.BlockHeight);
                        tile.Width = header.BlockWidth;
                        tile.Height = header.BlockHeight;
                        column.Add(tile);
                    }
                    tiles.Add(column);
                }
                map.Add(new Layer2D(tiles, header.MapWidth, header.MapHeight, header.BlockWidth, header.BlockHeight, blocks));
            }
            return map;
        }

        /// <summary>
        /// Reads 16 bits at offset in the order picked by lsb. ReadInt below does the same for 32
        /// bits.
        /// </summary>
        private static short ReadShort(byte[] data, int offset, bool lsb)
        {
            return lsb ? BinaryPrimitives.ReadInt16LittleEndian(data.AsSpan(offset))
                       : BinaryPrimitives.ReadInt16BigEndian(data.AsSpan(offset));
        }

        private static int ReadInt(byte[] data, int offset, bool lsb)
        {
            return lsb ? BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(offset))
                       : BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(offset));
        }
    }
}
