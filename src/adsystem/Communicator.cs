using System;

namespace adsystem {

/// <summary>
/// JNI side of the communicator: the modules pass its Java object to their Java constructors.
/// </summary>
public sealed class Communicator {
	/// <summary>
	/// JNI global reference to the Java com.dortarex.adsystem.Communicator; none exists off the phone.
	/// </summary>
	public IntPtr GetRef() { return IntPtr.Zero; }
}

}
