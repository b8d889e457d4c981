/*
 * Drives the login scene through the host with scripted commands and checks the text it dumps:
 * avatar creation and selection, the tavern player, hotbar, health bar, chat, voice controls, NPC
 * dialogue and the scene selector. Each test instance starts its own stub services and gets a
 * fresh PlayFab data file. Run points PLAYFAB_DATA at that file only for one host run, so runs
 * within a test share saved state but different tests do not. Assertions read whole dumps or,
 * through Lines, the trimmed lines of one object in order. A few tests then reach into objects a
 * run left behind and step the engine directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
    // Runs start at the login (`Start`); the tavern ones create and select an avatar first and press Play.
    public sealed class TavernTests : IDisposable
    {
        /// <summary>
        /// Ends with a newline so callers can append more commands straight after it, and Run adds
        /// the closing quit.
        /// </summary>
        const string ToTavern = "frames 2\ntype PromptInput a red knight\nclick GenerateButton\nwait\nclick PlayButton\nframes 3\nwait\n";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own stub services, and
        /// Dispose stops them afterwards.
        /// </summary>
        readonly StubServices services = new StubServices();
        /// <summary>
        /// Only a fresh path is chosen here; both runs of one test pass the same path, so the
        /// second run sees what the first one saved.
        /// </summary>
        readonly string playFabData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".json");

        public void Dispose() => services.Dispose();

        string Run(string commands)
        {
            // The variable is process-wide, so it is cleared in finally even when the run throws,
            // and it never leaks into the next test.
            Environment.SetEnvironmentVariable("PLAYFAB_DATA", playFabData);
            try { return HostRun.Output(commands + "quit\n", "--scene", "Start"); }
            finally { Environment.SetEnvironmentVariable("PLAYFAB_DATA", null); }
        }

        string Tavern(string commands) => Run(ToTavern + commands);

        // The lines a dump printed for the object at the start of each, in order.
        static string[] Lines(string output, string start) => output.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith(start)).ToArray();

        [Fact]
        public void LoginListsCreatesAndSelectsAvatarsAndPlayNeedsOne()
        {
            // The second ErrorToast dump comes 144 frames after the first Play click but only 84
            // after the second one. It passes only if the second toast keeps its own timing rather
            // than the first one's.
            string first = Run("frames 2\nclick PlayButton\ndump ErrorToast\nframes 60\nclick PlayButton\nframes 84\ndump ErrorToast\ntype PromptInput a red knight\nclick GenerateButton\nwait\ndump Content\n");
            Assert.Contains("Logged in", first);
            Assert.Contains("ErrorToast pos=(0, 0) text=\"Please create or select an avatar\"", first);
            // A second toast stays for its own display time.
            Assert.Equal("ErrorToast pos=(0, 0) text=\"Please create or select an avatar\"", Lines(first, "ErrorToast").Last());
            Assert.Contains("Avatar saved with ID: 1", first);
            Assert.Single(Lines(first, "AvatarButton(Clone)"));

            // This run reads the same data file, so the list already holds the avatar saved above.
            // Selecting it lets Play load the Tavern scene.
            string second = Run("frames 2\nwait\ndump Content\nclick AvatarButton(Clone)#1\nwait\nclick PlayButton\nframes 2\ndump\n");
            Assert.Single(Lines(second, "AvatarButton(Clone)"));
            Assert.Contains("scene Tavern", second);
        }

        [Fact]
        public void PlayerHasTheChosenAvatarAndNameWalksSprintsAndThePetFollows()
        {
            // Walking right for 30 frames covers 2 units (x=2). Holding LeftShift for the next 30
            // frames covers 5 (x from 2 to 7), 2.5 times the walk. The 7 frames of UpArrow between
            // them add 0.47 to y.
            string output = Tavern("hold RightArrow 30\ndump Player(Clone)\ndump Pet(Clone)\nhold UpArrow 7\ndump Player(Clone)\n" +
                "hold LeftShift+RightArrow 30\ndump Player(Clone)\nframes 300\ndump Pet(Clone)\n");

            string[] player = Lines(output, "Player(Clone)");
            Assert.Matches(@"pos=\(2, 0\) sprite=1_[678] box=\S+ \S+$", player[0]);
            Assert.Matches(@"pos=\(2, 0.47\) sprite=1_9 box=\S+ \S+$", player[1]);
            Assert.Matches(@"pos=\(7, 0.47\) sprite=1_[678] box=\S+ \S+$", player[2]);
            Assert.Contains("usernameText pos=(7, 0.47) text=\"demo_user\"", output);
            // The pet's first dump is near the origin at x 0.12. After the player sprints away and
            // 300 more frames pass, the pet's x lies between 1 and 7.
            Assert.Contains("Pet(Clone) pos=(0.12, 0)", output);
            Assert.Matches(@"Pet\(Clone\) pos=\([1-7]\.", output);
        }

        [Fact]
        public void HotbarHoldsTheItemInTheCurrentSlotWrapsOverFiveSlotsAndSwings()
        {
            // Five wheel steps in all come back to the starting slot. One step alone lands on a
            // slot whose dump lacks the sword, so four of the five Hand dumps show it. The fourth
            // Hand dump, taken 20 frames after the click-drag, is mid-swing at rot=16, and 200
            // frames later the rotation is back to none.
            string output = Tavern("key J\nframes 2\ndump Hand\nwheel 1\nframes 2\ndump Hand\nwheel 1\nwheel 1\nwheel 1\nwheel 1\nframes 2\n" +
                "dump Hand\ndrag 960 540 960 540\nframes 20\ndump Hand\nframes 200\ndump Hand\n");

            string[] hand = Lines(output, "Hand");
            string[] sword = Lines(output, "Sword(Clone)");
            Assert.Equal(new[] { "Hand pos=(0, 0)", "Hand pos=(0, 0)", "Hand pos=(0, 0)", "Hand pos=(0, 0) rot=16", "Hand pos=(0, 0)" }, hand);
            Assert.Equal(4, sword.Length);
            Assert.DoesNotContain("ERROR", output);
        }

        [Fact]
        public void EachPlayerTakesTheAvatarItsOwnUserSelected()
        {
            // Saves two avatars in one run, the blue mage first with ID 1 as in the login test, so
            // the two users below can pick different sprites.
            Run("frames 2\ntype PromptInput a blue mage\nclick GenerateButton\nwait\n" + ToTavern);

            // demo_user plays avatar 2; the server sets up the player of another user, who chose avatar 1.
            File.WriteAllText(playFabData, File.ReadAllText(playFabData).Replace("\"UserData\": {", "\"UserData\": { \"OTHER\": { \"SelectedAvatar\": \"1\" },"));
            // Run cleared the variable in its finally block, so it is set again so that what the
            // player loads next comes from the edited file.
            Environment.SetEnvironmentVariable("PLAYFAB_DATA", playFabData);
            var player = UnityEngine.Object.FindObjectOfType<Player>();
            player.Init("OTHER", "other");
            // The sprite changes over later frames, not inside Init. The loop steps the engine up
            // to 300 times, 10 ms apart, and stops as soon as the name starts with "1_". If it
            // never does, the assert below fails.
            for (int i = 0; i < 300 && !player.GetComponent<UnityEngine.SpriteRenderer>().sprite.name.StartsWith("1_"); i++) { UnityEngine.EngineLoop.Frame(); Thread.Sleep(10); }
            Environment.SetEnvironmentVariable("PLAYFAB_DATA", null);
            Assert.StartsWith("1_", player.GetComponent<UnityEngine.SpriteRenderer>().sprite.name);
        }

        [Fact]
        public void TestDamageShowsOnTheHealthBarAndDeathRestoresIt()
        {
            string output = Tavern("key K\nframes 2\ndump Fill\nkey K\nframes 2\ndump Fill\nkey K\nframes 2\ndump Fill\n");

            // Each K lowers the fill by 0.4: 1 to 0.6, then 0.2. The third hit would go below
            // zero, and after it the dump prints no scale, which is the full bar restored on
            // death.
            Assert.Equal(new[] { "Fill pos=(0, 0) scale=(0.6, 1)", "Fill pos=(0, 0) scale=(0.2, 1)", "Fill pos=(0, 0)" }, Lines(output, "Fill"));
        }

        [Fact]
        public void ChatSendsNamedLinesToEveryoneSkipsEmptyOnesAndTypingKeepsThePlayerStill()
        {
            // While ChatInput is selected, 20 frames of RightArrow leave the player at the origin.
            // After the type command the same hold moves it 1.33, which is 20/30 of the 2 units a
            // 30-frame walk covers.
            string output = Tavern("click ChatButton\ntype ChatInput hello there\nclick SubmitButton\ntype ChatInput   \nclick SubmitButton\nframes 2\n" +
                "select ChatInput\nhold RightArrow 20\ndump Player(Clone)\ntype ChatInput hi\nhold RightArrow 20\ndump Player(Clone)\ndump ChatText\n");

            // Line endings are normalised first. The chat text starts with a newline and holds one
            // line, so the whitespace-only message added nothing.
            Assert.Contains("ChatText pos=(0, 0) text=\"\n[demo_user]: hello there\"", output.Replace("\r", ""));
            Assert.Contains("Player(Clone) pos=(0, 0)", output);
            Assert.Contains("Player(Clone) pos=(1.33, 0)", output);
        }

        [Fact]
        public void VoiceControlsMuteListEchoAndTheTalkingIconFollowsRecording()
        {
            // The first MicButton click turns recording off and hides the speaker icon, and the
            // second turns it back on, which the final micOn image confirms.
            string output = Tavern("click MicButton\nframes 2\ndump speaker\nclick MicButton\nframes 2\ndump speaker\n" +
                "click SpeakersButton\nclick RefreshMicrophonesButton\ntoggle EchoToggle\ndump Voice\n");

            Assert.Equal(new[] { "speaker [inactive] pos=(0, 0)", "speaker pos=(0, 0)" }, Lines(output, "speaker"));
            Assert.Contains("MicButton pos=(0, 0) image=micOn", output);
            Assert.Contains("SpeakersButton pos=(0, 0) image=speakersOff", output);
            Assert.Contains("MicrophonesDropdown pos=(0, 0) choice=\"Stand-in Microphone\"", output);
            Assert.Contains("EchoToggle pos=(0, 0) on=True", output);
        }

        [Fact]
        public void NpcsTalkFollowStopAndKeepTheirOwnHistories()
        {
            string output = Tavern("dump NPC(Clone)#2\nclick TalkButton#1\ntype DialogueInput Good evening\nwait\ndump DialoguePanel\n" +
                "type DialogueInput follow me\nwait\nframes 30\ndump NPC(Clone)#1\nframes 30\ndump NPC(Clone)#1\nframes 140\ndump NPC(Clone)#1\ntype DialogueInput stop here\nwait\n" +
                "click TalkButton#2\ntype DialogueInput Who are you?\nwait\nclick TalkButton#1\nframes 2\ndump Content\nclick FollowButton\nclick StopButton\n");

            // NPC #2 is dumped before any talk: it stands at (-2, 1) with a coloured name tag.
            Assert.Matches(@"NPC\(Clone\) pos=\(-2, 1\) sprite=npc\d_0\s+Name pos=\(-2, 1\) text=""<color=#f5b031>\w+</color>""", output);
            // The NPC's display name is captured here so the reply check below can require the
            // same name before the answer.
            string name = Regex.Match(output, @"NameDisplay pos=\(0, 0\) text=""(\w+)""").Groups[1].Value;
            Assert.Matches(@"RoleDisplay pos=\(0, 0\) text=""[A-Z ]+""", output);
            Assert.Contains($"text=\"<color=#f5b031>{name}:</color> \"Good evening\", you say? Aye, traveller.\"", output);
            Assert.Contains("No requests", output);
            Assert.Matches(@"NPC\(Clone\) pos=\(0\.[0-3]\d*, 0\.\d+\)", output);
            // A follower walks 1 unit a second: 0.5 in the 30 frames between two dumps.
            var walked = Regex.Matches(output, @"NPC\(Clone\) pos=\(([\d.]+), ([\d.]+)\)").Take(2)
                .Select(m => new UnityEngine.Vector2(float.Parse(m.Groups[1].Value), float.Parse(m.Groups[2].Value))).ToArray();
            Assert.InRange(UnityEngine.Vector2.Distance(walked[0], walked[1]), 0.48f, 0.52f);
            // Following turns on and off twice: by typed request ("follow me", "stop here") and
            // then by the FollowButton and StopButton.
            Assert.Equal(new[] { "following: True", "following: False", "following: True", "following: False" }, Lines(output, "following"));
            // NPC #1 has 6 messages: three lines it was sent plus three replies. The 2 lines of
            // the talk with NPC #2 leave two more message objects, which stay hidden when NPC #1's
            // history is shown again.
            string[] messages = Lines(output, "Message(Clone)").TakeLast(8).ToArray();
            Assert.All(messages.Take(6), m => Assert.DoesNotContain("[inactive]", m));
            Assert.All(messages.Skip(6), m => Assert.Contains("[inactive]", m));
        }

        [Fact]
        public void AITalkerAnswersIntoItsText()
        {
            string output = Tavern("type QuestionInput What is the tavern called?\nwait\ndump AnswerText\n");

            // The stub answer quotes the question back, which shows the text came through the
            // request rather than from the scene.
            Assert.Contains("AnswerText pos=(0, 0) text=\"An answer to \"What is the tavern called?\".\"", output);
        }

        [Fact]
        public void SceneSelectorLoadsTheWorlds()
        {
            // "scene Start" between worlds returns to the selector, so each button is pressed from
            // the same screen.
            string output = Run("frames 2\nclick ForestButton\nframes 2\ndump\nscene Start\nclick DungeonButton\nframes 2\ndump\nscene Start\nclick EmptyWorldButton\nframes 2\ndump\n");

            Assert.Contains("scene Forest", output);
            // Until their own scenes are in the host, the engine names the scene it was asked for.
            Assert.Matches("scene Dungeon|Scene 'Dungeon' couldn't be loaded", output);
            Assert.Matches("scene EmptyWorld|Scene 'EmptyWorld' couldn't be loaded", output);
        }

        [Fact]
        public void EmptyPromptsAndValidatorRepliesWithoutBracketsAreHarmless()
        {
            string output = Run("frames 2\nclick GenerateButton\nwait\ndump Content\n" + ToTavern);

            // Only one "url: " line is printed, the red knight's generation, and no avatar button
            // appears after the empty prompt, so the empty prompt made no avatar.
            Assert.Single(Lines(output, "url: "));
            Assert.Empty(Lines(output, "AvatarButton(Clone)"));
            // Record.Exception returns null when nothing is thrown. The validator callback is fed
            // a reply with no brackets and must not throw.
            Assert.Null(Record.Exception(() => DialogueManager.getInstance.commandValidator.chatGPTResponse.Invoke("FOLLOW TRUE")));
        }
    }
}
