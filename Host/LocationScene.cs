using UnityEngine;

/// <summary>The location "Australia", loaded additively into the game scene, and its cutscene.</summary>
public static class LocationScene
{
	public static void Build()
	{
	}

	public static void BuildCutscene()
	{
	}
}
