// Stand-in for UnityEngine.AndroidJNI and jvalue: there is no Java VM, so every call answers a null reference or a default.
using System;

#pragma warning disable CS8981

namespace UnityEngine
{
	public struct jvalue
	{
		public bool z;
		public int i;
		public IntPtr l;
	}

	public static class AndroidJNI
	{
		/// <summary>
		/// Returns 0, JNI's success code, so attaching always seems to succeed.
		/// </summary>
		public static int AttachCurrentThread() { return 0; }
		public static IntPtr FindClass(string name) { return IntPtr.Zero; }
		public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) { return IntPtr.Zero; }
		public static IntPtr NewObject(IntPtr clazz, IntPtr methodID, jvalue[] args) { return IntPtr.Zero; }
		public static IntPtr NewGlobalRef(IntPtr obj) { return IntPtr.Zero; }
		public static void DeleteLocalRef(IntPtr obj) { }
		public static void DeleteGlobalRef(IntPtr obj) { }
		public static IntPtr GetObjectClass(IntPtr obj) { return IntPtr.Zero; }
		public static void CallVoidMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { }
		public static bool CallBooleanMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return false; }
		/// <summary>
		/// An empty string, where the engine returns the Java method's result.
		/// </summary>
		public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return string.Empty; }
		public static long CallLongMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return 0; }
		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return IntPtr.Zero; }
		public static IntPtr NewStringUTF(string bytes) { return IntPtr.Zero; }
		public static byte[] FromByteArray(IntPtr array) { return null; }
		public static IntPtr ToByteArray(byte[] array) { return IntPtr.Zero; }
	}
}
