// Stand-in for 2D Toolkit's tk2dCamera, tk2dSystem and the tk2dRuntime namespace.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
}

public static class tk2dSystem
{
	public static AssetBundle currentAssetBundle;
}

namespace tk2dRuntime
{
	// Placeholder so the namespace exists; nothing from it is used.
	internal static class Placeholder
	{
	}
}
