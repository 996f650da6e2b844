/*
 * Connects a managed save-game listener to Java save objects through JNI and a native bridge
 * library. The static constructor registers seven static callbacks with the bridge once. Each
 * instance wraps its ISaves listener in a GCHandle, builds a Java listener around that handle, and
 * builds a Java saves object that uses it. Public methods forward to that saves object, and the
 * callbacks turn the listener handle back into the ISaves and pass the event on. Release must come
 * last: it frees both Java objects and the handle, then clears nativeRef so later calls fail the
 * initialisation assert.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using AOT;


namespace adsystem {

public class Saves {
	/// <summary>
	/// nativeRef holds a global reference to the Java saves object and nativeListenerRef one to the
	/// Java listener. Both are set in the constructor and zeroed in Release; CheckNativePointer
	/// tests only nativeRef.
	/// </summary>
	IntPtr nativeRef = IntPtr.Zero, nativeListenerRef = IntPtr.Zero;
	/// <summary>
	/// Null when the constructor got no listener, so the Java listener receives zero and every
	/// callback returns early.
	/// </summary>
	GCHandle? listenerRef;
	
	/// <summary>
	/// Takes one delegate per event; the argument order must match the parameter order here.
	/// </summary>
	[DllImport ("AdSystem_Android_Bridge", EntryPoint="Saves_Callbacks")]
	static extern void Saves_Callbacks(AdSystemOnSavesModuleReady onSavesModuleReady, AdSystemOnPlayerConnect onPlayerConnect, AdSystemOnPlayerDisconnect onPlayerDisconnect,
		AdSystemOnPlayerConnectionError onPlayerConnectionError, AdSystemOnSavesConnectionError onSavesConnectionError, AdSystemOnSavesConflict onSavesConflict, AdSystemOnSavesStateChange onSavesStateChange);
	
	/// <summary>
	/// Runs once, before the first use of the type, so the callbacks are registered before any
	/// instance builds its Java objects.
	/// </summary>
	static Saves() {
		Saves_Callbacks(AdSystemOnSavesModuleReady, AdSystemOnPlayerConnect, AdSystemOnPlayerDisconnect, 
			AdSystemOnPlayerConnectionError, AdSystemOnSavesConnectionError, AdSystemOnSavesConflict, AdSystemOnSavesStateChange);
	}
	
	/// <summary>
	/// Copies size bytes from native memory into a new managed array and returns a normal GCHandle
	/// to it. The handle keeps the array alive until the receiver frees it. A size of 0 gives an
	/// empty array, and a negative size throws when the array is created.
	/// </summary>
	[MonoPInvokeCallback(typeof(AdSystemSavesCreateByteArray))]
	static IntPtr AdSystemSavesCreateByteArray(System.IntPtr data, int size) {
		byte[] array = new byte[size];
		Marshal.Copy(data, array, 0, size);
		return (IntPtr)GCHandle.Alloc(array);
	}
	
	/// <summary>
	/// The listener argument is read as a GCHandle to an ISaves, matching the handle the
	/// constructor gives the Java listener; zero means no listener and the event is dropped.
	/// </summary>
	[MonoPInvokeCallback(typeof(AdSystemOnSavesModuleReady))]
	static void AdSystemOnSavesModuleReady(System.IntPtr listener) {
		if (listener != IntPtr.Zero)
			(((GCHandle)listener).Target as ISaves).OnSavesModuleReady();
	}
	
	[MonoPInvokeCallback(typeof(AdSystemOnPlayerConnect))]
	static void AdSystemOnPlayerConnect(System.IntPtr listener, string playerId) {
		if (listener != IntPtr.Zero)
			(((GCHandle)listener).Target as ISaves).OnPlayerConnect(playerId);
	}
	
	[MonoPInvokeCallback(typeof(AdSystemOnPlayerDisconnect))]
	static void AdSystemOnPlayerDisconnect(System.IntPtr listener) {
		if (listener != IntPtr.Zero)
			(((GCHandle)listener).Target as ISaves).OnPlayerDisconnect();
	}
	
	[MonoPInvokeCallback(typeof(AdSystemOnPlayerConnectionError))]
	static void AdSystemOnPlayerConnectionError(System.IntPtr listener) {
		if (listener != IntPtr.Zero)
			(((GCHandle)listener).Target as ISaves).OnPlayerConnectionError();
	}
	
	[MonoPInvokeCallback(typeof(AdSystemOnSavesConnectionError))]
	static void AdSystemOnSavesConnectionError(System.IntPtr listener) {
		if (listener != IntPtr.Zero)
			(((GCHandle)listener).Target as ISaves).OnSavesConnectionError();
	}
	
	[MonoPInvokeCallback(typeof(AdSystemOnSavesConflict))]
	static void AdSystemOnSavesConflict(System.IntPtr listener, int conflictId, System.IntPtr conflictData, int cdsize, int conflictTimestamp, string conflictDeviceId) {
		if (listener == IntPtr.Zero)
			return;
		// The native buffer is copied into a managed array before the listener runs, so the
		// listener never holds a pointer that may not outlive the call. For example, cdsize 3
		// copies exactly 3 bytes.
		byte[] array = new byte[cdsize];
		Marshal.Copy(conflictData, array, 0, cdsize);
		(((GCHandle)listener).Target as ISaves).OnSavesConflict(conflictId, array, conflictTimestamp, conflictDeviceId);
	}
	
	/// <summary>
	/// The int is cast to ESaveState without a range check, so a value the enum does not declare
	/// still reaches the listener.
	/// </summary>
	[MonoPInvokeCallback(typeof(AdSystemOnSavesStateChange))]
	static void AdSystemOnSavesStateChange(System.IntPtr listener, int state) {
		if (listener != IntPtr.Zero)
			(((GCHandle)listener).Target as ISaves).OnSavesStateChange((ESaveState)state);
	}
	
	/// <summary>
	/// Builds the Java listener first because the Java saves constructor takes it as an argument.
	/// </summary>
	public Saves(Communicator communicator, ISaves listener) {
		// 1. Create saves listener
		if (listener == null)
			listenerRef = null;
		else
			listenerRef = GCHandle.Alloc(listener);
		
		// JNI calls need the current thread attached to the VM, so every public method repeats
		// this step.
		AndroidJNI.AttachCurrentThread();
		IntPtr jsavesListenerCls = AndroidJNI.FindClass("com/dortarex/adsystemnative/Saves");
		IntPtr jsavesListenerConstr = AndroidJNI.GetMethodID(jsavesListenerCls, "<init>", "(J)V");
		jvalue[] jargs = new jvalue[1];
		// The GCHandle's value is what the static callbacks later turn back into the ISaves.
		jargs[0].l = listenerRef == null ? IntPtr.Zero : (IntPtr)listenerRef;
		IntPtr javaSavesListener = AndroidJNI.NewObject(jsavesListenerCls, jsavesListenerConstr, jargs);
		// A global reference keeps the Java listener alive after this call returns. The local
		// references are then deleted so they do not pile up in the JNI frame.
		nativeListenerRef = AndroidJNI.NewGlobalRef(javaSavesListener);
		AndroidJNI.DeleteLocalRef(jsavesListenerCls);
		AndroidJNI.DeleteLocalRef(javaSavesListener);
		
		// 2. Create saves interface
		IntPtr jKlass = AndroidJNI.FindClass("com/dortarex/adsystem/Saves");
		IntPtr jmethodConstr = AndroidJNI.GetMethodID(jKlass, "<init>",
			"(Lcom/dortarex/adsystem/Communicator;Lcom/dortarex/adsystem/Saves$ISaves;)V");
		jargs = new jvalue[2];
		// The Java constructor takes the communicator's Java object and the listener's global
		// reference, in the order given by the signature above.
		jargs[0].l = communicator.GetRef();
		jargs[1].l = nativeListenerRef;
		IntPtr javaSavesObject = AndroidJNI.NewObject(jKlass, jmethodConstr, jargs);
		// nativeRef becomes non-zero only here, so CheckNativePointer reports the module as
		// initialised once construction has finished.
		nativeRef = AndroidJNI.NewGlobalRef(javaSavesObject);
		AndroidJNI.DeleteLocalRef(jKlass);
		AndroidJNI.DeleteLocalRef(javaSavesObject);
	}
	
	/// <summary>
	/// The Java saves object is released before its listener, and the GCHandle is freed only after
	/// both Java objects are released. This way the Java side never holds a freed handle while it
	/// can still call back. A second call fails the assert because nativeRef is zeroed at the end.
	/// </summary>
	public void Release() {
		AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
		AndroidJNI.AttachCurrentThread();
		// The class and method ID are looked up again on each call instead of being cached. The
		// class local reference is deleted before returning.
		IntPtr jKlass = AndroidJNI.GetObjectClass(nativeRef);
		IntPtr jmethodRelease = AndroidJNI.GetMethodID(jKlass, "Release", "()V");
		AndroidJNI.CallVoidMethod(nativeRef, jmethodRelease, new jvalue[]{});
		AndroidJNI.DeleteLocalRef(jKlass);
		AndroidJNI.DeleteGlobalRef(nativeRef);
		
		jKlass = AndroidJNI.GetObjectClass(nativeListenerRef);
		jmethodRelease = AndroidJNI.GetMethodID(jKlass, "Release", "()V");
		AndroidJNI.CallVoidMethod(nativeListenerRef, jmethodRelease, new jvalue[]{});
		AndroidJNI.DeleteLocalRef(jKlass);
		AndroidJNI.DeleteGlobalRef(nativeListenerRef);
		nativeListenerRef = IntPtr.Zero;
		
		if (listenerRef != null)
			((GCHandle)listenerRef).Free();
		listenerRef = null;
		
		nativeRef = IntPtr.Zero;
	}
	
	/// <summary>
	/// This method and the next two return the Java boolean unchanged.
	/// </summary>
	public bool IsPlayerSet() {
		AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
		AndroidJNI.AttachCurrentThread();
		IntPtr jKlass = AndroidJNI.GetObjectClass(nativeRef);
		IntPtr jmethodIsPlayerSet = AndroidJNI.GetMethodID(jKlass, "IsPlayerSet", "()Z");
		bool ret = AndroidJNI.CallBooleanMethod(nativeRef, jmethodIsPlayerSet, new jvalue[]{});
		AndroidJNI.DeleteLocalRef(jKlass);
		return ret;
	}
	
	public bool IsConflictPending() {
		AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
		AndroidJNI.AttachCurrentThread();
		IntPtr jKlass = AndroidJNI.GetObjectClass(nativeRef);
		IntPtr jmethodIsConflictPending = AndroidJNI.GetMethodID(jKlass, "IsConflictPending", "()Z");
		bool ret = AndroidJNI.CallBooleanMethod(nativeRef, jmethodIsConflictPending, new jvalue[]{});
		AndroidJNI.DeleteLocalRef(jKlass);
		return ret;
	}
	
	public bool IsSavePending() {
		AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
		AndroidJNI.AttachCurrentThread();
		IntPtr jKlass = AndroidJNI.GetObjectClass(nativeRef);
		IntPtr jmethodIsSavePending = AndroidJNI.GetMethodID(jKlass, "IsSavePending", "()Z");
		bool ret = AndroidJNI.CallBooleanMethod(nativeRef, jmethodIsSavePending, new jvalue[]{});
		AndroidJNI.DeleteLocalRef(jKlass);
		return ret;
	}
	
	public void SetPlayerId(string newPid) {
		AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
		AndroidJNI.AttachCurrentThread();
		IntPtr jKlass = AndroidJNI.GetObjectClass(nativeRef);
		IntPtr jmethodSetPlayerId = AndroidJNI.GetMethodID(jKlass, "SetPlayerId", "(Ljava/lang/String;)V");
		jvalue[] args = new jvalue[1];
		// The Java string is a new local reference and is deleted right after the call.
		args[0].l = AndroidJNI.NewStringUTF(newPid);
		AndroidJNI.CallVoidMethod(nativeRef, jmethodSetPlayerId, args);
		AndroidJNI.DeleteLocalRef(args[0].l);
		AndroidJNI.DeleteLocalRef(jKlass);
	}
	
	public void UnsetPlayerId() {
		AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
		AndroidJNI.AttachCurrentThread();
		IntPtr jKlass = AndroidJNI.GetObjectClass(nativeRef);
		IntPtr jmethodUnsetPlayerId = AndroidJNI.GetMethodID(jKlass, "UnsetPlayerId", "()V");
		AndroidJNI.CallVoidMethod(nativeRef, jmethodUnsetPlayerId, new jvalue[]{});
		AndroidJNI.DeleteLocalRef(jKlass);
	}
	
	public string GetDeviceId() {
		AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
		AndroidJNI.AttachCurrentThread();
		IntPtr jKlass = AndroidJNI.GetObjectClass(nativeRef);
		IntPtr jmethodGetDeviceId = AndroidJNI.GetMethodID(jKlass, "GetDeviceId", "()Ljava/lang/String;");
		// CallStringMethod converts the Java string into a managed string.
		string ret = AndroidJNI.CallStringMethod(nativeRef, jmethodGetDeviceId, new jvalue[]{});
		AndroidJNI.DeleteLocalRef(jKlass);
		return ret;
	}
	
	public long GetTimestamp() {
		AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
		AndroidJNI.AttachCurrentThread();
		IntPtr jKlass = AndroidJNI.GetObjectClass(nativeRef);
		IntPtr jmethodGetTimestamp = AndroidJNI.GetMethodID(jKlass, "GetTimestamp", "()J");
		long ret = AndroidJNI.CallLongMethod(nativeRef, jmethodGetTimestamp, new jvalue[]{});
		AndroidJNI.DeleteLocalRef(jKlass);
		return ret;
	}
	
	/// <summary>
	/// A null Java array becomes null here. Otherwise the bytes are copied into a new managed
	/// array, so the result does not depend on the Java array afterwards.
	/// </summary>
	public byte[] Read() {
		AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
		AndroidJNI.AttachCurrentThread();
		IntPtr jKlass = AndroidJNI.GetObjectClass(nativeRef);
		IntPtr jmethodRead = AndroidJNI.GetMethodID(jKlass, "Read", "()[B");
		IntPtr jdata = AndroidJNI.CallObjectMethod(nativeRef, jmethodRead, new jvalue[]{});
		byte[] ret = jdata == IntPtr.Zero ? null : AndroidJNI.FromByteArray(jdata);
		AndroidJNI.DeleteLocalRef(jdata);
		AndroidJNI.DeleteLocalRef(jKlass);
		return ret;
	}
	
	public void Write(byte[] saveData) {
		AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
		AndroidJNI.AttachCurrentThread();
		IntPtr jKlass = AndroidJNI.GetObjectClass(nativeRef);
		IntPtr jmethodWrite = AndroidJNI.GetMethodID(jKlass, "Write", "([B)V");
		jvalue[] args = new jvalue[1];
		// ToByteArray copies saveData into a new Java byte array. That local reference is deleted
		// after the call.
		args[0].l = AndroidJNI.ToByteArray(saveData);
		AndroidJNI.CallVoidMethod(nativeRef, jmethodWrite, args);
		AndroidJNI.DeleteLocalRef(args[0].l);
		AndroidJNI.DeleteLocalRef(jKlass);
	}
	
	public void ResolveConflict(int conflictId, byte[] resolvedData, bool local, bool conflictPreserve) {
		AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
		AndroidJNI.AttachCurrentThread();
		IntPtr jKlass = AndroidJNI.GetObjectClass(nativeRef);
		// The arguments are filled in to match the signature: an int id, a byte array, then two
		// booleans.
		IntPtr jmethodResolveConflict = AndroidJNI.GetMethodID(jKlass, "ResolveConflict", "(I[BZZ)V");
		jvalue[] args = new jvalue[4];
		args[0].i = conflictId;
		args[1].l = AndroidJNI.ToByteArray(resolvedData);
		args[2].z = local;
		args[3].z = conflictPreserve;
		AndroidJNI.CallVoidMethod(nativeRef, jmethodResolveConflict, args);
		AndroidJNI.DeleteLocalRef(args[1].l);
		AndroidJNI.DeleteLocalRef(jKlass);
	}
	
	public void Flush() {
		AdSystem.Assert(CheckNativePointer(), "Saves module is not initialised!");
		AndroidJNI.AttachCurrentThread();
		IntPtr jKlass = AndroidJNI.GetObjectClass(nativeRef);
		IntPtr jmethodFlush = AndroidJNI.GetMethodID(jKlass, "Flush", "()V");
		AndroidJNI.CallVoidMethod(nativeRef, jmethodFlush, new jvalue[]{});
		AndroidJNI.DeleteLocalRef(jKlass);
	}
	
	/// <summary>
	/// True from the end of construction until Release; every public method asserts it.
	/// </summary>
	private bool CheckNativePointer() {
		return (nativeRef != IntPtr.Zero);
	}
}

}
