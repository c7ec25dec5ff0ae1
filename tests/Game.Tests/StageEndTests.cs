/*
 * Drives whole runs through a scripted Play and checks the screens and saved prefs when a stage
 * ends. The areas covered are the interstage shop buying with coins or, when short, with diamonds;
 * game over; the Complete screen's grade and coins; pause, resume, restart and exit; and the ways
 * back to stage select. Each test builds a new Play, optionally seeds PlayerData through Saved and
 * misc.G.random, then calls Run with command strings built from the constants here and Play's
 * Title and Go. Run returns the text that print and prefs emitted, and Item and Price read values
 * out of it for later commands and expected sums. Later Run calls on the same Play continue where
 * the earlier ones stopped.
 */
using System.Text.RegularExpressions;
using logic;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    // The end of a run: interstage shop, coins for diamonds, game over, complete, pause, back to stage select.
    public class StageEndTests
    {
        /// <summary>
        /// Clicks the same hero item twice, ten frames apart, and confirms Yes; the tests that
        /// start with it then press Go without opening a stage tile, so the script ends on stage
        /// 1's Ready screen.
        /// </summary>
        const string NewHero = "wait 5\ntap\nwait 2\nclick /Game/SelectHero/Inside/Ddotty\nframes 10\n"
            + "click /Game/SelectHero/Inside/Ddotty\nframes 10\nclick /Game/YesNo/Inside/Yes\nwait 3\n";
        /// <summary>
        /// The tests using this expect the Pause panel to be open afterwards: its buttons are
        /// clicked next and the run does not finish while it waits.
        /// </summary>
        const string ToPause = Go + "wait 3\npause on\npause off\n";
        const string Shop = "/Game/InterstageShop/InterstageShop/";
        const string ShopBuy = "/Game/ShopBuy/ShopBuy/";
        /// <summary>
        /// Waits for Complete's Off animation as well as the Back click, so the scene check that
        /// follows sees stage select.
        /// </summary>
        const string CompleteBack = "click /Game/Complete/Back\nwait 1\nanim /Game/Complete Off\nwait 2\n";

        /// <summary>
        /// Picks a tile by its clone index, e.g. Stage(2) clicks "StageItem(Clone)#2/Back", then
        /// waits 3 s for the Ready screen.
        /// </summary>
        static string Stage(int n) => "click /Game/SelectStage/Inside/Scroll/Viewport/Content/Page1/StageItem(Clone)#" + n + "/Back\nwait 3\n";

        // A player who picked a hero and cleared the first stages of chapter 1 in an earlier session.
        static Play Saved(int cleared, int coins)
        {
            var play = new Play();
            PlayerData.setHero(1);
            // A Dist of 10000 is what a finished run leaves, as the asserts after full runs show;
            // Saved(2, 0) writes it for S1 and S2 only.
            for (int s = 1; s <= cleared; s++) PlayerData.setStageValue("W1", "S" + s, "Dist", 10000);
            PlayerData.setVillageCoins(coins);
            return play;
        }

        // The shop's item number whose name is shown as name, else 0.
        static int Item(string shop, string name)
        {
            // Matches only one-digit item numbers, e.g. "Item2\n    Name: Heart\n" gives 2;
            // returns 0 when the name is not on offer.
            Match m = Regex.Match(shop, @"Item(\d)\n\s*Name: " + Regex.Escape(name) + "\n");
            return m.Success ? int.Parse(m.Groups[1].Value) : 0;
        }

        /// <summary>
        /// Takes the first "Cnt:" in the text and drops thousands separators, so "Cnt: 1,200" gives
        /// 1200; with no match int.Parse gets an empty string and throws.
        /// </summary>
        static int Price(string buy) => int.Parse(Regex.Match(buy, @"Cnt: ([\d,]+)").Groups[1].Value.Replace(",", ""));

        [Fact]
        public void InterstageShopSellsABoostAndTheRunGoesOn()
        {
            var play = Saved(1, 1000);
            string shop = play.Run(Title + Stage(2) + Go + "wait 6\nprint /Game/InterstageShop");
            Assert.Matches(@"Item1\n\s*Name: \S+\n\s*Coin: \d+\n\s*Item2", shop);
            // ShopBuy is printed before Buy so that Price can read the item's cost from the same
            // output.
            string buy = play.Run("click " + Shop + "Item1\nprint /Game/ShopBuy\nclick " + ShopBuy + "Buy\nprefs");
            Assert.Contains("VillageCoins = " + (1000 - Price(buy)), buy);
            // The Result pattern is two numbers joined by a colon, unlike stage 1's "12/15".
            string end = play.Run("wait 40\nprint /Game/Complete/CompleteInfo/Result");
            Assert.Matches(@"Result: \d+:\d+", end);
        }

        [Fact]
        public void ShortCoinsAreBoughtWithDiamonds()
        {
            var play = Saved(1, 50);
            string buy = play.Run(Title + Stage(2) + Go + "wait 6\nclick " + Shop + "Item1\nprint /Game/ShopBuy\nclick " + ShopBuy + "Buy\nprint /Game/BuyCoins");
            // Coins are short by lack and bought at 100 per diamond, rounded up: a price of 250
            // leaves 200 short and costs 2 diamonds, while 120 leaves 70 short and costs 1.
            int lack = Price(buy) - 50, dias = (lack + 99) / 100;
            Assert.Contains("Desc: You need " + lack + " more coins. Buy coins with diamonds?", buy);
            Assert.Contains("Diamonds\n        Cnt: " + dias, buy);
            string prefs = play.Run("click /Game/BuyCoins/Inside/Buy\nprefs");
            // The 15 is the diamond count this test expects a saved player to start with.
            Assert.Contains("Diamonds = " + (15 - dias), prefs);
            // The diamonds buy whole hundreds and the item is then paid for: a price of 120 leaves
            // 50 + 100 - 120 = 30.
            Assert.Contains("VillageCoins = " + (50 + dias * 100 - Price(buy)), prefs);
        }

        [Fact]
        public void GameOverSavesTheDistanceAndRetries()
        {
            var play = Saved(2, 0);
            PlayerData.setStageValue("W1", "S3", "Dist", 9000);
            // A game over lands back on the Ready screen, so the scene stays GAME.
            string shown = play.Run(Title + Stage(3) + Go + "wait 30\nprint /Game/ReadyHeartChecker/Inside/StageInfo\nprefs");
            Assert.Equal("GAME", play.Scene);
            // PrevDist 4531 out of 10000 is shown as 45%.
            Assert.Contains("PrevDist: 45%", shown);
            // The earlier 9000 is kept because the failed run reached only 4531.
            Assert.Contains("Stage.W1.S3.Dist = 9000", shown);
            Assert.Contains("Stage.W1.S3.PrevDist = 4531", shown);
            Assert.Contains("CollectedItems.ring = 3", shown);
            // One play heart is spent on Go.
            Assert.Contains("PlayHearts = 6", shown);
        }

        [Fact]
        public void CompleteGradesTheRunBanksCoinsAndBackLeaves()
        {
            var play = new Play();
            string shown = play.Run(NewHero + Go + "wait 40\nprint /Game/Complete/CompleteInfo\nprefs");
            Assert.Contains("Result: 12/15", shown);
            Assert.Contains("Coins: 60", shown);
            // 15 - 12 = 3 coins short of the top grade.
            Assert.Contains("Text: 3 more for 3 stars!", shown);
            Assert.Contains("Stage.W1.S1.BestGrade = 2", shown);
            // Stage 1 is the only graded stage, so its 2 stars are the whole sum.
            Assert.Contains("SumOfStars = 2", shown);
            Assert.Contains("VillageCoins = 60", shown);
            shown = play.Run(CompleteBack + "print /Game/SelectStage/Inside/ChapterInfo/StarStatus");
            Assert.Equal("SELECTSTAGE", play.Scene);
            Assert.Contains("StarCount: 2/8", shown);
        }

        [Fact]
        public void PauseHoldsTheRunUntilResume()
        {
            var play = new Play();
            // The Pause panel is printed before the Sound click, so it shows the state on entry;
            // the 40 s wait happens while paused.
            string shown = play.Run(NewHero + ToPause + "print /Game/Pause/Inside\nwait 40\nprint /Game/Complete/CompleteInfo/Result\n"
                + "click /Game/Pause/Inside/Sound/On\nprefs");
            // On is the active button on entry, and clicking it sets OptionSound to 0.
            Assert.Contains("Sound\n    On\n    Off (inactive)", shown);
            Assert.Contains("print: no object /Game/Complete/CompleteInfo/Result", shown);
            Assert.Contains("OptionSound = 0", shown);
            Assert.Contains("Result: 12/15", play.Run("click /Game/Pause/Inside/Resume\nwait 40\nprint /Game/Complete/CompleteInfo/Result"));
        }

        [Fact]
        public void PauseRestartsOrExits()
        {
            var play = new Play();
            // Restart returns to the Ready screen of the same stage, keeping the distance reached
            // as PrevDist.
            string shown = play.Run(NewHero + ToPause + "click /Game/Pause/Inside/Restart\nwait 3\nprint /Game/ReadyHeartChecker/Inside/StageInfo\nprefs");
            Assert.Equal("GAME", play.Scene);
            Assert.Contains("PrevDist: 37%", shown);
            // The coins from the run before the restart are in the prefs, and exiting after the
            // next run brings them to 60.
            Assert.Contains("VillageCoins = 30", shown);
            shown = play.Run(ToPause + "click /Game/Pause/Inside/Exit\nwait 3\nprefs");
            Assert.Equal("SELECTSTAGE", play.Scene);
            Assert.Contains("VillageCoins = 60", shown);
        }

        [Fact]
        public void ReadyBackAndAndroidBackReturnToStageSelect()
        {
            var play = new Play();
            play.Run(NewHero + "click /Game/ReadyHeartChecker/Inside/BackBtn\nwait 3");
            Assert.Equal("SELECTSTAGE", play.Scene);
            play.Run(Stage(1));
            Assert.Equal("GAME", play.Scene);
            // Escape is the key sent for the device back button.
            play.Run("key Escape\nwait 3");
            Assert.Equal("SELECTSTAGE", play.Scene);
        }

        [Fact]
        public void ShopRefusesAFullHeartThenGoRunsOn()
        {
            var play = Saved(1, 1000);
            misc.G.random = new System.Random(SeedWithHeart);
            // Two hearts count as full here, so the Heart purchase is refused.
            PlayerData.setHearts(2);
            string shop = play.Run(Title + Stage(2) + Go + "wait 6\nprint /Game/InterstageShop");
            int heart = Item(shop, "Heart");
            Assert.NotEqual(0, heart);
            string shown = play.Run("click " + Shop + "Item" + heart + "\nclick " + ShopBuy + "Buy\nprint /Game/Confirm/Inside/Desc\nprefs");
            Assert.Contains("Desc: Your hearts are full.", shown);
            Assert.Contains("VillageCoins = 1000", shown);
            // Ok closes the refusal, Cancel leaves the buy panel and Go resumes the run with coins
            // unchanged.
            shown = play.Run("click /Game/Confirm/Inside/Ok\nclick " + ShopBuy + "Cancel\nclick " + Shop + "Go\nwait 40\nprint /Game/Complete/CompleteInfo/Result\nprefs");
            Assert.Matches(@"Result: \d+:\d+", shown);
            Assert.Contains("Stage.W1.S2.Dist = 10000", shown);
        }

        const int SeedWithHeart = 1;

        [Fact]
        public void BuyCoinsWithoutDiamondsBuysNothing()
        {
            var play = Saved(1, 50);
            PlayerData.setDiamonds(0);
            // The BuyCoins Buy is clicked with no diamonds, which opens LackOfDiamondsConfirm
            // instead of buying.
            string shown = play.Run(Title + Stage(2) + Go + "wait 6\nclick " + Shop + "Item1\nclick " + ShopBuy + "Buy\n"
                + "click /Game/BuyCoins/Inside/Buy\nprint /Game/LackOfDiamondsConfirm\nprefs");
            Assert.Contains("LackOfDiamondsConfirm\n  Inside\n    Close\n    Shop", shown);
            Assert.Contains("Diamonds = 0", shown);
            Assert.Contains("VillageCoins = 50", shown);
        }

        [Fact]
        public void CompleteKeepsABetterGrade()
        {
            var play = new Play();
            PlayerData.setHero(1);
            // A plain Go run of stage 1 grades 2, as the Complete test shows, so a stored 3 must
            // survive.
            PlayerData.setStageValue("W1", "S1", "BestGrade", 3);
            string shown = play.Run(Title + Stage(1) + Go + "wait 40\nprefs");
            Assert.Contains("Stage.W1.S1.BestGrade = 3", shown);
            Assert.Contains("SumOfStars = 3", shown);
            Assert.Contains("Stage.W1.S1.Dist = 10000", shown);
        }
    }
}
