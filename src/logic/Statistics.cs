using UnityEngine;

namespace logic
{
    // Records kept about the player beyond the game data.
    public static class Statistics
    {
        // The most coins ever held at once.
        public static void setMaxCoins(int coins)
        {
            if (coins > PlayerPrefs.GetInt("Statistics.MaxCoins", 0))
            {
                PlayerPrefs.SetInt("Statistics.MaxCoins", coins);
                PlayerPrefs.Save();
            }
        }
    }
}
