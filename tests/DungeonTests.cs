/*
 * Checks the Dungeon scene by running the host as a process, and checks DungeonGenerator directly.
 * Scene tests use Positions to turn dumped "Kind(Clone) pos=(x, y)" lines into coordinates. They
 * compare those coordinates across runs and walks to check which chunks exist around the player
 * and that regenerated chunks are unchanged. Generator tests call Generate with seed strings,
 * ConnectDungeons and ComputeTilesMask, and compare the returned tile, prop and monster grids.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DungeonProcGen.Generate;
using Xunit;

namespace Tests
{
    public class DungeonTests
    {
        readonly string playFabData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".json");

        /// <summary>
        /// The pattern is not anchored, so clones nested deeper in the dump count too. Each match
        /// becomes one (x, y) pair.
        /// </summary>
        static IEnumerable<(float x, float y)> Positions(string output, string kind) =>
            Regex.Matches(output, kind + @"\(Clone\) pos=\(([-\d.]+), ([-\d.]+)\)").Select(m => (float.Parse(m.Groups[1].Value), float.Parse(m.Groups[2].Value)));

        [Fact]
        public void FirstChunkIsDrawnAroundThePlayerOnTheLadderWithItsNeighboursJoinedByDoors()
        {
            using var services = new StubServices(semanticDb: true);
            string output = HostRun.Process("frames 5\ndump\nquit\n", playFabData, "--scene", "Dungeon");

            // The player's position text is reused so that a ladder prop must sit exactly where
            // the player spawned.
            string player = Regex.Match(output, @"Player\(Clone\) (pos=\(.*?\))").Groups[1].Value;
            Assert.Contains("Prop(Clone) " + player + " sprite=ladder", output);
            // The 3×3 chunks of 40×40 cells, the first one's four sides with two-cell doors.
            int ground = int.Parse(Regex.Match(output, @"Ground pos=\(0, 0\) tiles=(\d+)").Groups[1].Value);
            int walls = int.Parse(Regex.Match(output, @"Walls pos=\(0, 0\) tiles=(\d+)").Groups[1].Value);
            // Three chunks of 40 cells give 120 cells per side, so 14400 = ground + walls, and
            // each cell is counted in exactly one of the two layers.
            Assert.Equal(120 * 120, ground + walls);
            // The Walls line must report two-cell doors on the east, north, south and west sides,
            // in that order.
            Assert.Matches(@"Walls .*eDoor 2, .*nDoor 2, .*sDoor 2, .*wDoor 2\b", output);
            // A prop west of the origin and a monster north of it show that the neighbour chunks
            // are populated.
            Assert.Contains(Positions(output, "Prop"), p => p.x < 0);
            Assert.Contains(Positions(output, "Monster"), p => p.y > 0);
            Assert.DoesNotContain("ERROR", output);
            // A second run must print exactly the same dump, so chunk generation does not vary
            // between runs.
            Assert.Equal(output, HostRun.Process("frames 5\ndump\nquit\n", playFabData, "--scene", "Dungeon"));
        }

        [Fact]
        public void WalkingEastMakesTheNeighbourCurrentAndRemovesFarChunks()
        {
            using var services = new StubServices(semanticDb: true);
            // Holds D and then A for 400 each, dumping after both. Splitting on the echoed "> hold
            // A" separates the east dump from the return dump.
            string[] output = HostRun.Process("hold D 400\ndump\nhold A 400\ndump\nquit\n", playFabData, "--scene", "Dungeon").Split("> hold A");

            // The player is four chunks (6.4 each) east: the ring around chunk 4 exists, chunks 5 away are gone.
            Assert.Matches(@"Player\(Clone\) pos=\(2[6-9]\.", output[0]);
            // Four chunks of 6.4 give about 25.6, the position the previous line expects. Props
            // beyond x = 32 (5 × 6.4) show the next chunk east exists.
            Assert.Contains(Positions(output[0], "Prop"), p => p.x > 32);
            // No prop and no monster may remain west of the origin once the player is this far
            // east.
            Assert.DoesNotContain(Positions(output[0], "Prop"), p => p.x < 0);
            Assert.DoesNotContain(Positions(output[0], "Monster"), p => p.x < 0);
            Assert.DoesNotContain("ERROR", output[1]);
            // Back at the start, the chunks west of it are generated again, with the same props and monsters.
            string start = HostRun.Process("frames 5\ndump\nquit\n", playFabData, "--scene", "Dungeon");
            // The tuples are sorted before comparing so that spawn order does not matter. Only
            // positions west of the origin are compared, the chunks that were removed and then
            // generated again.
            Assert.Equal(Positions(start, "Prop").Where(p => p.x < 0).OrderBy(p => p), Positions(output[1], "Prop").Where(p => p.x < 0).OrderBy(p => p));
            Assert.Equal(Positions(start, "Monster").Where(p => p.x < 0).OrderBy(p => p), Positions(output[1], "Monster").Where(p => p.x < 0).OrderBy(p => p));
        }

        [Fact]
        public async Task StoredDungeonTileSpriteReskinsTheGround()
        {
            using var services = new StubServices(semanticDb: true);
            // Stores a 32×32 sprite named "tile" with isProp "2" in the stub sprite store before
            // the scene starts.
            var form = new Dictionary<string, string>
            {
                ["mapId"] = "1234", ["data"] = PlaceholderPng.DataUrl(32, 32, "mossy stone"), ["isInCollection"] = "1",
                ["width"] = "32", ["height"] = "32", ["name"] = "tile", ["isProp"] = "2"
            };
            (await new HttpClient().PostAsync(services.Url + "/spritesheet-database.game-services.example/sprite", new FormUrlEncodedContent(form))).EnsureSuccessStatusCode();

            // wait 3000 gives the scene time to fetch the stored sprite before Ground is dumped.
            string output = HostRun.Process("wait 3000\ndump Ground\nquit\n", playFabData, "--scene", "Dungeon");

            // The Ground summary must list tiles under "unnamed 32x32", so the stored sprite
            // reskinned part of the ground. The exact counts pin the layout of the first chunks.
            Assert.Matches(@"Ground pos=\(0, 0\) tiles=10685 \(all 3508, unnamed 32x32 7177\)", output);
        }

        [Fact]
        public void PaintingATileInTheDungeonUsesTheDungeonTile()
        {
            using var services = new StubServices(semanticDb: true);
            // A drag that starts and ends at the same screen point paints a single cell.
            string output = HostRun.Process("click EditMode\nclick SelectTool\nclick selectButton\ndrag 960 540 960 540\ndump Ground\nquit\n", playFabData, "--scene", "Dungeon");

            // The painted cell must show up in the Ground summary as one tile named "hole".
            Assert.Matches(@"Ground pos=\(0, 0\) tiles=\d+ \(.*hole 1\)", output);
            Assert.DoesNotContain("ERROR", output);
        }

        [Fact]
        public void GeneratorIsDeterministicForASeed()
        {
            var generator = new DungeonGenerator();
            // a and b share a seed and c uses another. Seeds follow the "s-x-y" form the chunk
            // tests rely on.
            Dungeon a = generator.Generate(new DungeonArgs { seed = "s-0-0" }), b = generator.Generate(new DungeonArgs { seed = "s-0-0" });
            Dungeon c = generator.Generate(new DungeonArgs { seed = "s-40-0" });

            // Assert.Equal compares the two-dimensional arrays element by element.
            Assert.Equal(a.layers.tiles, b.layers.tiles);
            Assert.Equal(a.layers.props, b.layers.props);
            Assert.Equal(a.layers.monsters, b.layers.monsters);
            Assert.NotEqual(a.layers.tiles, c.layers.tiles);
            // Exactly one prop cell in the generated dungeon may hold id 21.
            Assert.Single(a.layers.props.Cast<int>(), id => id == 21);
        }

        [Theory]
        [InlineData(2, -5)]
        [InlineData(8, -11)]
        [InlineData(16, -19)]
        [InlineData(64, -67)]
        public void ConnectingCarvesADoorAcrossTheSharedEdgeAndSetsBothFlags(int dir, int code)
        {
            var generator = new DungeonGenerator();
            // b is generated from its own seed so that its tiles differ from a's before the
            // connection is made.
            Dungeon a = generator.Generate(new DungeonArgs { seed = "s-0-0" }), b = generator.Generate(new DungeonArgs { seed = "s-1" });

            generator.ConnectDungeons(a, b, dir);

            // Collects a's cells holding the door code. Each InlineData pair has code = -(dir +
            // 3): 2 gives -5 and 64 gives -67.
            var door = Enumerable.Range(0, a.height * a.width).Select(i => (r: i / a.width, c: i % a.width)).Where(p => a.layers.tiles[p.r, p.c] == code).ToList();
            // The door must be exactly corridorWidth cells wide.
            Assert.Equal(a.corridorWidth, door.Count);
            bool vertical = dir == 2 || dir == 64;
            // For each door cell, the mirrored cell in b must be 0. Row r maps to height-1-r
            // across a north or south edge, and column c maps to width-1-c across an east or west
            // edge.
            Assert.All(door, p => Assert.Equal(0, vertical ? b.layers.tiles[a.height - 1 - p.r, p.c] : b.layers.tiles[p.r, a.width - 1 - p.c]));
            // Maps 2, 8, 16 and 64 to 0–3 in the order north, west, east, south used by Flags. 3 -
            // side gives the opposite edge: 0↔3 and 1↔2.
            int side = System.Array.IndexOf(new[] { 2, 8, 16, 64 }, dir);
            bool[] Flags(Dungeon d) => new[] { d.isNorthConnected, d.isWestConnected, d.isEastConnected, d.isSouthConnected };
            // Only a's flag for the connected side may be set, and only b's flag for the opposite
            // side.
            Assert.Equal(Enumerable.Range(0, 4).Select(i => i == side), Flags(a));
            Assert.Equal(Enumerable.Range(0, 4).Select(i => i == 3 - side), Flags(b));
        }

        [Fact]
        public void MaskTurnsWallsIntoAutotileIdsAndKeepsTheRest()
        {
            var generator = new DungeonGenerator();

            // A single wall surrounded by floor becomes 47, while 0 and the negative -2 pass
            // through unchanged.
            Assert.Equal(new[,] { { 0, 0, 0 }, { 0, 47, 0 }, { 0, 0, -2 } }, generator.ComputeTilesMask(new[,] { { 0, 0, 0 }, { 0, 1, 0 }, { 0, 0, -2 } }));
            // A block made only of walls maps every cell to 46.
            Assert.Equal(new[,] { { 46, 46 }, { 46, 46 } }, generator.ComputeTilesMask(new[,] { { 1, 1 }, { 1, 1 } }));
            int[,] tiles = generator.Generate(new DungeonArgs { seed = "s-0-0" }).layers.tiles;
            int[,] mask = generator.ComputeTilesMask(tiles);
            // On a full generated dungeon, every positive cell must map into 1–47 and every other
            // cell must stay as it was.
            for (int r = 0; r < tiles.GetLength(0); r++)
                for (int c = 0; c < tiles.GetLength(1); c++)
                    if (tiles[r, c] > 0) Assert.InRange(mask[r, c], 1, 47);
                    else Assert.Equal(tiles[r, c], mask[r, c]);
        }
    }
}
