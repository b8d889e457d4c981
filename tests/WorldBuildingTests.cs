/*
 * Edits the EmptyWorld scene through scripted host commands and checks the grid and panel dumps:
 * generation with and without props, road and lake tiling rules, the select, box-select, rotate,
 * scale, eraser, hand and zoom tools, placement, mass replace, uploads, saving and loading, and
 * AI-made tiles. Each Run starts a separate host process with a new PlayFab data file. After
 * splits the output at the "\n> " prompt so one command's dumps can be compared, and Cells strips
 * the hover tint. At and Place turn world points into the screen taps that the commands use.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class WorldBuildingTests
    {
        /// <summary>
        /// A 40 by 40 grid is the 1600 tile cells the tests count. With props on, the dump lists
        /// more than 1600 cells, because prop cells come after the tiles.
        /// </summary>
        const string Grid = "dump WorldGridView [40x40]";
        /// <summary>
        /// Turns props off and regenerates, so the tests that start with it begin from exactly 1600
        /// tile cells.
        /// </summary>
        const string PropsOff = "toggle PlacePropsToggle\nclick GenerateWorldButton\n";

        // Each run in a process of its own, as the editor's tables keep what a run inserts.
        static string Run(string commands) =>
            HostRun.Process(commands + "quit\n", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".json"), "--scene", "EmptyWorld");

        // What each run of the command printed.
        static string[] After(string output, string command) =>
            output.Replace("\r", "").Split("\n> ").Where(s => s.StartsWith(command + "\n")).Select(s => s[(command.Length + 1)..]).ToArray();

        // The cells of a grid dump, without the hover tint that follows the cursor.
        static string[] Cells(string dump) =>
            dump.Split('\n').Select(l => Regex.Replace(l.Trim(), @" color=RGBA\([^)]*\)", "")).Where(l => l.StartsWith("WorldCellView(Clone)")).ToArray();

        /// <summary>
        /// The pattern is a regular expression, so callers escape the parentheses of object names.
        /// </summary>
        static int Count(string text, string pattern) => Regex.Matches(text, pattern).Count;

        // The screen point over world point (x, y): camera at the origin, orthographic size 10, 1080 pixels high.
        static string At(float x, float y) => $"{960 + x * 54} {540 + y * 54}";

        // Puts the palette's item of the category (1 tiles, 2 lakes, 4 bottom props) at the world points.
        static string Place(int category, string item, params (float x, float y)[] points) =>
            $"toggle ObjectsCollectionToolToggle\ntoggle PaletteCategory(Clone)#{category}\nclick {item}\n" + string.Concat(points.Select(p => $"tap {At(p.x, p.y)}\n"));

        [Fact]
        public void GeneratesTheWorldAgainAndWithoutProps()
        {
            // Gives three grid dumps: the first world, a regenerated one, and one regenerated
            // without props.
            string output = Run($"{Grid}\nclick GenerateWorldButton\n{Grid}\n{PropsOff}{Grid}\n");
            string[] dumps = After(output, Grid);

            Assert.All(dumps, d => Assert.True(d.Contains("sprite=road_top") && d.Contains("sprite=lake")));
            Assert.All(dumps.Take(2), d => Assert.True(Cells(d).Length > 1600));
            // Regenerating must change the layout; equal cell lists would mean the same world was
            // rebuilt.
            Assert.NotEqual(Cells(dumps[0]), Cells(dumps[1]));
            Assert.Equal(1600, Cells(dumps[2]).Length);
            // Without props, only the lake's tiles block the player; the earlier lakes' tiles no longer do.
            Assert.Equal(Count(dumps[2], "sprite=lake"), Count(dumps[2], @"PlayerCollider pos=\S+ \S+ collider=4 points"));
            Assert.DoesNotContain("ERROR", output);
        }

        [Fact]
        public void RoadAndLakeTilesFollowTheirRuleSets()
        {
            // Keeps only the first 1600 cells, the tile layer, and maps each (x, y) to its sprite
            // name; prop cells after them are dropped.
            var tiles = Cells(After(Run(Grid + "\n"), Grid)[0]).Take(1600).Select(l => Regex.Match(l, @"pos=\((-?\d+), (-?\d+)\) sprite=(\w+)"))
                .ToDictionary(m => (int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value)), m => m.Groups[3].Value);
            var sides = new Dictionary<string, (int x, int y)> { ["top"] = (0, 1), ["bottom"] = (0, -1), ["left"] = (-1, 0), ["right"] = (1, 0) };
            // Yields the part of the sprite name before the first underscore, or null for a point
            // outside the grid.
            string Kind(int x, int y) => tiles.TryGetValue((x, y), out string sprite) ? sprite.Split('_')[0] : null;

            Assert.Contains("road", tiles.Values);
            // A two-part sprite such as road_left at (3, 4) requires that (2, 4) is not a road.
            // Any other road or lake sprite needs all four neighbours to be lake or its own
            // sprite. A missing neighbour gives null, which that check rejects, so such tiles
            // cannot sit on the edge.
            foreach (var ((x, y), sprite) in tiles.Where(t => t.Value.StartsWith("road") || t.Value.StartsWith("lake")))
            {
                string[] rule = sprite.Split('_');
                if (rule.Length == 2)
                    Assert.NotEqual(rule[0], Kind(x + sides[rule[1]].x, y + sides[rule[1]].y));
                else
                    Assert.All(sides.Values, d => Assert.Contains(Kind(x + d.x, y + d.y), new[] { "lake", sprite }));
            }
        }

        [Fact]
        public void ToolsMoveSelectEraseTurnScaleFlipPanAndZoom()
        {
            // At maps world points to pixels at 54 per unit, for example (3.2, 2.2) to "1132.8
            // 658.8". The script places lake tiles at (5, 5) and (6, 5) and a rock at (-5, 5). It
            // moves the origin cell, clears (5, 5), flips a 3 by 2 box, rotates and scales two
            // cells, erases the rock and (6, 5), zooms, and pans by 100 pixels.
            string output = Run(PropsOff + Place(2, "lake", (5, 5), (6, 5)) + Place(4, "rock", (-5, 5)) +
                $"toggle SelectToolToggle\ndrag {At(0, 0)} {At(3.2f, 2.2f)}\ntap {At(5, 5)}\ntoggle PlayerColliderToggle\nclick ClearTileButton\n" +
                $"toggle BoxSelectToolToggle\ndrag {At(1, 0)} {At(3, 1)}\ndump Cells\nclick FlipHorizontallyButton\nclick FlipVerticallyButton\n" +
                $"toggle RotateToolToggle\ndrag {At(-3, -3)} {At(-2.25f, -3)}\ntoggle ScaleToolToggle\ndrag {At(-4, -6)} {At(-2, -6)}\n" +
                $"toggle EraserToolToggle\ntap {At(-5, 5)}\ntap {At(6, 5)}\nclick ZoomInButton\ndump Main Camera\nclick ZoomOutButton\nclick ZoomOutButton\n" +
                $"dump Main Camera\n{Grid}\ntoggle HandToolToggle\ndrag 960 540 1060 540\n{Grid}\n");
            string[] grids = After(output, Grid);

            // The moved cell snaps to (3, 2), joining the tile already there, and nothing is left
            // at the origin.
            Assert.Equal(2, Count(grids[0], @"WorldCellView\(Clone\) pos=\(3, 2\)"));
            Assert.Equal(0, Count(grids[0], @"WorldCellView\(Clone\) pos=\(0, 0\)"));
            // The box from (1, 0) to (3, 1) covers 3 columns by 2 rows, so six cell descriptions
            // and six double-flipped sprites are expected.
            Assert.Equal(6, Count(After(output, "dump Cells")[0], @"CellDescription\(Clone\) pos=\(0, 0\) image=\w+ text=""Position: \([1-3];[01]\)"""));
            Assert.Equal(6, Count(grids[0], @"pos=\([1-3], [01]\) sprite=\w+ flipX flipY"));
            Assert.Matches(@"pos=\(-3, -3\) rot=90 sprite", grids[0]);
            Assert.Matches(@"pos=\(-4, -6\) scale=2 sprite", grids[0]);
            Assert.DoesNotContain("sprite=rock", grids[0]);
            // The cleared and the erased lake tiles: no sprite and no wall for the player.
            Assert.Contains("WorldCellView(Clone) pos=(5, 5) collider=off\n    PlayerCollider pos=(5, 5) collider=off", grids[0]);
            Assert.Contains("WorldCellView(Clone) pos=(6, 5) collider=off\n    PlayerCollider pos=(6, 5) collider=off", grids[0]);
            // Zooming in from size 10 gives 9, and two zoom-outs give 11, so each click changes
            // the size by 1.
            Assert.Equal(new[] { "Main Camera pos=(0, 0) size=9", "Main Camera pos=(0, 0) size=11" }, After(output, "dump Main Camera"));
            // After the hand-tool pan, the column at x = -20 is gone and a full 40-cell column
            // shows at x = 20, so the grid has moved at least one column.
            Assert.Equal(0, Count(grids[1], @"WorldCellView\(Clone\) pos=\(-20, "));
            Assert.Equal(40, Count(grids[1], @"WorldCellView\(Clone\) pos=\(20, "));
            Assert.DoesNotContain("ERROR", output);
        }

        [Fact]
        public void ToolsAndThePhantomLetGoOfWhatTheyLeave()
        {
            // Ten zoom-outs from size 10 give 20, or 27 pixels per unit. A drag starting at 1635
            // pixels is 675 pixels, or 25 units, right of centre, past the grid's last column. So
            // these last rotate and scale drags must leave the earlier rot=90 and scale=2
            // untouched.
            string output = Run(PropsOff + $"toggle ObjectsCollectionToolToggle\nclick dirt\nclick grass\nmouse {At(2, 2)}\ntoggle SelectToolToggle\nmouse {At(5, 5)}\n" +
                $"dump PhantomCursorFollower\ntap {At(1, 1)}\ntap {At(2, 2)}\ntoggle RotateToolToggle\nclick SaveWorldButton\ndrag {At(-3, -3)} {At(-2.25f, -3)}\n" +
                $"toggle ScaleToolToggle\ndrag {At(-4, -6)} {At(-2, -6)}\n" + string.Concat(Enumerable.Repeat("click ZoomOutButton\n", 10)) +
                $"toggle RotateToolToggle\ndrag 1635 540 1675 540\ntoggle ScaleToolToggle\ndrag 1635 540 1743 540\n{Grid}\n");

            // The phantom stays where the placement tool left it at (2, 2), even though the mouse
            // moved to (5, 5) under the select tool.
            Assert.Contains("PhantomCursorFollower pos=(2, 2)", output);
            Assert.DoesNotContain("\"SO\":1", output);
            Assert.Matches(@"pos=\(-3, -3\) rot=90 sprite", output);
            Assert.Matches(@"pos=\(-4, -6\) scale=2 sprite", output);
        }

        [Fact]
        public void PlacesTilesOnTheGridAndPropsFreelyMassReplacesAndUploads()
        {
            // Dirt is a grid tile, so a tap at (2.2, 1.1) snaps to (2, 1). The rock is a bottom
            // prop and keeps (2.5, 3.5). Mass replace then turns every tile into grass.
            string output = Run(PropsOff + $"toggle ObjectsCollectionToolToggle\nclick dirt\nmouse {At(2.2f, 1.1f)}\ndump PhantomCursorFollower\ntap {At(2.2f, 1.1f)}\n" +
                $"{Grid}\ntoggle PaletteCategory(Clone)#4\nclick rock\nmouse {At(2.5f, 3.5f)}\ndump PhantomCursorFollower\ntap {At(2.5f, 3.5f)}\n" +
                "toggle PaletteCategory(Clone)#1\nclick grass\nclick MassReplaceButton\nclick UploadAssetButton\nclick UploadButton\ndump Items\n" +
                $"{Grid}\ntoggle SelectToolToggle\ndump PhantomCursorFollower\ndump ObjectsCollectionPanel\n");
            string[] grids = After(output, Grid), phantoms = After(output, "dump PhantomCursorFollower");

            Assert.Contains("PhantomBody pos=(2, 1) sprite=dirt", phantoms[0]);
            Assert.Contains("WorldCellView(Clone) pos=(2, 1) sprite=dirt", grids[0]);
            Assert.Equal(1600, Cells(grids[0]).Length);
            Assert.Contains("PhantomBody pos=(2.5, 3.5) sprite=rock", phantoms[1]);
            Assert.Contains("WorldCellView(Clone) pos=(2.5, 3.5) sprite=rock", grids[1]);
            // All 1600 tiles are now grass that blocks with a four-point collider, while each
            // player collider is off.
            Assert.Equal(1600, Count(grids[1], @"WorldCellView\(Clone\) pos=\(-?\d+, -?\d+\) sprite=grass collider=4 points\n    PlayerCollider \S+ \S+ collider=off"));
            // The uploaded asset becomes the first entry under Items.
            Assert.Matches(@"^Items pos=\(0, 0\)\n  TestFileTestMime\w+ pos", After(output, "dump Items")[0]);
            // Switching to the select tool hides the phantom and the objects collection panel.
            Assert.Contains("PhantomBody [inactive]", phantoms[2]);
            Assert.Contains("ObjectsCollection [inactive]", output);
            Assert.DoesNotContain("ERROR", output);
        }

        [Fact]
        public void SavedWorldLoadsBackAndForestMapsAreNotListed()
        {
            // Both processes share this data file, so what the World scene stored under M is in
            // the data that the load list reads later. The list still shows only the one map saved
            // in the second process.
            string playFabData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".json");
            HostRun.Process("frames 5\nkey M\nframes 5\nquit\n", playFabData, "--scene", "World", "--mapPrompt", "pine");

            // Saves, then regenerates to change the grid, then loads the saved map back. The last
            // grid must match the first cell for cell.
            string output = HostRun.Process($"{Grid}\nclick SaveWorldButton\nframes 2\nclick GenerateWorldButton\nclick LoadWorldButton\nframes 2\n" +
                $"dump Worlds\ntoggle WorldLoadItem(Clone)\nclick ConfirmLoadButton\n{Grid}\nquit\n", playFabData, "--scene", "EmptyWorld");
            string[] grids = After(output, Grid);

            Assert.Matches("Map saved as MapId_", output);
            Assert.Equal(1, Count(After(output, "dump Worlds")[0], "WorldLoadItem"));
            Assert.Equal(Cells(grids[0]), Cells(grids[1]));
            Assert.DoesNotContain("ERROR", output);
        }

        [Fact]
        public void AiTileGoesToThePaletteAndTheSpriteStore()
        {
            // using disposes the services at the end of the method, after the stored sprite has
            // been read from them.
            using var services = new StubServices();
            string output = HostRun.Process("click AiGenerationButton\ntype PromptInput mossy stone\ntype WidthInput 3a2\ntype HeightInput 16\ntoggle AIPropToggle\n" +
                "dump WidthInput\nclick AIGenerateButton\nwait 1500\ntoggle ObjectsCollectionToolToggle\ntoggle PaletteCategory(Clone)#4\ndump Items\nquit\n",
                Path.GetTempFileName(), "--scene", "EmptyWorld");
            string stored = new HttpClient().GetStringAsync(services.Url + "/spritesheet-database.game-services.example/sprite?id=1").Result;

            // The width typed as "3a2" is shown as "32", so the non-digit is dropped.
            Assert.Contains("WidthInput pos=(0, 0) input=\"32\"", output);
            Assert.Matches(@"^Items pos=\(0, 0\)\n  sprite_idimage/png\w+ pos", After(output, "dump Items")[0]);
            // The stub keeps the sprite record with the cleaned width and the height, and it
            // records the prop toggle as the string "1".
            Assert.Matches(@"""width"":32,""height"":16,""name"":""Custom"",""isProp"":""1""", stored);
        }

        [Fact]
        public void HarmlessMistakesChangeNothing()
        {
            // Confirming a load with nothing chosen, generating with no prompt, and tapping at
            // 1900 pixels after ten zoom-outs must all leave the grid as it was. That tap is 940
            // pixels, about 35 units at 27 pixels per unit, right of centre, outside the grid.
            string output = Run($"{Grid}\nclick LoadWorldButton\nframes 2\nclick ConfirmLoadButton\nclick AiGenerationButton\ntype WidthInput 8\n" +
                "type HeightInput 8\nclick AIGenerateButton\nframes 5\n" + string.Concat(Enumerable.Repeat("click ZoomOutButton\n", 10)) +
                $"tap 1900 540\n{Grid}\ndump GeneratedImage\n");
            string[] grids = After(output, Grid);

            Assert.Contains("ConfirmLoadButton is not interactable", output);
            Assert.Equal(Cells(grids[0]), Cells(grids[1]));
            // The generated image is dumped with nothing after its position, so no image was made
            // from the empty prompt.
            Assert.Contains("GeneratedImage pos=(0, 0)\n", output);
            Assert.DoesNotContain("ERROR", output);
        }

        [Fact]
        public void ViewsShowOnlyTheirLatestData()
        {
            // Lake tiles start with a player collider. The toggle after the second tap acts on (6,
            // 5) alone, so (5, 5) keeps its four points.
            string output = Run(PropsOff + Place(2, "lake", (5, 5), (6, 5)) + $"toggle SelectToolToggle\ntap {At(5, 5)}\ntap {At(6, 5)}\n" +
                $"toggle PlayerColliderToggle\ntoggle BoxSelectToolToggle\ndrag {At(1, 0)} {At(3, 1)}\ndrag {At(1, 0)} {At(2, 0)}\ndump Cells\n{Grid}\n");

            Assert.Contains("PlayerCollider pos=(5, 5) collider=4 points", output);
            Assert.Contains("PlayerCollider pos=(6, 5) collider=off", output);
            // The second box, (1, 0) to (2, 0), selects two cells. Four of the six description
            // rows from the first box remain but are inactive.
            string rows = After(output, "dump Cells")[0];
            Assert.Equal(2, Count(rows, @"CellDescription\(Clone\) pos"));
            Assert.Equal(4, Count(rows, @"CellDescription\(Clone\) \[inactive\]"));
        }
    }
}
