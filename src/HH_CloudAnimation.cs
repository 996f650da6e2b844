using UnityEngine;

/// <summary>
/// Order cloud over a bed. disable closes it, unless active asks to keep it open for the next icon.
/// </summary>
public class HH_CloudAnimation : MonoBehaviour
{
	public void disable(bool active = false)
	{
		if (!active)
			gameObject.SetActive(false);
	}
}
