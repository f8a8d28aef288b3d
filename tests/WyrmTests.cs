/*
 * Runs Wyrm.Main in-process with the console captured and checks the written files byte by byte
 * against hand-built values. Each test starts from WorkFolder's t.bmp and the terrain table
 * written in the constructor, which makes groups 0 water, 1 grass and 2 forest.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace WyrmTests
{
    /// <summary>
    /// wyrm's commands run through Wyrm.Main in the work folder, with one land tile a group and
    /// a forest that always gets a static, so that every output is known.
    /// </summary>
    public class WyrmTests : WorkFolder
    {
        public WyrmTests()
        {
            // Water is height -5 with land 00A8, and grass height 0 with land 0003, neither with
            // statics. Forest is height 3 with land 00C4 and static 0CCA at chance 100, so every
            // forest pixel gets one. The comment and blank lines check that ReadTable skips them.
            File.WriteAllText("basescripts/terrain.txt",
                "# color height land statics chance\n\n0000FF -5 00A8 - 0\n00FF00 0 0003 - 0\n008000 3 00C4 0CCA 100\n");
        }

        private static string Run(params string[] args)
        {
            // Wyrm's messages go to the console, so Console.Out is swapped here and restored even
            // when Main throws.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Wyrm.Wyrm.Main(args);
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        private static byte[] Block(ushort id, sbyte z)
        {
            // One map block of 196 bytes: a zero 4-byte header and 64 cells of little-endian id
            // and z.
            return new byte[4].Concat(Enumerable.Repeat(new[] { (byte)id, (byte)(id >> 8), (byte)z }, 64).SelectMany(c => c)).ToArray();
        }

        private static int[] Index()
        {
            byte[] idx = File.ReadAllBytes("staidx0.mul");
            // Three ints per block: offset, length and zero.
            return Enumerable.Range(0, idx.Length / 4).Select(i => BitConverter.ToInt32(idx, i * 4)).ToArray();
        }

        [Fact]
        public void MapWritesBlocksColumnByColumnAlsoInStrips()
        {
            // Blocks in column order: grass (0,0), water (0,1), forest (1,0), forest (1,1). The
            // --split:2 run must give the same bytes.
            byte[] expected = Block(0x0003, 0).Concat(Block(0x00A8, -5)).Concat(Block(0x00C4, 3)).Concat(Block(0x00C4, 3)).ToArray();
            Assert.Contains("map0.mul: 4 blocks written", Run("map", "t.bmp"));
            Assert.Equal(expected, File.ReadAllBytes("map0.mul"));
            Run("map", "--split:2", "t.bmp");
            Assert.Equal(expected, File.ReadAllBytes("map0.mul"));
        }

        [Fact]
        public void StaticsAreAddedToTheOnesThere()
        {
            Run("statics", "--new", "t.bmp");
            // Only the two forest blocks hold statics, 64 each at 7 bytes, which is 448 bytes.
            // Block 2 starts at offset 0 and block 3 at 448.
            Assert.Equal(new[] { -1, 0, 0, -1, 0, 0, 0, 448, 0, 448, 448, 0 }, Index());
            byte[] first = File.ReadAllBytes("statics0.mul");
            // Id 0x0CCA little-endian, x 0, y 0, z 3, hue 0, then the same static at y 1, since
            // pixels are scanned down each column first.
            Assert.Equal(new byte[] { 0xCA, 0x0C, 0, 0, 3, 0, 0, 0xCA, 0x0C, 0, 1, 3, 0, 0 }, first.Take(14));

            Assert.Contains("128 statics added, 256 in all", Run("statics", "t.bmp"));
            // Block 2 now holds its 64 old statics followed by 64 new ones, so block 3 moves to
            // 896.
            Assert.Equal(new[] { -1, 0, 0, -1, 0, 0, 0, 896, 0, 896, 896, 0 }, Index());
            byte[] second = File.ReadAllBytes("statics0.mul");
            Assert.Equal(first.Take(448), second.Take(448));
            // Block 3's old statics keep their place at the head of its data.
            Assert.Equal(first.Skip(448), second.Skip(896).Take(448));
        }

        [Fact]
        public void SpawnWritesAGroupForEachBlockOfARegionColour()
        {
            File.WriteAllText("spawn.txt", "old\n");
            // Water has no region line, so block (0,8) gets no group. New lines follow column
            // order after the kept old line, and each carries its block's top-left pixel.
            File.WriteAllText("regions.txt", "00FF00 1 0\n008000 2 33\n");
            Run("spawn", "--region:regions.txt", "t.bmp");
            Assert.Equal(new[] { "old", "1 :: 0 :: 0 :: 0 :: 0", "2 :: 3 :: 33 :: 8 :: 0", "2 :: 3 :: 33 :: 8 :: 8" }, File.ReadAllLines("spawn.txt"));
            // --new replaces the file, and the shipped default region file is expected to match
            // only the grass block.
            Run("spawn", "--new", "t.bmp");
            Assert.Equal(new[] { "1 :: 0 :: 0 :: 0 :: 0" }, File.ReadAllLines("spawn.txt"));
        }

        [Fact]
        public void RadarColHoldsLandAndStaticColours()
        {
            Run("radarcol");
            byte[] radar = File.ReadAllBytes("radarcol.mul");
            // 0x8000 entries of two bytes each.
            Assert.Equal(0x10000, radar.Length);
            // 008000 keeps green's top bits, 0x80 >> 3 = 16, both at the land id and at 0x4000
            // plus the static id.
            Assert.Equal(16 << 5, BitConverter.ToUInt16(radar, 0x00C4 * 2));
            Assert.Equal(16 << 5, BitConverter.ToUInt16(radar, (0x4000 + 0x0CCA) * 2));
            Assert.Equal(31, BitConverter.ToUInt16(radar, 0x00A8 * 2));
            // An id that no group lists stays 0.
            Assert.Equal(0, BitConverter.ToUInt16(radar, 0x00C5 * 2));
        }

        [Fact]
        public void NoCommandWordRunsAllFour()
        {
            Run("--new", "t.bmp");
            foreach (string file in new[] { "map0.mul", "staidx0.mul", "statics0.mul", "spawn.txt", "radarcol.mul" })
                Assert.True(File.Exists(file), file);
        }

        [Fact]
        public void DebugLogKeepsShortMarksOnTheConsole()
        {
            string console = Run("map", "--split:2", "t.bmp", "--debug", "--log");
            // The per-strip marks "1:" and "2:" stay on the console while tile details go to
            // errorlog.txt. Tile ids there are decimal, so 196 is 0xC4.
            Assert.StartsWith("1:2:map0.mul", console);
            string log = File.ReadAllText("errorlog.txt");
            Assert.Contains(" -------------------- ", log);
            Assert.Contains(" group: 1  ID: 3  height: 0\n", log);
            Assert.Contains(" group: 2  ID: 196  height: 3\n", log);
        }

        [Fact]
        public void ErrorsAreReportedAndNothingIsWritten()
        {
            // odd.bmp is 12x12, and red.bmp has a red last pixel at 15,15.
            Draw("odd.bmp", 12, Forest);
            Draw("red.bmp", 16, Color.Red);
            File.WriteAllText("bad.bmp", "no bitmap");
            Assert.Contains("No bitmap-file given", Run("map"));
            Assert.Contains("Can't read bitmap bad.bmp", Run("map", "bad.bmp"));
            Assert.Contains("Can't read bitmap none.bmp", Run("map", "none.bmp"));
            Assert.Contains("Bitmap size 12x12 is not a multiple of 8", Run("map", "odd.bmp"));
            Assert.Contains("Split 3 does not divide the 2 block columns", Run("map", "--split:3", "t.bmp"));
            Assert.Contains("Color FF0000 at 15,15 is not in terrain.txt", Run("map", "red.bmp"));
            // None of the map errors creates map0.mul.
            Assert.False(File.Exists("map0.mul"));
            // Without --new and with no statics files in the folder, the statics command stops and
            // writes nothing.
            Assert.Contains("No statics in .", Run("statics", "t.bmp"));
            Assert.False(File.Exists("staidx0.mul"));
            Assert.Contains("Can't read regionfile none.txt", Run("spawn", "--region:none.txt", "t.bmp"));
            Assert.False(File.Exists("spawn.txt"));
        }
    }
}
