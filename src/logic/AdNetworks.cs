using System;
using UnityEngine.Advertisements;

namespace logic
{
    // Ads: rewarded ads through Unity Ads, interstitials between stages through Vungle.
    public class AdNetworks
    {
        private const string unityAdsGameId = "YOUR_UNITY_ADS_GAME_ID";
        private const string vungleAppId = "YOUR_VUNGLE_APP_ID";
        private const string rewardedPlacement = "rewardedVideo";

        private static AdNetworks _instance = null;
        private bool _isAdShowing = false;
        private System.Random _random = new System.Random();

        public static AdNetworks Instance()
        {
            if (_instance == null)
                _instance = new AdNetworks();
            return _instance;
        }

        public void initialize()
        {
            if (!Advertisement.isInitialized)
                Advertisement.Initialize(unityAdsGameId, false);
            Vungle.init(vungleAppId);
        }

        // Between stages, an interstitial with probability Common.probabilityForInterStageAd.
        public void showInterstitial()
        {
            if (_isAdShowing || _random.NextDouble() >= Common.probabilityForInterStageAd)
                return;
            if (Vungle.isAdvertAvailable())
                Vungle.playAd();
        }

        // whenFinished(true) when the ad was watched to its end, false when none could be shown. After
        // one ad, further requests are ignored until resetAdShowing (against repeated taps).
        public void showRewardedAd(Action<bool> whenFinished)
        {
            if (_isAdShowing)
                return;

            if (!Advertisement.IsReady(rewardedPlacement))
            {
                whenFinished(false);
                return;
            }

            _isAdShowing = true;
            ShowOptions options = new ShowOptions();
            options.resultCallback = (ShowResult result) => {
                whenFinished(result == ShowResult.Finished);
            };
            Advertisement.Show(rewardedPlacement, options);
        }

        public void resetAdShowing()
        {
            _isAdShowing = false;
        }
    }
}
