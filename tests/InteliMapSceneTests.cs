/*
 * Drives the InteliMap scene through the host with scripted input and checks the dumped state. One
 * test pans the camera with D, regenerates both schematics once with R, and hides the UI with F.
 * The other checks that child generators regenerate on a timer without any input.
 */
using Xunit;

namespace Tests
{
    public class InteliMapSceneTests
    {
        [Fact]
        public void DemoPansTheCameraRegeneratesTheSchematicsAndHidesTheUi()
        {
            string output = HostRun.Output("hold D 30\nkey R\nkey F\ndump\nquit\n", "--scene", "InteliMap");

            Assert.Contains("Main Camera pos=(2.5, 0)", output);
            Assert.Matches(@"Schematic1 pos=\(0, 0\) tiles=64 \(.*\) generations=1", output);
            Assert.Matches(@"Schematic2 pos=\(0, 0\) tiles=64 \(.*\) generations=1", output);
            Assert.Contains("UI [inactive]", output);
            Assert.DoesNotContain("ERROR", output);
        }

        [Fact]
        public void ChildGeneratorsRegenerateEveryWaitSeconds()
        {
            string output = HostRun.Output("frames 250\ndump Example5\nquit\n", "--scene", "InteliMap");

            // After 250 frames with no input, the dump of Example5 reports a second generation for
            // Generated1, so its wait timer has fired once past the first build.
            Assert.Matches(@"Generated1 pos=\(0, 0\) tiles=64 \(.*\) generations=2", output);
        }
    }
}
