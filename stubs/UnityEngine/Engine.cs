// Stands in for Unity's Debug, Application, Screen, Camera and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>Where log lines go; the Player sets it (default: the console).</summary>
		public static Action<string> Printer { get; set; } = Console.WriteLine;
		public static bool isDebugBuild => true;
		static void Print(string s) => Printer?.Invoke(s);
		public static void Log(object message) => Print(message?.ToString() ?? "Null");
		public static void Log(object message, Object context) => Log(message);
		public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
		public static void LogWarning(object message) => Print("Warning: " + (message?.ToString() ?? "Null"));
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
		public static void LogError(object message) => Print("Error: " + (message?.ToString() ?? "Null"));
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
		public static void LogException(Exception e) => Print(Describe(e));
		public static void LogException(Exception e, Object context) => LogException(e);
		public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) LogError(message); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

		/// <summary>The exception's type and message, then its top three stack lines.</summary>
		public static string Describe(Exception e)
		{
			var lines = new List<string> { e.GetType().Name + ": " + e.Message };
			foreach (string l in (e.StackTrace ?? "").Split('\n'))
			{
				if (lines.Count > 3) break;
				if (l.Trim().Length > 0 && !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_") && !l.Contains("UnityEngine.EngineLoop.")) lines.Add("  " + l.Trim());
			}
			return string.Join(Environment.NewLine, lines);
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage { English = 10, Japanese = 22, Korean = 23, Russian = 30, Unknown = 42 }

	public static class Application
	{
		static string _dataPath;
		public static int targetFrameRate { get; set; } = -1;
		public static string version { get; set; } = "1.0.0.0";
		public static bool isPlaying => true;
		public static bool isEditor => false;
		public static bool isMobilePlatform => true;
		public static bool runInBackground { get; set; }
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string dataPath => AppContext.BaseDirectory;
		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		/// <summary>The last address given to OpenURL (nothing is opened).</summary>
		public static string lastOpenedURL { get; private set; }
		/// <summary>True once Quit was called.</summary>
		public static bool quitRequested { get; set; }

		/// <summary>GAME_DATA_DIR, else userdata/ beside the binaries; a value set here wins over both.</summary>
		public static string persistentDataPath
		{
			get
			{
				string p = _dataPath ?? Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(AppContext.BaseDirectory, "userdata");
				Directory.CreateDirectory(p);
				return p;
			}
			set => _dataPath = value;
		}
		public static string temporaryCachePath => persistentDataPath;
		public static void OpenURL(string url) => lastOpenedURL = url;
		public static void Quit() => quitRequested = true;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi => 320f;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; } = true;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public float aspect => (float)Screen.width / Screen.height;
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;

		/// <summary>The camera tagged MainCamera, else the one on the root object "Main Camera" (created blank when missing).</summary>
		public static Camera main
		{
			get
			{
				GameObject g = GameObject.FindWithTag("MainCamera") ?? GameObject.Find("/Main Camera");
				return g.GetComponent<Camera>();
			}
		}

		// An orthographic view of 2*orthographicSize world units over the screen's height.
		float UnitsPerPixel => 2f * orthographicSize / Screen.height;
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
		public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z));
		public Vector3 WorldToViewportPoint(Vector3 p) => ScreenToViewportPoint(WorldToScreenPoint(p));
	}

	/// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static readonly SortedDictionary<string, object> values = new SortedDictionary<string, object>(StringComparer.Ordinal);
		static string loadedFrom;
		static bool dirty;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		static void Ensure() { if (loadedFrom != FilePath) Reload(); }

		/// <summary>Drops what is held and reads the file under the current persistentDataPath.</summary>
		public static void Reload()
		{
			values.Clear();
			dirty = false;
			loadedFrom = FilePath;
			if (!File.Exists(loadedFrom)) return;
			using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(loadedFrom));
			foreach (JsonProperty p in doc.RootElement.EnumerateObject())
			{
				JsonElement v = p.Value;
				string t = v[0].GetString();
				values[p.Name] = t == "int" ? v[1].GetInt32() : t == "float" ? v[1].GetSingle() : (object)v[1].GetString();
			}
		}

		/// <summary>Every key with its value, in key order.</summary>
		public static IEnumerable<KeyValuePair<string, object>> All { get { Ensure(); return new List<KeyValuePair<string, object>>(values); } }

		static T Get<T>(string key, T d) { Ensure(); return values.TryGetValue(key, out object v) && v is T t ? t : d; }
		static void Set(string key, object v) { Ensure(); values[key] = v; dirty = true; }
		public static int GetInt(string key) => Get(key, 0);
		public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
		public static float GetFloat(string key) => Get(key, 0f);
		public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
		public static string GetString(string key) => Get(key, "");
		public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static bool HasKey(string key) { Ensure(); return values.ContainsKey(key); }
		public static void DeleteKey(string key) { Ensure(); dirty |= values.Remove(key); }
		public static void DeleteAll() { Ensure(); values.Clear(); dirty = true; }

		public static void Save()
		{
			Ensure();
			dirty = false;
			using var stream = new MemoryStream();
			using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
			{
				w.WriteStartObject();
				foreach (KeyValuePair<string, object> p in values)
				{
					w.WriteStartArray(p.Key);
					if (p.Value is int i) { w.WriteStringValue("int"); w.WriteNumberValue(i); }
					else if (p.Value is float f) { w.WriteStringValue("float"); w.WriteNumberValue(f); }
					else { w.WriteStringValue("string"); w.WriteStringValue((string)p.Value); }
					w.WriteEndArray();
				}
				w.WriteEndObject();
			}
			File.WriteAllBytes(FilePath, stream.ToArray());
		}
		internal static void SaveIfDirty() { if (dirty) Save(); }
	}
}
