// Stand-in for UnityEngine.AndroidJavaObject, AndroidJavaClass and AndroidJavaException: there is no Java VM, so calls do nothing and answer a harmless dummy.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		internal AndroidJavaObject()
		{
		}

		static T Dummy<T>()
		{
			if (typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject();
			if (typeof(T) == typeof(string))
				return (T)(object)string.Empty;
			return default(T);
		}

		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return Dummy<T>(); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return Dummy<T>(); }
		public T GetStatic<T>(string fieldName) { return Dummy<T>(); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
		}
	}

	public sealed class AndroidJavaException : Exception
	{
	}
}
