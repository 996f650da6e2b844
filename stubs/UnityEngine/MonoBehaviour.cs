// Stand-in for UnityEngine.MonoBehaviour: the base of scripts, with coroutines and Invoke.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, live, started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = this, routine = routine };
			EngineDriver.routines.Add(c);
			EngineDriver.Resume(c);
			return c;
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = EngineDriver.FindMethod(GetType(), methodName);
			return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
		}

		public void StopCoroutine(IEnumerator routine)
		{
			if (routine != null)
				EngineDriver.StopCoroutines(this, routine);
		}

		public void StopAllCoroutines()
		{
			EngineDriver.StopCoroutines(this, null);
		}

		// The delay is in game time, so nothing is called while the time scale is 0.
		public void Invoke(string methodName, float time)
		{
			EngineDriver.invokes.Add(new EngineDriver.Invocation { owner = this, method = methodName, time = Time.now + time });
		}

		public void CancelInvoke()
		{
			EngineDriver.invokes.RemoveAll(i => i.owner == (object)this);
		}

		public void CancelInvoke(string methodName)
		{
			EngineDriver.invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName);
		}
	}
}
