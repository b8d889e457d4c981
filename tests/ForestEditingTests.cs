/*
 * Checks World-scene editing by running the host as a process, mostly on the empty all-grass map
 * through Edit, which clicks EditModeButton first. Tests paint, erase and mass-place tiles and
 * props, save with M and reload by map id, then compare the dumped "Layer 0" summary and prop
 * lines. Lines strips collider boxes so the comparisons depend only on names, positions, sprites
 * and colours.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class ForestEditingTests
    {
        readonly string playFabData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".json");

        // Runs the World scene on an empty (all grass) map in edit mode with the given commands.
        string Edit(string commands, params string[] args) =>
            HostRun.Process("frames 5\nclick EditModeButton\n" + commands + "quit\n", playFabData,
                new[] { "--scene", "World" }.Concat(args.Length > 0 ? args : new[] { "--empty", "true" }).ToArray());

        /// <summary>
        /// Each line is trimmed and loses its " box=(…)" part before the prefix test. The
        /// non-greedy pattern stops at the first closing parenthesis.
        /// </summary>
        static string[] Lines(string output, string start) => output.Split('\n').Select(l => Regex.Replace(l.Trim(), @" box=\(.*?\)", "")).Where(l => l.StartsWith(start)).ToArray();

        [Fact]
        public void EditModeStopsAndGreysThePlayerUntilPlayMode()
        {
            // D is held while in edit mode, and again after switching to the play tab.
            string output = Edit("dump Player(Clone)\nhold D 20\ndump Player(Clone)\nclick playTab\nhold D 20\ndump Player(Clone)\n");

            string[] player = Lines(output, "Player(Clone)");
            // In edit mode the player is tinted grey.
            Assert.EndsWith("sprite=player color=RGBA(0.400, 0.400, 0.400, 1.000)", player[0]);
            // Holding D in edit mode must not move or change the player.
            Assert.Equal(player[0], player[1]);
            Assert.EndsWith("sprite=player", player[2]);
            // After the play tab, the text before " sprite" (the position) must differ, so the
            // player moved.
            Assert.NotEqual(player[0].Split(" sprite")[0], player[2].Split(" sprite")[0]);
        }

        [Fact]
        public void PaintedAndErasedTilesAndPropsAreSavedAndLoadedBack()
        {
            string saved = Edit("click selectToolButton\ntype searchInput water\nclick selectButton\nclick 0.08 0.08\n" +
                "toggle addColliderToggle\nclick 0.24 0.08\nclick eraserToolButton\nclick 0.4 0.08\n" +
                "click tree\nclick selectButton\nclick selectToolButton\nclick 1 1\ntoggle addColliderToggle\nclick 2 2\n" +
                "dump\nclick eraserToolButton\nclick 2 2\nkey M\nframes 5\n");
            string mapId = Regex.Match(saved, @"Map saved as (MapId_\w+)").Groups[1].Value;
            Assert.Contains("Tree(Clone) pos=(2, 2)", saved);

            string loaded = HostRun.Process("frames 5\ndump\nquit\n", playFabData, "--scene", "World", "--mapId", mapId);

            // One of the 2500 cells was erased, leaving 2499. The painted water cell and the one
            // placed with the collider toggle on count separately as water and water_collider.
            Assert.Contains("Layer 0 pos=(0, 0) tiles=2499 (grass 2497, water 1, water_collider 1)", loaded);
            // The tree at (2, 2) was erased after the dump, so only the one at (1, 1) survives the
            // reload.
            Assert.Equal(new[] { "Tree(Clone) pos=(1, 1) sprite=Tree" }, Lines(loaded, "Tree(Clone) pos"));
        }

        [Fact]
        public void MassPlacingPutsThePropOnFreeCellsOnlyAndTheTileEverywhere()
        {
            string output = Edit("click selectToolButton\nclick tree\nclick selectButton\nclick 1.01 1.01\nclick massPlaceButton\n" +
                "click Tile\ntype searchInput dirt\nclick selectButton\nclick massPlaceButton\ndump\n");

            // One tree was placed by hand before mass placing. Mass placing must fill the
            // remaining cells without doubling that one, giving exactly 2500 trees, while the tile
            // covers every cell.
            Assert.Contains("Layer 0 pos=(0, 0) tiles=2500 (dirt 2500)", output);
            Assert.Equal(2500, Lines(output, "Tree(Clone) pos").Length);
        }

        [Fact]
        public void ItemListFollowsLayerSearchAndCategoryAndPlacesStoredCustomSprites()
        {
            using var services = new StubServices();
            using var http = new HttpClient();
            // Stores a 32×32 prop sprite named "stump" before the host starts, so the custom list
            // has one entry to show.
            http.PostAsync(services.Url + "/spritesheet-database.game-services.example/sprite", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["data"] = PlaceholderPng.DataUrl(32, 32, "stump"), ["mapId"] = "m", ["isInCollection"] = "1", ["width"] = "32", ["height"] = "32", ["name"] = "stump", ["isProp"] = "true",
            })).Result.EnsureSuccessStatusCode();

            // The hand tool click at (2, 2) must place nothing. The select tool click at (3, 3)
            // places the custom prop.
            string output = Edit("wait\nchoose dropdown 1\ntype searchInput rock\ndump editItemLocationProps\nclick custom\ndump editItemLocationProps\n" +
                "click handToolButton\nclick selectButton\nclick 2 2\nclick selectToolButton\nclick 3 3\nwait\ndump\n");

            // Splitting on the echoed "> " prefix and keeping the parts that start with the list
            // dump gives the search-filtered list first and the custom list second.
            string[] lists = output.Split("> ").Where(part => part.StartsWith("dump editItemLocationProps")).ToArray();
            // The "rock" search must list exactly these four active items, in this order.
            Assert.Equal(new[] { "Rock", "BigRock", "GrassRock", "DirtRock" }, ActiveItems(lists[0]));
            Assert.Matches("^png", Assert.Single(ActiveItems(lists[1])));
            Assert.Empty(Lines(output, "Custom(Clone) pos=(2, 2)"));
            Assert.Matches(@"^Custom\(Clone\) pos=\(3, 3\) sprite=png", Assert.Single(Lines(output, "Custom(Clone) pos=(3, 3)")));
        }

        [Fact]
        public void PanelsButtonsAndForestSettingsDoTheirPart()
        {
            string output = Edit("click undoButton\nclick redoButton\nclick zoomInButton\ndump Main Camera\nclick zoomOutButton\nclick zoomOutButton\ndump Main Camera\n" +
                "key G\ndump lakesProbabilitySlider\nslide lakesProbabilitySlider 0.7\ndump lakesProbabilityText\nkey M\nframes 5\nkey G\n" +
                "click createTab\ntoggle propToggle\ndump ObjectCreateDialog\nclick selectButton\nclick generatorTab\ndump WorldEditTabs\n" +
                "click playTab\nclick increaseButton\ndump MiniMapCamera(Clone)\nclick decreaseButton\nclick decreaseButton\ndump MiniMapCamera(Clone)\ndump ProcgenEditor\n");

            // The camera size is 4 after zooming in and 6 after zooming out twice, so each step
            // changes it by one.
            Assert.Equal(new[] { "size=4", "size=6" }, Lines(output, "Main Camera").Select(l => l.Split(' ').Last()));
            Assert.Contains("lakesProbabilitySlider pos=(0, 0) value=0.25", output);
            Assert.Contains("lakesProbabilityText pos=(0, 0) text=\"0.7\"", output);
            // The save-data file holds the settings as JSON inside a JSON string, so the key's
            // closing quote appears escaped twice.
            Assert.Contains("lakesProbability\\\\\\\":0.7", File.ReadAllText(playFabData));
            Assert.Contains("ForestSettings [inactive]", output);
            Assert.Contains("propToggle pos=(0, 0) on=True", output);
            // The panels' dump order and active states are checked after the tab clicks. "." does
            // not match a newline, so each \n in the pattern steps over exactly one line.
            Assert.Matches(@"worldSettingPanel \[inactive\].*\n.*\n.*objectCollectionPanel \[inactive\].*\n.*\n.*createCloseButton.*\n.*generatorPanel pos.*\n.*\n.*ObjectCreateDialog \[inactive\]", output.Replace("\r", ""));
            // After one increase and two decreases, the minimap size goes from 6 to 4.
            Assert.Equal(new[] { "size=6", "size=4" }, Lines(output, "MiniMapCamera(Clone)").Select(l => l.Split(' ').Last()));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void HarmlessMistakesChangeNothing()
        {
            // Mass place with nothing selected, clicks at coordinates such as 20 20 and -1 3, a
            // second erase of the same cell, and a tree click with no select tool active.
            string output = Edit("click massPlaceButton\nclick selectToolButton\ntype searchInput water\nclick selectButton\nclick 20 20\nclick -1 3\nclick 8.01 1\n" +
                "click eraserToolButton\nclick 1 1\nclick 1 1\nclick tree\nclick 2 2\ndump\n");

            // Only the single erase may count: 2499 tiles, all grass, and no exception.
            Assert.Contains("Layer 0 pos=(0, 0) tiles=2499 (grass 2499)", output);
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void AHoveredPropIsTintedOnlyWhileUnderTheCursor()
        {
            // With the eraser active, the mouse rests over the tree for 40 frames and is then
            // moved away for 40 more.
            string output = Edit("click selectToolButton\nclick tree\nclick selectButton\nclick 1 1\nclick eraserToolButton\n" +
                "mouse 636 216\nframes 40\ndump\nmouse 1900 1000\nframes 40\ndump\n");

            // While hovered the tree is tinted blue, and once the cursor leaves it shows no
            // colour.
            Assert.Equal(new[] { "Tree(Clone) pos=(1, 1) sprite=Tree color=RGBA(0.000, 0.000, 1.000, 1.000)", "Tree(Clone) pos=(1, 1) sprite=Tree" },
                Lines(output, "Tree(Clone) pos=(1, 1)"));
        }

        // The sprite names of the active items in a dump of an item list.
        static string[] ActiveItems(string dump)
        {
            string[] lines = dump.Split('\n').Select(l => l.Trim()).ToArray();
            // For each "EditItem(Clone) pos=(0, 0)" line, the item's sprite name is read from the
            // line two below it, after "image=".
            return lines.Select((l, i) => l == "EditItem(Clone) pos=(0, 0)" ? lines[i + 2].Split("image=")[1] : null).Where(n => n != null).ToArray();
        }
    }
}
