// Stand-in for UnityEngine.Touch and TouchPhase (no touches are ever fed).
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public TouchPhase phase { get; internal set; }
	}
}
