/*
 * Runs the host through HostRun.Run with whole command scripts and splits the output with
 * HostRun.Screens, so screens[i] is the screen of the i-th show in the script. Prefs and
 * LastShotSave build starting states: a prefs file of a player past the tutorial, and a saved
 * level 1 with only a pair of type-0 balls in play. PlayJobsTests also uses both. RunUntil drives
 * the developer modes by polling until a text appears, then types the rest. The tests cover the
 * bomb buttons, the shop, ad timing, the level editor, the automatic tester and the win frame.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Assets.Game.Contracts.Serialize;
using Assets.Game.Enums;
using Assets.Game.Tools;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Bomb buttons, win, shop, ads and the two developer frames, played through the host.</summary>
    public class ShopJobsTests
    {
        /// <summary>
        /// Touches and releases at 240 600, the shot straight up that the electro test relies on.
        /// </summary>
        private const string Shot = "touch 240 600\nwait 100\nrelease 240 600\n";

        /// <summary>A prefs file of a player past the tutorial, with these lines added.</summary>
        internal static string Prefs(params string[] lines)
        {
            string prefs = HostRun.NewPrefs();
            // WriteAllLines replaces whatever the new prefs file held.
            File.WriteAllLines(prefs, lines.Append("FirstTutorShowed=True"));
            return prefs;
        }

        internal static BallInfo Ball(int id, LayerType layer, BallState state, float x, float y)
        {
            // Dark balls get type 7 and IsKinematic. Every state but Game gets a kinematic
            // rigidbody, and only Queue balls are marked IsFromQueue. Other balls are type 0 until
            // a caller changes TypeId.
            return new BallInfo { Id = id, TypeId = state == BallState.Dark ? 7 : 0, LayerType = layer, State = state, SpecState = SpecState.Simple, IsKinematic = state == BallState.Dark, IsRbKinematic = state != BallState.Game, IsFromQueue = state == BallState.Queue, Position = new Vector3(x, y, 0) };
        }

        /// <summary>A save (as GamePrefs.SaveGame writes it) of level 1 with all its rows added: two
        /// balls of type 0 (and any others given) hang from dark ones above a ready ball and a queue of that type.</summary>
        internal static string LastShotSave(params BallInfo[] others)
        {
            // The given balls come first. Then the pair 0 and 1 at x ±18 and y 180, and the ready
            // ball 2 at (0,-175); given balls need ids outside 0 to 9.
            var balls = new List<BallInfo>(others) { Ball(0, LayerType.Balls, BallState.Game, -18, 180), Ball(1, LayerType.Balls, BallState.Game, 18, 180), Ball(2, LayerType.Queued, BallState.Queue, 0, -175) };
            // Queue balls 3 to 6 sit 26 px apart from x 36 at y -190.
            balls.AddRange(Enumerable.Range(0, 4).Select(i => Ball(3 + i, LayerType.Queue, BallState.Queue, 36 + 26 * i, -190)));
            // Dark balls 7 to 9 at x -36, 0 and 36, above the pair.
            balls.AddRange(Enumerable.Range(0, 3).Select(i => Ball(7 + i, LayerType.Balls, BallState.Dark, -36 + 36 * i, 211.18f)));
            // The queue random wraps this game random, and both are stored in Randoms.
            var random = new RandomInfo { State = BallState.Game, TypeCount = 4, Seed = 5 };
            var save = new SaveGameInfo
            {
                PrevLine = Enumerable.Repeat(-1, 8).ToList(), PrevTypes = Enumerable.Repeat(7, 8).ToList(),
                Randoms = new List<RandomInfo> { new RandomInfo { State = BallState.Queue, GameRandom = random, TypeCount = 4, Seed = 3 }, random },
                MaxLineCount = 10, LineIndex = 10, CameraPosition = new Vector3(0, 0, -100), CurrentYPosition = 100,
                TypesExists = Enumerable.Repeat(false, 7).ToList(), Balls = balls, Count = balls.Count, GameCount = balls.Count(b => b.State == BallState.Game),
                MaxScore = 10, BallCount = 10, MaxBallCount = 10, Queue = new List<int> { 3, 4, 5, 6 }, ForceMax = 5, SelectedBall = 2, IsBallReady = true
            };
            // The "SavedGame=" prefix lets the result go straight into Prefs as a line.
            return "SavedGame=" + Convert.ToBase64String(SerializeTool.SerializeSaveGame(save));
        }

        /// <summary>The balls of that state (any for "") on a screen.</summary>
        private static string[] Balls(string screen, string state = "Game")
        {
            // State "" matches every ball line, since each contains "state=".
            return screen.Split('\n').Where(l => l.StartsWith("ball ") && l.Contains("state=" + state)).ToArray();
        }

        /// <summary>
        /// Starts the host in a developer mode, shows the screen every second (a wait typed a little
        /// ahead, so the host never idles) until it holds that text or 90 s pass, then types the rest.
        /// </summary>
        private static string RunUntil(string prefs, string mode, string until, string then)
        {
            // Passes "--test" and the mode to the host.
            var info = new ProcessStartInfo("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--prefs", prefs, "--test", mode }) { RedirectStandardInput = true, RedirectStandardOutput = true };
            var output = new StringBuilder();
            using (var host = Process.Start(info))
            {
                // The handler runs on another thread while the loop reads the output, so both lock
                // on it.
                host.OutputDataReceived += (_, e) => { lock (output) { output.AppendLine(e.Data); } };
                host.BeginOutputReadLine();
                // Each pass checks for the text, then sends wait 1100 and show before sleeping
                // 1000 ms. The wait outlasts the sleep, so the next command arrives before the
                // host runs out of input. After 90 s the loop gives up and goes on.
                for (var end = DateTime.Now.AddSeconds(90); DateTime.Now < end; Thread.Sleep(1000))
                {
                    lock (output)
                    {
                        if (output.ToString().Contains(until))
                        {
                            break;
                        }
                    }
                    host.StandardInput.Write("wait 1100\nshow\n");
                    host.StandardInput.Flush();
                }
                // The rest of the script runs after stdin is closed, with no timeout on exit.
                host.StandardInput.Write(then);
                host.StandardInput.Close();
                host.WaitForExit();
            }
            return output.ToString();
        }

        [Fact]
        public void BombButtonsMakeTheReadyBallSpecialAndAtZeroOpenTheShopOverTheFrozenGame()
        {
            // With BombCount=1: Electro, Cancel and Fire each give a screen (0 to 2). A shot gives
            // screen 3, then Fire again with no bombs left gives screens 4 and 5 one second apart.
            // Back gives screen 6, and Fire then Escape held for 200 ms gives screen 7.
            var screens = HostRun.Screens(HostRun.Run("wait 3500\nclick PlayButton\nwait 1500\nclick ElectroButton\nwait 200\nshow\nclick CancelBombButton\nwait 200\nshow\n"
                + "click FireButton\nwait 200\nshow\n" + Shot + "wait 1500\nshow\nclick FireButton\nwait 1000\nshow\nwait 1000\nshow\nclick BackButton\nwait 300\nshow\n"
                + "click FireButton\nwait 300\nkey Escape 200\nwait 300\nshow\n", Prefs("BombCount=1")));

            Assert.Contains("text Menu_Cancel: Cancel\n", screens[0]);
            Assert.Matches("ready: \\d+ type=\\d spec=Electro", screens[0]);
            Assert.DoesNotContain("Menu_Cancel", screens[1]);
            Assert.Matches("ready: \\d+ type=\\d spec=Simple", screens[1]);
            Assert.Matches("ready: \\d+ type=\\d spec=Bomb", screens[2]);
            Assert.Contains("text Count: 1\n", screens[2]);
            // After the last bomb is used the first Count reads "+" and the next one 3.
            Assert.Contains("text Count: +\ntext Count: 3\n", screens[3]);
            string ready = Regex.Match(screens[3], "ready: .*").Value;
            Assert.Contains("frames: ShopFrame\n", screens[4]);
            // The balls do not move between two shop screens a second apart; the game under the
            // shop is frozen.
            Assert.Equal(Balls(screens[4]), Balls(screens[5]));
            Assert.NotEmpty(Balls(screens[5]));
            Assert.Contains("frames: GameFrame\n", screens[6]);
            // Back returns to the same ready ball as before the shop.
            Assert.Contains(ready, screens[6]);
            // Escape held in the shop goes back to the game only.
            Assert.Contains("frames: GameFrame\n", screens[7]);
        }

        [Fact]
        public void ShopConnectsThenShowsItsItemsAndAnUnpaidStoreGrantsNothing()
        {
            string prefs = Prefs();
            // The first screen is taken 300 ms after opening the store, the second 1.5 s later.
            // The items are then clicked, and the Count texts are read after returning to a game.
            string output = HostRun.Run("wait 3500\nclick StoreButton\nwait 300\nshow\nwait 1500\nshow\nclick PackItem\nclick disableadsItem\nwait 300\n"
                + "click BackButton\nwait 300\nclick PlayButton\nwait 1000\nshow\n", prefs);
            var screens = HostRun.Screens(output);

            Assert.Contains("frames: BottomFrame ShopFrame\n", screens[0]);
            Assert.Matches(@"text ConnectionText: \.+Connecting\.+\n", screens[0]);
            Assert.DoesNotContain("text Text:", screens[0]);
            Assert.DoesNotContain("ConnectionText", screens[1]);
            Assert.Contains("text Text: Free bombs for a video\ntext Text: Disable ads\ntext Text: 5 bombs and 5 electro balls\n", screens[1]);
            // Neither item click changes the counts, since the store has no paid purchase.
            Assert.Contains("text Count: 3\ntext Count: 3\n", screens[2]);
            Assert.Contains("log: ad: interstitial shown", output);
            // Disabling ads was not stored.
            Assert.DoesNotContain("IsDisabledAds", File.ReadAllText(prefs));
        }

        [Fact]
        public void OneInterstitialForABeginAndAResumeWithinSevenMinutesAndAVideoGivesOneOfEach()
        {
            // Play, then Escape and the store within seven minutes, watching the free bombs video,
            // then Play again.
            string output = HostRun.Run("wait 3500\nclick PlayButton\nwait 2000\nkey Escape\nwait 300\nclick StoreButton\nwait 1500\nclick freebombsItem\n"
                + "click BackButton\nwait 300\nclick PlayButton\nwait 1000\nshow\n", Prefs());
            var screens = HostRun.Screens(output);

            // The begin and the resume share one interstitial; the one video adds one bomb and one
            // electro ball, so the counts go from 3 to 4.
            Assert.Single(Regex.Matches(output, "log: ad: interstitial shown"));
            Assert.Single(Regex.Matches(output, "log: ad: rewarded video shown"));
            Assert.Contains("text Count: 4\ntext Count: 4\n", screens[0]);
        }

        [Theory]
        [InlineData(8, false, true)]
        [InlineData(6, false, false)]
        [InlineData(8, true, false)]
        public void AnInterstitialOnlySevenMinutesAfterTheLastAndNeverWithAdsDisabled(int minutesAgo, bool disabled, bool shown)
        {
            // The last ad time is stored in ticks minutesAgo back. Eight minutes with ads on shows
            // one; six minutes, or ads disabled, shows none.
            string output = HostRun.Run("wait 3500\nclick PlayButton\nwait 500\n", Prefs("PrevAdsShowTime=" + DateTime.Now.AddMinutes(-minutesAgo).Ticks, "IsDisabledAds=" + disabled));

            // Confirms the game frame opened, so a missing ad line is not just a host that never
            // started.
            Assert.Contains("log: analytics frame GameFrame", output);
            Assert.Equal(shown, output.Contains("log: ad: interstitial shown"));
        }

        [Fact]
        public void LevelEditorAddsRemovesAppendsPagesWarnsOfDuplicatesAndSaves()
        {
            string prefs = Prefs();
            // In level mode a right click at 240 758 removes the ball there and a touch adds one
            // at 100 300. Save, page left and right, append a line and add twice, then save again.
            string output = HostRun.Run("wait 1500\nshow\nrclick 240 758\ntouch 100 300\nrelease 100 300\nwait 300\nshow\n"
                + "click SaveButton\nclick LeftLevelButton\nwait 200\nshow\nclick RightLevelButton\nwait 300\nshow\nclick AppendLineButton\nwait 300\nshow\n"
                + "click AddButton\nwait 300\nshow\nclick AddButton\nwait 300\nshow\nclick SaveButton\nwait 200\n", prefs, "--test", "level");
            var screens = HostRun.Screens(output);

            // The ball at x 240 and y 750 to 769 is there before the right click and gone after
            // it; the added ball lies at y 599 or less.
            Assert.Matches(@"state=Game at \(240,7[56]\d\)", screens[0]);
            Assert.DoesNotMatch(@"at \(240,7[56]\d\)", screens[1]);
            Assert.Matches(@"state=Game at \(\d+,[0-5]\d\d\)", screens[1]);
            Assert.Contains("text LevelIndexText: 1\n", screens[2]);
            Assert.Contains("text LevelIndexText: 2\n", screens[3]);
            Assert.Contains("text TestTextLevel: LEVEL:1\n", screens[3]);
            // Appending a line adds more than six balls.
            Assert.True(Balls(screens[4], "").Length > Balls(screens[3], "").Length + 6);
            Assert.Contains("text TestTextLevel: LEVEL:5\n", screens[5]);
            Assert.DoesNotContain("LevelExists", screens[5]);
            // The second add of the same level shows the duplicate warning.
            Assert.Contains("text LevelExists: Level exists\n", screens[6]);
            Assert.DoesNotContain("error:", output);

            // Each level is its row count, then seven cells a row: the two new ones end the file,
            // one full row each.
            byte[] saved = File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(prefs), "C:\\tmp\\Shema.bytes"));
            // Two new levels of one row each take 1 count byte plus 7 cells, 16 bytes in all, and
            // every one of them is 1.
            Assert.Equal(Enumerable.Repeat((byte)1, 16), saved.TakeLast(16));
        }

        [Fact]
        public void AutomaticTesterPlaysALevelToItsEndRecordsItAndShowsTheList()
        {
            // Now and then a ball never settles and the tester waits for ever: it gets another start.
            string output = "";
            // Up to three starts, until level 1's index shows.
            for (int start = 0; start < 3 && !output.Contains("LEVEL:1\n"); start++)
            {
                output = RunUntil(Prefs(), "auto", "text TestLevelIndexText: LEVEL:1\n", "click ShowResultButton\nwait 300\nshow\n");
            }
            var screens = HostRun.Screens(output);

            Assert.Contains("text TestLevelIndexText: LEVEL:0\n", screens[0]);
            Assert.Contains("sight: ", output);
            Assert.Matches(@"log: analytics frame (WinFrame|LoseFrame)", output);
            // The result list names level 0 with True or False, then a literal backslash-n.
            Assert.Matches("text InputField: 0\t(True|False)\\\\n\n", screens.Last());
            Assert.Contains("frames: GameFrame TestFrame\n", screens.Last());
        }

        [Theory]
        [InlineData("NextButton", "2")]
        [InlineData("ReplayButton", "1")]
        public void ClearingTheFieldOpensTheWinFrameThenNextOrReplay(string button, string level)
        {
            // The shot clears the two balls of LastShotSave. Screens come 2 s later (win frame)
            // and 3 s after that (stars). Then RateUs and the given button are clicked.
            string output = HostRun.Run("wait 3500\nclick PlayButton\nwait 500\nshow\n" + Shot + "wait 2000\nshow\nwait 3000\nshow\nclick RateUsButton\nclick " + button + "\nwait 1000\nshow\n", Prefs(LastShotSave()));
            var screens = HostRun.Screens(output);

            Assert.Contains("frames: GameFrame\n", screens[0]);
            Assert.Equal(2, Balls(screens[0]).Length);
            Assert.Contains("frames: BottomFrame WinFrame\n", screens[1]);
            Assert.Contains("text LevelText: Level 1\n", screens[1]);
            // The star text is not there yet 2 s after the win, but shows 3 s later.
            Assert.DoesNotContain("StarText", screens[1]);
            Assert.Contains("text StarText: Give more!\n", screens[2]);
            Assert.Contains("log: OpenURL market://details?id=", output);
            Assert.Contains("frames: GameFrame\n", screens[3]);
            // Next moves on to level 2, Replay stays on level 1.
            Assert.Contains("text LevelIndexText: " + level + "\n", screens[3]);
        }
    }
}
