// Stand-in for UnityEngine.Screen (a 1024x768 screen at 96 dpi).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; } = 1024;
		public static int height { get; } = 768;
		public static float dpi { get { return 96f; } }
		public static bool fullScreen { get; set; }
	}
}
