// Stand-in for UnityEngine.StackTraceUtility: the caller's stack trace as text.
namespace UnityEngine
{
	public static class StackTraceUtility
	{
		public static string ExtractStackTrace() { return new System.Diagnostics.StackTrace(1, true).ToString(); }
	}
}
