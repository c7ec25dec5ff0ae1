// Stands in for the Vungle ads SDK: an interstitial plays at once (a log line) unless the app is paused.
public static class Vungle
{
	public static string appId;
	public static bool isPaused;

	public static void init(string id) { appId = id; }

	public static bool isAdvertAvailable() { return appId != null && !isPaused; }

	public static void playAd()
	{
		if (!isAdvertAvailable()) return;
		UnityEngine.Debug.Log("Vungle: interstitial played");
	}

	public static void onPause() { isPaused = true; }

	public static void onResume() { isPaused = false; }
}
