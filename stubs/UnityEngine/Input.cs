// Stand-in for the Unity engine (not Unity's code): touches, mouse, keys and the on-screen keyboard,
// all set by the host through the stand-in's own Set/Press/Type calls; Down and Up states last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None, Return, Escape, Space, Y, N }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		static List<Touch> sTouches = new List<Touch>();
		static HashSet<KeyCode> sDown = new HashSet<KeyCode>(), sUp = new HashSet<KeyCode>();

		public static int touchCount { get { return sTouches.Count; } }
		public static Touch[] touches { get { return sTouches.ToArray(); } }
		public static Touch GetTouch(int index) { return sTouches[index]; }

		/// <summary>The first finger stands for the mouse, as on a device.</summary>
		public static Vector3 mousePosition { get; private set; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && sTouches.Count > 0 && sTouches[0].phase == TouchPhase.Began; }
		public static bool GetMouseButton(int button) { return button == 0 && sTouches.Count > 0 && sTouches[0].phase != TouchPhase.Ended; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && sTouches.Count > 0 && sTouches[0].phase == TouchPhase.Ended; }

		public static bool GetKeyUp(KeyCode key) { return sUp.Contains(key); }

		/// <summary>Stand-in only: the host puts a finger down (Began), moves it (Moved) or lifts it (Ended) for the next frame.</summary>
		public static void SetTouch(int fingerId, TouchPhase phase, Vector2 screenPosition)
		{
			int i = sTouches.FindIndex(t => t.fingerId == fingerId);
			Touch touch = i >= 0 ? sTouches[i] : new Touch { fingerId = fingerId, position = screenPosition };
			touch.deltaPosition = screenPosition - touch.position;
			touch.position = screenPosition;
			touch.phase = phase;
			if (i >= 0) sTouches[i] = touch; else sTouches.Add(touch);
			sTouches.Sort((a, b) => a.fingerId.CompareTo(b.fingerId));
			mousePosition = sTouches[0].position;
		}

		/// <summary>Stand-in only: a key goes down this frame and comes up the next.</summary>
		public static void PressKey(KeyCode key)
		{
			sDown.Add(key);
		}

		/// <summary>Stand-in only: the host types text into the open keyboard and the GUI text fields, and presses Done.</summary>
		public static void TypeText(string text)
		{
			GUI.sTyped = text;
			if (iPhoneKeyboard.sOpen != null)
			{
				iPhoneKeyboard.sOpen.text = text;
				iPhoneKeyboard.sOpen.done = true;
			}
		}

		internal static void Reset()
		{
			sTouches.Clear();
			sDown.Clear();
			sUp.Clear();
			GUI.sTyped = null;
			iPhoneKeyboard.sOpen = null;
		}

		/// <summary>Ages the input after a frame: Began/Moved become Stationary, lifted fingers go, keys come up.</summary>
		internal static void EndFrame()
		{
			sTouches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < sTouches.Count; i++)
			{
				Touch t = sTouches[i];
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				sTouches[i] = t;
			}
			sUp = new HashSet<KeyCode>(sDown);
			sDown.Clear();
			GUI.sTyped = null;
		}
	}

	public enum iPhoneKeyboardType { Default, NumberPad }

	public class iPhoneKeyboard
	{
		internal static iPhoneKeyboard sOpen;

		public bool active { get; set; }
		public bool done { get; internal set; }
		public string text { get; set; }

		public static iPhoneKeyboard Open(string text, iPhoneKeyboardType keyboardType)
		{
			sOpen = new iPhoneKeyboard { text = text, active = true };
			return sOpen;
		}
	}
}
