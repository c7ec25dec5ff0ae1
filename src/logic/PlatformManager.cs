/*
 * Wraps Google Play Games sign-in and the Unity Social API behind static calls. initialize sets
 * two GLink widget flags, activates Play Games with a default configuration and attempts a silent
 * login; after that, Social.localUser reflects the Play Games account. The image, name and id
 * getters return null, and logout does nothing, while no user is authenticated.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using logic;
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SocialPlatforms;

namespace logic
{
    public static class PlatformManager
    {
        public static void initialize(Action<bool> whenAuthenticated)
        {
            GLink.sharedInstance().setUseWidgetVideoRecord(false);
            GLink.sharedInstance().setShowWidgetWhenUnloadSDK(false);

            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
                .Build();
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.Activate();

            login(whenAuthenticated, true);
        }

        public static void login(Action<bool> whenAuthenticated, bool slient=false)
        {
            // If the user is already signed in, the callback runs at once with true and no request
            // is made. Otherwise authentication starts, silently when slient is true, and the
            // callback receives its result.
            if (!Social.localUser.authenticated)
            {
                PlayGamesPlatform.Instance.Authenticate(whenAuthenticated, slient);
            }
            else
            {
                whenAuthenticated(true);
            }
        }

        public static bool isAuthenticated()
        {
            return Social.localUser.authenticated;
        }

        public static void logout()
        {
            if (!Social.localUser.authenticated)
            {
                return;
            }

            PlayGamesPlatform.Instance.SignOut();
        }

        public static Texture2D getImage()
        {
            if (!Social.localUser.authenticated)
            {
                return null;
            }

            return Social.localUser.image;
        }

        public static string getSocialUserName()
        {
            if (!Social.localUser.authenticated)
            {
                return null;
            }

            return Social.localUser.userName;
        }

        // 구글용 ID 조회
        public static string getID()
        {
            if (!Social.localUser.authenticated)
            {
                return null;
            }

            return Social.localUser.id;
        }

        // 아이디 토큰을 조회한다. 구글 로그인을 한 상태일때만 조회가 가능하다.
        public static void getIdToken(Action<string> onIdTokenReceived)
        {
            // Passes the request straight through with no authentication check, unlike the getters
            // above.
            PlayGamesPlatform.Instance.GetIdToken(onIdTokenReceived);
        }

        public static void getServerAuthCode(Action<CommonStatusCodes, string> onServerAuthCode)
        {
            PlayGamesPlatform.Instance.GetServerAuthCode(onServerAuthCode);
        }

        public static void showCafe()
        {
            GLink.sharedInstance().executeHome();
        }

        public static void showAchievement(Action<bool> whenAuthenticated)
        {
            // When signed out, this only starts an interactive login with the given callback and
            // returns; the achievements UI is not shown until a later call finds the user
            // authenticated.
            if (!Social.localUser.authenticated)
            {
                login(whenAuthenticated);
                return;
            }

            Social.ShowAchievementsUI();
        }
    }
}
