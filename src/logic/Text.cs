/*
 * Holds every string the interface shows as mutable static fields, grouped by screen. Format
 * strings take string.Format arguments in the order their trailing comments give, and several use
 * them out of order. The arrays are read by an enum's int value or a popup argument. The three
 * dictionaries map a boost, item or monster key to the plural word that goes inside sentences, and
 * item and monster names also carry a "default" key.
 */
using System.Collections.Generic;

namespace logic
{
    // Every string the interface shows. {n} are string.Format arguments, as the comment after each gives them.
    public static class Text
    {
        // Ready
        public static string go = "GO!";
        public static string remainedHeart = "x {0}"; // hearts
        /// <summary>
        /// {1} comes before {0}, so Format(disabledGo, 30, 5) gives "+5 hearts in 30 s".
        /// </summary>
        public static string disabledGo = "+{1} hearts in {0} s"; // seconds, hearts
        public static string btnRefillPlayHeartsByDias = "+{0} hearts"; // hearts
        public static string btnRefillPlayHeartsByAd = "Watch an ad\n+{0} hearts"; // hearts
        public static string refillingPlayHearts = "Out of hearts! Wait, and {0} hearts come back."; // hearts
        public static string opponent = "your rival";
        public static string stageInfo_time = "Reach the goal before {0}!"; // hero
        /// <summary>
        /// A plural from itemNames fits {1}: Format(stageInfo_item, "DT", "rings") gives "Collect
        /// more rings than DT!".
        /// </summary>
        public static string stageInfo_item = "Collect more {1} than {0}!"; // hero, item
        public static string stageInfo_monster = "Defeat more {1} than {0}!"; // hero, monster
        public static string stageInfo_coin = "Collect {0} coins!"; // coins
        public static string over = "OVER";
        public static string waitingForServer = "Waiting for the server...";
        /// <summary>
        /// Takes no argument, unlike the minute and second forms below.
        /// </summary>
        public static string remainedTime_1hour = "over an hour";
        public static string remainedTime_min = "{0} min"; // minutes
        public static string remainedTime_sec = "{0} s"; // seconds
        /// <summary>
        /// Format(eventStageExplain, 3, 10, "5 min") gives "Rewards given: 3 / 10" and, on a second
        /// line, "Time left: 5 min".
        /// </summary>
        public static string eventStageExplain = "Rewards given: {0} / {1}\nTime left: {2}"; // given, limit, time left
        public static string eventStageExplainEnd = "This event is over.";

        // Complete
        public static string completeLackDesc = "{1} more for {0} stars!"; // next grade, count
        /// <summary>
        /// {2:00} pads to two digits, so Format(completeLackTimeDesc, 3, 1, 5) gives "1.05 s faster
        /// for 3 stars!". The hundredths must stay within 0..99 to read as a decimal part.
        /// </summary>
        public static string completeLackTimeDesc = "{1}.{2:00} s faster for {0} stars!"; // next grade, seconds, 1/100 s
        /// <summary>
        /// The rank comes first in the sentence: Format(eventStageSuccess, 100, 7) gives "Event
        /// cleared! You are 7 of 100."
        /// </summary>
        public static string eventStageSuccess = "Event cleared! You are {1} of {0}."; // limit, rank
        public static string coin = "{0} coins"; // coins
        public static string diamond = "{0} diamonds"; // diamonds

        // Select stage, select hero, notice
        public static string decide = "Pick!";
        public static string needStars = "Collect {0} stars"; // stars
        public static string worldUnlockDesc = "{0} more stars open the next chapter, or unlock it now:"; // stars
        public static string count = "x {0}"; // count
        public static string eventStageLimit = "{0} / {1}"; // given, limit
        public static string noticeReward_Confirm = "OK";
        public static string noticeReward_Dia = "Get {0} diamonds"; // count
        public static string noticeReward_Coin = "Get {0} coins"; // count
        public static string noticeReward_Boost_DC = "Get {0} double coins"; // count
        public static string noticeReward_Boost_SH = "Get {0} shields"; // count
        public static string noticeReward_EventStage = "Play";

        // Shop and options
        public static string buyCoinsDesc = "You need {0} more coins. Buy coins with diamonds?"; // coins
        public static string buyDiamondsDesc = "Get diamonds!";
        /// <summary>
        /// A boostNames value fits {0}: Format(earnBoost, "shields", 2, 5) gives "You got 2
        /// shields! (5 in all)".
        /// </summary>
        public static string earnBoost = "You got {1} {0}! ({2} in all)"; // boost, count, total
        public static string successToBuyDiamondsByAd = "Thanks for watching!\nYou got {0} diamonds."; // diamonds
        public static string successToBuyDiamondsByCash = "Payment done.\nYou got {0} diamonds."; // diamonds
        public static string successToBuyDiamondsByCoins = "You spent {0} coins\nand got {1} diamonds."; // coins, diamonds
        public static string leftHandMode = "Left-hand mode";
        public static string rightHandMode = "Right-hand mode";

        // by BaseHero.HeroType; NONE is empty
        public static string[] heroNames = { "", "DT", "SG", "TK", "PH" };

        // by view.ConfirmPopup.Type
        public static string[] confirmPopup = {
            "",
            "You don't need that now.",
            "Your hearts are full.",
            "That boost is already on.",
            "The ad could not be shown. Please try again later.",
            "The shop is not available now.",
            "A new chapter is open!",
            "Chapter clear! Here are your diamonds.",
            "Chapter clear! A new chapter is open, and here are your diamonds.",
            "Not enough coins.",
            "Thank you for your purchase!",
            "You cleared the last chapter! More are coming.",
            "Great!"
        };

        // by YESNO argument: 3..6 = the hero (HeroType + 2), 7 = unlock the next chapter
        public static string[] yesNoPopup = {
            "Are you sure?",
            "Are you sure?",
            "Are you sure?",
            "Play as DT?",
            "Play as SG?",
            "Play as TK?",
            "Play as PH?",
            "Unlock the next chapter with diamonds?"
        };

        // by Version.CheckResult
        public static string[] versionUpConfirm = {
            "You have the latest version.",
            "A new version is out.",
            "Please update to the new version.",
            "This version is no longer supported. Please update."
        };

        /// <summary>
        /// Keys must match exactly as written. Reading a missing key with the indexer throws
        /// KeyNotFoundException, while TryGetValue returns false instead.
        /// </summary>
        public static Dictionary<string, string> boostNames = new Dictionary<string, string> {
            { "boostMaget", "magnets" },
            { "boostInvincibility", "invincibility boosts" },
            { "boostDoubleCoins", "double coins" },
            { "boostShield", "shields" }
        };

        public static Dictionary<string, string> itemNames = new Dictionary<string, string> {
            { "default", "items" },
            { "coin", "coins" },
            { "ring", "rings" },
            { "bit", "bits" }
        };

        /// <summary>
        /// The default comparer is case-sensitive, so each key is found only with the
        /// capitalisation shown, for example "Bee" but "slime".
        /// </summary>
        public static Dictionary<string, string> monsterNames = new Dictionary<string, string> {
            { "default", "monsters" },
            { "slime", "slimes" },
            { "Bee", "bees" },
            { "Skull", "skulls" },
            { "creeper", "creepers" }
        };
    }
}
