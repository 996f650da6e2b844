using System;

namespace adsystem {

/// <summary>
/// JNI side of the communicator: the modules pass its Java object to their Java constructors.
/// </summary>
public sealed class Communicator {
	IntPtr nativeRef = IntPtr.Zero;
	
	/// <summary>
	/// JNI global reference to the Java com.dortarex.adsystem.Communicator, zero while none exists.
	/// </summary>
	public IntPtr GetRef() { return nativeRef; }
}

}
