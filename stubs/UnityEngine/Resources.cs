// Stands in for Unity's Resources and asset types (TextAsset, Sprite, Texture2D, AudioClip, Material, RuntimeAnimatorController).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using StbImageSharp;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] _bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes, string name) { _bytes = bytes; this.name = name; }
		public string text => Encoding.UTF8.GetString(_bytes);
		public override string ToString() => text;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		Color32[] _pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; _pixels = new Color32[width * height]; }
		internal Texture2D(int width, int height, Color32[] pixels) : this(width, height) { _pixels = pixels; }
		public Color32[] GetPixels32() => (Color32[])_pixels.Clone();
	}

	public class Sprite : Object
	{
		public Rect rect { get; private set; }
		public Texture2D texture { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Vector2 pivot { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
			=> new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
	}

	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public class Material : Object
	{
		internal Material() { }
	}

	public class RuntimeAnimatorController : Object { }

	/// <summary>Reads the Resources folder beside the binaries: text files are TextAssets, a Texture2D has its PNG's pixels; other art is a blank placeholder.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] textExts = { ".json", ".txt", ".bytes", ".xml", ".csv" };
		public static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

		internal static void ResetCache() => cache.Clear();

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			if (cache.TryGetValue(key, out Object o) && o) return o;
			o = type.IsAssignableFrom(typeof(TextAsset)) ? ReadText(path)
				: type == typeof(Texture2D) ? ReadImage(Path.Combine(Folder, path + ".png")) : Placeholder(type, LastPart(path));
			if (o != null) cache[key] = o;
			return o;
		}

		public static Object[] LoadAll(string path) => LoadAll<Object>(path);
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var list = new List<T>();
			string dir = Path.Combine(Folder, path.Trim('/'));
			// Only text files are loaded, so for any type T that TextAsset cannot be assigned to,
			// the array is empty. Unity returns every asset of the requested type under the path.
			if (Directory.Exists(dir) && typeof(T).IsAssignableFrom(typeof(TextAsset)))
			{
				var files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
				files.Sort(StringComparer.Ordinal);
				foreach (string f in files)
					if (Array.IndexOf(textExts, Path.GetExtension(f).ToLowerInvariant()) >= 0)
						list.Add((T)(Object)new TextAsset(File.ReadAllBytes(f), Path.GetFileNameWithoutExtension(f)));
			}
			return list.ToArray();
		}

		/// <summary>
		/// Empty, unlike Unity, which frees the asset's memory. The object also stays in the Load
		/// cache.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }

		static string LastPart(string path) { string p = path.TrimEnd('/'); return p.Substring(p.LastIndexOf('/') + 1); }

		static TextAsset ReadText(string path)
		{
			foreach (string ext in textExts)
			{
				string f = Path.Combine(Folder, path + ext);
				if (File.Exists(f)) return new TextAsset(File.ReadAllBytes(f), LastPart(path));
			}
			return null;
		}

		/// <summary>The image file's pixels, bottom row first as GetPixels32 gives them; null when the file is missing.</summary>
		internal static Texture2D ReadImage(string file)
		{
			if (!File.Exists(file)) return null;
			ImageResult image = ImageResult.FromMemory(File.ReadAllBytes(file), ColorComponents.RedGreenBlueAlpha);
			int w = image.Width, h = image.Height;
			var pixels = new Color32[w * h];
			for (int i = 0; i < pixels.Length; i++)
			{
				int at = ((h - 1 - i / w) * w + i % w) * 4;
				pixels[i] = new Color32(image.Data[at], image.Data[at + 1], image.Data[at + 2], image.Data[at + 3]);
			}
			return new Texture2D(w, h, pixels) { name = Path.GetFileNameWithoutExtension(file) };
		}

		/// <summary>A blank asset of the given kind, as missing art is (a prefab is a GameObject outside the scene).</summary>
		public static Object Placeholder(Type type, string name)
		{
			Object o;
			if (type == typeof(GameObject)) o = new GameObject(name, false);
			else if (type == typeof(Texture2D) || type == typeof(Texture)) o = new Texture2D(0, 0);
			else if (type == typeof(Sprite)) o = Sprite.Create(new Texture2D(0, 0), new Rect(0, 0, 0, 0), new Vector2(0.5f, 0.5f));
			else if (type == typeof(Material)) o = new Material();
			else if (typeof(Component).IsAssignableFrom(type)) return new GameObject(name, false).GetComponent(type);
			else if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null) o = (Object)Activator.CreateInstance(type);
			else return null;
			o.name = name;
			return o;
		}
	}
}
