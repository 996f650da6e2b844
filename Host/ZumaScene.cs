using UnityEngine;

/// <summary>The mini-game, loaded additively into the game scene.</summary>
public static class ZumaScene
{
	public static void Build()
	{
	}
}
