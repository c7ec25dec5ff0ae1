/*
 * Client for the game's web endpoints. Each public method starts a coroutine on
 * ManagerScript.This, so that object must exist and stay alive until the request ends; callbacks
 * fire on a later frame, never inside the public call. POST bodies are JSON built by string
 * concatenation from PlayerData and AnalyticsData, and all API calls share the headers set once in
 * the singleton's constructor. Failures are only logged or silently dropped, and callbacks run
 * only on success.
 */
namespace logic
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class Networks
    {
        /// <summary>
        /// Headers sent with every API request; the CDN requests below go without them.
        /// </summary>
        private Dictionary<string, string> _header = new Dictionary<string, string>();

        /// <summary>
        /// Private, so the single shared instance comes only from Instance().
        /// </summary>
        private Networks()
        {
            this._header.Add("Content-Type", "application/json");
            this._header.Add("x-api-key", "YOUR_API_KEY");
        }

        public static Networks _instance = null;

        /// <summary>
        /// whenServerResponed receives the raw response text and is never called when the request
        /// fails.
        /// </summary>
        public void checkVersion(Action<string> whenServerResponed)
        {
            ManagerScript.This.StartCoroutine(this.crtGetVersion(whenServerResponed));
        }

        public void readSettings(Action<string> whenServerResponed)
        {
            ManagerScript.This.StartCoroutine(this.crtReadSettings(whenServerResponed));
        }

        public void login()
        {
            ManagerScript.This.StartCoroutine(this.crtLogin());
        }

        public void logPurchase(string item, decimal price)
        {
            ManagerScript.This.StartCoroutine(this.crtLogPurchase(item, price));
        }

        public void setGoogle(string gamerID)
        {
            ManagerScript.This.StartCoroutine(this.crtSetGoogle(gamerID));
        }

        public void getLatestNotice(Action<string> whenServerResponed)
        {
            ManagerScript.This.StartCoroutine(this.crtGetLatestNotice(whenServerResponed));
        }

        public void confirmNotice(long timestamp)
        {
            ManagerScript.This.StartCoroutine(this.crtConfirmNotice(timestamp));
        }

        public void getUserInfo()
        {
            ManagerScript.This.StartCoroutine(this.crtGetUserInfo());
        }

        public void getConfirmCount(long timestamp)
        {
            ManagerScript.This.StartCoroutine(this.crtGetConfirmCount(timestamp));
        }

        public void addFocusTime(int remainedFocusTime, Action whenServerRespond)
        {
            ManagerScript.This.StartCoroutine(this.crtAddFocusTime(remainedFocusTime, whenServerRespond));
        }

        /// <summary>
        /// The callback receives the loaded bundle and becomes responsible for unloading it.
        /// </summary>
        public void loadAssetBundle(string fileName, int version, Action<string, AssetBundle> whenServerRespond)
        {
            ManagerScript.This.StartCoroutine(this.crtLoadAssetBundle(fileName, version, whenServerRespond));
        }

        private IEnumerator crtGetVersion(Action<string> whenServerResponed)
        {
            WWW www = new WWW("https://game-cdn.example/ver");
            // Yielding the WWW suspends the coroutine until the download completes or fails.
            yield return www;
            // On error nothing is logged and the callback is skipped, so the caller simply never
            // hears back.
            if (www.error == null)
            {
                whenServerResponed(www.text);
            }
        }

        private IEnumerator crtReadSettings(Action<string> whenServerResponed)
        {
            WWW www = new WWW("https://game-cdn.example/settings.json");
            yield return www;
            if (www.error == null)
            {
                whenServerResponed(www.text);
            }
        }

        private IEnumerator crtLogin()
        {
            AnalyticsData.AppItselfLogData logData = AnalyticsData.getAppItselfLogData();
            string maxStageFullIndex = logData.maxStageFullIndex;
            // A missing stage index becomes 0, and text that is not an integer becomes -1: "12"
            // sends 12, "abc" sends -1.
            if (string.IsNullOrEmpty(maxStageFullIndex))
            {
                maxStageFullIndex = "0";
            }
            int maxStageNumber = 0;
            if (!int.TryParse(maxStageFullIndex, out maxStageNumber))
            {
                maxStageNumber = -1;
            }
            // Login wraps the fields in an "Item" object; numbers go in bare, and only the two ids
            // are quoted.
            string bodyData = "{ \"Item\": {\"srid\": \"" + PlayerData.getSRID()
                + "\", \"ggid\": \"" + PlayerData.getGoogleID()
                + "\", \"dias\": " + PlayerData.getDiamonds()
                + ", \"coins\": " + PlayerData.getVillageCoins()
                + ", \"stars\": " + PlayerData.getSumOfStars()
                + ", \"stage\": " + maxStageNumber
                + ", \"hero\": " + PlayerData.getHero()
                + ", \"lc\": " + logData.totalLaunchCount
                + ", \"sc\": " + logData.totalStageCount
                + ", \"ft\": " + logData.totalFocusTime + " }}";
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(bodyData);
            WWW www = new WWW("https://game-api.example/prod/login", postData, this._header);
            yield return www;
            if (www.error != null)
            {
                Debug.Log("WWW Error: " + www.error);
            }
        }

        private IEnumerator crtLogPurchase(string item, decimal price)
        {
            AnalyticsData.AppItselfLogData logData = AnalyticsData.getAppItselfLogData();
            string maxStageFullIndex = logData.maxStageFullIndex;
            if (string.IsNullOrEmpty(maxStageFullIndex))
            {
                maxStageFullIndex = "0";
            }
            int maxStageNumber = 0;
            if (!int.TryParse(maxStageFullIndex, out maxStageNumber))
            {
                maxStageNumber = -1;
            }
            // Same fields as login but at the top level and without the Google id, plus the item
            // name and the price sent as a quoted string.
            string bodyData = "{\"srid\": \"" + PlayerData.getSRID()
                + "\", \"dias\": " + PlayerData.getDiamonds()
                + ", \"coins\": " + PlayerData.getVillageCoins()
                + ", \"stars\": " + PlayerData.getSumOfStars()
                + ", \"stage\": " + maxStageNumber
                + ", \"hero\": " + PlayerData.getHero()
                + ", \"lc\": " + logData.totalLaunchCount
                + ", \"sc\": " + logData.totalStageCount
                + ", \"ft\": " + logData.totalFocusTime
                + ", \"item\": \"" + item
                + "\", \"price\": \"" + price + "\" }";
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(bodyData);
            WWW www = new WWW("https://game-api.example/prod/logpurchase", postData, this._header);
            yield return www;
            if (www.error != null)
            {
                Debug.Log("WWW Error: " + www.error);
            }
        }

        private IEnumerator crtGetLatestNotice(Action<string> whenServerResponed)
        {
            string resource = "/getlatestnotice";
            // SettingsForNetwork.isTestNotice picks the test notice endpoint instead of the
            // regular one.
            if (SettingsForNetwork.isTestNotice)
            {
                resource = "/testgetlatestnotice";
            }
            WWW www = new WWW("https://game-api.example/prod" + resource, null, this._header);
            yield return www;
            if (www.error == null)
            {
                whenServerResponed(www.text);
            }
            else
            {
                Debug.Log("getLatestNotice Error: " + www.error);
            }
        }

        private IEnumerator crtSetGoogle(string gamerID)
        {
            string bodyData = "{\"srid\": \"" + PlayerData.getSRID() + "\", \"gamerID\": \"" + gamerID + "\" }";
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(bodyData);
            WWW www = new WWW("https://game-api.example/prod/google", postData, this._header);
            yield return www;
            if (www.error != null)
            {
                Debug.Log("WWW Error: " + www.error);
            }
        }

        private IEnumerator crtConfirmNotice(long timestamp)
        {
            string bodyData = "{\"srid\": \"" + PlayerData.getSRID() + "\", \"timestamp\": " + timestamp.ToString() + " }";
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(bodyData);
            WWW www = new WWW("https://game-api.example/prod/confirmnotice", postData, this._header);
            yield return www;
            if (www.error != null)
            {
                Debug.Log("WWW Error: " + www.error);
            }
        }

        private IEnumerator crtGetUserInfo()
        {
            string bodyData = "{\"srid\": \"" + PlayerData.getSRID() + "\" }";
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(bodyData);
            WWW www = new WWW("https://game-api.example/prod/getuserinfo", postData, this._header);
            yield return www;
            if (www.error == null)
            {
                // On success the body goes to onGetUserInfo, which may raise the debug flags.
                this.onGetUserInfo(www.text);
            }
            else
            {
                Debug.Log("WWW Error: " + www.error);
            }
        }

        /// <summary>
        /// The body is a JSON string literal, so the comparisons include the quotes. "SuperTester"
        /// unlocks everything, allows hero changes and refills hearts, while "Tester" only unlocks.
        /// Any other reply leaves the flags as they were and never turns them off.
        /// </summary>
        private void onGetUserInfo(string result)
        {
            if (result == "\"SuperTester\"")
            {
                Settings.unlockAll = true;
                Settings.changeHero = true;
                Settings.infiniteRefillHearts = true;
            }
            else if (result == "\"Tester\"")
            {
                Settings.unlockAll = true;
            }
        }

        private IEnumerator crtGetConfirmCount(long timestamp)
        {
            // Only the notice timestamp is sent; the request carries no player id.
            string bodyData = "{\"timestamp\": " + timestamp + "}";
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(bodyData);
            WWW www = new WWW("https://game-api.example/prod/getconfirmcount", postData, this._header);
            yield return www;
            if (www.error == null)
            {
                this.onGetConfirmCount(timestamp, www.text);
            }
            else
            {
                Debug.Log("WWW Error: " + www.error);
            }
        }

        private void onGetConfirmCount(long timestamp, string result)
        {
            // The count is stored only if this notice is still the current one, since it may have
            // been replaced or cleared while the request ran. A reply that is not an integer
            // stores 0.
            if (Notice.CurrentNotice != null)
            {
                if (timestamp == Notice.CurrentNotice.timestamp)
                {
                    int count = 0;
                    if (!int.TryParse(result, out count))
                    {
                        count = 0;
                    }
                    Notice.CurrentNotice.confCount = count;
                }
            }
        }

        private IEnumerator crtAddFocusTime(int remainedFocusTime, Action whenServerRespond)
        {
            string bodyData = "{\"srid\": \"" + PlayerData.getSRID() + "\", \"hero\": " + PlayerData.getHero() + ", \"ft\": " + remainedFocusTime + " }";
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(bodyData);
            WWW www = new WWW("https://game-api.example/prod/addfocustime", postData, this._header);
            yield return www;
            if (www.error == null)
            {
                // The callback runs only when the reply is exactly the JSON string "ok"; any other
                // successful reply is ignored without a log.
                if (www.text == "\"ok\"")
                {
                    whenServerRespond();
                }
            }
            else
            {
                Debug.Log("WWW Error: " + www.error);
            }
        }

        private IEnumerator crtLoadAssetBundle(string fileName, int version, Action<string, AssetBundle> whenServerRespond)
        {
            // LoadFromCacheOrDownload needs the cache to be ready, so the coroutine waits frame by
            // frame until it is.
            while (!Caching.ready)
            {
                yield return null;
            }
            // With a matching version, a cached copy loads without downloading, while a different
            // version downloads again. The using block disposes the WWW after the callback
            // returns.
            using (WWW www = WWW.LoadFromCacheOrDownload("https://game-cdn.example/AssetBundles/" + fileName, version))
            {
                yield return www;
                if (www.error != null)
                {
                    Debug.Log("WWW Error: " + www.error);
                }
                else
                {
                    AssetBundle bundle = www.assetBundle;
                    // A finished download that yields no bundle is dropped without a callback or a
                    // log.
                    if (bundle != null)
                    {
                        whenServerRespond(fileName, bundle);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the one shared instance lazily on first use; the public _instance field can also
        /// be read or replaced directly.
        /// </summary>
        public static Networks Instance()
        {
            if (_instance == null)
            {
                _instance = new Networks();
            }
            return _instance;
        }
    }
}
