/*
 * Checks chapter-clear rewards and unlocking, the diamond shop's cash and ad purchases, the
 * notice's coin reward and event stage, the Play Games, community and video buttons, and the
 * version prompt, by running Play scripts and matching printed text and prefs. Saved writes
 * cleared stages and best grades right after a new Play, so the title reads them as the saved
 * game. Some tests also set static switches (SettingsForNetwork.isTestNotice, Billing.paid,
 * Application.version) or write server-state.json into the Play's data folder before running;
 * Billing.paid and Application.version are restored in finally blocks.
 */
using System.IO;
using System.Linq;
using logic;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    // Chapter rewards and unlock, the diamond shop (cash and ad), the notice and its event stage,
    // Google Play Games, the community and video hub, and the version prompt.
    public class ShopAndNoticeTests
    {
        /// <summary>
        /// Holds the shop rows Item1, Item2 and ItemFree, each bought through its BuyByCash button.
        /// </summary>
        const string Items = "/Game/BuyDiamonds/Inside/Scroll/Viewport/Content/";
        const string Shop = "click " + In + "Bottom/ShopBtn\nwait 1\n";
        /// <summary>
        /// The notice's confirm buttons: ConfirmCoin claims the coin reward, and ConfirmEventStage
        /// opens the event stage.
        /// </summary>
        const string Confirms = In + "ChapterInfo/Notice/Confirms/";
        const string Ok = "click /Game/Confirm/Inside/Ok\nwait 1\n";
        const string Unlock = "click " + In + "ChapterInfo/BuyUnlock\nwait 1\n";
        /// <summary>
        /// Confirms the event stage, waits for its Ready screen and presses Go.
        /// </summary>
        const string PlayEvent = "click " + Confirms + "ConfirmEventStage\nwait 6\nclick /Game/ReadyHeartChecker/Inside/Start/Go\n";
        /// <summary>
        /// Waits out the event run, prints the result dialog's text and closes it, then leaves
        /// Complete with its animator taken to Off.
        /// </summary>
        const string EventBack = "wait 15\nprint /Game/Confirm/Inside/Desc\n" + Ok + "click /Game/Complete/Back\nwait 1\nanim /Game/Complete Off\nwait 3\n";

        // A saved game with hero DT and chapter 1's first stages cleared with these best grades.
        static Play Saved(params int[] grades)
        {
            var play = new Play();
            PlayerData.setHero(1);
            // grades[i] belongs to stage S(i+1) of W1; each listed stage is also marked cleared by
            // a Dist of 10000.
            for (int i = 0; i < grades.Length; i++)
            {
                PlayerData.setStageValue("W1", "S" + (i + 1), "Dist", 10000);
                PlayerData.setStageValue("W1", "S" + (i + 1), "BestGrade", grades[i]);
            }
            return play;
        }

        [Fact]
        public void ClearingAChapterWithItsStarsPaysOnceAndOpensTheNext()
        {
            // The grades add up to 3+3+2+0 = 8 stars, the "Collect 8 stars" the next chapter's
            // lock asks for, so the title pays the chapter clear.
            var play = Saved(3, 3, 2, 0);
            string shown = play.Run(Title + "print /Game/Confirm/Inside/Desc\n" + Ok + "print " + In + "ChapterInfo\nprefs");
            Assert.Contains("Desc: Chapter clear! A new chapter is open, and here are your diamonds.", shown);
            Assert.Contains("ChapterDesc: Spring Valley", shown);
            // With Saved's starting balance of 15, shown in the shop test, the clear pays 10
            // diamonds.
            Assert.Contains("Diamonds = 25", shown);
            // Going back to the title and tapping in again leaves the balance at 25, so the reward
            // is paid only once.
            string again = play.Run("click " + In + "SelectChapter/Back/BackBtn\nwait 1\ntap\nwait 3\nprefs");
            Assert.Equal("SELECTSTAGE", play.Scene);
            Assert.Contains("Diamonds = 25", again);
        }

        // A chapter bought open earlier: clearing the one before pays without a new opening; the last one just says so.
        [Fact]
        public void ABoughtChapterAndTheLastChapterEachGetTheirOwnClearMessage()
        {
            var play = Saved(3, 3, 2, 0);
            // W2 already unlocked and opened means the clear message drops the "new chapter is
            // open" part but still pays.
            PlayerData.setChapterUnlocked("W2", 1);
            PlayerData.setStageValue("W2", "", "Opened", 1);
            string bought = play.Run(Title + "print /Game/Confirm/Inside/Desc\nprefs");
            Assert.Contains("Desc: Chapter clear! Here are your diamonds.", bought);
            Assert.Contains("Diamonds = 25", bought);

            // W1 completed, W2 opened and played last, and both W2 stages cleared with grade 2 (4
            // stars, the 0/4 shown for Spring Valley) make W2 the last chapter cleared.
            play = Saved(3, 3, 2, 0);
            PlayerData.setStageValue("W1", "", "Completed", 1);
            PlayerData.setStageValue("W2", "", "Opened", 1);
            PlayerData.setLastPlayedChapterIndex(1);
            PlayerData.setStageValue("W2", "S1", "Dist", 10000);
            PlayerData.setStageValue("W2", "S1", "BestGrade", 2);
            PlayerData.setStageValue("W2", "S2", "Dist", 10000);
            PlayerData.setStageValue("W2", "S2", "BestGrade", 2);
            // Constructing PortalToGame computes its static flags, which here ask for the
            // last-chapter message and give no reward.
            new PortalToGame(null);
            Assert.True(PortalToGame.NeedToShowLastChapterClear);
            Assert.Equal(0, PortalToGame.NeedToGiveReward);
            // W2's Completed is set to 0 before the title run; the run ends with it at 1 and no
            // diamonds in the prefs.
            PlayerData.setStageValue("W2", "", "Completed", 0);
            string last = play.Run(Title + "print /Game/Confirm/Inside/Desc\nprefs");
            Assert.Contains("Desc: You cleared the last chapter! More are coming.", last);
            Assert.Contains("Stage.W2..Completed = 1", last);
            Assert.DoesNotContain("Diamonds", last);
        }

        [Fact]
        public void TheNextChapterTileShowsItsLocksUntilStarsAreCollected()
        {
            // Saved(3) has only 3 stars, so the next-chapter tile on Page2 shows both locks,
            // BuyUnlock stays hidden, and clicking the tile moves to Spring Valley.
            string shown = Saved(3).Run(Title + "print " + In + "Scroll/Viewport/Content/Page2\nprint " + In + "ChapterInfo/BuyUnlock\n"
                + "click " + In + "Scroll/Viewport/Content/Page2/StageItemGoToChapter(Clone)/Back\nwait 1\nprint " + In + "ChapterInfo");
            Assert.Contains("Locked\n      Lock1", shown);
            Assert.Contains("Lock2Text: Collect 8 stars", shown);
            Assert.Contains("BuyUnlock (inactive)", shown);
            Assert.Contains("ChapterDesc: Spring Valley\n  StarStatus\n    StarCount: 0/4", shown);
        }

        [Fact]
        public void DiamondsUnlockTheNextChapterOfAClearedOne()
        {
            // Four grade-1 clears give 4 stars, 4 short of 8, which leaves the diamond unlock as
            // the other way in.
            var play = Saved(1, 1, 1, 1);
            PlayerData.setDiamonds(40);
            string shown = play.Run(Title + "print " + In + "ChapterInfo/UnlockDesc\n" + Unlock + "print /Game/YesNo/Inside/Desc\n"
                + "click /Game/YesNo/Inside/Yes\nwait 2\nprint /Game/Confirm/Inside/Desc\n" + Ok + "print " + In + "ChapterInfo/ChapterDesc\nprefs");
            Assert.Contains("Text: 4 more stars open the next chapter, or unlock it now:", shown);
            Assert.Contains("Desc: Unlock the next chapter with diamonds?", shown);
            Assert.Contains("Desc: A new chapter is open!", shown);
            Assert.Contains("ChapterDesc: Spring Valley", shown);
            // 40 - 10 = 30 diamonds spent on the unlock.
            Assert.Contains("Diamonds = 10", shown);
            Assert.Contains("Stage.W2..Unlocked = 1", shown);
        }

        [Fact]
        public void AShortBalanceForTheUnlockLeadsToTheDiamondShop()
        {
            var play = Saved(1, 1, 1, 1);
            // Saved's 15 diamonds fall short of the unlock's 30, so LackOfDiamondsConfirm opens
            // instead of the YesNo, and its Shop button leads to BuyDiamonds.
            string shown = play.Run(Title + Unlock + "print /Game/YesNo/Inside/Desc\nclick /Game/LackOfDiamondsConfirm/Inside/Shop\nwait 1\n"
                + "print /Game/BuyDiamonds/Inside/Desc\nprint " + In + "ChapterInfo/ChapterDesc\nprefs");
            Assert.DoesNotContain("Unlock the next chapter", shown);
            Assert.Contains("Desc: Get diamonds!", shown);
            // The refused unlock leaves the chapter on Green Road, and no Unlocked pref is
            // written.
            Assert.Contains("ChapterDesc: Green Road", shown);
            Assert.DoesNotContain("Unlocked", shown);
        }

        [Fact]
        public void BuyingDiamondsWithMoneyIsRefusedByTheUnpaidStore()
        {
            // With Billing.paid unset, the purchase is declined and the balance stays at Saved's
            // 15.
            string shown = Saved(1).Run(Title + Shop + "print " + Items + "Item1\nclick " + Items + "Item1/BuyByCash\nwait 1\n"
                + "print /Game/Confirm/Inside/Desc\nprint " + In + "Bottom/Currency/Diamond");
            Assert.Contains("Cnt: 30", shown);
            Assert.Contains("Cnt: 1,200", shown);
            Assert.Contains("Purchase failed: diamonds_30 PaymentDeclined", shown);
            Assert.Contains("Desc: The shop is not available now.", shown);
            Assert.Contains("Diamonds: 15", shown);
        }

        [Fact]
        public void APaidPurchaseAddsItsDiamonds()
        {
            // Billing.paid is static and is reset in finally, so a failed assertion cannot leave
            // later tests with paid purchases.
            UnityEngine.Purchasing.Billing.paid = true;
            try
            {
                string shown = Saved(1).Run(Title + Shop + "click " + Items + "Item2/BuyByCash\nwait 1\nprint /Game/Confirm/Inside/Desc\nprefs");
                Assert.DoesNotContain("Purchase failed", shown);
                Assert.Contains("Desc: Payment done.\\nYou got 100 diamonds.", shown);
                // 15 + 100 from Item2 = 115.
                Assert.Contains("Diamonds = 115", shown);
            }
            finally
            {
                UnityEngine.Purchasing.Billing.paid = false;
            }
        }

        [Fact]
        public void ARewardedAdGivesFreeDiamondsOncePerHour()
        {
            var play = Saved(1);
            // After the ad is watched, the dialog is closed and the shop reopened, so the second
            // click finds ItemFree closed.
            string shown = play.Run(Title + Shop + "click " + Items + "ItemFree/BuyByCash\nwait 1\nprint /Game/Confirm/Inside/Desc\n"
                + Ok + "click /Game/BuyDiamonds/Inside/Close\nwait 1\n" + Shop + "click " + Items + "ItemFree/BuyByCash\nprefs");
            Assert.Contains("Unity Ads: rewardedVideo watched", shown);
            Assert.Contains("Desc: Thanks for watching!\\nYou got 3 diamonds.", shown);
            Assert.Contains("ItemFree/BuyByCash is not active and interactable", shown);
            // 15 + 3 from the ad = 18.
            Assert.Contains("Diamonds = 18", shown);
        }

        [Fact]
        public void TheFreeDiamondAdOpensAgainOnlyAfterItsCoolDown()
        {
            // The two ages bracket 3600 seconds: an ad shown 3590 s ago keeps ItemFree closed, and
            // one shown 3610 s ago opens it.
            foreach (var (ago, open) in new[] { (3590L, false), (3610L, true) })
            {
                var play = Saved(1);
                PlayerData.setRewardedAdLastShownTime(misc.Helper.GetUtcSec() - ago);
                string shown = play.Run(Title + Shop + "click " + Items + "ItemFree/BuyByCash\nprefs");
                Assert.Equal(open, shown.Contains("Diamonds = 18"));
                Assert.Equal(!open, shown.Contains("not active and interactable"));
            }
        }

        [Fact]
        public void TheNoticeRewardIsClaimedOnce()
        {
            // Claims the coin notice, then reopens the notice and tries to claim again.
            string shown = Saved(1).Run(Title + "print " + In + "ChapterInfo/Notice\nclick " + Confirms + "ConfirmCoin\nwait 1\n"
                + "print " + In + "ChapterInfo/NoticeBtn\nclick " + In + "ChapterInfo/NoticeBtn\nclick " + Confirms + "ConfirmCoin\nprefs");
            Assert.Contains("Text: Welcome to the winter festival!\\nHave some coins on us.", shown);
            Assert.Contains("ConfirmCoin\n      Text: Get 500 coins", shown);
            Assert.Contains("Noti (inactive)", shown);
            Assert.Contains("ConfirmCoin is not active and interactable", shown);
            Assert.Contains("VillageCoins = 500", shown);
            // The claim is stored under the notice's timestamp key, and the second try finds
            // ConfirmCoin closed with coins still at 500.
            Assert.Contains("Notice.1796083200000.isConfirmed = 1", shown);
        }

        [Fact]
        public void AnEventStageNoticeRunsItsStageAndPaysAThreeStarClear()
        {
            var play = Saved(1);
            // isTestNotice makes the served notice the event-stage one, keyed 1796860800000 in
            // server-state.json.
            SettingsForNetwork.isTestNotice = true;
            string shown = play.Run(Title + "print " + In + "ChapterInfo/Notice/Info\n" + PlayEvent + "print /Game/ReadyHeartChecker/Inside/StageTitle\n"
                + EventBack + "print " + In + "ChapterInfo\nprefs");
            // The limit counts claims under the event's key: 0 before this clear and 1 after it.
            Assert.Contains("Limit\n      Text: 0 / 100", shown);
            Assert.Contains("EventTitle: Snow Dash", shown);
            Assert.Contains("Desc: Event cleared! You are 1 of 100.\\n300 coins", shown);
            Assert.Equal("SELECTSTAGE", play.Scene);
            Assert.Contains("Text: 1 / 100", shown);
            Assert.Contains("Noti (inactive)", shown);
            Assert.Contains("Stage.EVENT.E1.BestGrade = 3", shown);
            Assert.Contains("VillageCoins = 360", shown);
        }

        [Fact]
        public void AnEventStageMissedOrAtItsLimitPaysNothing()
        {
            var play = Saved(1);
            SettingsForNetwork.isTestNotice = true;
            // Pressing Up half a second in makes the run end without the reward: the scene stays
            // GAME, no isConfirmed pref is stored and coins stay at 0.
            string missed = play.Run(Title + PlayEvent + "wait 0.5\npress /Interface/UpBtn\nwait 0.2\nrelease /Interface/UpBtn\n" + EventBack + "prefs");
            Assert.Equal("GAME", play.Scene);
            Assert.Contains("TotalPlayCount = 2", missed);
            Assert.DoesNotContain("isConfirmed", missed);
            Assert.Contains("VillageCoins = 0", missed);

            play = Saved(1);
            SettingsForNetwork.isTestNotice = true;
            // One hundred other ids under the event's key fill its limit of 100 before the title
            // loads.
            string others = string.Join(",", Enumerable.Range(0, 100).Select(i => "\"p" + i + "\""));
            File.WriteAllText(Path.Combine(global::Player.DataDir, "server-state.json"),
                "{\"users\":{},\"confirms\":{\"1796860800000\":[" + others + "]},\"purchases\":[]}");
            // With the limit full, the notice is hidden and ConfirmEventStage does not respond, so
            // the scene stays on stage select.
            string full = play.Run(Title + "print " + In + "ChapterInfo\nclick " + Confirms + "ConfirmEventStage\nwait 3");
            Assert.Contains("Text: 100 / 100", full);
            Assert.Contains("Noti (inactive)", full);
            Assert.Contains("ConfirmEventStage is not active and interactable", full);
            Assert.Equal("SELECTSTAGE", play.Scene);
        }

        [Fact]
        public void GooglePlayGamesSignsInShowsAchievementsAndSignsOut()
        {
            var play = Saved(1);
            // Signing in swaps GPGLoginBtn for AchievementBtn, and the Option dialog's Google
            // switch then shows Off with On inactive.
            string shown = play.Run(Title + "click " + In + "Bottom/GPGLoginBtn\nwait 1\nprint " + In + "Bottom\nclick " + In + "Bottom/AchievementBtn\n"
                + "click " + In + "ChapterInfo/OptionBtn\nwait 1\nclick /Game/Option/Inside/Google/On\nwait 1\nprint /Game/Option/Inside/Google\nprefs");
            // The signed-in name is the machine's user name, and the ID is "local-" plus that
            // name.
            string name = System.Environment.UserName;
            Assert.Contains("UserName: " + name, shown);
            Assert.Contains("AchievementBtn\n  GPGLoginBtn (inactive)", shown);
            Assert.Contains("Play Games: achievements shown", shown);
            Assert.Contains("On (inactive)\n  Off\n", shown);
            Assert.Contains("GoogleUserName = " + name, shown);
            Assert.Contains("GoogleID = local-" + name, shown);
        }

        [Fact]
        public void TheCommunityAndVideoHubOpen()
        {
            // Both buttons only print a line each, which is what the test checks.
            string shown = Saved(1).Run(Title + "click " + In + "Bottom/CafeBtn\nclick " + In + "Bottom/EveryplayBtn");
            Assert.Contains("GLink: community home opened", shown);
            Assert.Contains("Everyplay: video hub opened", shown);
        }

        [Fact]
        public void AnOlderVersionIsAskedToUpdateOnComingFromTheTitle()
        {
            // Application.version is static, so it is saved and restored in finally, and the
            // closing check runs on the real version.
            string version = UnityEngine.Application.version;
            UnityEngine.Application.version = "0.9.0.0";
            try
            {
                var play = Saved(1);
                string shown = play.Run(Title + "print /Game/VersionUpConfirm/Inside/Desc");
                Assert.Contains("Desc: This version is no longer supported. Please update.", shown);
            }
            finally
            {
                UnityEngine.Application.version = version;
            }
            // With the version restored, a new saved game reaches stage select without the update
            // prompt.
            Assert.DoesNotContain("Please update", Saved(1).Run(Title + "print /Game/VersionUpConfirm/Inside/Desc"));
        }
    }
}
