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
		static void Print(string s) => Printer?.Invoke(s);
		public static void Log(object message) => Print(message?.ToString() ?? "Null");
		public static void LogError(object message) => Print("Error: " + (message?.ToString() ?? "Null"));
		public static void LogException(Exception e) => Print(Describe(e));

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

	public static class Application
	{
		static string _dataPath;
		public static int targetFrameRate { get; set; } = -1;
		public static string version { get; set; } = "1.0.0.0";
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
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;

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
		public static string GetString(string key) => Get(key, "");
		public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");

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
