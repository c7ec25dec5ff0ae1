// Stands in for the Vungle ads SDK: an interstitial plays at once (counted) unless the app is paused.
public static class Vungle
{
	public static string appId;
	public static bool isPaused;
	public static int adsPlayedCount;

	public static void init(string id) { appId = id; }

	public static bool isAdvertAvailable() { return appId != null && !isPaused; }

	public static void playAd()
	{
		if (!isAdvertAvailable()) return;
		adsPlayedCount++;
		UnityEngine.Debug.Log("Vungle: interstitial played");
	}

	public static void onPause() { isPaused = true; }

	public static void onResume() { isPaused = false; }
}
