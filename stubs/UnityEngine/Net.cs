// Stands in for Unity's WWW, AssetBundle and Caching: no network; requests go to Server.GameServer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>Done when made (a coroutine that yields it still waits a frame); the reply comes from Server.GameServer.</summary>
	public class WWW : IDisposable
	{
		readonly string _text;
		readonly string _folder;
		AssetBundle _bundle;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			string error;
			_text = Server.GameServer.Handle(url, postData, headers ?? new Dictionary<string, string>(), out error);
			this.error = _text == null ? error ?? "no reply" : null;
		}
		WWW(string url, int version)
		{
			this.url = url;
			string error;
			_folder = Server.GameServer.BundleFolder(url, version, out error);
			this.error = _folder == null ? error ?? "no bundle" : null;
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url, version);
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) => new WWW(url, version);
		public static string EscapeURL(string s) => Uri.EscapeDataString(s);
		public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s);

		public string url { get; }
		public string error { get; }
		public bool isDone => true;
		public float progress => 1f;
		public float uploadProgress => 1f;
		public string text => _text ?? "";
		public byte[] bytes => Encoding.UTF8.GetBytes(text);
		public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
		public AssetBundle assetBundle => _folder == null ? null : _bundle ??= new AssetBundle(_folder, Path.GetFileName(url));
		public Texture2D texture => new Texture2D(0, 0);
		public void Dispose() { }
	}

	/// <summary>A bundle over a folder: LoadAsset reads the file at that path inside it.</summary>
	public class AssetBundle : Object
	{
		readonly string _folder;
		bool _unloaded;
		internal AssetBundle(string folder, string name) { _folder = folder; this.name = name; }

		string FileOf(string path)
		{
			if (_unloaded) return null;
			string f = Path.Combine(_folder, path.TrimStart('/'));
			return File.Exists(f) ? f : null;
		}
		public bool Contains(string name) => FileOf(name) != null;
		public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
		public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
		public Object LoadAsset(string name, Type type)
		{
			string f = FileOf(name);
			if (f == null) return null;
			string ext = Path.GetExtension(f).ToLowerInvariant();
			string n = Path.GetFileNameWithoutExtension(f);
			if (ext == ".json" || ext == ".txt" || ext == ".bytes") return type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(File.ReadAllBytes(f), n) : null;
			if (ext == ".png" || ext == ".jpg") return type.IsAssignableFrom(typeof(Texture2D)) ? Resources.Placeholder(typeof(Texture2D), n) : type == typeof(Sprite) ? Resources.Placeholder(type, n) : null;
			return Resources.Placeholder(type == typeof(Object) ? typeof(GameObject) : type, n);
		}
		public string[] GetAllAssetNames()
		{
			if (_unloaded || !Directory.Exists(_folder)) return new string[0];
			string[] files = Directory.GetFiles(_folder, "*", SearchOption.AllDirectories);
			for (int i = 0; i < files.Length; i++) files[i] = Path.GetRelativePath(_folder, files[i]).Replace('\\', '/');
			Array.Sort(files, StringComparer.Ordinal);
			return files;
		}
		public void Unload(bool unloadAllLoadedObjects) => _unloaded = true;
	}

	public static class Caching
	{
		public static bool ready => true;
		public static bool CleanCache() => true;
		public static bool ClearCache() => true;
	}
}
