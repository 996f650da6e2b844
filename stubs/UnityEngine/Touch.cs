// Stand-in for UnityEngine.Touch and TouchPhase (no touches are ever fed).
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began
	}

	public struct Touch
	{
		public TouchPhase phase { get; }
	}
}
