// Stand-in for UnityEngine.Input, fed by the host through EngineDriver (mouse, keys, typed text).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static bool mouseHeld, mouseDown, mouseUp;
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; private set; }
		public static string inputString { get; private set; } = "";
		public static Touch[] touches { get { return new Touch[0]; } }

		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		// A fed key is held only for the frame it is pressed in.
		public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }

		public static void ResetInputAxes() { EndFrame(); }

		internal static void SetMouse(Vector3 screenPosition, bool pressed)
		{
			mousePosition = screenPosition;
			if (pressed != mouseHeld)
			{
				mouseDown |= pressed;
				mouseUp |= !pressed;
			}
			mouseHeld = pressed;
		}

		// Backspace also types its character, as a keyboard does.
		internal static void PressKey(KeyCode key) { keysDown.Add(key); if (key == KeyCode.Backspace) inputString += "\b"; }

		internal static void TypeText(string s) { inputString += s; }

		internal static void EndFrame()
		{
			mouseDown = mouseUp = false;
			keysDown.Clear();
			inputString = "";
		}
	}
}
