/*
 * Deactivates this object in Awake unless its Collectors flag matches HH_Constants.isCollectors.
 */
using UnityEngine;

public class SwapLogoInCollectors : MonoBehaviour
{
	public bool Collectors;

	private void Awake()
	{
		if (HH_Constants.isCollectors)
		{
			if (!this.Collectors)
			{
				base.gameObject.SetActive(false);
			}
		}
		else if (this.Collectors)
		{
			base.gameObject.SetActive(false);
		}
	}
}
