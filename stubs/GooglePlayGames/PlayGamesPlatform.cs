// Stands in for the Google Play Games plugin's platform: a local player on this machine. An interactive
// sign-in signs the local player in; a silent one succeeds only if the player signed in before and did
// not sign out (remembered in a file under Application.persistentDataPath).
using System;
using System.IO;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		static PlayGamesPlatform _instance;

		readonly LocalPlayer _localUser = new LocalPlayer();
		public PlayGamesClientConfiguration configuration;

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (_instance == null) _instance = new PlayGamesPlatform();
				return _instance;
			}
		}

		public static void InitializeInstance(PlayGamesClientConfiguration config)
		{
			Instance.configuration = config;
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get { return _localUser; } }

		static string signedInFile { get { return Path.Combine(Application.persistentDataPath, "playgames-signedin"); } }

		public void Authenticate(Action<bool> callback, bool silent)
		{
			if (!_localUser.authenticated && (!silent || File.Exists(signedInFile)))
			{
				_localUser.signIn();
				Directory.CreateDirectory(Application.persistentDataPath);
				File.WriteAllText(signedInFile, _localUser.id);
			}
			if (callback != null) callback(_localUser.authenticated);
		}

		public void SignOut()
		{
			_localUser.signOut();
			if (File.Exists(signedInFile)) File.Delete(signedInFile);
		}

		public void GetIdToken(Action<string> callback)
		{
			callback(_localUser.authenticated ? "idtoken-" + _localUser.id : null);
		}

		public void GetServerAuthCode(Action<CommonStatusCodes, string> callback)
		{
			if (_localUser.authenticated) callback(CommonStatusCodes.Success, "authcode-" + _localUser.id);
			else callback(CommonStatusCodes.SignInRequired, null);
		}

		public void ShowAchievementsUI()
		{
			if (!_localUser.authenticated) return;
			Debug.Log("Play Games: achievements shown");
		}

		// The sign-in belongs to the data folder it was made in (each test has its own).
		class LocalPlayer : ILocalUser
		{
			string _signedInPath;

			public bool authenticated { get { return _signedInPath == Application.persistentDataPath; } }
			public string userName { get { return authenticated ? Environment.UserName : null; } }
			public string id { get { return authenticated ? "local-" + Environment.UserName : null; } }
			public Texture2D image { get { return null; } }

			public void signIn() { _signedInPath = Application.persistentDataPath; }
			public void signOut() { _signedInPath = null; }
		}
	}
}
