/*
 * Drives the game host as a separate dotnet process: it types commands into the host's standard
 * input, reads screens back as text, and checks the balls, texts and frames it parses from them
 * with regular expressions. Host queues the output lines. Show sends one show command and takes
 * lines up to the end marker, so each Show call reads exactly the one screen it asked for. The
 * Ball parsers turn screen lines into records. MatchTarget picks a ball to shoot at, Fire shoots
 * at it, and PlayUntil repeats these until a predicate holds. Some tests skip the host: they put
 * Ball components straight into the shared BallCollection.Balls array and clear the slots they
 * used in finally.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Game.Contracts;
using Assets.Game.Enums;
using Assets.Game.Tools;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Aiming, matches, combos, special balls, losing and effects, played through the host screen by screen.
    /// </summary>
    public class PlayJobsTests
    {
        /// <summary>
        /// One ball as a screen lists it: id, type digit, spec name and pixel position. Record
        /// equality lets a test compare a whole ball, e.g. that the ready ball did not change after
        /// a release that fired nothing.
        /// </summary>
        private record Ball(int Id, int Type, string Spec, int X, int Y);

        /// <summary>A running host: commands go in, `show` returns the screen.</summary>
        private sealed class Host : IDisposable
        {
            private readonly Process _p;
            /// <summary>
            /// OutputDataReceived runs on a background thread; this collection hands the lines to
            /// Show in the order they arrived.
            /// </summary>
            private readonly BlockingCollection<string> _lines = new BlockingCollection<string>();
            /// <summary>
            /// A fresh prefs path. It is passed to the host and read back by tests that check what
            /// play stored.
            /// </summary>
            public readonly string Prefs = HostRun.NewPrefs();

            public Host()
            {
                // Starts Host.dll from the test output directory with that prefs file. The working
                // directory is the prefs file's directory, so relative paths the host uses resolve
                // there.
                _p = Process.Start(new ProcessStartInfo("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--prefs", Prefs })
                { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = Path.GetDirectoryName(Prefs) });
                // Null Data marks the end of the stream and is dropped.
                _p.OutputDataReceived += (s, e) => { if (e.Data != null) _lines.Add(e.Data); };
                // Without this call no OutputDataReceived events fire.
                _p.BeginOutputReadLine();
            }

            /// <summary>
            /// Semicolons separate commands in test strings and become one command per line; e.g.
            /// "touch 1 2;release 1 2" goes out as two lines, and the trailing newline ends the
            /// last one.
            /// </summary>
            public void Do(string commands) => _p.StandardInput.Write(commands.Replace(";", "\n") + "\n");

            /// <summary>
            /// Each line is awaited for up to 60 s. A timeout ends the loop and returns what was
            /// collected so far, so a stalled host gives a partial or empty screen instead of
            /// hanging the test.
            /// </summary>
            public string Show(int waitMs = 0)
            {
                // A positive waitMs makes the host wait before drawing, letting a shot travel or
                // settle; e.g. Show(450) sends "wait 450;show".
                Do(waitMs > 0 ? $"wait {waitMs};show" : "show");
                string screen = "";
                // The "== end ==" marker ends the screen and is taken from the queue but not
                // included.
                for (string line; _lines.TryTake(out line, 60000) && line != "== end ==";)
                {
                    screen += line + "\n";
                }
                return screen;
            }

            public void Dispose()
            {
                // Closing stdin gives the host end of input. It then has up to 10 s to exit before
                // Kill(true) ends it and its child processes.
                _p.StandardInput.Close();
                _p.WaitForExit(10000);
                _p.Kill(true);
            }
        }

        /// <summary>
        /// Returns -1 instead of throwing when the group is empty or not a number, which is what a
        /// failed match gives.
        /// </summary>
        private static int N(Match m, int group) => int.TryParse(m.Groups[group].Value, out int n) ? n : -1;

        /// <summary>
        /// Groups 1 to 5 are id, type, spec, x and y, in the order the patterns below capture them.
        /// The ready pattern has no position groups, so its X and Y come out as -1.
        /// </summary>
        private static Ball Parse(Match m) => new Ball(N(m, 1), N(m, 2), m.Groups[3].Value, N(m, 4), N(m, 5));

        /// <summary>
        /// The type is a single digit and coordinates may be negative, e.g. "ball 4 type=2
        /// spec=Simple state=Game at (-12,300)".
        /// </summary>
        private static List<Ball> Balls(string s) => Regex.Matches(s, @"ball (\d+) type=(\d) spec=(\w+) state=\w+ at \((-?\d+),(-?\d+)\)").Select(Parse).ToList();

        /// <summary>
        /// If the screen has no "ready:" line, every number in the result is -1.
        /// </summary>
        private static Ball Ready(string s) => Parse(Regex.Match(s, @"ready: (\d+) type=(\d) spec=(\w+)"));

        /// <summary>
        /// Skips any non-digits after the label; e.g. "text ScoreText: Score 21" gives 21, and a
        /// missing text gives -1.
        /// </summary>
        private static int Number(string s, string text) => N(Regex.Match(s, "text " + text + @": \D*(\d+)"), 1);

        /// <summary>
        /// Pixel distance scaled by 230/427, so two balls 427 px apart are 230 units apart. Tests
        /// compare this value with 28, 30 and 40.
        /// </summary>
        private static double Units(Ball a, Ball b) => Math.Sqrt(Math.Pow(a.X - b.X, 2) + Math.Pow(a.Y - b.Y, 2)) * 230 / 427;

        private static Host NewGame()
        {
            var host = new Host();
            // Waits for the start screen, presses Play, then CloseButton, and waits 1.2 s before
            // the test takes over.
            host.Do("wait 3300;click PlayButton;wait 100;click CloseButton;wait 1200");
            return host;
        }

        /// <summary>The lowest ball of the ready type with a neighbour of its type, else of the ready type, else any.</summary>
        private static Ball MatchTarget(string s)
        {
            // Types 7 and above are left out; LastShotSave in ShopJobsTests gives dark balls type
            // 7.
            int type = Ready(s).Type;
            var balls = Balls(s).Where(b => b.Type < 7).ToList();
            // Sorting puts false before true. So the ready type comes first, then balls with a
            // same-type neighbour within 40 units, then the smallest Y. E.g. with ready type 2, a
            // lone type-2 ball at Y 300 and a type-2 ball at Y 500 that has a type-2 neighbour,
            // the one at Y 500 is picked. First throws when no ball under type 7 is listed.
            return balls.OrderBy(b => b.Type != type).ThenBy(b => !balls.Any(o => o != b && o.Type == type && Units(o, b) < 40)).ThenBy(b => b.Y).First();
        }

        /// <summary>
        /// A touch and a release at the same point aim at that ball and fire.
        /// </summary>
        private static void Fire(Host host, Ball at) => host.Do($"touch {at.X} {at.Y};release {at.X} {at.Y}");

        /// <summary>Fires at the match target until the screen says done; returns that screen.</summary>
        private static string PlayUntil(Host host, Func<string, bool> done, int shots = 30)
        {
            string s = host.Show();
            // One shot per loop, each followed by a screen 450 ms later. The loop stops early once
            // done holds; done is evaluated again in the assert, so a predicate with state also
            // sees the last screen twice.
            for (int i = 0; i < shots && !done(s); i++)
            {
                Fire(host, MatchTarget(s));
                s = host.Show(450);
            }
            // On failure the last screen becomes the assertion message.
            Assert.True(done(s), s);
            return s;
        }

        [Fact]
        public void HoldingShowsTheBouncingSightAndEveryNthShotAddsARow()
        {
            using var host = NewGame();
            string s = host.Show();
            var ready = Ready(s);
            host.Do("touch 470 160");
            // Holding at 470 160 shows the sight as four "(x,y)->" segments after 400 ms.
            Assert.Equal(4, Regex.Matches(host.Show(400), @"\(\d+,\d+\)->").Count);
            // Released below the launcher: nothing is fired.
            host.Do("release 240 60");
            // Nothing was fired, so the ready ball is unchanged and all 12 starting balls remain.
            s = host.Show(200);
            Assert.Equal(ready, Ready(s));
            Assert.Equal(12, Balls(s).Count);

            var rows = new List<int>();
            for (int shot = 0; shot < 7; shot++)
            {
                // Settled: the score stood still over a wait.
                for (int i = 0; i < 5 && Number(s, "ScoreText") != Number(s = host.Show(700), "ScoreText"); i++)
                {
                }
                // The last shot stuck one ball size from its nearest ball (unless a match took it).
                var last = Balls(s).SingleOrDefault(b => b.Id == ready.Id);
                // The previous ready ball, once fired, must lie more than 28 units from every
                // other ball unless it is gone.
                Assert.True(last == null || Balls(s).Where(b => b != last).Min(b => Units(b, last)) > 28, s);
                ready = Ready(s);
                // The type digit at the front of the queue must become the ready type once this
                // shot is fired.
                var queue = Regex.Match(s, @"queue: (\d)").Groups[1].Value;
                Fire(host, Balls(s).OrderBy(b => b.Y).First());
                string fired = host.Show();
                // Counts balls that were not on the settled screen and lie more than 20 px past
                // its greatest Y, i.e. the balls of a newly added row.
                rows.Add(Balls(fired).Count(b => b.Y > Balls(s).Max(o => o.Y) + 20 && !Balls(s).Any(o => o.Id == b.Id)));
                Assert.Equal(queue, Ready(fired).Type.ToString());
                Assert.Contains(Balls(fired), b => b.Id == ready.Id);
            }
            // A new top row on the fifth, sixth or seventh shot of level 1.
            Assert.True(rows.FindIndex(n => n > 5) >= 4 && rows.Count(n => n > 0) == 1, string.Join(" ", rows));
        }

        [Fact]
        public void BallFiredAtTheSideWallComesBackWithItsXFlipped()
        {
            using var host = NewGame();
            int id = Ready(host.Show()).Id;
            host.Do("touch 470 160;release 470 160");
            var path = new List<Ball>();
            for (int i = 0; i < 40; i++)
            {
                // Samples the fired ball every 20 ms over 40 screens. It must pass x 400 and later
                // come back under x 120, then end with Y above 400.
                path.AddRange(Balls(host.Show(20)).Where(b => b.Id == id));
            }
            int right = path.FindIndex(b => b.X > 400);
            Assert.True(right >= 0 && path.Skip(right).Any(b => b.X < 120), string.Join(" ", path));
            Assert.True(path.Last().Y > 400);
        }

        [Fact]
        public void BallFiredUnderAPairOfItsTypeJoinsThemAndAllThreeAreDestroyed()
        {
            using var host = NewGame();
            string s = host.Show();
            for (int shot = 0; shot < 30; shot++)
            {
                var target = MatchTarget(s);
                // The target and the balls of the ready type within 40 units of it. The match
                // counts as made when all of them have vanished or moved 30 units or more.
                var pair = Balls(s).Where(b => b.Type == Ready(s).Type && Units(b, target) < 40).ToList();
                Fire(host, target);
                s = host.Show(700);
                if (pair.Count > 1 && pair.All(b => !Balls(s).Any(o => o.Id == b.Id && Units(o, b) < 30)))
                {
                    // The match shows a non-zero score digit and puts the score at 3 or more.
                    Assert.Matches(@"text Digit: [1-9]", s);
                    Assert.True(Number(s, "ScoreText") >= 3);
                    // Rows are added while fewer than 28 balls (with the five queued) remain, until dark rows follow.
                    Assert.True(Balls(s).Count >= 23 || s.Contains("state=Dark"), s);
                    return;
                }
            }
            Assert.Fail("no pair of the ready type within 30 shots");
        }

        [Fact]
        public void QuickDestroysRaiseTheComboAndAwardSpecialBalls()
        {
            using var host = NewGame();
            bool special = false;
            // The |= keeps special true once a Bomb or Electro ball in play has shown on any
            // screen. Done also needs a Combo of 3 or more directly followed by a Modifier of 1 or
            // 2.
            PlayUntil(host, s => (special |= Regex.IsMatch(s, "spec=(Bomb|Electro) state=Game")) && Regex.IsMatch(s, @"Combo ([3-9]|\d\d)\ntext Modifier: [12]"), 40);
        }

        [Fact]
        public void BombFromTheButtonGoesOffWithItsNeighbours()
        {
            // A ball of type 1 beside the pair of type 0: the bomb, fired at the place under it and the pair's right ball, touches both.
            var other = ShopJobsTests.Ball(10, LayerType.Balls, BallState.Game, 54, 180);
            other.TypeId = 1;
            string shot = "touch 307 704\nwait 100\nrelease 307 704\nwait 100\nshow\nwait 700\nshow\n";
            // FireButton makes the ready ball a bomb before screen 0. The shot at 307 704 gives
            // screen 1 after 100 ms and screen 2 after a further 700 ms.
            var screens = HostRun.Screens(HostRun.Run("wait 3500\nclick PlayButton\nwait 500\nclick FireButton\nwait 100\nshow\n" + shot, ShopJobsTests.Prefs(ShopJobsTests.LastShotSave(other))));

            Assert.Equal("Bomb", Ready(screens[0]).Spec);
            Assert.Contains("ball 10 type=1 spec=Simple state=Game", screens[0]);
            // The Count text reads 2 once the bomb is fired.
            Assert.Contains("text Count: 2\n", screens[1]);
            // No ball in play is left, only the dark ones.
            Assert.DoesNotContain("state=Game", screens[2]);
            Assert.Contains("state=Dark", screens[2]);
        }

        [Fact]
        public void AGroupOfFiveAwardsAnElectroBall()
        {
            // The shot straight up joins two pairs of type 0 beside the pair, which here takes types 1 and 2; balls of other types take the award.
            var others = new[] { (10, 0, -36f, 148.8f), (11, 0, -54f, 180f), (12, 0, 36f, 148.8f), (13, 0, 54f, 180f), (14, 7, -72f, 211.18f), (15, 7, 72f, 211.18f), (16, 3, -90f, 180f), (17, 4, 90f, 180f) }.Select(b =>
            {
                var info = ShopJobsTests.Ball(b.Item1, LayerType.Balls, b.Item2 == 7 ? BallState.Dark : BallState.Game, b.Item3, b.Item4);
                info.TypeId = b.Item2;
                return info;
            });
            // Strips the "SavedGame=" prefix LastShotSave adds, decodes the save and turns balls 0
            // and 1 into types 1 and 2. The save is then encoded back under the same prefix.
            var save = DeserializeTool.DeserializeSaveGame(Convert.FromBase64String(ShopJobsTests.LastShotSave(others.ToArray()).Substring("SavedGame=".Length)));
            save.Balls.Where(b => b.Id < 2).ToList().ForEach(b => b.TypeId = b.Id + 1);
            var screens = HostRun.Screens(HostRun.Run("wait 3500\nclick PlayButton\nwait 500\nshow\ntouch 240 600\nwait 100\nrelease 240 600\nwait 700\nshow\n", ShopJobsTests.Prefs("SavedGame=" + Convert.ToBase64String(SerializeTool.SerializeSaveGame(save)))));

            // Eight coloured balls before the shot: 0, 1, 10 to 13, 16 and 17.
            Assert.Equal(8, Balls(screens[0]).Count(b => b.Type < 7));
            // After the shot the four type-0 balls and the ready ball are gone, leaving 0, 1, 16
            // and 17, and the Digit text reads 8.
            Assert.True(Balls(screens[1]).Count(b => b.Type < 7) == 4 && screens[1].Contains("text Digit: 8\n"), screens[1]);
            Assert.Contains("spec=Electro state=Game", screens[1]);
            Assert.DoesNotContain("spec=Bomb", screens[1]);
        }

        [Fact]
        public void ChainReachingTheBallSourceLosesAndTheGameGetsEasier()
        {
            using var host = NewGame();
            string s = host.Show();
            for (int shot = 0; shot < 100 && !s.Contains("LoseFrame"); shot++)
            {
                // Fires straight at 240 400 every 180 ms and reads a screen only on every fifth
                // shot, for at most 100 shots, until LoseFrame shows.
                host.Do("touch 240 400;release 240 400;wait 180");
                s = shot % 5 == 4 ? host.Show() : s;
            }
            s = host.Show(700);
            Assert.Contains("frames: BottomFrame LoseFrame\n", s);
            Assert.Contains("text Menu_Lose: Level failed\ntext LevelText: Level 1\ntext Menu_FreeBombs: Free bombs\ntext Menu_Replay: Replay\n", s);
            var prefs = File.ReadAllText(host.Prefs);
            // Losing changes the stored difficulty: CurrentForceMax is 6, and
            // CurrentBlackBallCount matches "1", any character, then 5 or 8.
            Assert.Contains("CurrentForceMax=6\n", prefs);
            Assert.Matches("CurrentBlackBallCount=1.[58]\n", prefs);
            host.Do("click ReplayButton");
            s = host.Show(1000);
            Assert.Contains("frames: GameFrame\n", s);
            // Replay starts level 1 again with its 12 balls.
            Assert.Equal(12, Balls(s).Count);
        }

        [Fact]
        public void TheChainAtTheSourceCountsTheJointsOfEveryLinkedBallOnce()
        {
            // Ball 7 hangs from ball 1 of a ring of six around ball 0, ball 8 from ball 2: 16 joints in all.
            var balls = BallCollection.Balls;
            // The private _tr field is filled by reflection with each object's own transform
            // before its JointCollection is built.
            var tr = typeof(global::Ball).GetField("_tr", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            for (int i = 0; i < 9; i++)
            {
                balls[i] = new UnityEngine.GameObject().AddComponent<global::Ball>();
                balls[i].Id = i;
                tr.SetValue(balls[i], balls[i].transform);
                balls[i].Joints = new JointCollection(balls[i], balls[i].transform, null);
            }
            // Each link is appended on both balls, so the eight links give 16 joints, which the
            // count from ball 7 must reach.
            foreach (var (a, b) in new[] { (0, 1), (0, 2), (0, 3), (0, 4), (0, 5), (0, 6), (1, 7), (2, 8) })
            {
                balls[a].Joints.AppendJoint(balls[b], null, false);
                balls[b].Joints.AppendJoint(balls[a], null, false);
            }
            try
            {
                Assert.Equal(16, balls[7].Joints.GetAllJointCount(new List<JointCollection>(), 15));
            }
            finally
            {
                // Empties the nine shared slots even when the assert fails.
                Array.Clear(balls, 0, 9);
            }
        }

        [Fact]
        public void ScoreDigitsHideAfterOneAndAHalfSeconds()
        {
            using var host = NewGame();
            // Plays until a score digit shows.
            string s = PlayUntil(host, t => t.Contains("text Digit:"));
            // Once the score has stood still for 1.7 s, its digits have hidden themselves.
            for (int i = 0; i < 10 && Number(s, "ScoreText") != Number(s = host.Show(1700), "ScoreText"); i++)
            {
            }
            Assert.DoesNotContain("text Digit:", s);
            // The multiplier hides 2.3 s after its last change.
            Assert.DoesNotContain("text Modifier:", host.Show(700));
        }

        [Fact]
        public void OnlyBombsAndElectroBallsCountAsSpecial()
        {
            var balls = BallCollection.Balls;
            foreach (var spec in new[] { SpecState.Simple, SpecState.Bomb, SpecState.Electro })
            {
                // Each spec goes to slot (int)spec - 1. The expected states are checked in slot
                // order Simple, Bomb, Electro.
                balls[(int)spec - 1] = new UnityEngine.GameObject().AddComponent<global::Ball>();
                balls[(int)spec - 1].SpecState = spec;
            }
            try
            {
                Assert.True(BallCollection.HasSpecBalls());
                BallCollection.AppendAllSpecBallsToDestroy();
                // Only the Bomb and Electro balls are marked Dead; the Simple ball keeps state
                // Queue.
                Assert.Equal(new[] { BallState.Queue, BallState.Dead, BallState.Dead }, balls.Take(3).Select(b => b.State));
                // With both special balls removed, HasSpecBalls must see only the Simple one.
                balls[1] = balls[2] = null;
                Assert.False(BallCollection.HasSpecBalls());
            }
            finally
            {
                Array.Clear(balls, 0, 3);
            }
        }

        [Fact]
        public void FirstRowsAvoidTheTypesOfTheirNeighbours()
        {
            // As BallContainer.AppendLine hands them over: the row before, with this row's left neighbour in front.
            var random = new RandomBalls(0, BallState.Game, null);
            // Eight slots, all 7 to start. Slot 7 stays 7 throughout, as the neighbour beyond the
            // last cell.
            var types = new[] { 7, 7, 7, 7, 7, 7, 7, 7 };
            // 280 draws make 40 rows of seven cells.
            for (int n = 0, left = 0; n < 280; n++)
            {
                int i = n % 7;
                if (i > 0)
                {
                    // Before cell i is drawn, slots 0 to i-1 hold this row and slots i to 6 the
                    // row before. E.g. at i = 3, slot 2 has just received cell 2's type, and slots
                    // 3 and 4 still hold the row before's cells 3 and 4.
                    types[i - 1] = left;
                }
                left = random.NextTypeId(false, types, i);
                // The drawn type differs from its left neighbour and from the two cells at i and
                // i+1 of the row before.
                Assert.DoesNotContain(left, new[] { i > 0 ? types[i - 1] : -1, types[i], types[i + 1] });
                // Cell 6 has no later draw to store it, so it is stored here.
                types[6] = i == 6 ? left : types[6];
            }
        }
    }
}
