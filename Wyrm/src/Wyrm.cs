/*
 * Turns a bitmap whose pixel colours name terrain groups into map, statics, spawn and radar-colour
 * files. Main reads the command line and basescripts/terrain.txt into the shared terrain list.
 * Unless only radarcol is asked for, it then turns each pixel into its group's index. Map, Statics
 * and Spawn read that grid, while RadarCol reads only the terrain list. Without a command word the
 * four run in that order, and a bitmap error skips the first three while radarcol still runs. The
 * shared random source picks land tiles, static tiles and whether a static is placed, so output
 * varies between runs unless each group lists one tile.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Wyrm
{
    /// <summary>
    /// wyrm [map|statics|spawn|radarcol] [--split:N] [--new] [--path:DIR] [--region:FILE] [--debug] [--log] [BITMAP]
    /// Without a command word all four commands run in turn.
    /// </summary>
    public class Wyrm
    {
        /// <summary>
        /// Created only with --log and closed at the end of Main; it stays null otherwise.
        /// </summary>
        public static LogWriter logWriter;

        /// <summary>
        /// One line of basescripts/terrain.txt; its index among the lines is the group number.
        /// </summary>
        private class Terrain
        {
            /// <summary>
            /// 24-bit RGB parsed from the hex first field; ReadGroups compares pixels with it after
            /// masking off alpha, and RadarCol reduces it to 15 bits.
            /// </summary>
            public int Color;
            /// <summary>
            /// The z given to the group's land tiles, its statics and its spawn groups.
            /// </summary>
            public sbyte Height;
            /// <summary>
            /// Map draws one of these at random for each pixel of the group.
            /// </summary>
            public ushort[] Land;
            /// <summary>
            /// Empty when the field is "-", and then the group never gets statics, whatever its
            /// chance.
            /// </summary>
            public ushort[] Statics;
            /// <summary>
            /// Percent per pixel: Statics places a static when random.Next(100), 0 to 99, is below
            /// it, so 100 always places one and 0 never does.
            /// </summary>
            public int Chance;
        }

        /// <summary>
        /// Filled by Main before any command runs; the position of each line in the file is the
        /// group number stored in the pixel grid.
        /// </summary>
        private static List<Terrain> terrain;
        private static Random random = new Random();

        public static void Main(string[] args)
        {
            // By default statics and spawn files go in the current folder, and region colours come
            // from the default region file.
            string command = null, path = ".", region = "basescripts/region_default.txt", bitmap = null;
            int split = 1;
            bool fresh = false, debug = false, log = false;

            // Later arguments win: a second command word replaces the first, and any word that is
            // neither a command nor a known option becomes the bitmap path, so the last such word
            // counts. int.Parse throws on a non-numeric --split value.
            foreach (string arg in args)
            {
                if (arg == "map" || arg == "statics" || arg == "spawn" || arg == "radarcol")
                    command = arg;
                else if (arg.StartsWith("--split:"))
                    split = int.Parse(arg.Substring(8));
                else if (arg == "--new")
                    fresh = true;
                else if (arg.StartsWith("--path:"))
                    path = arg.Substring(7);
                else if (arg.StartsWith("--region:"))
                    region = arg.Substring(9);
                else if (arg == "--debug")
                    debug = true;
                else if (arg == "--log")
                    log = true;
                else
                    bitmap = arg;
            }

            GUI gui = new GUI(debug, log);
            if (log)
                logWriter = new LogWriter();

            // Fields per line are hex colour, height, land tiles, statics and chance; a line with
            // fewer than five fields throws here.
            terrain = new List<Terrain>();
            foreach (string[] f in ReadTable("basescripts/terrain.txt"))
            {
                Terrain t = new Terrain();
                t.Color = Convert.ToInt32(f[0], 16);
                t.Height = sbyte.Parse(f[1]);
                t.Land = ParseTiles(f[2]);
                t.Statics = ParseTiles(f[3]);
                t.Chance = int.Parse(f[4]);
                terrain.Add(t);
            }

            // radarcol needs only the terrain table, so the bitmap is not read for it. groups
            // stays null then and after any bitmap error, which skips the three bitmap commands.
            ushort[,] groups = null;
            if (command != "radarcol")
                groups = ReadGroups(gui, bitmap);
            if (groups != null && (command == null || command == "map"))
                Map(gui, groups, split);
            if (groups != null && (command == null || command == "statics"))
                Statics(gui, groups, path, fresh);
            if (groups != null && (command == null || command == "spawn"))
                Spawn(gui, groups, path, region, fresh);
            // Runs even after a bitmap error, as it uses only the terrain table.
            if (command == null || command == "radarcol")
                RadarCol(gui);

            if (log)
                logWriter.Close();
        }

        /// <summary>
        /// The lines of a table file split into fields; blank lines and # lines are skipped.
        /// </summary>
        private static List<string[]> ReadTable(string file)
        {
            List<string[]> table = new List<string[]>();
            // Splitting with a null separator breaks on any whitespace and drops empty fields, so
            // columns may be separated by several spaces or tabs. Because the test is on the
            // trimmed line, lines of only spaces, or of spaces then #, are skipped too.
            using (StreamReader reader = File.OpenText(file))
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                    if (line.Trim() != "" && !line.Trim().StartsWith("#"))
                        table.Add(line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
            return table;
        }

        private static ushort[] ParseTiles(string field)
        {
            // "-" is an empty list. Otherwise each comma-separated id is hex, e.g. "00C4,0CCA"
            // gives 0x00C4 and 0x0CCA; a value above FFFF throws.
            if (field == "-")
                return new ushort[0];
            return Array.ConvertAll(field.Split(','), id => Convert.ToUInt16(id, 16));
        }

        /// <summary>
        /// The terrain group of every pixel, or null after an error.
        /// </summary>
        private static ushort[,] ReadGroups(GUI gui, string file)
        {
            if (file == null)
            {
                gui.Error("No bitmap-file given");
                return null;
            }
            Bitmap bmp;
            int width, height;
            try
            {
                // Opened as a stream, so that MONO_IOMAP maps backslashes in the path. Some
                // unreadable files only fail when the size is asked for.
                bmp = new Bitmap(File.OpenRead(file));
                width = bmp.Width;
                height = bmp.Height;
            }
            catch (Exception e)
            {
                gui.Error("Can't read bitmap " + file + ": " + e.Message);
                return null;
            }
            // Map, Statics and Spawn all work in 8x8 blocks, so a partial block is refused; a
            // 12x12 image fails here.
            if (width % 8 != 0 || height % 8 != 0)
            {
                gui.Error("Bitmap size " + width + "x" + height + " is not a multiple of 8");
                return null;
            }
            ushort[,] groups = new ushort[width, height];
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                {
                    // Alpha is masked off so only RGB is compared. FindIndex returns the first
                    // matching line, so a colour listed twice always maps to the earlier group.
                    int color = bmp.GetPixel(x, y).ToArgb() & 0xFFFFFF;
                    int group = terrain.FindIndex(t => t.Color == color);
                    // The first unknown pixel, in column-by-column scan order, stops the read and
                    // is reported with its position; no grid is returned.
                    if (group < 0)
                    {
                        gui.Error("Color " + color.ToString("X6") + " at " + x + "," + y + " is not in terrain.txt");
                        return null;
                    }
                    groups[x, y] = (ushort)group;
                }
            return groups;
        }

        /// <summary>
        /// Writes map0.mul: 8x8 blocks column by column, each a 4-byte header and 64 cells of
        /// tile id and z. The block columns are read and written in split strips.
        /// </summary>
        private static void Map(GUI gui, ushort[,] groups, int split)
        {
            // Both counts are in 8x8 blocks.
            int columns = groups.GetLength(0) / 8, rows = groups.GetLength(1) / 8;
            if (columns % split != 0)
            {
                gui.Error("Split " + split + " does not divide the " + columns + " block columns");
                return;
            }
            // Pixel width of one strip: a 16-pixel-wide bitmap with split 2 has 2 block columns
            // and 8-pixel strips, while split 3 is refused above.
            int width = columns / split * 8;
            using (BinaryWriter writer = new BinaryWriter(File.Create("map0.mul")))
                for (int s = 0; s < split; s++)
                {
                    // Only one strip's tiles are held at a time.
                    Tile[,] tiles = new Tile[width, rows * 8];
                    for (int x = 0; x < width; x++)
                        for (int y = 0; y < rows * 8; y++)
                        {
                            ushort group = groups[s * width + x, y];
                            Terrain t = terrain[group];
                            tiles[x, y] = new Tile(group, t.Height);
                            tiles[x, y].ID = t.Land[random.Next(t.Land.Length)];
                        }
                    // With debug on, each strip is marked by its number and then its first tile.
                    gui.DebugMsg((s + 1) + ":");
                    gui.DebugMsg(" " + tiles[0, 0] + "\n");

                    // Blocks go out column by column within a strip, and strips are taken left to
                    // right. The block order, bx * rows + by over the whole map, is therefore the
                    // same for any split.
                    for (int bx = 0; bx < width / 8; bx++)
                        for (int by = 0; by < rows; by++)
                        {
                            // Four-byte block header, always zero here. The 64 cells follow row by
                            // row inside the block, with x varying fastest.
                            writer.Write(0);
                            for (int y = by * 8; y < by * 8 + 8; y++)
                                for (int x = bx * 8; x < bx * 8 + 8; x++)
                                {
                                    writer.Write(tiles[x, y].ID);
                                    writer.Write(tiles[x, y].Height);
                                }
                        }
                }
            // Counts the blocks of all strips together.
            gui.Message("map0.mul: " + columns * rows + " blocks written");
        }

        /// <summary>
        /// Writes staidx0.mul and statics0.mul in path, adding statics by each group's chance to
        /// the ones already there, or to none with fresh.
        /// </summary>
        private static void Statics(GUI gui, ushort[,] groups, string path, bool fresh)
        {
            // One list per 8x8 block, indexed bx * rows + by, the same column-by-column order as
            // map0.mul.
            int rows = groups.GetLength(1) / 8;
            List<StaticTile>[] blocks = new List<StaticTile>[groups.GetLength(0) / 8 * rows];
            for (int b = 0; b < blocks.Length; b++)
                blocks[b] = new List<StaticTile>();
            string index = Path.Combine(path, "staidx0.mul"), data = Path.Combine(path, "statics0.mul");

            // Without --new the existing index and data files must both be readable.
            if (!fresh)
            {
                try
                {
                    using (BinaryReader idx = new BinaryReader(File.OpenRead(index)))
                    using (BinaryReader mul = new BinaryReader(File.OpenRead(data)))
                        for (int b = 0; b < blocks.Length && idx.BaseStream.Position < idx.BaseStream.Length; b++)
                        {
                            // Each index record is 12 bytes: data offset, byte length and an int
                            // that is ignored. Reading stops after this bitmap's last block or at
                            // the end of the index, so extra records are dropped and absent ones
                            // stay empty.
                            int offset = idx.ReadInt32(), length = idx.ReadInt32();
                            idx.ReadInt32();
                            // A negative offset marks an empty block, as written below.
                            if (offset < 0)
                                continue;
                            mul.BaseStream.Seek(offset, SeekOrigin.Begin);
                            // Each static is 7 bytes: id, x and y within the block, z and hue. A
                            // length that is not a multiple of 7 leaves its tail unread.
                            for (int n = 0; n < length / 7; n++)
                            {
                                StaticTile st = new StaticTile();
                                st.ID = mul.ReadInt16();
                                st.X = mul.ReadByte();
                                st.Y = mul.ReadByte();
                                st.Z = mul.ReadSByte();
                                st.Hue = mul.ReadInt16();
                                blocks[b].Add(st);
                            }
                        }
                }
                catch (IOException)
                {
                    // Any IOException, including a missing file or data ending early, stops the
                    // command before anything is written.
                    gui.Error("No statics in " + path + " (use --new to create them)");
                    return;
                }
            }

            // added counts this run's statics; all counts every static written, kept ones
            // included.
            int added = 0, all = 0;
            for (int x = 0; x < groups.GetLength(0); x++)
                for (int y = 0; y < groups.GetLength(1); y++)
                {
                    Terrain t = terrain[groups[x, y]];
                    if (t.Statics.Length == 0 || random.Next(100) >= t.Chance)
                        continue;
                    StaticTile st = new StaticTile();
                    st.ID = (short)t.Statics[random.Next(t.Statics.Length)];
                    // Position inside the block. x / 8 * rows + y / 8 picks the block: pixel (9,3)
                    // with 2 block rows goes to block 2 at 1,3.
                    st.X = (byte)(x % 8);
                    st.Y = (byte)(y % 8);
                    st.Z = t.Height;
                    blocks[x / 8 * rows + y / 8].Add(st);
                    gui.DebugMsg(st + "\n");
                    added++;
                }

            // Both files are rewritten whole after reading. In each block the old statics come
            // first, then the new ones, so later blocks' offsets shift as blocks grow.
            using (BinaryWriter idx = new BinaryWriter(File.Create(index)))
            using (BinaryWriter mul = new BinaryWriter(File.Create(data)))
                foreach (List<StaticTile> block in blocks)
                {
                    // The offset is where this block's statics start in statics0.mul, or -1 for an
                    // empty block. The length is 7 bytes per static, and the third int is written
                    // as 0.
                    idx.Write(block.Count > 0 ? (int)mul.BaseStream.Position : -1);
                    idx.Write(block.Count * 7);
                    idx.Write(0);
                    foreach (StaticTile st in block)
                    {
                        mul.Write(st.ID);
                        mul.Write(st.X);
                        mul.Write(st.Y);
                        mul.Write(st.Z);
                        mul.Write(st.Hue);
                    }
                    all += block.Count;
                }
            gui.Message("staidx0.mul, statics0.mul: " + added + " statics added, " + all + " in all");
        }

        /// <summary>
        /// Writes spawn.txt in path: a SpawnGroup for each block whose top-left pixel has a
        /// colour of the region file.
        /// </summary>
        private static void Spawn(GUI gui, ushort[,] groups, string path, string region, bool fresh)
        {
            List<string[]> regions;
            try
            {
                // Region lines hold a hex colour and two numbers passed to SpawnGroup.
                regions = ReadTable(region);
            }
            catch (IOException)
            {
                gui.Error("Can't read regionfile " + region);
                return;
            }

            int count = 0;
            string file = Path.Combine(path, "spawn.txt");
            // Without fresh, groups are appended to spawn.txt, which is created if absent; with
            // fresh, the file is replaced. The region file is read first, so a missing one leaves
            // spawn.txt untouched.
            using (StreamWriter writer = fresh ? File.CreateText(file) : File.AppendText(file))
                for (int x = 0; x < groups.GetLength(0); x += 8)
                    for (int y = 0; y < groups.GetLength(1); y += 8)
                    {
                        // Only each block's top-left pixel decides its spawn group; the other 63
                        // pixels are not looked at.
                        Terrain t = terrain[groups[x, y]];
                        // The first region line with the group's colour wins, and the hex is
                        // parsed again for each block.
                        string[] r = regions.Find(f => Convert.ToInt32(f[0], 16) == t.Color);
                        if (r == null)
                            continue;
                        // Both numbers must fit a ushort or Parse throws. The block's pixel
                        // position and the group's height are passed with them.
                        SpawnGroup sg = new SpawnGroup(ushort.Parse(r[1]), ushort.Parse(r[2]), x, y, t.Height);
                        writer.WriteLine(sg);
                        gui.DebugMsg(sg + "\n");
                        count++;
                    }
            gui.Message("spawn.txt: " + count + " spawn groups written");
        }

        /// <summary>
        /// Writes radarcol.mul: the 15-bit colour of each group's land tiles at their id and of
        /// its static tiles at 0x4000 + id.
        /// </summary>
        private static void RadarCol(GUI gui)
        {
            // Land ids index directly and statics start at 0x4000; ids that no group lists stay 0.
            // With two bytes per entry the file is 64 KiB.
            ushort[] colors = new ushort[0x8000];
            foreach (Terrain t in terrain)
            {
                // Keeps the top 5 bits of each 8-bit channel as 5-5-5 RGB: 008000 has green 0x80,
                // 0x80 >> 3 = 16, giving 16 << 5 = 512, and 0000FF gives 31.
                ushort color = (ushort)((t.Color >> 19 & 0x1F) << 10 | (t.Color >> 11 & 0x1F) << 5 | (t.Color >> 3 & 0x1F));
                // A later group sharing an id overwrites the colour an earlier group set.
                foreach (ushort id in t.Land)
                    colors[id] = color;
                foreach (ushort id in t.Statics)
                    colors[0x4000 + id] = color;
            }
            // BinaryWriter writes each ushort little-endian.
            using (BinaryWriter writer = new BinaryWriter(File.Create("radarcol.mul")))
                foreach (ushort color in colors)
                    writer.Write(color);
            gui.Message("radarcol.mul: " + colors.Length + " colours written");
        }
    }
}
