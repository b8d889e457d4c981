using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class AiSpriteTests
    {
        readonly string playFabData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".json");

        // The sprites the active props named NAME(Clone) show.
        static string[] Sprites(string output, string name) =>
            Regex.Matches(output, "^\\s*" + name + @"\(Clone\) pos=\S+ \S+ sprite=(\S+)", RegexOptions.Multiline).Select(m => m.Groups[1].Value).Distinct().ToArray();

        static string[] AllProps(string output) =>
            Regex.Matches(output, @"^(\w+)\(Clone\) pos=\S+ \S+ sprite=(\S+)", RegexOptions.Multiline).Where(m => m.Groups[1].Value is not ("Player" or "Pet"))
                .Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).Distinct().OrderBy(s => s).ToArray();

        string StartWithoutSteps() => HostRun.Process("wait\ndump\nquit\n", playFabData, "--scene", "World", "--set", "PipelineRequester.stepByStep=false");

        [Fact]
        public void StepByStepNextAndPoolButtonsTextureTheirPoolsAndTheMapKeepsTheSprites()
        {
            using var services = new StubServices(semanticDb: true);
            string run = HostRun.Process("frames 5\nkey B\nclick NextButton\nwait\nclick NextButton\nwait\nclick flowers\nwait\nkey M\nwait\ndump\nquit\n",
                playFabData, "--scene", "World");

            Assert.Contains("CurrentText pos=(0, 0) text=\"Generating: grass\"", run);
            Assert.Matches(@"^png32x48#\w+$", Assert.Single(Sprites(run, "Tree")));
            Assert.Matches(@"^png32x32#\w+$", Assert.Single(Sprites(run, "Flower")));

            string mapId = Regex.Match(run, @"Map saved as (MapId_\w+)").Groups[1].Value;
            string loaded = HostRun.Process("wait\ndump\nquit\n", playFabData, "--scene", "World", "--mapId", mapId);
            Assert.Equal(Sprites(run, "Tree"), Sprites(loaded, "Tree"));
            Assert.Equal(Sprites(run, "Grass"), Sprites(loaded, "Grass"));
        }

        [Fact]
        public void WithoutStepsEveryPoolIsTexturedFromTheModelThenFromTheSemanticDb()
        {
            using var services = new StubServices(semanticDb: true);
            string first = StartWithoutSteps();
            string second = StartWithoutSteps();

            Assert.All(AllProps(first), p => Assert.Matches(@" png32x(32|48)#", p));
            Assert.DoesNotContain("\nTree\n", first.Replace("\r", ""));
            foreach (string type in new[] { "Tree", "Grass", "Flower" }) Assert.Equal(Sprites(first, type), Sprites(second, type));
            Assert.Contains("\nTree\n", second.Replace("\r", ""));
        }

        [Fact]
        public void WithTheSemanticDbDownPoolsAreTexturedFromTheModel()
        {
            using var services = new StubServices();
            string output = StartWithoutSteps();

            Assert.Contains("Connection refused (127.0.0.1:65532)", output);
            Assert.All(AllProps(output), p => Assert.Matches(@" png32x(32|48)#", p));
        }
    }
}
