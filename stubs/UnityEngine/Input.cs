// Stands in for Unity's Input: touches, mouse and keys as the Player sets them for the current frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input
	{
		static readonly List<Touch> touchList = new List<Touch>();
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
		static int nextFinger;

		public static bool touchSupported { get; set; } = true;
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool mousePresent => false;
		public static Vector3 mousePosition { get; private set; }
		public static Vector3 acceleration => Vector3.zero;
		public static int touchCount => touchList.Count;
		public static Touch[] touches => touchList.ToArray();
		public static Touch GetTouch(int index) => touchList[index];
		public static bool GetMouseButtonDown(int button) => mouseDown[button];
		public static bool GetMouseButton(int button) => mouseHeld[button];
		public static bool GetMouseButtonUp(int button) => mouseUp[button];
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static bool GetKeyDown(string name) => GetKeyDown(Parse(name));
		public static bool GetKey(string name) => GetKey(Parse(name));
		public static bool GetKeyUp(string name) => GetKeyUp(Parse(name));
		public static bool anyKeyDown => down.Count > 0 || mouseDown[0] || mouseDown[1] || mouseDown[2];
		public static bool anyKey => held.Count > 0 || mouseHeld[0] || mouseHeld[1] || mouseHeld[2];
		public static float GetAxis(string axisName) => 0f;
		public static bool GetButtonDown(string buttonName) => false;
		static KeyCode Parse(string n) => System.Enum.TryParse(n, true, out KeyCode k) ? k : KeyCode.None;

		/// <summary>A touch (and left mouse press) begins at a screen position this frame; returns its finger id.</summary>
		public static int BeginTouch(Vector2 screenPosition)
		{
			int id = nextFinger++;
			touchList.Add(new Touch { fingerId = id, position = screenPosition, rawPosition = screenPosition, phase = TouchPhase.Began, tapCount = 1, deltaTime = Time.deltaTime });
			mousePosition = screenPosition;
			mouseDown[0] = mouseHeld[0] = true;
			return id;
		}
		/// <summary>The touch ends: it shows phase Ended in the next frame, then is gone.</summary>
		public static void EndTouch(int fingerId)
		{
			for (int i = 0; i < touchList.Count; i++)
				if (touchList[i].fingerId == fingerId) { Touch t = touchList[i]; t.phase = TouchPhase.Ended; touchList[i] = t; }
			mouseHeld[0] = false;
			mouseUp[0] = true;
		}
		/// <summary>The key goes down this frame and up after it.</summary>
		public static void PressKey(KeyCode key) { down.Add(key); held.Add(key); }

		internal static void EndFrame()
		{
			touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < touchList.Count; i++) { Touch t = touchList[i]; t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; touchList[i] = t; }
			up.Clear();
			foreach (KeyCode k in down) { held.Remove(k); up.Add(k); }
			down.Clear();
			for (int i = 0; i < 3; i++) { mouseDown[i] = false; mouseUp[i] = false; }
		}

		internal static void Reset()
		{
			touchList.Clear();
			held.Clear(); down.Clear(); up.Clear();
			for (int i = 0; i < 3; i++) mouseHeld[i] = mouseDown[i] = mouseUp[i] = false;
			mousePosition = Vector3.zero;
		}
	}
}
