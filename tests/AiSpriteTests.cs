/*
 * Drives the World scene of the example host as its own process through scripted input, then
 * checks which sprites the props show and what the stub services store. StubServices stands in for
 * the image model, the semantic database and the sprite and collider stores while a test's using
 * block is open. Each test builds a command script, runs it with HostRun.Process against this
 * instance's save-data file, and reads the dumped scene text with regular expressions. Sprites and
 * Main reduce a dump to the sprite names shown by the clones of one prop type. World presses B
 * after five frames and appends a final dump.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class AiSpriteTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so every test gets its own
        /// temporary file path. Runs within one test share the file, which is how a later run sees
        /// maps and colliders saved by an earlier one.
        /// </summary>
        readonly string playFabData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".json");

        // The sprites the active props named NAME(Clone) show.
        static string[] Sprites(string output, string name) =>
            Regex.Matches(output, "^\\s*" + name + @"\(Clone\) pos=\S+ \S+ sprite=(\S+)", RegexOptions.Multiline).Select(m => m.Groups[1].Value).Distinct().ToArray();

        // The sprite most of them show.
        static string Main(string output, string name) =>
            Regex.Matches(output, "^" + name + @"\(Clone\) pos=\S+ \S+ sprite=(\S+)", RegexOptions.Multiline).GroupBy(m => m.Groups[1].Value).MaxBy(g => g.Count())?.Key;

        // Answers may start further requests a few frames later (sprite store, synced edit), so each wait is doubled.
        string World(string commands) => HostRun.Process("frames 5\nkey B\n" + commands.Replace("wait", "wait\nframes 30\nwait") + "\ndump\nquit\n", playFabData, "--scene", "World");

        /// <summary>
        /// Sets the stepByStep field of PipelineRequester to false through --set, waits once and
        /// dumps. Unlike World, it presses no key and does not double the wait.
        /// </summary>
        string StartWithoutSteps() => HostRun.Process("wait\ndump\nquit\n", playFabData, "--scene", "World", "--set", "PipelineRequester.stepByStep=false");

        [Fact]
        public void StepByStepNextAndPoolButtonsTextureTheirPoolsAndTheMapKeepsTheSprites()
        {
            // With semanticDb: true the stub also serves the semantic database. Without it, the
            // host reports a refused connection, as the test that leaves it out asserts.
            using var services = new StubServices(semanticDb: true);
            // Clicks NextButton twice and then the Flower button, waiting after each, then presses
            // M. M prints the "Map saved as MapId_…" line that the reload below depends on.
            string run = HostRun.Process("frames 5\nkey B\nclick NextButton\nwait\nclick NextButton\nwait\nclick Flower\nwait\nkey M\nwait\ndump\nquit\n",
                playFabData, "--scene", "World");

            // The status text in the final dump must still name Grass.
            Assert.Contains("CurrentText pos=(0, 0) text=\"Generating: Grass\"", run);
            // Main takes the sprite shared by the most Grass clones, so a few clones left on the
            // plain sprite do not change the result. "png32x32#" plus word characters is the name
            // form of a generated 32×32 image.
            Assert.Matches(@"^png32x32#\w+$", Main(run, "Grass"));
            Assert.Matches(@"^png32x32#\w+$", Main(run, "Flower"));

            // The reload runs without StubServices' model being asked again: it only passes the
            // saved map id and the same save-data file.
            string mapId = Regex.Match(run, @"Map saved as (MapId_\w+)").Groups[1].Value;
            string loaded = HostRun.Process("wait\ndump\nquit\n", playFabData, "--scene", "World", "--mapId", mapId);
            // Equal majority sprites before and after the reload show that the saved map kept the
            // generated textures.
            Assert.Equal(Main(run, "Grass"), Main(loaded, "Grass"));
            Assert.Equal(Main(run, "Flower"), Main(loaded, "Flower"));
        }

        [Fact]
        public void WithoutStepsEveryPoolIsTexturedFromTheModelThenFromTheSemanticDb()
        {
            using var services = new StubServices(semanticDb: true);
            // Both runs share the save-data file and the running stubs, so anything the first run
            // stores is visible to the second.
            string first = StartWithoutSteps();
            string second = StartWithoutSteps();

            // Carriage returns are removed so that the \n-delimited search also works on Windows
            // line endings. A line that is just "Tree" must appear in the second run only.
            Assert.DoesNotContain("\nTree\n", first.Replace("\r", ""));
            // For each pool, the second run must show the same majority sprite as the first.
            foreach (string type in new[] { "Grass", "Flower" }) Assert.Equal(Main(first, type), Main(second, type));
            Assert.Matches(@"^png32x32#", Main(second, "Flower"));
            Assert.Contains("\nTree\n", second.Replace("\r", ""));
        }

        [Fact]
        public void WithTheSemanticDbDownPoolsAreTexturedFromTheModel()
        {
            using var services = new StubServices();
            string output = StartWithoutSteps();

            // Without the semantic database the host logs a refused connection, yet both pools
            // must still get model-generated sprites.
            Assert.Contains("Connection refused (127.0.0.1:65532)", output);
            foreach (string type in new[] { "Grass", "Flower" }) Assert.Matches(@"^png32x32#", Main(output, type));
        }
    
        [Fact]
        public void DialogGenerateTexturesThePoolOrTheTargetedProp()
        {
            using var services = new StubServices(semanticDb: true);
            // The host echoes each command after "> ", so splitting on "> click BackButton" gives
            // three parts. runs[1] covers targeting one Flower clone in edit mode and generating
            // for it. runs[2] covers the pool generation with the prompt "snowy".
            string[] runs = World("click BackButton\nclick EditModeButton\nclick Flower(Clone)\nframes 40\nclick Flower(Clone)\ndump TargetPanel\nclick YesButton\nclick GenerateButton\nwait\ndump\n" +
                "click BackButton\nkey B\ntoggle MultiSelectToggle\nchoose InputImagesDropdown 11\ntype PromptInput snowy\nclick GenerateButton\nwait").Split("> click BackButton");

            // Exactly one prop type may show a png sprite after the targeted generation.
            // Assert.Single fails if none or several do.
            string target = Assert.Single(Regex.Matches(runs[1], @"^(\w+)\(Clone\) pos=\S+ \S+ sprite=png", RegexOptions.Multiline)).Groups[1].Value;
            // That type must be the one the target panel named, so the generation reached only the
            // targeted prop.
            Assert.Contains("TargetText pos=(0, 0) text=\"" + target + "\"", runs[1]);
            Assert.Matches(@"^png32x32#\w+$", Main(runs[2], "Flower"));
        }

        [Fact]
        public void ColourChangerRecoloursThenRemovesTheBackground()
        {
            using var services = new StubServices(semanticDb: true);
            string output = World("toggle MultiSelectToggle\nchoose InputImagesDropdown 11\nchoose ModelDropdown 1\ntype PromptInput mossy\nclick GenerateButton\nwait");

            using var http = new System.Net.Http.HttpClient();
            // Wraps the given JSON in {"input": …}, posts it to the stub route and returns
            // output.remapped. .Result blocks until the call completes.
            string Post(string route, string input) => System.Text.Json.JsonDocument.Parse(http.PostAsync(services.Url + route,
                new System.Net.Http.StringContent("{\"input\":" + input + "}", System.Text.Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result).RootElement.GetProperty("output").GetProperty("remapped").GetString();
            // Replays the recolour and then the background removal on the same inputs as the game
            // run. The recoloured image is passed on as the second call's input.
            string recoloured = Post("/recolor.game-services.example/predictions", "{\"image\":\"https://cdn.example/attachments/flower_0.png\",\"object\":\"flower\",\"adjective\":\"mossy\"}");
            string cleared = Post("/remove.game-services.example/predictions", "{\"image\":\"" + recoloured + "\"}");
            // The result is a data URL: Substring(22) skips the 22 characters of
            // "data:image/png;base64,". The first six hex digits of the MD5 of the decoded bytes
            // form the sprite name, so bytes hashing to A1B2C3… give "png32x32#A1B2C3".
            string hash = System.Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Convert.FromBase64String(cleared.Substring(22))))[..6];
            // Equality shows that the Flower pool shows exactly the recoloured image with its
            // background removed, in that order.
            Assert.Equal("png32x32#" + hash, Main(output, "Flower"));
        }

        [Fact]
        public void DescriptionButtonShowsTheDescriptionOfTheInputAndPrompt()
        {
            using var services = new StubServices();
            string output = World("toggle ShowPromptToggle\nchoose InputImagesDropdown 3\ntype PromptInput mossy\nclick DescriptionButton\nwait\ndump SpriteGenerateDialog");

            // The description text has "pixel art" before the prompt and the item name, with
            // BigRock written as "big rock". The secondary text keeps the prompt and the raw name
            // "BigRock".
            Assert.Contains("OutputText pos=(0, 0) text=\"pixel art mossy big rock\"", output);
            Assert.Contains("SecondaryInputText pos=(0, 0) text=\"mossy BigRock\"", output);
        }

        [Fact]
        public void UndoAndRedoBringTheOldAndTheNewSpriteBack()
        {
            using var services = new StubServices(semanticDb: true);
            // Splitting on the echoed undo and redo clicks gives four parts: after generating,
            // after undo, after redo and after the second undo.
            string[] runs = Regex.Split(World("toggle MultiSelectToggle\nchoose InputImagesDropdown 11\nclick GenerateButton\nwait\ndump\nclick UndoButton\nwait\ndump\nclick RedoButton\nwait\ndump\nclick UndoButton\nwait"), "> click (?:Undo|Redo)Button");

            Assert.Matches("^png32x32#", Main(runs[0], "Flower"));
            // Sprites lists distinct values, so this requires every Flower clone to be back on the
            // plain "Flower" sprite.
            Assert.Equal(new[] { "Flower" }, Sprites(runs[1], "Flower"));
            // Redo must restore exactly the generated sprite, not a newly generated one.
            Assert.Equal(Main(runs[0], "Flower"), Main(runs[2], "Flower"));
            Assert.Equal(new[] { "Flower" }, Sprites(runs[3], "Flower"));
        }

        [Fact]
        public void GenerateWithoutAiOrTargetSendsNothingAndTheDialogStaysUsable()
        {
            // Without the services every generation fails: the pool and the targeted prop keep their sprites.
            string down = World("toggle MultiSelectToggle\nchoose InputImagesDropdown 11\nclick GenerateButton\nwait\n" +
                "click BackButton\nclick EditModeButton\nclick Flower(Clone)\nframes 40\nclick Flower(Clone)\nclick YesButton\nclick GenerateButton\nwait");
            // Without services every request fails. The script must still reach the YesButton
            // click, so the failed pool generation left the dialog usable.
            Assert.Contains("> click YesButton", down);
            // No stack-trace frame from SpriteGenerateDialog may be printed.
            Assert.DoesNotContain("at SpriteGenerateDialog", down);

            using var services = new StubServices();
            // The first GenerateButton click comes before multi-select is toggled on. The
            // OutputImage dump is taken while AIToggle is switched, then AIToggle is switched back
            // for a last generation.
            string output = World("click GenerateButton\ntoggle MultiSelectToggle\ntoggle AIToggle\nclick GenerateButton\nwait\ndump OutputImage\ntoggle AIToggle\nclick GenerateButton\nwait");

            Assert.DoesNotContain("at SpriteGenerateDialog", output);
            // The OutputImage line with nothing after its position means that generation with
            // AIToggle switched produced no image.
            Assert.Contains("OutputImage pos=(0, 0)\n", output.Replace("\r", ""));
            // After AIToggle is switched back, generation must again give a 32×48 image.
            Assert.Matches(@"OutputImage pos=\(0, 0\) image=png32x48#", output);
        }
    
        [Fact]
        public void OnADecimalCommaLocaleTheModelTexturesThePoolAndTheColliderIsStoredAsShown()
        {
            using var services = new StubServices();
            // Process.Start copies the current environment into the child process, so setting
            // LC_ALL here gives the host a decimal-comma locale. The old value is restored in the
            // finally block even if the run throws.
            string lcAll = System.Environment.GetEnvironmentVariable("LC_ALL");
            System.Environment.SetEnvironmentVariable("LC_ALL", "de_DE.UTF-8");
            string output;
            try
            {
                // Generates the Flower pool, opens the collider editor for Flower, drags to resize
                // the box and saves.
                output = World("toggle MultiSelectToggle\nchoose InputImagesDropdown 11\nclick GenerateButton\nwait\n" +
                    "click EditModeButton\nchoose dropdown 1\ntype searchInput Flower\nclick selectButton\nclick colliderButton\nwait\ndrag 1700 200 1790 260\nclick SaveButton\nwait");
            }
            finally { System.Environment.SetEnvironmentVariable("LC_ALL", lcAll); }

            Assert.Matches(@"^png32x32#\w+$", Main(output, "Flower"));
            // The shown box width is parsed with the invariant culture because the dump prints it
            // with a decimal point.
            float width = float.Parse(Regex.Match(output, @"ColliderImage pos=\S+ \S+ image=\S+ box=\(([\d.]+),").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            using var http = new System.Net.Http.HttpClient();
            string stored = http.GetStringAsync(services.Url + "/colliders.game-services.example/collider?id=11,0").Result;
            // The stored width must equal the shown one to three decimal places, so the locale did
            // not change the saved number.
            Assert.Equal(width, System.Text.Json.JsonDocument.Parse(stored).RootElement.GetProperty("width").GetSingle(), 3);
        }

        [Fact]
        public void ColliderEditorSavesSizeAndNameThatLaterRunsApplyAndDeletesACustomSprite()
        {
            using var services = new StubServices();
            // This shared script opens the collider editor for Flower. It ends in wait so the
            // editor's data has arrived before the next command.
            const string openFlower = "click EditModeButton\nchoose dropdown 1\ntype searchInput Flower\nclick selectButton\nclick colliderButton\nwait\n";
            string first = World("toggle MultiSelectToggle\nchoose InputImagesDropdown 11\nclick GenerateButton\nwait\n" + openFlower +
                "type NameInput Daisy\ndrag 1700 200 1790 260\nclick SaveButton\nwait");
            // Captures "box=(w, h)" as shown in the editor after the drag.
            string box = Regex.Match(first, @"ColliderImage pos=\S+ \S+ image=\S+ (box=\S+ \S+)").Groups[1].Value;
            // The saved box must not be (0.16, 0.16).
            Assert.NotEqual("box=(0.16, 0.16)", box);
            // Every Flower clone line must end with the same box text, so saving applied the
            // collider to the placed props.
            Assert.All(Regex.Matches(first, @"^Flower\(Clone\) pos=.*", RegexOptions.Multiline), m => Assert.EndsWith(box, m.Value));

            // A second run on the same save-data file and stubs, without pressing B. Its props and
            // the reopened editor must both come from what the first run saved.
            string second = HostRun.Process("wait\ndump\n" + openFlower + "dump ColliderPanel\nquit\n", playFabData, "--scene", "World");
            Assert.All(Regex.Matches(second, @"^Flower\(Clone\) pos=.*", RegexOptions.Multiline), m => Assert.EndsWith(box, m.Value));
            Assert.Contains("NameInput pos=(0, 0) input=\"Daisy\"", second);
            // The editor must reopen at (1700, 200), showing the Flower image with the saved box.
            Assert.Contains("ColliderImage pos=(1700, 200) image=Flower " + box, second);

            // Searches for "1", opens its collider editor, saves and then deletes.
            string third = HostRun.Process("wait\nclick EditModeButton\nchoose dropdown 1\ntype searchInput 1\nclick selectButton\nclick colliderButton\nwait\nclick SaveButton\nwait\nclick DeleteButton\nwait\ndump ColliderEditor\nquit\n",
                playFabData, "--scene", "World");
            // After the delete, the collider panel must be closed.
            Assert.Contains("ColliderPanel [inactive]", third);
            using var http = new System.Net.Http.HttpClient();
            // The custom sprite list must be empty after the delete. The collider list must still
            // hold only the Flower entry "11,0".
            Assert.Equal("[]", http.GetStringAsync(services.Url + "/spritesheet-database.game-services.example/sprite_ids").Result);
            Assert.Equal("[{\"id\":\"11,0\"}]", http.GetStringAsync(services.Url + "/colliders.game-services.example/collider_ids").Result);
        }
    }
}
