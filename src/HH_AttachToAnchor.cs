using UnityEngine;

/// <summary>
/// Keeps a UI element at its place but inside the screen limit of its anchor (HF_AnchorsLimiter).
/// </summary>
public class HH_AttachToAnchor : MonoBehaviour
{
	public tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;

	Vector3 localPosition;

	void Awake()
	{
		localPosition = transform.localPosition;
	}

	void LateUpdate()
	{
		if (!HF_AnchorsLimiter.Instance)
			return;
		transform.localPosition = localPosition;
		transform.position = HF_AnchorsLimiter.Instance.Clamp(transform.position, anchor);
	}
}
