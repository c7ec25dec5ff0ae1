// Stands in for the GLink community-widget SDK: keeps its settings; opening the home logs a line.
public class GLink
{
	static GLink _instance;

	public bool useWidgetVideoRecord = true;
	public bool showWidgetWhenUnloadSDK = true;

	public static GLink sharedInstance()
	{
		if (_instance == null) _instance = new GLink();
		return _instance;
	}

	public void setUseWidgetVideoRecord(bool use) { useWidgetVideoRecord = use; }

	public void setShowWidgetWhenUnloadSDK(bool show) { showWidgetWhenUnloadSDK = show; }

	public void executeHome()
	{
		UnityEngine.Debug.Log("GLink: community home opened");
	}
}
