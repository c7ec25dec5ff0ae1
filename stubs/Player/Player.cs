// The engine's part for the game in a console: builds the scene's root object, runs frames and reads typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Player
{
	/// <summary>PlayerPrefs' folder for the next Player made; null means GAME_DATA_DIR, else userdata/ beside the binaries.</summary>
	public static string DataDir { get; set; }

	readonly TextWriter _out;
	readonly Dictionary<string, int> _pressed = new Dictionary<string, int>();

	public GameObject Root { get; }

	/// <summary>Starts from a clean world and builds the root object with the holders and ManagerScript; no frame runs yet.</summary>
	public Player(TextWriter output)
	{
		_out = output;
		Application.persistentDataPath = DataDir;
		Application.quitRequested = false;
		EngineLoop.Reset();
		Debug.Printer = line => _out.WriteLine(line);
		EngineLoop.ExceptionHandler = e => _out.WriteLine(Debug.Describe(e));

		Root = new GameObject("Main");
		var prefabs = Root.AddComponent<PrefabsHolder>();
		var sprites = Root.AddComponent<SpritesHolder>();
		var animators = Root.AddComponent<AnimatorsHolder>();
		var materials = Root.AddComponent<MaterialsHolder>();
		var spriteLists = new List<KeyValuePair<string, List<Sprite>>>
		{
			new("interfacedata/", sprites.interfacedataRoot), new("stagedata/lanes/", sprites.stagedataLanes),
			new("stagedata/walls/", sprites.stagedataWalls), new("stagedata/entities/", sprites.stagedataEntities),
			new("stagedata/items/", sprites.stagedataItems), new("stagedata/equipments/", sprites.stagedataEquipments),
			new("stagedata/", sprites.stagedataRoot), new("backgrounddata/", sprites.backgrounddataRoot),
		};
		foreach (string raw in HolderNames())
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			int sp = line.IndexOf(' ');
			string kind = line.Substring(0, sp), name = line.Substring(sp + 1).Trim();
			switch (kind)
			{
				case "prefab": prefabs.Prefabs.Add((GameObject)Resources.Placeholder(typeof(GameObject), name)); break;
				case "animator": animators.animators.Add(new RuntimeAnimatorController { name = name }); break;
				case "material": materials.Materials.Add((Material)Resources.Placeholder(typeof(Material), name)); break;
				case "sprite":
					KeyValuePair<string, List<Sprite>> list = spriteLists.Find(p => name.StartsWith(p.Key));
					if (list.Value == null) throw new InvalidDataException("holders.txt: no sprite list for " + name);
					list.Value.Add((Sprite)Resources.Placeholder(typeof(Sprite), name.Substring(list.Key.Length)));
					break;
				default: throw new InvalidDataException("holders.txt: unknown kind " + kind);
			}
		}
		foreach (var (path, w, h) in layout) ((RectTransform)GameObject.Find(path).transform).sizeDelta = new Vector2(w, h);
		// The background's layers, whose children the code iterates: each has its left and right renderer.
		for (int i = 1; i <= 3; i++)
			foreach (string side in new[] { "left", "right" }) GameObject.Find("/Background/Layer" + i + "/" + side).AddComponent<SpriteRenderer>();
		var bgm = new GameObject("BGM");
		bgm.AddComponent<AudioSource>();
		bgm.AddComponent<BGMScript>();
		Root.AddComponent<ManagerScript>();
	}

	// Sizes the scene gives and the code only reads: the interface canvas covers the 1280x720 screen
	// (7.2 world units high, as UI.resetScreen sets the camera), and each hold button half of it.
	static readonly (string, float, float)[] layout =
	{
		("/Interface", 12.8f, 7.2f), ("/Interface/UpBtn", 6.4f, 7.2f), ("/Interface/DownBtn", 6.4f, 7.2f),
	};

	/// <summary>ManagerScript.This.CurrentScene as text ("NULL" when there is none).</summary>
	public static string CurrentScene
	{
		get { return ManagerScript.This ? ManagerScript.This.CurrentScene.ToString() : "NULL"; }
	}

	static IEnumerable<string> HolderNames()
	{
		using Stream s = typeof(Player).Assembly.GetManifestResourceStream("holders.txt");
		using var r = new StreamReader(s);
		string l;
		while ((l = r.ReadLine()) != null) yield return l;
	}

	public void Run(IEnumerable<string> commands)
	{
		foreach (string c in commands) Execute(c);
		PlayerPrefs.Save();
	}

	public void Frames(int n)
	{
		for (int i = 0; i < n; i++) EngineLoop.Frame();
	}

	public void Execute(string command)
	{
		string line = command.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return;
		int sp = line.IndexOf(' ');
		string verb = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
		try
		{
			switch (verb)
			{
				case "frames": Frames(int.Parse(arg, CultureInfo.InvariantCulture)); break;
				case "wait": Frames((int)Math.Round(double.Parse(arg, CultureInfo.InvariantCulture) / EngineLoop.FrameTime)); break;
				case "tap":
					int id = Input.BeginTouch(new Vector2(Screen.width / 2f, Screen.height / 2f));
					EngineLoop.Frame();
					Input.EndTouch(id);
					break;
				case "key":
					if (!Enum.TryParse(arg, true, out KeyCode key) || key == KeyCode.None) { _out.WriteLine("key: unknown key " + arg); break; }
					Input.PressKey(key);
					EngineLoop.Frame();
					break;
				case "click": Click(arg); break;
				case "press": Press(arg, true); break;
				case "release": Press(arg, false); break;
				case "pause": EngineLoop.SendApplicationMessage("OnApplicationPause", OnOff(arg)); break;
				case "focus": EngineLoop.SendApplicationMessage("OnApplicationFocus", OnOff(arg)); break;
				case "quit": EngineLoop.SendApplicationMessage("OnApplicationQuit", null); break;
				case "print": Print(arg); break;
				case "anim": Anim(arg); break;
				case "pos": _out.WriteLine(Lookup(arg) is GameObject g ? arg + " at " + g.transform.position : "pos: no object " + arg); break;
				case "scene": _out.WriteLine(CurrentScene); break;
				case "prefs":
					foreach (KeyValuePair<string, object> p in PlayerPrefs.All)
						_out.WriteLine(p.Key + " = " + Convert.ToString(p.Value, CultureInfo.InvariantCulture));
					break;
				default: _out.WriteLine("unknown command: " + line); break;
			}
		}
		catch (FormatException) { _out.WriteLine("bad argument: " + line); }
		catch (Exception e) { _out.WriteLine(Debug.Describe(e)); }
		EngineLoop.Flush();
	}

	static bool OnOff(string arg) => arg == "on" ? true : arg == "off" ? false : throw new FormatException();

	void Click(string path)
	{
		GameObject g = Lookup(path);
		if (g == null) { _out.WriteLine("click: no object " + path); return; }
		Selectable s = (Selectable)g.GetComponents<Button>().FirstOrNull() ?? g.GetComponents<Toggle>().FirstOrNull();
		if (s == null) { _out.WriteLine("click: no button at " + path); return; }
		if (!g.activeInHierarchy || !s.enabled || !s.IsInteractable()) { _out.WriteLine("click: " + path + " is not active and interactable"); return; }
		// As in Unity, the UI takes no clicks while the scene's EventSystem object is off.
		GameObject events = Lookup("/EventSystem");
		if (events != null && !events.activeInHierarchy) { _out.WriteLine("click: " + path + ": UI input is off (EventSystem inactive)"); return; }
		// The handler is called directly on the first Button, else the first Toggle, of that
		// object. Unity's EventSystem would raycast at this position instead, so an object drawn
		// over this one could take the click there.
		try { ((IPointerClickHandler)s).OnPointerClick(new PointerEventData(null) { position = ScreenPoint(g) }); }
		catch (Exception e) { _out.WriteLine(Debug.Describe(e)); }
	}

	// A hold: a touch that stays down at the object's screen position, and the object's pointer handlers.
	void Press(string path, bool down)
	{
		GameObject g = Lookup(path);
		if (g == null) { _out.WriteLine((down ? "press" : "release") + ": no object " + path); return; }
		var data = new PointerEventData(null) { position = ScreenPoint(g), pointerPress = g };
		if (down)
		{
			if (_pressed.ContainsKey(path)) return;
			_pressed[path] = Input.BeginTouch(data.position);
			data.pointerId = _pressed[path];
			// Only this object's own down handlers run here. Unity's input module walks up the
			// parents to the first object that has a down handler.
			foreach (IPointerDownHandler h in g.GetComponents<IPointerDownHandler>()) Handle(() => h.OnPointerDown(data));
		}
		else
		{
			if (!_pressed.TryGetValue(path, out int id)) return;
			_pressed.Remove(path);
			Input.EndTouch(id);
			data.pointerId = id;
			foreach (IPointerUpHandler h in g.GetComponents<IPointerUpHandler>()) Handle(() => h.OnPointerUp(data));
		}
		EngineLoop.Frame();
	}

	void Handle(Action a)
	{
		try { a(); } catch (Exception e) { _out.WriteLine(Debug.Describe(e)); }
	}

	static Vector2 ScreenPoint(GameObject g) => Camera.main.WorldToScreenPoint(g.transform.position);

	// The Animator at PATH reaches STATE, as its (missing) controller would have taken it there.
	void Anim(string arg)
	{
		int sp = arg.LastIndexOf(' ');
		if (sp < 0) throw new FormatException();
		GameObject g = Lookup(arg.Substring(0, sp));
		Animator a = g == null ? null : g.GetComponents<Animator>().FirstOrNull();
		if (a == null) { _out.WriteLine("anim: no animator at " + arg.Substring(0, sp)); return; }
		a.Play(arg.Substring(sp + 1));
	}

	void Print(string path)
	{
		GameObject g = Lookup(path);
		if (g == null) { _out.WriteLine("print: no object " + path); return; }
		PrintTree(g.transform, 0);
	}

	void PrintTree(Transform t, int depth)
	{
		GameObject g = t.gameObject;
		string line = new string(' ', depth * 2) + g.name + (g.activeSelf ? "" : " (inactive)");
		Text text = g.GetComponents<Text>().FirstOrNull();
		if (text != null) line += ": " + text.text.Replace("\n", "\\n");
		_out.WriteLine(line);
		for (int i = 0; i < t.childCount; i++) PrintTree(t.GetChild(i), depth + 1);
	}

	/// <summary>The object at a path as GameObject.Find reads it, without creating anything.</summary>
	public static GameObject Lookup(string path)
	{
		string[] parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0) return null;
		// Inactive objects are found too, since no step checks whether an object is active;
		// Unity's GameObject.Find returns only active objects.
		foreach (GameObject r in EngineLoop.RootObjects)
			if (r.name == parts[0] && Walk(r.transform, parts) is Transform t) return t.gameObject;
		if (path.StartsWith("/")) return null;
		foreach (GameObject r in new List<GameObject>(EngineLoop.RootObjects))
			foreach (Transform c in Descendants(r.transform))
				if (c.name == parts[0] && Walk(c, parts) is Transform t) return t.gameObject;
		return null;
	}

	static Transform Walk(Transform t, string[] parts)
	{
		for (int i = 1; i < parts.Length && t != null; i++)
		{
			// "name#N": the N-th child of that name (copies of one prefab share a name).
			string name = parts[i];
			int h = name.LastIndexOf('#'), nth = 1;
			// Unity's GameObject.Find has no such form and would look for a child whose name
			// literally ends in #N.
			if (h > 0 && int.TryParse(name.Substring(h + 1), out int n)) { name = name.Substring(0, h); nth = n; }
			Transform next = null;
			for (int k = 0; k < t.childCount && next == null; k++) if (t.GetChild(k).name == name && --nth == 0) next = t.GetChild(k);
			t = next;
		}
		return t;
	}

	static IEnumerable<Transform> Descendants(Transform t)
	{
		for (int i = 0; i < t.childCount; i++)
		{
			Transform c = t.GetChild(i);
			yield return c;
			foreach (Transform d in Descendants(c)) yield return d;
		}
	}
}

static class ArrayExtensions
{
	public static T FirstOrNull<T>(this T[] a) where T : class => a.Length > 0 ? a[0] : null;
}

static class Program
{
	static void Main(string[] args)
	{
		var player = new Player(Console.Out);
		player.Run(args.Length > 0 ? File.ReadLines(args[0]) : ReadStdin());
	}

	static IEnumerable<string> ReadStdin()
	{
		string l;
		while ((l = Console.ReadLine()) != null) yield return l;
	}
}
