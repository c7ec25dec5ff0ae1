// Stands in for the Everyplay video-recording SDK: keeps the recording state and the last clip's
// metadata; no video is captured.
using System.Collections.Generic;

public static class Everyplay
{
	public static readonly Dictionary<string, object> metadata = new Dictionary<string, object>();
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
	}

	public static void SetMetadata(string key, object value) { metadata[key] = value; }

	public static void ShowSharingModal() { }

	public static void Show() { UnityEngine.Debug.Log("Everyplay: video hub opened"); }
}
