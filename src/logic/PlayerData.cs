/*
 * Reads and writes the player's saved values through PlayerPrefs, each under a string key made of
 * a fixed prefix plus any names or ids passed in. Every setter goes through setInt or setString,
 * and both save right away, so each change is written at once. Longs are kept as text and parsed
 * back, reading 0 when missing. Setting a stage's BestGrade also keeps the SumOfStars total in
 * step.
 */
using System;
using UnityEngine;

namespace logic
{
    // The player's saved data, kept in PlayerPrefs. A value never saved reads as its first-launch value.
    public static class PlayerData
    {
        // currency
        public static int getVillageCoins() { return getInt("VillageCoins", 0); }
        public static void setVillageCoins(int coins) { setInt("VillageCoins", coins); }
        public static int getDiamonds() { return getInt("Diamonds", Common.InitialDiamonds); }
        public static void setDiamonds(int diamonds) { setInt("Diamonds", diamonds); }

        /// <summary>
        /// Each boost has its own key, so a name never saved reads InitialBoostAmount rather than
        /// 0.
        /// </summary>
        public static int getBoostAmount(string name) { return getInt("Boost." + name, Common.InitialBoostAmount); }
        public static void setBoostAmount(string name, int amount) { setInt("Boost." + name, amount); }

        // play hearts
        public static int getPlayHeartsCount() { return getInt("PlayHearts", Common.InitialPlayHearts); }
        public static void setPlayHeartsCount(int count) { setInt("PlayHearts", count); }
        public static int getInfinitePlayHearts() { return getInt("InfinitePlayHearts", 0); }
        public static int getPlayHeartsRefillingNow() { return getInt("PlayHeartsRefillingNow", 0); }
        public static void setPlayHeartsRefillingNow(int on) { setInt("PlayHeartsRefillingNow", on); }
        /// <summary>
        /// Times are seconds held in a long, stored as text because PlayerPrefs stores only 32-bit
        /// ints.
        /// </summary>
        public static long getPlayHeartsRefillStartTime() { return getLong("PlayHeartsRefillStartTime"); }
        public static void setPlayHeartsRefillStartTime(long sec) { setLong("PlayHeartsRefillStartTime", sec); }
        public static long getRewardedAdLastShownTime() { return getLong("RewardedAdLastShownTime"); }
        public static void setRewardedAdLastShownTime(long sec) { setLong("RewardedAdLastShownTime", sec); }

        // lives carried from one run to the next
        public static int getHearts() { return getInt("Hearts", Common.heroStartLife); }
        public static void setHearts(int hearts) { setInt("Hearts", hearts); }

        // progress
        public static int getStageValue(string chapterId, string stageId, string key)
        {
            // Keys are joined with dots: chapter c1, stage s2 and key BestGrade give
            // Stage.c1.s2.BestGrade; a chapter's own values have an empty stage id, as in
            // Stage.c1..Unlocked.
            return getInt("Stage." + chapterId + "." + stageId + "." + key, 0);
        }

        public static void setStageValue(string chapterId, string stageId, string key, int value)
        {
            // SumOfStars moves by the change in the stage's BestGrade: old 2 and new 3 add 1, and
            // a lower grade subtracts. The old value must be read here, before the write below, or
            // the difference would always be 0.
            if (key == "BestGrade")
            {
                setInt("SumOfStars", getSumOfStars() + value - getStageValue(chapterId, stageId, key));
            }
            setInt("Stage." + chapterId + "." + stageId + "." + key, value);
        }

        // A chapter's own values are kept as stage values with an empty stage id. A chapter bought
        // with diamonds (1) opens whatever its stars say.
        public static int getChapterUnlocked(string chapterId) { return getStageValue(chapterId, "", "Unlocked"); }
        /// <summary>
        /// Its key is Unlocked, not BestGrade, so it never changes SumOfStars.
        /// </summary>
        public static void setChapterUnlocked(string chapterId, int unlocked) { setStageValue(chapterId, "", "Unlocked", unlocked); }

        public static int getSumOfStars() { return getInt("SumOfStars", 0); }
        public static int getHighscore() { return getInt("Highscore", 0); }
        public static int getLastPlayedChapterIndex() { return getInt("LastPlayedChapterIndex", 0); }
        public static void setLastPlayedChapterIndex(int index) { setInt("LastPlayedChapterIndex", index); }

        /// <summary>
        /// Counts start from 0 on the first add.
        /// </summary>
        public static void addCollectedItems(string name, int count) { addInt("CollectedItems." + name, count); }
        public static void addCollectedMonsters(string name, int count) { addInt("CollectedMonsters." + name, count); }

        // hero
        public static int getHero() { return getInt("Hero", 0); }
        public static void setHero(int hero) { setInt("Hero", hero); }

        // options
        public static int getOptionLeftHand() { return getInt("OptionLeftHand", 0); }
        public static void setOptionLeftHand(int on) { setInt("OptionLeftHand", on); }
        /// <summary>
        /// Sound and music default to on (1); left hand and record default to off.
        /// </summary>
        public static int getOptionSound() { return getInt("OptionSound", 1); }
        public static void setOptionSound(int on) { setInt("OptionSound", on); }
        public static int getOptionMusic() { return getInt("OptionMusic", 1); }
        public static void setOptionMusic(int on) { setInt("OptionMusic", on); }
        public static int getOptionRecord() { return getInt("OptionRecord", 0); }
        public static void setOptionRecord(int on) { setInt("OptionRecord", on); }

        // notices, by timestamp
        public static int getNoticeValue(long timestamp, string key) { return getInt("Notice." + timestamp + "." + key, 0); }
        public static void setNoticeValue(long timestamp, string key, int value) { setInt("Notice." + timestamp + "." + key, value); }

        // account
        public static string getSRID()
        {
            // The id is made on first read and saved at once, so later calls return the same
            // value. It is a new Guid in N format, 32 hex digits without hyphens, and a stored
            // empty string also counts as missing and is replaced.
            string srid = PlayerPrefs.GetString("SRID", "");
            if (srid == "")
            {
                srid = Guid.NewGuid().ToString("N");
                setString("SRID", srid);
            }
            return srid;
        }

        public static string getGoogleID() { return PlayerPrefs.GetString("GoogleID", ""); }
        public static void setGoogleID(string id) { setString("GoogleID", id); }
        public static string getGoogleUserName() { return PlayerPrefs.GetString("GoogleUserName", ""); }
        public static void setGoogleUserName(string name) { setString("GoogleUserName", name); }

        // counters
        public static void addTotalLaunchCount() { addInt("TotalLaunchCount", 1); }
        public static void addTotalPlayCount() { addInt("TotalPlayCount", 1); }
        public static int getTotalPlayCount() { return getInt("TotalPlayCount", 0); }

        private static int getInt(string key, int firstValue)
        {
            return PlayerPrefs.GetInt(key, firstValue);
        }

        private static void setInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            // Saving after every write puts each change on disk at once, so a caller that sets
            // many values triggers one save per value.
            PlayerPrefs.Save();
        }

        private static void addInt(string key, int count)
        {
            // Reads the current value with 0 as its default, not any getter's first-launch
            // default.
            setInt(key, getInt(key, 0) + count);
        }

        private static long getLong(string key)
        {
            long value;
            // A missing key reads as "0", and text that does not parse also gives 0.
            return long.TryParse(PlayerPrefs.GetString(key, "0"), out value) ? value : 0;
        }

        private static void setLong(string key, long value)
        {
            setString(key, value.ToString());
        }

        private static void setString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }
    }
}
