/*
 * Starts a fresh Play in each test and steers it with command scripts. Results are read back from
 * the printed output, the PlayerPrefs dump, the analytics event list and the server-state.json
 * file in the Play's own data folder. One test writes that file and a pref before running, so the
 * server's answer at login sets the player's role.
 */
using System.IO;
using logic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Launch, intro, title, the application messages (background, focus, quit) and the server's account.
    public class LaunchTests
    {
        /// <summary>
        /// Like Play.Launch but picks hero SG, clicking it twice before Yes, and waits a different
        /// amount of time.
        /// </summary>
        const string NewHero = "wait 5\ntap\nwait 2\nclick /Game/SelectHero/Inside/SG\nclick /Game/SelectHero/Inside/SG\n"
            + "click /Game/YesNo/Inside/Yes\nwait 3\n";
        const string Go = "click /Game/ReadyHeartChecker/Inside/Start/Go\nwait 2\n";
        /// <summary>
        /// One trip to the background and back.
        /// </summary>
        const string Background = "pause on\npause off\n";

        /// <summary>
        /// The pause screen is judged visible by its Animator's "show" flag, not by whether the
        /// object is active.
        /// </summary>
        static bool Shown(string path) => global::Player.Lookup(path).GetComponent<Animator>().GetBool("show");

        static List<KeyValuePair<string, IDictionary<string, object>>> Events => UnityEngine.Analytics.Analytics.Events;

        /// <summary>
        /// Reads the whole file as text, so tests match the JSON by substring or regex and the
        /// field order matters.
        /// </summary>
        static string ServerState() => File.ReadAllText(Path.Combine(global::Player.DataDir, "server-state.json"));

        [Fact]
        public void LaunchCountsAndLogsInToTheServer()
        {
            var play = new Play();
            string first = play.Run("frames 1\nscene\nprefs");
            Assert.Contains("INTRO", first);
            Assert.Contains("TotalLaunchCount = 1", first);
            Assert.Contains("Analytics.launchCount = 1", first);
            Assert.Matches("\"logins\":1,.*\"hero\":0,\"lc\":1", ServerState());
        }

        [Fact]
        public void IntroLeadsToTitleAndATapToHeroChoice()
        {
            var play = new Play();
            play.Run("wait 5");
            Assert.Equal("OPENING", play.Scene);
            string shown = play.Run("tap\nwait 3\nprint /Game/SelectHero");
            Assert.Equal("SELECTSTAGE", play.Scene);
            Assert.Contains("Ddotty", shown);
        }

        [Fact]
        public void BackgroundDuringARunPausesItAndASecondTripClosesThePause()
        {
            var play = new Play();
            // A background trip at the Ready screen, before Go, brings up no pause with a Resume
            // option.
            string ready = play.Run(NewHero + Background + "print /Game/Pause");
            Assert.DoesNotContain("Resume", ready);
            // After 60 s the stage's Dist pref is still missing, so the run stayed paused.
            string paused = play.Run(Go + Background + "print /Game/Pause\nwait 60\nprefs");
            Assert.Contains("Text: Right-hand mode", paused);
            Assert.DoesNotContain("Stage.W1.S1.Dist", paused);
            Assert.True(Shown("/Game/Pause"));
            // A second background trip hides the pause, and the run goes on to write Dist 10000.
            string quirk = play.Run(Background + "wait 60\nprefs");
            Assert.False(Shown("/Game/Pause"));
            Assert.Contains("Stage.W1.S1.Dist = 10000", quirk);
        }

        // Focus lost and quit come in the same frame: the time still on its way is not sent twice.
        [Fact]
        public void FocusTimeReachesTheServerOnce()
        {
            var play = new Play();
            string prefs = play.Run("wait 10\nfocus off\nquit\nframes 2\nprefs");
            Assert.Contains("Analytics.focusTime = 9", prefs);
            Assert.Contains("Analytics.remainedFocusTime = 0", prefs);
            Assert.Contains("\"focusTime\":9,", ServerState());
            // In the second session the server's focusTime must equal whatever total the pref now
            // holds.
            prefs = play.Run("focus on\nwait 5\nfocus off\nframes 2\nprefs");
            Assert.Contains("Analytics.remainedFocusTime = 0", prefs);
            Assert.Contains("\"focusTime\":" + PlayerPrefs.GetInt("Analytics.focusTime") + ",", ServerState());
            Assert.Contains(Events, e => e.Key == "focusData" && (int)e.Value["time"] == 9);
            // Leaving a stage sends its log.
            play.Run(NewHero + "click /Game/ReadyHeartChecker/Inside/BackBtn\nwait 3");
            Assert.Contains(Events, e => e.Key == "stageData" && (int)e.Value["fullIndex"] == 101);
        }

        // The server names this player a tester: every stage is open.
        [Fact]
        public void TesterRoleFromTheServerUnlocksEveryStage()
        {
            var play = new Play();
            // The SRID pref and the user entry with role Tester are both written before the first
            // Run, so the login reads them.
            PlayerPrefs.SetString("SRID", "tester");
            File.WriteAllText(Path.Combine(global::Player.DataDir, "server-state.json"),
                "{\"users\":{\"tester\":{\"role\":\"Tester\",\"logins\":0,\"focusTime\":0}},\"confirms\":{},\"purchases\":[]}");
            string shown = play.Run(NewHero + "click /Game/ReadyHeartChecker/Inside/BackBtn\nwait 3\n"
                + "print /Game/SelectStage/Inside/Scroll/Viewport/Content/Page1/StageItem(Clone)#4/Locked");
            Assert.Contains("Locked (inactive)", shown);
        }
    }
}
