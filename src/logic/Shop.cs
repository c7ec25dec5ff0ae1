/*
 * Carries out each purchase through the platform it was given: diamond and coin balances change
 * through the platform, and hearts and chapter unlocks through PlayerData. Every diamond payment
 * goes through subDiamonds, which on a short balance works out the shortfall and raises
 * LACKOFDIAMONDS_CONFIRM. Ad rewards go through showRewardedAd, which grants only for a finished
 * ad. release clears the platform, and the later store and ad callbacks check for that before
 * acting.
 */
using System;

namespace logic
{
    // The platform's shop: diamonds for cash (store) or a rewarded ad, coins and play hearts for
    // diamonds or an ad, and the next chapter's unlock. A short balance opens the popup that says so.
    public class Shop
    {
        private Platform _platform;

        public Shop(Platform platform)
        {
            _platform = platform;
        }

        public void release()
        {
            _platform = null;
        }

        public bool buyCoins(int diamonds)
        {
            // Coins are computed before paying so the amount travels with the payment as addInfo.
            // For example, 5 diamonds give 5 * Common.CoinsFromOneDia coins.
            int coins = diamonds * Common.CoinsFromOneDia;
            if (!subDiamonds(diamonds, Platform.SubDiamondsChannel.TOBUYCOINS, coins, ""))
                return false;

            _platform.addVillageCoins(coins, Platform.AddCoinsChannel.BYDIAMONDS);
            _platform.PopupController.callIncidentFuncs(Platform.PopupIncident.BUYCOINS_SUCCESS, coins);
            return true;
        }

        public bool buyDiamonds(string id)
        {
            ProductsList.Diamond product = ProductsList.find(ProductsList.diamonds, id);
            // The empty id is the ad entry, which cannot be bought through the store.
            if (product == null || id == string.Empty)
                return false;

            bool failed = false;
            // The success callback grants diamonds only while the shop is still bound to a
            // platform. StoreManager refuses a purchase while another is under way, and the
            // unavailable popup then shows.
            bool requested = StoreManager.Instance().buy(id, (string receipt) => {
                if (_platform != null)
                    _platform.addDiamonds(product.diamonds, Platform.AddDiamondsChannel.BYCASH, 0, id);
            }, (string reason) => {
                failed = true;
                showConfirm(view.ConfirmPopup.Type.DIAMONDSSHOPINAVAILABLE);
            });
            if (!requested)
                showConfirm(view.ConfirmPopup.Type.DIAMONDSSHOPINAVAILABLE);
            // True only when the request was accepted and no failure had been reported by the time
            // buy returned.
            return requested && !failed;
        }

        public bool buyDiamondsByCoins(string id)
        {
            ProductsList.Diamond product = ProductsList.find(ProductsList.diamondsByCoins, id);
            if (product == null || id == string.Empty)
                return false;

            // One call both checks and takes the coins, and nothing is granted on a short balance.
            if (!_platform.subVillageCoins(product.price))
            {
                showConfirm(view.ConfirmPopup.Type.SHORTOFCOINS);
                return false;
            }
            // The coin price and the product id go along with the grant.
            _platform.addDiamonds(product.diamonds, Platform.AddDiamondsChannel.BYCOINS, product.price, id);
            return true;
        }

        // Once per Common.secWaitingTimeForRewardedAd: the ad watched to its end gives the free product's diamonds.
        public void buyFreeDiamonds()
        {
            long now = misc.Helper.GetUtcSec();
            // For example, an ad last shown at 1000 with a wait of 600 is blocked until 1600; at
            // exactly 1600 it may show.
            if (PlayerData.getRewardedAdLastShownTime() + Common.secWaitingTimeForRewardedAd > now)
                return;

            // The amount comes from the store table's ad entry and is read before the ad plays.
            int diamonds = ProductsList.diamonds[0].diamonds;
            showRewardedAd(() => {
                // The wait restarts only when the reward is given, so a failed or skipped ad can
                // be retried at once.
                PlayerData.setRewardedAdLastShownTime(misc.Helper.GetUtcSec());
                _platform.addDiamonds(diamonds, Platform.AddDiamondsChannel.BYAD);
            });
        }

        public bool buyRefillPlayHearts()
        {
            int hearts = Common.RefillPlayHeartsByDias;
            if (!subDiamonds(Common.DiaCostForRefillPlayHearts, Platform.SubDiamondsChannel.TOREFILLPLAYHEARTS, hearts, ""))
                return false;

            addPlayHearts(hearts);
            return true;
        }

        public void buyFreePlayHearts()
        {
            showRewardedAd(() => {
                int hearts = Common.RefillPlayHeartsByAd;
                addPlayHearts(hearts);
                AnalyticsData.watchAd(hearts, 0);
                // Stage analytics for the reward need a current stage; outside a stage only
                // AnalyticsData records it.
                PortalToGame.Stage stage = PortalToGame.CurrentStage;
                if (stage != null)
                    AnalyticsManager.newResourceEventHeartByAd(stage.chapter.id, stage.id, hearts);
            });
        }

        public void refillPlayHeartsByWaiting()
        {
            int hearts = Common.RefillPlayHeartsByWaiting;
            addPlayHearts(hearts);
            PortalToGame.Stage stage = PortalToGame.CurrentStage;
            if (stage != null)
                AnalyticsManager.newResourceEventHeartByWaiting(stage.chapter.id, stage.id, hearts);
        }

        public bool buyUnlockChapter(int diamonds, string chapterId)
        {
            // The chapter id goes as the string detail with 0 as addInfo. PortalToGame's refresh
            // later opens the chapter from the saved flag.
            if (!subDiamonds(diamonds, Platform.SubDiamondsChannel.TOUNLOCKCHAPTER, 0, chapterId))
                return false;

            PlayerData.setChapterUnlocked(chapterId, 1);
            return true;
        }

        private bool subDiamonds(int diamonds, Platform.SubDiamondsChannel sdc, int addInfo, string addInfoString)
        {
            if (_platform.subDiamonds(diamonds, sdc, addInfo, addInfoString))
                return true;

            // The shortfall shown by the popup; for example, a cost of 30 with 12 held gives 18.
            int lack = diamonds - _platform.getDiamonds();
            _platform.PopupController.callIncidentFuncs(Platform.PopupIncident.LACKOFDIAMONDS_CONFIRM, lack, null, null);
            return false;
        }

        // gain runs once the ad was watched to its end (and the shop was not released meanwhile).
        private void showRewardedAd(Action gain)
        {
            AdNetworks.Instance().showRewardedAd((bool finished) => {
                // Checked first, so a released shop neither shows a popup nor grants anything.
                if (_platform == null)
                    return;
                if (!finished)
                {
                    showConfirm(view.ConfirmPopup.Type.FAILTOSHOWREWARDEDAD);
                    return;
                }
                gain();
            });
        }

        private void addPlayHearts(int hearts)
        {
            PlayerData.setPlayHeartsCount(PlayerData.getPlayHeartsCount() + hearts);
            // Any refill in progress is set to 0 whenever hearts are added.
            PlayerData.setPlayHeartsRefillingNow(0);
        }

        private void showConfirm(view.ConfirmPopup.Type type)
        {
            if (_platform != null)
                _platform.PopupController.callIncidentFuncs(Platform.PopupIncident.CONFIRM, (int)type, null, null);
        }
    }
}
