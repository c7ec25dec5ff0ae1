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

		public string url { get; }
		public string error { get; }
		public bool isDone => true;
		public string text => _text ?? "";
		public AssetBundle assetBundle => _folder == null ? null : _bundle ??= new AssetBundle(_folder, Path.GetFileName(url));
		/// <summary>
		/// Empty, unlike Unity, whose Dispose frees the request and its downloaded data.
		/// </summary>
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
		public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
		public Object LoadAsset(string name, Type type)
		{
			string f = FileOf(name);
			if (f == null) return null;
			string ext = Path.GetExtension(f).ToLowerInvariant();
			string n = Path.GetFileNameWithoutExtension(f);
			if (ext == ".json" || ext == ".txt" || ext == ".bytes") return type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(File.ReadAllBytes(f), n) : null;
			if (ext == ".png" || ext == ".jpg") return type == typeof(Texture2D) ? Resources.ReadImage(f) : type.IsAssignableFrom(typeof(Texture2D)) ? Resources.Placeholder(typeof(Texture2D), n) : type == typeof(Sprite) ? Resources.Placeholder(type, n) : null;
			return Resources.Placeholder(type == typeof(Object) ? typeof(GameObject) : type, n);
		}
		/// <summary>
		/// Unity's Unload(true) also destroys the assets already loaded from the bundle. This stub
		/// ignores the argument, so those assets stay alive, and it only makes later LoadAsset
		/// calls give null.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) => _unloaded = true;
	}

	public static class Caching
	{
		public static bool ready => true;
	}
}
