using System.Collections.Generic;
using System.IO;
using System.Linq;
using logic;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    // The flow and service rules: a notice's end, an event stage's limit and end at its Ready
    // screen, the testers' unlock, and the stage log's first clear and furthest stage.
    public class ServiceRulesTests
    {
        const string Ready = "/Game/ReadyHeartChecker/Inside/";

        static string Tile(int n) => "click " + In + "Scroll/Viewport/Content/Page1/StageItem(Clone)#" + n + "/Back\nwait 4\n";

        // A saved game with hero DT and chapter 1's first stages cleared.
        static Play Saved(int cleared = 1)
        {
            var play = new Play();
            PlayerData.setHero(1);
            for (int s = 1; s <= cleared; s++) PlayerData.setStageValue("W1", "S" + s, "Dist", 10000);
            return play;
        }

        // Runs from the title to the frame the served notice arrives, before the drawer reads it.
        static Notice.Detail ToNotice(Play play)
        {
            Notice.CurrentNotice = null;   // an earlier test's
            play.Run("wait 5\ntap");
            for (int i = 0; i < 300 && (play.Scene != "SELECTSTAGE" || Notice.CurrentNotice == null); i++) play.Run("frames 1");
            Assert.NotNull(Notice.CurrentNotice);
            return Notice.CurrentNotice;
        }

        static long PastMs => System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 60000;

        [Fact]
        public void ANoticeWhoseEndHasPassedIsNeitherShownNorPaid()
        {
            var play = Saved();
            ToNotice(play).endTimestamp = PastMs;
            string shown = play.Run("wait 3\nprint " + In + "ChapterInfo\nclick " + In + "ChapterInfo/NoticeBtn\nclick " + In
                + "ChapterInfo/Notice/Confirms/ConfirmCoin\nprefs");
            Assert.DoesNotContain("winter festival", shown);
            Assert.Contains("Noti (inactive)", shown);
            Assert.Contains("NoticeBtn is not active and interactable", shown);
            Assert.DoesNotContain("VillageCoins", shown);
            Assert.DoesNotContain("Notice.", shown);
        }

        // The event stage's notice showed room when picked; by its Ready screen the last place went, or its time ran out.
        [Fact]
        public void TheEventReadyScreenRefusesGoOnceTheLimitIsReachedOrTheEndHasPassed()
        {
            foreach (bool full in new[] { true, false })
            {
                var play = Saved();
                SettingsForNetwork.isTestNotice = true;
                string others = string.Join(",", Enumerable.Range(0, 99).Select(i => "\"p" + i + "\""));
                File.WriteAllText(Path.Combine(global::Player.DataDir, "server-state.json"),
                    "{\"users\":{},\"confirms\":{\"1796860800000\":[" + others + "]},\"purchases\":[]}");
                Notice.Detail notice = ToNotice(play);
                Assert.Contains("Text: 99 / 100", play.Run("wait 3\nprint " + In + "ChapterInfo/Notice/Info"));
                if (full)
                {
                    string error;
                    Server.GameServer.Handle("https://game-api.example/prod/confirmnotice", System.Text.Encoding.UTF8.GetBytes(
                        "{\"srid\": \"p99\", \"timestamp\": 1796860800000}"), new Dictionary<string, string> { { "x-api-key", "k" } }, out error);
                }
                else
                {
                    notice.endTimestamp = PastMs;
                }
                string shown = play.Run("click " + In + "ChapterInfo/Notice/Confirms/ConfirmEventStage\nwait 6\nprint " + Ready + "StageTitle\nprint "
                    + Ready + "Start\n" + Go + "wait 3\nprefs");
                Assert.Equal("GAME", play.Scene);
                Assert.Contains(full ? "Rewards given: 100 / 100\\nTime left: over an hour" : "Rewards given: 99 / 100\\nTime left: 0 s", shown);
                Assert.Contains("This event is over.", shown);
                Assert.Contains("Text: OVER", shown);
                Assert.DoesNotContain("PlayHearts", shown);
            }
        }

        // Testers see every chapter and stage open; that is no clear or opening: no reward, no notice, nothing kept.
        [Fact]
        public void UnlockAllOpensEveryChapterWithoutRewardOrOpeningNotice()
        {
            var play = Saved();
            Settings.unlockAll = true;
            string shown = play.Run(Title + "print /Game/Confirm/Inside/Desc\nclick " + In + "BackBtn\nclick " + In
                + "SelectChapter/Back/Scroll/Viewport/Content/Page1/ChapterItem(Clone)#2\nprint " + In + "ChapterInfo/ChapterDesc\nprint "
                + In + "Scroll/Viewport/Content/Page1\nprefs");
            Assert.DoesNotContain("Desc: ", shown.Substring(0, shown.IndexOf("ChapterDesc")));
            Assert.Contains("ChapterDesc: Spring Valley", shown);
            Assert.DoesNotContain("Locked\n", shown);
            Assert.DoesNotContain("Stage.W2", shown);
            Assert.DoesNotContain("Diamonds", shown);
            play.Run("click " + In + "Scroll/Viewport/Content/Page1/StageItem(Clone)#2/Back\nwait 4");
            Assert.Equal("GAME", play.Scene);
        }

        // A stage's first clear is logged once with its grade; the furthest stage started never goes back.
        [Fact]
        public void TheStageLogKeepsTheFirstClearOnceAndTheFurthestStage()
        {
            int from = GameAnalyticsSDK.GameAnalytics.events.Count;
            var play = Saved(2);
            string prefs = play.Run(Title + Tile(3) + "click " + Ready + "BackBtn\nwait 3\n" + Tile(1) + Go + "wait 12\n" + Back + Tile(1) + Go
                + "wait 12\nprefs");
            Assert.Contains("Stage.W1.S1.BestGrade = 2", prefs);
            Assert.Contains("Analytics.maxStageFullIndex = 103", prefs);
            Assert.Contains("Analytics.stageCount = 3", prefs);
            List<string> events = GameAnalyticsSDK.GameAnalytics.events.Skip(from).ToList();
            Assert.Single(events, e => e.Contains("FirstGrade:"));
            Assert.Contains(events, e => e.Contains("FirstGrade:W1S1:2"));
        }
    }
}
