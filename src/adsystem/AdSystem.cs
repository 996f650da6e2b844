using System;

namespace adsystem {

public static class AdSystem {
	/// <summary>
	/// Throws, so a module used before it is initialised or after Release never reaches JNI with a
	/// zero reference.
	/// </summary>
	public static void Assert(bool condition, string message) {
		if (!condition)
			throw new InvalidOperationException(message);
	}
}

}
