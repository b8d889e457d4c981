using System.IO;
using System.Linq;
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

        static string[] Lines(string output, string start) => output.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith(start)).ToArray();

        [Fact]
        public void EditModeStopsAndGreysThePlayerUntilPlayMode()
        {
            string output = Edit("dump Player(Clone)\nhold D 20\ndump Player(Clone)\nclick playTab\nhold D 20\ndump Player(Clone)\n");

            string[] player = Lines(output, "Player(Clone)");
            Assert.EndsWith("sprite=player color=RGBA(0.400, 0.400, 0.400, 1.000)", player[0]);
            Assert.Equal(player[0], player[1]);
            Assert.EndsWith("sprite=player", player[2]);
            Assert.NotEqual(player[0].Split(" sprite")[0], player[2].Split(" sprite")[0]);
        }

        [Fact]
        public void PaintedAndErasedTilesAndPropsAreSavedAndLoadedBack()
        {
            string saved = Edit("click selectToolButton\ntype searchInput water\nclick selectButton\nclick 0.08 0.08\n" +
                "toggle addColliderToggle\nclick 0.24 0.08\nclick eraserToolButton\nclick 0.4 0.08\n" +
                "click Tree\nclick selectButton\nclick selectToolButton\nclick 1 1\ntoggle addColliderToggle\nclick 2 2\n" +
                "dump\nclick eraserToolButton\nclick 2 2\nkey M\nframes 5\n");
            string mapId = Regex.Match(saved, @"Map saved as (MapId_\w+)").Groups[1].Value;
            Assert.Contains("Tree(Clone) pos=(2, 2)", saved);

            string loaded = HostRun.Process("frames 5\ndump\nquit\n", playFabData, "--scene", "World", "--mapId", mapId);

            Assert.Contains("Layer 0 pos=(0, 0) tiles=2499 (grass 2497, water 1, water_collider 1)", loaded);
            Assert.Equal(new[] { "Tree(Clone) pos=(1, 1) sprite=Tree" }, Lines(loaded, "Tree(Clone) pos"));
        }

        [Fact]
        public void MassPlacingPutsThePropOnFreeCellsOnlyAndTheTileEverywhere()
        {
            string output = Edit("click selectToolButton\nclick Tree\nclick selectButton\nclick 1.01 1.01\nclick massPlaceButton\n" +
                "click Tile\ntype searchInput dirt\nclick selectButton\nclick massPlaceButton\ndump\n");

            Assert.Contains("Layer 0 pos=(0, 0) tiles=2500 (dirt 2500)", output);
            Assert.Equal(2500, Lines(output, "Tree(Clone) pos").Length);
        }
    }
}
