using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Module_Basic_Entities;
using Xunit;

namespace PelroZa.Tests
{
    using Tile = Module_Basic_Entities.Tile;

    /// <summary>
    /// The MapLoader against small FMP maps built here, and the shipped level maps and level XML
    /// files against what Level needs of them.
    /// </summary>
    public class MapLoaderTests
    {
        const string Reader = "Module_Basic_Entities.MapLoader, ModuleBasicEntities";

        static readonly string ContentRoot = Path.Combine(AppContext.BaseDirectory, "Content");

        /// <summary>
        /// Serves one .xnb from memory, so a map needs no file.
        /// </summary>
        class BytesContent : ContentManager
        {
            readonly byte[] xnb;

            public BytesContent(byte[] xnb) : base(new GameServiceContainer()) { this.xnb = xnb; }

            protected override Stream OpenStream(string assetName) { return new MemoryStream(xnb); }
        }

        static byte[] Xnb(byte[] payload)
        {
            MemoryStream inner = new MemoryStream();
            BinaryWriter w = new BinaryWriter(inner);
            w.Write7BitEncodedInt(1);
            w.Write(Reader);
            w.Write(0);
            w.Write7BitEncodedInt(0);
            w.Write7BitEncodedInt(1);
            w.Write(payload);

            MemoryStream file = new MemoryStream();
            BinaryWriter f = new BinaryWriter(file);
            f.Write(Encoding.ASCII.GetBytes("XNBd"));
            f.Write((byte)5);
            f.Write((byte)0);
            f.Write(10 + (int)inner.Length);
            f.Write(inner.ToArray());
            return file.ToArray();
        }

        /// <summary>
        /// An FMP map of the given layers (row by row), with two blocks whose User1 is 70 + index,
        /// and an author chunk between the layers that the loader must skip.
        /// </summary>
        static byte[] Fmp(int mapType, bool lsb, int width, int height, params short[][] layers)
        {
            MemoryStream body = new MemoryStream();
            void Chunk(string name, Action<Action<int, int>> write)
            {
                MemoryStream data = new MemoryStream();
                write((value, size) =>
                {
                    for (int i = 0; i < size; i++)
                        data.WriteByte((byte)(value >> 8 * (lsb ? i : size - 1 - i)));
                });
                body.Write(Encoding.ASCII.GetBytes(name));
                body.Write(new[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length });
                body.Write(data.ToArray());
            }

            body.Write(Encoding.ASCII.GetBytes("FMAP"));
            Chunk("MPHD", put =>
            {
                put(mapType == 0 ? 0 : 1, 1); put(mapType == 0 ? 5 : 0, 1); put(lsb ? 1 : 0, 1); put(mapType, 1);
                foreach (int v in new[] { width, height, 0, 0, 16, 8, 32, 32, 2, 0 })
                    put(v, 2);
            });
            Chunk("BKDT", put =>
            {
                for (int b = 0; b < 2; b++)
                {
                    for (int i = 0; i < 4; i++) put(0, 4);
                    put(70 + b, 4); put(0, 4); put(0, 2); put(0, 2); put(0, 4);
                }
            });
            for (int l = 0; l < layers.Length; l++)
            {
                Chunk(l == 0 ? "BODY" : "LYR" + l, put =>
                {
                    foreach (short v in layers[l])
                        put(mapType == 0 ? v * 32 : v, 2);
                });
                if (l == 0)
                    Chunk("ATHR", put => put(0x41424344, 4));
            }

            byte[] form = body.ToArray();
            return Encoding.ASCII.GetBytes("FORM")
                .Concat(new[] { (byte)(form.Length >> 24), (byte)(form.Length >> 16), (byte)(form.Length >> 8), (byte)form.Length })
                .Concat(form).ToArray();
        }

        /// <summary>
        /// FMP 0.5 (map type 0, block offsets, little-endian) and FMP 1.0 (type 1, block indices, here
        /// big-endian) give the same map: layers in file order, Tiles[x][y], positions from the block
        /// size and the block list from BKDT.
        /// </summary>
        [Theory]
        [InlineData(0, true)]
        [InlineData(1, false)]
        public void LoaderReadsLayersTilesAndBlocks(int mapType, bool lsb)
        {
            short[] body = { 12, 0, 3,
                             0, 5, 7 };
            short[] items = { 1, 1, 1,
                              2, 1, 1 };
            Map2D map = new BytesContent(Xnb(Fmp(mapType, lsb, 3, 2, body, items))).Load<Map2D>("Map");

            Assert.Equal(2, map.NumChildLayers);
            Layer2D collision = (Layer2D)map.GetLayerAt(0);
            Assert.Equal((3, 2, 16, 8), (collision.MapWidth, collision.MapHeight, collision.TileWidth, collision.TileHeight));
            Assert.Equal(3, collision.Tiles.Count);
            Assert.All(collision.Tiles, column => Assert.Equal(2, column.Count));
            Assert.Equal(new[] { 12, 0, 0, 5, 3, 7 }, collision.Tiles.SelectMany(column => column.Select(t => t.Id)));

            Tile last = collision.Tiles[2][1];
            Assert.Equal((new Vector2(32, 8), 16, 8), (last.Position, last.Width, last.Height));
            Assert.Equal(7, collision.ContainsTile(new Vector2(40, 12)).Value.Id);
            Assert.Equal(71u, collision.GetBlockInformation(1).Value.User1);

            Assert.Equal(2, ((Layer2D)map.GetLayerAt(1)).Tiles[0][1].Id);
        }

        [Fact]
        public void FileThatIsNotAnFmpMapFails()
        {
            byte[] riff = Encoding.ASCII.GetBytes("RIFF\u0004\0\0\0WAVE");

            InvalidDataException error = Assert.Throws<InvalidDataException>(() => new BytesContent(Xnb(riff)).Load<Map2D>("Sound"));
            Assert.Contains("Sound is not an FMP map", error.Message);
        }

        /// <summary>
        /// Reads a spawn file the way the Level constructor does (Level.cs, story 1..9 as SpawnList,
        /// story 10 and survival as SurvivalMode) and returns the spawn points of its waves. The
        /// constructor itself needs the whole running game, so its reads are repeated here with the
        /// game's own culture and list parser.
        /// </summary>
        static List<int> ReadSpawnPoints(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(file);
            List<XmlElement> waves = new List<XmlElement>();
            if (doc.SelectSingleNode("SpawnList") is XmlNode list)
            {
                foreach (XmlElement wave in list.SelectSingleNode("EnemyWaves").SelectNodes("Wave"))
                {
                    float.Parse(wave.GetAttribute("startTime"), FileParsing.Culture);
                    waves.Add(wave);
                }
            }
            else
            {
                XmlNodeList levels = doc.SelectSingleNode("SurvivalMode").SelectNodes("Level");
                Assert.NotEmpty(levels);
                foreach (XmlElement level in levels)
                {
                    int.Parse(level.GetAttribute("timeout"), FileParsing.Culture);
                    foreach (XmlElement wave in level.SelectNodes("Wave"))
                        waves.Add(wave);
                }
            }

            List<int> points = new List<int>();
            foreach (XmlElement wave in waves)
            {
                float.Parse(wave.GetAttribute("timeout"), FileParsing.Culture);
                // Only Kangaroo_0..2 exist in EnemyManager.
                Assert.All(Level.StringToInts(wave.GetAttribute("enemies")), id => Assert.InRange(id, 0, 2));
                points.Add(int.Parse(wave.GetAttribute("spawnPoint"), FileParsing.Culture));
            }
            return points;
        }

        public static IEnumerable<object[]> Levels()
        {
            for (int i = 1; i <= 10; i++)
                yield return new object[] { "Levels/Level" + i, "Levels/spawnList" + i + ".xml" };
            yield return new object[] { "Levels/Survival/Level_Survival", "Levels/Survival/Levels.xml" };
        }

        /// <summary>
        /// Each shipped map is closed top and bottom, has one shooter start and one cleaner start two
        /// rows above a floor, and the doors its spawn list uses (level 10 at least two, for the
        /// boss's end).
        /// </summary>
        [Theory]
        [MemberData(nameof(Levels))]
        public void ShippedLevelHasStartsAndTheDoorsItsSpawnListUses(string map, string spawnList)
        {
            Map2D level = new ContentManager(new GameServiceContainer(), ContentRoot).Load<Map2D>(map);
            List<List<Tile>> walls = level.GetLayerAt(0).Tiles;
            List<List<Tile>> items = level.GetLayerAt(1).Tiles;
            int width = level.GetLayerAt(1).MapWidth, height = level.GetLayerAt(1).MapHeight;
            Assert.NotNull(level.GetLayerAt(2));

            for (int x = 0; x < width; x++)
                Assert.True(walls[x][0].Id == 12 && walls[x][height - 1].Id == 12, map + " is open at column " + x);

            foreach (int start in new[] { 1, 2 })
            {
                var cells = from x in Enumerable.Range(0, width) from y in Enumerable.Range(0, height)
                            where items[x][y].Id == start select (x, y);
                Assert.True(cells.Count() == 1, map + " has " + cells.Count() + " markers of start " + start);
                var (sx, sy) = cells.First();
                Assert.True(sy + 2 < height && walls[sx][sy + 2].Id == 12 && walls[sx][sy + 1].Id != 12,
                    map + ": start " + start + " is not two rows above a floor");
            }

            int doors = items.Sum(column => column.Count(t => t.Id == 3));
            int needed = ReadSpawnPoints(Path.Combine(ContentRoot, spawnList)).Max() + 1;
            if (map.EndsWith("Level10"))
                needed = Math.Max(needed, 2);
            Assert.True(doors >= needed, map + " has " + doors + " doors, " + needed + " needed");
        }

        /// <summary>
        /// The background-animation files, read as the Level constructor reads them.
        /// </summary>
        [Fact]
        public void ShippedBackgroundAnimationsParse()
        {
            string[] files = Enumerable.Range(1, 10).Select(i => "BGAnimations" + i + ".xml").Append("SurvivalAnimations.xml").ToArray();
            foreach (string file in files)
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(Path.Combine(ContentRoot, "Levels", "Animations", file));
                XmlNode root = doc.SelectSingleNode("BGAnimations");
                Assert.True(root != null, file + " has no BGAnimations root");
                foreach (XmlElement animation in root.SelectNodes("Animation"))
                {
                    Assert.True(int.Parse(animation.GetAttribute("Frames"), FileParsing.Culture) >= 1, file);
                    float.Parse(animation.GetAttribute("FrameTime"), FileParsing.Culture);
                    int.Parse(animation.GetAttribute("PosX"), FileParsing.Culture);
                    int.Parse(animation.GetAttribute("PosY"), FileParsing.Culture);
                }
            }
        }
    }
}
