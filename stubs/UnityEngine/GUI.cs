// Stand-in for UnityEngine.GUI, GUILayout, GUIStyle and GUILayoutOption: the immediate-mode GUI draws nothing and no button is pressed.
namespace UnityEngine
{
	public static class GUI
	{
		public static Color color { get; set; }
		public static Matrix4x4 matrix { get; set; }
	}

	public static class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static void Label(string text) { }
		public static void Space(float pixels) { }
		/// <summary>
		/// A click never flips the value here, unlike Unity, where the returned value is the
		/// flipped one when the toggle is clicked.
		/// </summary>
		public static bool Toggle(bool value, string text) { return value; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void BeginVertical(GUIStyle style) { }
		public static void EndVertical() { }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(); }
	}

	public class GUIStyle
	{
		public static implicit operator GUIStyle(string str) { return new GUIStyle(); }
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}
}
