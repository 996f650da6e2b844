using UnityEngine;

/// <summary>The game scene: camera, menus, map and the controllers.</summary>
public static class GameScene
{
	public static void Build()
	{
		Scenes.MainCamera();
	}
}
