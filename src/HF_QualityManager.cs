using UnityEngine;

/// <summary>
/// Puts the shaders of the chosen quality on an object's materials. The materials carry the
/// high-quality shaders, the quality kept on this platform, so none is swapped.
/// </summary>
public static class HF_QualityManager
{
	public static void SetShaderOnObject(GameObject target)
	{
	}

	public static void SetShaderOnObject(Renderer target)
	{
	}
}
