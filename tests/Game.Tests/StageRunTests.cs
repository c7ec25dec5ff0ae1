using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    // Building and running a stage and what its hero and status views show, each driven from launch through the Player.
    public class StageRunTests
    {
        const string Ready = "/Game/ReadyHeartChecker/Inside";
        const string Tile = "click /Game/SelectStage/Inside/Scroll/Viewport/Content/Page1/StageItem(Clone)#";
        // A run of W1/S1 that takes the lane-2 coins (up after the first row, down before the hole).
        const string JumpRun = Go + "wait 2\n" + Up + "wait 0.6\n" + Down + "wait 10\n";
        const string Die = Go + "wait 0.5\n" + Down + "wait 4\n";
        // W1/S1 plain, the notice's 500 coins, then W1/S2 up to its interstage shop.
        const string ToShop = Go + "wait 12\n" + Back + "click /Game/SelectStage/Inside/ChapterInfo/Notice/Confirms/ConfirmCoin\nwait 1\n"
            + Tile + "2/Back\nwait 4\n" + Go + "wait 3\nprint /Game/InterstageShop\n";
        // W1/S1 to S3 cleared (S3 jumps over its trap), then W1/S4's Ready screen.
        const string ToS4 = Go + "wait 12\n" + Back + Tile + "2/Back\nwait 4\n" + Go + "wait 3\nclick /Game/InterstageShop/InterstageShop/Go\nwait 14\n" + Back
            + Tile + "3/Back\nwait 4\n" + Go + "wait 2.8\n" + Up + "wait 1.4\n" + Down + "wait 10\n" + Back + Tile + "4/Back\nwait 4\nprint " + Ready + "/StageInfo\n";

        static string Prefs(Play play) => play.Run("prefs");

        [Fact]
        public void PickingAHeroBuildsTheFirstStageFromItsFiles()
        {
            var play = new Play();
            string ready = play.Run(Launch + "print " + Ready);
            Assert.Equal("GAME", play.Scene);
            Assert.Contains("Stage: Coin Trail", ready);
            Assert.Contains("Desc: Collect 15 coins!", ready);   // 4 snippet rows of 3 and 3 placed coins
            Assert.Contains("HeartCountText: x 7", ready);
        }

        [Fact]
        public void ReadyBackLeavesFreeAndGoSpendsOnePlayHeart()
        {
            var play = new Play();
            string record = play.Run(Launch + "click " + Ready + "/RecordPlay/Off\nprint " + Ready + "/RecordPlay");
            Assert.Contains("On\n  Off (inactive)", record);
            play.Run("click " + Ready + "/BackBtn\nwait 3");
            Assert.Equal("SELECTSTAGE", play.Scene);
            Assert.DoesNotContain("PlayHearts", Prefs(play));
            play.Run(Tile + "1/Back\nwait 4\n" + Go + "wait 12");
            Assert.Contains("PlayHearts = 6", Prefs(play));
            Assert.Contains("Result: 12/15", play.Run("print /Game/Complete/CompleteInfo"));
        }

        [Fact]
        public void OutOfPlayHeartsGoIsRefusedUntilDiamondsOrAnAdRefill()
        {
            var play = new Play();
            string die7 = string.Concat(Enumerable.Repeat(Die, 7));
            string shown = play.Run(Launch + die7 + "print " + Ready + "\n" + Go);
            Assert.Contains("HeartCountText: x 0", shown);
            Assert.Matches("DisabledGo\n      Text: \\+5 hearts in 1[12][0-9] s", shown);
            Assert.Contains("Go is not active and interactable", shown);
            Assert.Contains("PlayHearts = 0", Prefs(play));

            shown = play.Run("click " + Ready + "/Refill/Buy\nprint " + Ready + "/Start");
            Assert.Contains("HeartCountText: x 7", shown);
            Assert.Matches("Diamonds = 5\n(.*\n)*PlayHearts = 7\n", Prefs(play));

            // 5 diamonds are short of 10: the buy is refused; the ad still refills.
            play.Run(die7 + "click " + Ready + "/Refill/Buy");
            Assert.Matches("Diamonds = 5\n(.*\n)*PlayHearts = 0\n", Prefs(play));
            Assert.Contains("watched", play.Run("click " + Ready + "/Refill/FreeHeart"));
            Assert.Contains("PlayHearts = 7", Prefs(play));
        }

        [Fact]
        public void TwoMinutesAfterRunningOutFiveHeartsComeBack()
        {
            var play = new Play();
            play.Run(Launch + string.Concat(Enumerable.Repeat(Die, 7)));
            // The device clock moves on: the countdown started 121 s ago.
            long start = long.Parse(PlayerPrefs.GetString("PlayHeartsRefillStartTime"));
            PlayerPrefs.SetString("PlayHeartsRefillStartTime", (start - 121).ToString());
            string shown = play.Run("wait 0.5\nprint " + Ready);
            Assert.Contains("HeartCountText: x 5", shown);
            Assert.Contains("Refill (inactive)", shown);
            Assert.Contains("PlayHeartsRefillingNow = 0", Prefs(play));
        }

        [Fact]
        public void GoSpendsNoStoredBoostWhenNoneIsReserved()
        {
            var play = new Play();
            play.Run(Launch + Go + "wait 12");
            string prefs = Prefs(play);
            Assert.DoesNotContain("Boost.", prefs);   // the three stored of each stay
            Assert.Contains("Stage.W1.S1.Dist = 10000", prefs);
        }

        [Fact]
        public void JumpsUpAndDownTakeBothLanesCoins()
        {
            var play = new Play();
            play.Run(Launch + JumpRun);
            Assert.Contains("Result: 15/15", play.Run("print /Game/Complete/CompleteInfo"));
            Assert.Contains("Stage.W1.S1.BestGrade = 3", Prefs(play));
            play.Run(Back);
            Assert.Equal("SELECTSTAGE", play.Scene);
        }

        [Fact]
        public void HoleDropsTheHeroAndBelowLaneOneIsDeathAndRestart()
        {
            var play = new Play();
            // Up early and stay: the lane-2 coins, then the hole drops the hero to lane 1's last rows.
            play.Run(Launch + Go + "wait 1.6\n" + Up + "wait 12");
            Assert.Contains("Result: 9/15", play.Run("print /Game/Complete/CompleteInfo"));

            play = new Play();
            string ready = play.Run(Launch + Go + "wait 1\n" + Down + "wait 4\nprint " + Ready + "/StageInfo");
            Assert.Equal("GAME", play.Scene);
            Assert.Matches("PrevDist: [1-9][0-9]?%", ready);
            Assert.Matches("Stage.W1.S1.PrevDist = [1-9][0-9]+\n", Prefs(play));
        }

        [Fact]
        public void AnUpPressedInTheAirActsOnLandingToReachLaneThreeWhereThePetKillsTheSlime()
        {
            var play = new Play();
            play.Run(Launch + Go + "wait 1.6\n" + Up + "frames 6\n" + Up + "wait 12");
            Assert.Contains("Result: 1/15", play.Run("print /Game/Complete/CompleteInfo"));
            Assert.Contains("CollectedMonsters.slime = 1", Prefs(play));
        }

        // Plays up to W1/S2's interstage shop and gives the commands that buy the named boost there.
        static string BuyAtShop(Play play, string boost)
        {
            misc.G.random = new System.Random(3);
            string shop = play.Run(Launch + ToShop);
            Match m = Regex.Match(shop, @"(Item\d)\n\s*Name: " + boost + "\n");
            Assert.True(m.Success, boost + " not offered:\n" + shop);
            return "click /Game/InterstageShop/InterstageShop/" + m.Groups[1].Value + "\nclick /Game/ShopBuy/ShopBuy/Buy\nwait 0.5\n";
        }

        // Buys the named boost at W1/S2's interstage shop, jumps onto the fire's lane and runs on.
        static Play BuyAndRunIntoFire(string boost)
        {
            var play = new Play();
            play.Run(BuyAtShop(play, boost) + Up + "wait 10");
            return play;
        }

        [Fact]
        public void AShopHeartLetsTheBurntHeroRespawnAndFinish()
        {
            Play play = BuyAndRunIntoFire("Heart");
            Assert.Equal("GAME", play.Scene);
            Assert.Contains("Stage.W1.S2.Dist = 10000", Prefs(play));
        }

        [Fact]
        public void TheShopStarMakesTheHeroProofAgainstFire()
        {
            Play play = BuyAndRunIntoFire("Star");
            Assert.Contains("Stage.W1.S2.Dist = 10000", Prefs(play));
        }

        [Fact]
        public void WithoutABoostTheFireKillsAndTheStageRestarts()
        {
            var play = new Play();
            play.Run(Launch + ToShop + "click /Game/InterstageShop/InterstageShop/Go\nwait 0.5\n" + Up + "wait 10");
            Assert.Matches("Stage.W1.S2.Dist = [1-9][0-9]{2,3}\n", Prefs(play));
        }

        [Fact]
        public void ThePetKillsTheSlimesOnTheHerosLane()
        {
            var play = new Play();
            play.Run(Launch + ToS4 + Go + "wait 14");
            Assert.Contains("Result: 4 : 4", play.Run("print /Game/Complete/CompleteInfo"));
            Assert.Contains("CollectedMonsters.slime = 4", Prefs(play));
        }

        // The heroes view: the hero and the rival stand where their bodies are, the rival's chat shows
        // on the Ready and Complete screens, an up press lifts the hero's object a lane, and the hero
        // blinks while it is invincible after a respawn.
        [Fact]
        public void TheHeroAndRivalAreShownWhereTheyRunWithTheRivalsChatAndTheHeroBlinksAfterARespawn()
        {
            var play = new Play();
            string ready = play.Run(Launch + ToS4 + "print /Entities/OtherHero\npos /Entities/Hero\npos /Entities/OtherHero\n");
            Assert.Contains("OtherHero\n  Chat\n    Text: Catch me if you can!", ready);
            Assert.Equal(At(ready, 0), At(ready, 1));
            Assert.Contains("Chat\n    Text: Not bad!", play.Run(Go + "wait 14\nprint /Entities/OtherHero"));

            play = new Play();
            string lanes = play.Run(Launch + Go + "wait 1\n" + Up + "wait 1\npos /Entities/Hero\n" + Up + "wait 1\npos /Entities/Hero");
            Assert.Equal(logic.Common.lanesYDistance, At(lanes, 1).y - At(lanes, 0).y, 1);

            play = new Play();
            play.Run(BuyAtShop(play, "Heart") + Up);
            var hero = global::Player.Lookup("/Entities/Hero").GetComponent<SpriteRenderer>();
            int hidden = 0;
            for (int i = 0; i < 600; i++)
            {
                play.Run("frames 1");
                if (!hero.enabled) hidden++;
            }
            Assert.InRange(hidden, 30, 180);
            Assert.True(hero.enabled);
        }

        // The n-th position that pos printed.
        static Vector3 At(string printed, int n)
        {
            Match m = Regex.Matches(printed, @" at \(([-\d.]+), ([-\d.]+), ([-\d.]+)\)")[n];
            return new Vector3(float.Parse(m.Groups[1].Value), float.Parse(m.Groups[2].Value), float.Parse(m.Groups[3].Value));
        }

        // The status view: lives, coins, distance and the goal's count follow the run; a time goal's
        // timer runs and stops at the goal; a shop boost shows under Boost and its alert comes 3 s
        // before its 30 s end.
        [Fact]
        public void TheStatusWidgetsFollowTheRunTheTimerAndTheBoosts()
        {
            var play = new Play();
            string run = play.Run(Launch + Go + "wait 2\nprint /Status/Fadable");
            Assert.Contains("Life: x 1\n  Dist: 16\n  Coin: 15\n  Timer (inactive): \n  GoalCount: 3/15\n  VS (inactive)", run);
            Assert.Contains("Life: x 0", play.Run(Down + "wait 0.5\nprint /Status/Fadable/Goal"));

            play = new Play();
            string bought = play.Run(BuyAtShop(play, "x2") + "print /Status/Fadable\n");
            Assert.Contains("GoalCount (inactive)", bought);
            Assert.Contains("boostDoubleCoins\n      Alert (inactive)", bought);
            string running = play.Run("wait 1\nprint /Status/Fadable/Timer");
            string atGoal = play.Run("wait 16\nprint /Game/Complete/CompleteInfo/Result\nprint /Status/Fadable/Timer");
            Assert.NotEqual(Regex.Match(bought, "Timer: .*").Value, running.Trim());
            Assert.NotEqual(running, atGoal);
            Assert.EndsWith(play.Run("wait 2\nprint /Status/Fadable/Timer"), atGoal);
            Assert.Contains("boostDoubleCoins\n    Alert (inactive)", play.Run("wait 7\nprint /Status/Fadable/Boost"));
            Assert.Contains("boostDoubleCoins\n    Alert\n", play.Run("wait 1.5\nprint /Status/Fadable/Boost"));
            Assert.Contains("boostDoubleCoins (inactive)", play.Run("wait 3\nprint /Status/Fadable/Boost"));
        }

        [Fact]
        public void TheRecordedRivalIsTheFirstListedHeroUnlikeThePlayers()
        {
            var play = new Play();
            Assert.Contains("Desc: Defeat more slimes than SG!", play.Run(Launch + ToS4));
            play = new Play();
            string sg = play.Run(Launch.Replace("Ddotty", "SG") + ToS4);
            Assert.Contains("Desc: Defeat more slimes than DT!", sg);
        }
    }
}
