// Stands in for Unity Ads (UnityEngine.Advertisements): once initialized, an ad is ready and a shown ad
// is watched to its end at once.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		static string _gameId;

		public static bool isInitialized { get { return _gameId != null; } }

		public static void Initialize(string gameId, bool testMode)
		{
			_gameId = gameId;
		}

		public static bool IsReady(string placementId)
		{
			return isInitialized;
		}

		public static void Show(string placementId, ShowOptions options)
		{
			ShowResult result = ShowResult.Failed;
			if (IsReady(placementId))
			{
				Debug.Log("Unity Ads: " + placementId + " watched");
				result = ShowResult.Finished;
			}
			if (options != null && options.resultCallback != null) options.resultCallback(result);
		}
	}
}
