/*
 * Holds two fixed product tables, one bought through the store and one bought with coins, each
 * starting with the ad entry. The lookup by id serves both tables for Shop and StoreManager, and
 * only the store table's nonempty ids are registered with the store.
 */
namespace logic
{
    // The diamond products the shop lists. Item 0 is the free one a rewarded ad gives (empty id).
    public static class ProductsList
    {
        /// <summary>
        /// One listed product: its id, the diamonds it gives, its price and an x position.
        /// </summary>
        public class Diamond
        {
            public string id;
            public int diamonds;
            public int price;
            public float posx;

            public Diamond(string id, int diamonds, int price, float posx)
            {
                this.id = id;
                this.diamonds = diamonds;
                this.price = price;
                this.posx = posx;
            }
        }

        // Bought with cash (prices in won)
        public static Diamond[] diamonds = {
            new Diamond("", 3, 0, 12f),
            new Diamond("diamonds_30", 30, 1200, 0f),
            new Diamond("diamonds_100", 100, 3900, -8f),
            new Diamond("diamonds_220", 220, 7900, -8f),
            new Diamond("diamonds_600", 600, 19000, -8f),
        };

        // Bought with coins (prices in coins)
        public static Diamond[] diamondsByCoins = {
            new Diamond("", 3, 0, 12f),
            new Diamond("diamonds_10_by_coins", 10, 10 * Common.CoinsForOneDia, 0f),
            new Diamond("diamonds_30_by_coins", 30, 30 * Common.CoinsForOneDia, 0f),
            new Diamond("diamonds_100_by_coins", 100, 100 * Common.CoinsForOneDia, -8f),
            new Diamond("diamonds_300_by_coins", 300, 300 * Common.CoinsForOneDia, -8f),
        };

        /// <summary>
        /// Linear search that returns the first entry with the id, or null. The empty id matches
        /// the ad entry, so buyers reject it themselves.
        /// </summary>
        public static Diamond find(Diamond[] list, string id)
        {
            foreach (Diamond d in list)
            {
                if (d.id == id)
                    return d;
            }
            return null;
        }
    }
}
