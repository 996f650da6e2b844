// Stand-in for UnityEngine.Time: a simulated clock that EngineDriver advances by a fixed step each frame.
namespace UnityEngine
{
	public static class Time
	{
		internal const double FrameStep = 1.0 / 30, FixedStep = 0.02;
		internal static double now, real, fixedNow, delta;
		internal static bool inFixedStep;

		public static float time { get { return (float)(inFixedStep ? fixedNow : now); } }
		public static float deltaTime { get { return (float)(inFixedStep ? FixedStep : delta); } }
		public static float realtimeSinceStartup { get { return (float)real; } }
		public static float timeScale { get; set; } = 1f;
	}
}
