// Stands in for the GLink community-widget SDK: keeps its settings and counts the home screens opened.
public class GLink
{
	static GLink _instance;

	public bool useWidgetVideoRecord = true;
	public bool showWidgetWhenUnloadSDK = true;
	public int homeShownCount;

	public static GLink sharedInstance()
	{
		if (_instance == null) _instance = new GLink();
		return _instance;
	}

	public void setUseWidgetVideoRecord(bool use) { useWidgetVideoRecord = use; }

	public void setShowWidgetWhenUnloadSDK(bool show) { showWidgetWhenUnloadSDK = show; }

	public void executeHome()
	{
		homeShownCount++;
		UnityEngine.Debug.Log("GLink: community home opened");
	}
}
