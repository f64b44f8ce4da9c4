/*
 * Runs a scripted host session through startup and checks the screen captured at each show
 * command, in order.
 */
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void RatingThenMenuThenTutorialThenGame()
        {
            // Each show records one screen, and the waits give each stage time to appear before it
            // is captured.
            var screens = HostRun.Screens(HostRun.Run("wait 500\nshow\nwait 3000\nshow\nclick PlayButton\nwait 300\nshow\nclick CloseButton\nwait 1500\nshow\n"));

            // Four show commands give four screens.
            Assert.Equal(4, screens.Count);
            Assert.Contains("frames: PegiFrame\n", screens[0]);
            Assert.Contains("frames: BottomFrame SplashFrame\n", screens[1]);
            Assert.Contains("text LevelText: Level 1\n", screens[1]);
            Assert.Contains("frames: TutorFrame\n", screens[2]);
            Assert.Contains("frames: GameFrame\n", screens[3]);
            Assert.Contains("text LevelIndexText: 1\n", screens[3]);
            Assert.Matches(@"ball \d+ type=\d spec=Simple state=Game at \(\d+,\d+\)", screens[3]);
            Assert.Matches(@"ready: \d+ type=\d spec=Simple", screens[3]);
            // The queue line must hold exactly four single-digit entries.
            Assert.Matches(@"queue: \d \d \d \d\n", screens[3]);
        }
    }
}
