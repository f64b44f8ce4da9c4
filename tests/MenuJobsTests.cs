/*
 * Plays the game through HostRun with text scripts of commands such as wait, click, touch,
 * release, key, slide, show, pause, resume and quit, plus a prefs file. Each test then checks the
 * screens printed by the script's show commands, the log lines, or the prefs left on disk. Board
 * and AssertSamePlaces split a screen comparison in two: ball types and ids must match exactly,
 * while positions only need to agree within a tolerance. Save-and-restore tests run the host twice
 * on one prefs path, so the second run reads what the first one wrote.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Game.Enums;
using Assets.Game.UI.Controls;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The menu jobs played through the host: new game, tutorial, save and resume, levels, settings,
    /// the language list and analytics.
    /// </summary>
    public class MenuJobsTests
    {
        /// <summary>
        /// Every script starts with this 3500 ms wait before its first command.
        /// </summary>
        private const string Menu = "wait 3500\n";
        /// <summary>
        /// Prefs line that marks the first tutorial as shown; runs without it start as a first run,
        /// as the tutorial test does.
        /// </summary>
        private const string Returning = "FirstTutorShowed=True\n";

        /// <summary>
        /// Writes the given lines into a fresh path from HostRun.NewPrefs and returns that path, to
        /// be handed to HostRun.Run.
        /// </summary>
        private static string Prefs(string text)
        {
            string prefs = HostRun.NewPrefs();
            File.WriteAllText(prefs, text);
            return prefs;
        }

        /// <summary>
        /// Builds count taps, each a touch and a release at one point followed by a wait; Shots(2,
        /// 380, 500, 400) gives "touch 380 500", "release 380 500", "wait 400" twice over.
        /// </summary>
        private static string Shots(int count, int x, int y, int ms)
        {
            return string.Concat(Enumerable.Repeat("touch " + x + " " + y + "\nrelease " + x + " " + y + "\nwait " + ms + "\n", count));
        }

        /// <summary>
        /// The board as types and ids: balls without positions, the ready ball, the queue and the score.
        /// </summary>
        private static string Board(string screen)
        {
            // Keeps only the ball, ready, queue and ScoreText lines and cuts each from " at ("
            // onward, so a line such as "ball 3 type=1 at (120,640)" becomes "ball 3 type=1" and
            // small position drift cannot break an equality check.
            return string.Join("\n", screen.Split('\n').Where(l => Regex.IsMatch(l, "^(ball|ready|queue|text ScoreText)")).Select(l => Regex.Replace(l, @" at \(.*", "")));
        }

        /// <summary>
        /// Every ball of the first screen lies within 50 px (less than a ball spacing) of the same ball in the second.
        /// </summary>
        private static void AssertSamePlaces(string before, string after)
        {
            // Groups are the ball id and its x and y; balls of the second screen are keyed by id,
            // so a duplicate id makes ToDictionary throw.
            var places = new Regex(@"ball (\d+) .* at \((\d+),(\d+)\)");
            var moved = places.Matches(after).Cast<Match>().ToDictionary(m => m.Groups[1].Value);
            foreach (Match m in places.Matches(before))
            {
                // A ball of the first screen missing from the second throws KeyNotFoundException
                // here, which also fails the test; for example, x 240 against 275 differs by 35
                // and passes.
                Match n = moved[m.Groups[1].Value];
                Assert.InRange(int.Parse(n.Groups[2].Value) - int.Parse(m.Groups[2].Value), -50, 50);
                Assert.InRange(int.Parse(n.Groups[3].Value) - int.Parse(m.Groups[3].Value), -50, 50);
            }
        }

        [Fact]
        public void PlayStartsTheSelectedLevelClampedToTheFirstUnfinished()
        {
            // Stars holds one digit per level, so "1" means only level 1 is won; SelectedLevel 7
            // is therefore cut back to level 2, the first unfinished one.
            var screens = HostRun.Screens(HostRun.Run(Menu + "show\nclick PlayButton\nwait 100\nshow\n", Prefs(Returning + "Stars=1\nSelectedLevel=7\n")));

            Assert.Contains("text LevelText: Level 2\n", screens[0]);
            Assert.Contains("frames: GameFrame\n", screens[1]);
            Assert.Contains("text LevelIndexText: 2\n", screens[1]);
            Assert.Contains("text ScoreText: 0\n", screens[1]);
            // Level 2's layout holds 22 balls, ids 0 to 21, so the ready ball is the 23rd.
            Assert.Matches(@"ready: 22 type=\d spec=Simple\nqueue: \d \d \d \d\n", screens[1]);
        }

        [Fact]
        public void TutorialPagesFromTheBarGoBackAndOnAFirstRunEscapeStartsTheGame()
        {
            // No prefs are given, so this is a first run; "click 2" and "click 0" pick bar pages
            // by index, giving the third page (Tutor3) and then the first.
            var screens = HostRun.Screens(HostRun.Run(Menu + "click QuestsButton\nshow\nclick 2\nshow\nclick 0\nshow\nclick CloseButton\nshow\nclick PlayButton\nkey Escape\nwait 300\nshow\n"));

            Assert.Contains("frames: TutorFrame\ntext Menu_Tutor1: Aim", screens[0]);
            Assert.Contains("frames: TutorFrame\ntext Menu_Tutor3: Bombs", screens[1]);
            Assert.Contains("text Menu_Tutor1: Aim", screens[2]);
            Assert.Contains("frames: BottomFrame SplashFrame\n", screens[3]);
            Assert.Contains("frames: GameFrame\n", screens[4]);
        }

        [Fact]
        public void PauseSavesAndPlayRestoresBoardQueueScoreAndRandomSequence()
        {
            string prefs = HostRun.NewPrefs();
            // The same two shots follow the save in the first run and the restore in the second,
            // so equal ready and queue lines afterwards show that the random sequence was restored
            // as well.
            string next = Shots(2, 380, 500, 400) + "show\n";
            var original = HostRun.Screens(HostRun.Run(Menu + "click PlayButton\nclick CloseButton\nwait 1500\n" + Shots(1, 100, 500, 3000) + "pause\nshow\nresume\n" + next, prefs));
            var restored = HostRun.Screens(HostRun.Run(Menu + "click PlayButton\nwait 100\nshow\n" + next, prefs));

            Assert.Contains("frames: GameFrame\n", restored[0]);
            Assert.Contains("ready:", original[0]);
            Assert.Equal(Board(original[0]), Board(restored[0]));
            AssertSamePlaces(original[0], restored[0]);
            // The shots must change the board, or the equal queues checked next would prove
            // nothing.
            Assert.NotEqual(Board(original[0]), Board(original[1]));
            Assert.Equal(Regex.Match(original[1], "ready.*\nqueue.*").Value, Regex.Match(restored[1], "ready.*\nqueue.*").Value);
        }

        [Fact]
        public void QuitSavesEscapeWaitsForTheCameraThenSavesAndPlayRestores()
        {
            string prefs = HostRun.NewPrefs();
            // The first run takes one shot, shows the board and quits; the second run restores
            // that board, waits, shows it again, then leaves with Escape and presses Play once
            // more.
            var first = HostRun.Screens(HostRun.Run(Menu + "click PlayButton\nclick CloseButton\nkey Escape\nshow\nwait 1500\n" + Shots(1, 300, 500, 3000) + "show\nquit\n", prefs));
            var second = HostRun.Screens(HostRun.Run(Menu + "click PlayButton\nwait 100\nshow\nwait 1500\nshow\nkey Escape\nshow\nclick PlayButton\nwait 100\nshow\n", prefs));

            // Escape is ignored while the camera still moves to the first rows.
            Assert.Contains("frames: GameFrame\n", first[0]);
            Assert.Equal(Board(first[1]), Board(second[0]));
            AssertSamePlaces(first[1], second[0]);
            Assert.Contains("frames: BottomFrame SplashFrame\n", second[2]);
            // Escape saved the game again in the second run, so this Play restores the board shown
            // just before it.
            Assert.Equal(Board(second[1]), Board(second[3]));
        }

        [Fact]
        public void AnUnreadableSaveIsDroppedAndPlayStartsANewGame()
        {
            // The SavedGame value cannot be read, so the game starts fresh instead of failing.
            string prefs = Prefs(Returning + "SavedGame=%%%\n");
            var screens = HostRun.Screens(HostRun.Run(Menu + "click PlayButton\nwait 100\nshow\n", prefs));

            Assert.Contains("text LevelIndexText: 1\n", screens[0]);
            // As with level 2 above, ready id 12 means a new level-1 layout of 12 balls, not a
            // restored board; the bad save is also gone from the prefs file.
            Assert.Matches(@"ready: 12 type=\d spec=Simple\nqueue: \d \d \d \d\n", screens[0]);
            Assert.DoesNotContain("SavedGame", File.ReadAllText(prefs));
        }

        [Fact]
        public void LevelsPageLeftAndRightAndOnlyPlayedOrFirstUnfinishedLevelsStart()
        {
            // Levels 1, 2 and 4 won, level 3 not: level 5 is locked, level 4 is open.
            var screens = HostRun.Screens(HostRun.Run(Menu + "click LevelsButton\nclick Item4\nclick LeftButton\nshow\nclick RightButton\nclick RightButton\nshow\nclick LeftButton\nshow\nclick Item3\nwait 100\nshow\n", Prefs(Returning + "Stars=3102\n")));

            Assert.Contains("frames: BottomFrame LevelsFrame\n", screens[0]);
            Assert.Contains("text Level: 1\n", screens[0]);
            Assert.Contains("text Level: 20\n", screens[0]);
            Assert.DoesNotContain("text Level: 21\n", screens[0]);
            Assert.Contains("text Level: 21\n", screens[1]);
            Assert.Contains("text Level: 40\n", screens[1]);
            Assert.DoesNotContain("text Level: 41\n", screens[1]);
            Assert.Contains("text Level: 1\n", screens[2]);
            // Item3 starts level 4, so items count from 0, and the earlier click on Item4 hit the
            // locked level 5 and left the levels frame up.
            Assert.Contains("frames: GameFrame\n", screens[3]);
            Assert.Contains("text LevelIndexText: 4\n", screens[3]);
        }

        [Fact]
        public void SettingsSaveTheSlidersAndCycleTheLanguageBothWays()
        {
            string prefs = HostRun.NewPrefs();
            var screens = HostRun.Screens(HostRun.Run(Menu + "click SettingsButton\nshow\nslide SoundSlider 0.3\nslide MusicSlider 0.9\nclick LeftButton\nshow\nclick RightButton\nclick RightButton\nshow\nclick LangButton\nshow\nclick BackButton\nshow\nclick BackButton\nshow\n"
                + "click SettingsButton\nclick LangButton\nkey Escape 200\nshow\n", prefs));

            Assert.Contains("frames: BottomFrame SettingsFrame\n", screens[0]);
            Assert.Contains("text LangDescription: ENG\n", screens[0]);
            // One Left from ENG shows TUR and two Rights from TUR show ARA, so ENG sits between
            // them in the cycle.
            Assert.Contains("text LangDescription: TUR\n", screens[1]);
            Assert.Contains("text LangDescription: ARA\n", screens[2]);
            Assert.Contains("frames: BottomFrame LanguageFrame\n", screens[3]);
            Assert.Contains("frames: BottomFrame SettingsFrame\n", screens[4]);
            Assert.Contains("frames: BottomFrame SplashFrame\n", screens[5]);
            // Escape held for a while goes back one frame only.
            Assert.Contains("frames: BottomFrame SettingsFrame\n", screens[6]);
            string saved = File.ReadAllText(prefs);
            Assert.Contains("SoundVolume=0.3\n", saved);
            Assert.Contains("MusicVolume=0.9\n", saved);
            Assert.Contains("Language=1\n", saved);
        }

        [Fact]
        public void ALanguageButtonTranslatesEveryFrameAndGoesBack()
        {
            // "click ru" presses a language button by its code; the later screens check that the
            // choice holds on the main menu and in the tutorial too.
            var screens = HostRun.Screens(HostRun.Run(Menu + "click SettingsButton\nclick LangButton\nclick ru\nshow\nclick BackButton\nshow\nclick QuestsButton\nshow\n"));

            Assert.Contains("frames: BottomFrame SettingsFrame\n", screens[0]);
            Assert.Contains("text Menu_Sound: Звук\n", screens[0]);
            Assert.Contains("text LangDescription: RUS\n", screens[0]);
            Assert.Contains("text Menu_Play: Играть\n", screens[1]);
            Assert.Contains("text LevelText: Уровень 1\n", screens[1]);
            Assert.Contains("text Menu_Tutor1: Прицельтесь", screens[2]);
            Assert.Contains("text Menu_Close: Закрыть\n", screens[2]);
        }

        [Fact]
        public void TextsTakeTheFontAndSizeOfTheirScriptWithoutStacking()
        {
            // The GameObject's name and the starting text are passed as they stand; the last
            // assert checks that Apply left the text untouched.
            var go = new GameObject("NotAKey");
            var text = go.AddComponent<TextMeshProUGUI>();
            text.fontSize = 40;
            text.text = "kept";
            var margin = go.AddComponent<TextMargin>();

            margin.Apply(LanguageCode.ar);
            // Sizes are worked out from the 40 set first: Arabic gives 50 and Japanese 45 rather
            // than a further step on top of 50, and after hi and then ru the font is Main at 40
            // again.
            Assert.Equal(("Arabic", 50f), (text.font.name, text.fontSize));
            margin.Apply(LanguageCode.ja);
            Assert.Equal(("Japan", 45f), (text.font.name, text.fontSize));
            margin.Apply(LanguageCode.hi);
            margin.Apply(LanguageCode.ru);
            Assert.Equal(("Main", 40f, "kept"), (text.font.name, text.fontSize, text.text));
        }

        [Fact]
        public void EveryShownFrameAndALostLevelAreReported()
        {
            // Seventy "1" digits mark levels 1 to 70 as won, and SelectedLevel 69 starts the level
            // that the log later reports as "lose level 70".
            string level70 = Returning + "Stars=" + new string('1', 70) + "\nSelectedLevel=69\n";
            // Each click opens one frame, and the 36 taps at (240,700), 250 ms apart, are expected
            // to lose the level.
            string output = HostRun.Run(Menu + "click LevelsButton\nclick BackButton\nclick SettingsButton\nclick LangButton\nclick BackButton\nclick BackButton\nclick QuestsButton\nclick CloseButton\nclick PlayButton\nwait 500\n" + Shots(36, 240, 700, 250) + "show\n", Prefs(level70));

            var events = Regex.Matches(output, "log: analytics (.*)").Cast<Match>().Select(m => m.Groups[1].Value);
            // Each frame is logged once when it is shown, in click order, after Pegi and Splash at
            // start-up; the lose event comes after the LoseFrame entry.
            Assert.Equal(new[] { "Pegi", "Splash", "Levels", "Splash", "Settings", "Language", "Settings", "Splash", "Tutor", "Splash", "Game", "Lose" }.Select(f => "frame " + f + "Frame").Append("lose level 70"), events);
            Assert.Contains("frames: BottomFrame LoseFrame\n", HostRun.Screens(output)[0]);
        }
    }
}
