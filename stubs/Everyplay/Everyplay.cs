// Stands in for the Everyplay video-recording SDK: keeps the recording state, the clips made, the last
// clip's metadata and how often the sharing and home screens were opened; no video is captured.
using System.Collections.Generic;

public static class Everyplay
{
	public static readonly Dictionary<string, object> metadata = new Dictionary<string, object>();
	public static int recordedClips;
	public static int sharingModalShownCount;
	public static int shownCount;
	static bool _recording;

	public static bool IsRecordingSupported() { return true; }

	public static bool IsRecording() { return _recording; }

	public static void StartRecording()
	{
		if (_recording) return;
		_recording = true;
		metadata.Clear();
	}

	public static void StopRecording()
	{
		if (!_recording) return;
		_recording = false;
		recordedClips++;
	}

	public static void SetMetadata(string key, object value) { metadata[key] = value; }

	public static void ShowSharingModal() { sharingModalShownCount++; }

	public static void Show() { shownCount++; UnityEngine.Debug.Log("Everyplay: video hub opened"); }
}
