using UnityEngine;

/// <summary>
/// Puts the shaders of the chosen quality on an object's materials.
/// </summary>
public static class HF_QualityManager
{
	public static void SetShaderOnObject(GameObject target)
	{
		foreach (var r in target.GetComponentsInChildren<Renderer>(true)) {
			SetShaderOnObject(r);
		}
	}

	/// <summary>
	/// The materials carry the high-quality shaders, the quality kept on this platform, so none
	/// is swapped.
	/// </summary>
	public static void SetShaderOnObject(Renderer target)
	{
	}
}
