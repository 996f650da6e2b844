// Stand-in for UnityEngine.ScriptableObject: a data object outside the scene.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			T instance = (T)Activator.CreateInstance(typeof(T), true);
			EngineDriver.Send(instance, "Awake");
			EngineDriver.Send(instance, "OnEnable");
			return instance;
		}
	}
}
