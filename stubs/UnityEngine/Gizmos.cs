// Stand-in for UnityEngine.Gizmos: editor drawing, draws nothing.
namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
