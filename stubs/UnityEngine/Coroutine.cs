// Stand-in for the engine's coroutine types: YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate, AsyncOperation.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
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

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	// A finished operation unless it is a scene load, which EngineDriver advances frame by frame.
	public class AsyncOperation : YieldInstruction
	{
		internal bool done = true;
		internal float progressValue = 1f;
		internal string scene;

		internal AsyncOperation()
		{
			allowSceneActivation = true;
		}

		internal static AsyncOperation Done()
		{
			return new AsyncOperation();
		}

		public bool isDone { get { return done; } }
		public float progress { get { return progressValue; } }
		public bool allowSceneActivation { get; set; }
	}
}
