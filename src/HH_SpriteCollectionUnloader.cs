using UnityEngine;

/// <summary>
/// Frees the tk2d sprite collections used under a root before it is destroyed.
/// </summary>
public static class HH_SpriteCollectionUnloader
{
	/// <summary>
	/// Collections load no texture data of their own in this build, so nothing is left to free.
	/// </summary>
	public static void UnloadCollections(GameObject root)
	{
	}
}
