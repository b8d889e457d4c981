/*
 * Runs the World scene as a process to check forest generation, saving and reloading a map by id,
 * failed loads, the empty map and headless start. Props reduces a dump to the sorted lines of the
 * known prop types, so runs can be compared without regard to dump order.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class ForestWorldTests
    {
        readonly string playFabData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".json");

        /// <summary>
        /// Returns the first trimmed line that starts with the prefix. First throws if no line
        /// matches.
        /// </summary>
        static string Line(string output, string start) => output.Split('\n').Select(l => l.Trim()).First(l => l.StartsWith(start));

        // The active props the screen shows, with their positions.
        static string[] Props(string output) =>
            output.Split('\n').Select(l => l.Trim()).Where(l => Regex.IsMatch(l, @"^(Tree|Grass|Flower|Rock|BigRock|Bush|DeadTree|Mashroom|GrassRock|Lilies|DirtRock|TallGrass)\(Clone\) pos")).OrderBy(l => l).ToArray();

        [Fact]
        public void GeneratesTheForestAndSpawnsThePlayer()
        {
            // Passes a map prompt and a map type on the command line, so the forest is generated
            // from them.
            string output = HostRun.Process("frames 5\ndump Layer 0\ndump Player(Clone)\ndump\nquit\n", playFabData,
                "--scene", "World", "--mapPrompt", "misty pine forest", "--mapType", "1");

            // The generated 2500-cell layer must contain both dirt and grass.
            Assert.Matches(@"Layer 0 pos=\(0, 0\) tiles=2500 \(dirt \d+, grass \d+", output);
            Assert.Contains("Player(Clone) pos=", output);
            Assert.NotEmpty(Props(output));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void SavedMapLoadsBackWithTheSameTilesAndPropsAndThePoolButtons()
        {
            using var services = new StubServices(semanticDb: true);
            // M saves the map and prints its id. The save-data file must then contain that id.
            string saved = HostRun.Process("frames 5\nkey M\nframes 5\ndump\nquit\n", playFabData, "--scene", "World", "--mapPrompt", "pine");
            string mapId = Regex.Match(saved, @"Map saved as (MapId_\w+)").Groups[1].Value;
            Assert.Contains(mapId, File.ReadAllText(playFabData));

            string loaded = HostRun.Process("frames 5\ndump PoolButtons\ndump\nquit\n", playFabData, "--scene", "World", "--mapId", mapId);

            // The reloaded layer summary and sorted prop list must equal the saved ones.
            Assert.Equal(Line(saved, "Layer 0"), Line(loaded, "Layer 0"));
            Assert.Equal(Props(saved), Props(loaded));
            Assert.DoesNotContain("ERROR", loaded);
            // Only the part before the full dump is counted. The PoolButtons dump must show 12
            // children indented two spaces that carry text.
            Assert.Equal(12, Regex.Matches(loaded.Split("> dump\n")[0], @"^  \w+ pos=\(.*\) text=", RegexOptions.Multiline).Count);
        }

        [Fact]
        public void UnknownMapIdsReportTheFailure()
        {
            // N is pressed with an id the store does not have. The failure must be reported both
            // with the id and as a bare line.
            string output = HostRun.Process("frames 5\nkey N\nframes 5\nquit\n", playFabData, "--scene", "World", "--mapId", "MapId_unknown");

            Assert.Contains("Failed to load map MapId_unknown", output);
            Assert.Contains("Failed to load map\n", output.Replace("\r", ""));
        }

        [Fact]
        public void EmptyMapIsPlainGrass()
        {
            // --empty true must give 2500 grass cells and no props.
            string output = HostRun.Process("frames 5\ndump\nquit\n", playFabData, "--scene", "World", "--empty", "true");

            Assert.Contains("Layer 0 pos=(0, 0) tiles=2500 (grass 2500)", output);
            Assert.Empty(Props(output));
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void HeadlessRunStartsAServerOnlyAndGeneratesTheWorld()
        {
            // With -batchmode and -nographics the host reports a server on the given port. The
            // world is still generated, but no player is spawned.
            string output = HostRun.Process("frames 5\ndump\nquit\n", playFabData, "--scene", "World", "-batchmode", "-nographics", "--port", "7777");

            Assert.Contains("Starting server on port 7777", output);
            Assert.Contains("tiles=2500", output);
            Assert.DoesNotContain("Player(Clone)", output);
        }
    }
}
