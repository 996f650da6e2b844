/*
 * Hides this object on enable whenever the current level number matches levelNumber.
 */
using UnityEngine;

public class HH_UIUpgradeLevelDisableCrutch : MonoBehaviour 
{
	[SerializeField]
	private int levelNumber = -1;

	void OnEnable()
	{
		if (HH_GameController.Instance.CurrentLevelNumber == levelNumber)
		{
			gameObject.SetActive(false);
		}
	}
}
