// Stands in for Unity's Input: touches, mouse and keys as the Player sets them for the current frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		static readonly List<Touch> touchList = new List<Touch>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static bool mouseDown;
		static int nextFinger;

		public static bool touchSupported { get; set; } = true;
		public static int touchCount => touchList.Count;
		public static Touch[] touches => touchList.ToArray();
		public static Touch GetTouch(int index) => touchList[index];
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);

		/// <summary>A touch (and left mouse press) begins at a screen position this frame; returns its finger id.</summary>
		public static int BeginTouch(Vector2 screenPosition)
		{
			int id = nextFinger++;
			touchList.Add(new Touch { fingerId = id, position = screenPosition, phase = TouchPhase.Began });
			mouseDown = true;
			return id;
		}
		/// <summary>The touch ends: it shows phase Ended in the next frame, then is gone.</summary>
		public static void EndTouch(int fingerId)
		{
			for (int i = 0; i < touchList.Count; i++)
				if (touchList[i].fingerId == fingerId) { Touch t = touchList[i]; t.phase = TouchPhase.Ended; touchList[i] = t; }
		}
		/// <summary>The key goes down this frame and up after it.</summary>
		public static void PressKey(KeyCode key) => down.Add(key);

		internal static void EndFrame()
		{
			touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < touchList.Count; i++) { Touch t = touchList[i]; t.phase = TouchPhase.Stationary; touchList[i] = t; }
			down.Clear();
			mouseDown = false;
		}

		internal static void Reset()
		{
			touchList.Clear();
			down.Clear();
			mouseDown = false;
		}
	}
}
