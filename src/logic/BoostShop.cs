/*
 * Sells one boost in two steps: reserve records the wanted boost type, and a later buy spends it.
 * Reserve only checks affordability: when the stage holds none of that boost and village coins
 * fall short, it opens a coin purchase popup for the shortfall and leaves the reservation
 * unchanged. Buy spends one owned boost if any exist, otherwise charges the price in village coins
 * and logs analytics, then turns the boost on in the game and records its use.
 */
using misc;
using System;

namespace logic
{
    public class BoostShop
    {
        Stage _stage;
        /// <summary>
        /// Boosts.Type.COUNT is the "nothing reserved" marker; cancel sets it, and buy returns
        /// false while it holds.
        /// </summary>
        Boosts.Type _reserved = Boosts.Type.COUNT;

        public static readonly int boostCount = 3;

        public BoostShop(Stage stage)
        {
            _stage = stage;
            cancel();
        }

        public void cancel()
        {
            _reserved = Boosts.Type.COUNT;
        }

        public Boosts.Type getReserved()
        {
            return _reserved;
        }

        public bool reserve(Boosts.Type type, VoidFunc actAfterRefill)
        {
            string str = Boosts.Names[(int)type];

            // Owned boosts are used first, so no coin check happens when at least one is held.
            int amount = _stage.getBoostAmount(str);
            if (amount <= 0)
            {
                int coin = _stage.getVillageCoins();
                int price = Common.boostPrices[(int)type];
                if (coin < price)
                {
                    // Example: a price of 100 with 70 coins passes 30 to the popup, together with
                    // the callback to run after the refill.
                    int lackCoins = price - coin;
                    _stage.PopupController.callIncidentFuncs(Platform.PopupIncident.BUYCOINS, lackCoins, actAfterRefill, null); // 코인구매팝업
                    return false;
                }
            }

            _reserved = type;

            return true;
        }

        public bool buy()
        {
            if (_reserved == Boosts.Type.COUNT)
            {
                return false;
            }

            Boosts.Type type = _reserved;
            string str = Boosts.Names[(int)type];
            int amount = _stage.getBoostAmount(str);
            if (amount > 0) // amount를 사용할 경우
            {
                _stage.subBoosts(str, 1);
            }
            else // coin으로 구입할 경우
            {
                int coin = _stage.getVillageCoins();
                int price = Common.boostPrices[(int)type];
                if (coin < price)
                {
                    return false;
                }

                // Spending can still fail after the balance check, and then nothing is activated
                // or logged.
                if (!_stage.subVillageCoins(price))
                {
                    return false;
                }

                AnalyticsData.consumeCoins(price, 0, 1);
                AnalyticsManager.newResourceEventBuyBoost(str, price);
            }

            // The boost is turned on with no duration, so Boosts keeps it until the hero dies.
            activateBoost(type);
            PortalToGame.Stage s = PortalToGame.CurrentStage;
            AnalyticsManager.newDesignEventUseBoost(s.chapter.id, s.id, str);
            
            return true;
        }

        void activateBoost(Boosts.Type type)
        {
            switch (type)
            {
                case Boosts.Type.MAGNET: _stage.Game.boosts.turnOn(Boosts.Type.MAGNET); break;
                case Boosts.Type.INVINCIBILITY: _stage.Game.boosts.turnOn(Boosts.Type.INVINCIBILITY); break;
                case Boosts.Type.DOUBLECOINS: _stage.Game.boosts.turnOn(Boosts.Type.DOUBLECOINS); break;
                case Boosts.Type.SHIELD: _stage.Game.boosts.turnOn(Boosts.Type.SHIELD); break;
            }
        }
    }
}
