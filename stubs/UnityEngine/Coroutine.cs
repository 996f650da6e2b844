// Stand-in for the engine's coroutine types: Coroutine, WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate, AsyncOperation.
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal double until;
		internal int frame;
		internal bool done;
		internal Coroutine waiter;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame
	{
	}

	public sealed class WaitForFixedUpdate
	{
	}

	// A finished operation unless it is a scene load, which EngineDriver advances frame by frame.
	public class AsyncOperation
	{
		internal bool done = true;
		internal float progressValue = 1f;
		internal string scene;

		internal AsyncOperation()
		{
			allowSceneActivation = true;
		}

		public bool isDone { get { return done; } }
		public float progress { get { return progressValue; } }
		public bool allowSceneActivation { get; set; }
	}
}
