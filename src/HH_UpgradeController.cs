using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Puts upgrade effects in force. Each effect sets its value, so applying a button's levels from 0
/// up leaves the highest level's values; the global modifiers start from their defaults whenever a
/// location is loaded. NotMaxUpgrade lists the location's upgrades not yet at their last level.
/// </summary>
public class HH_UpgradeController : MonoBehaviour
{
	public static HH_UpgradeController Instance;

	public List<HH_UIUpgrade> NotMaxUpgrade = new List<HH_UIUpgrade>();

	/// <summary>
	/// Set by a purchase; the profile is then saved.
	/// </summary>
	[HideInInspector]
	public bool BuyingUpgrade;

	void Awake()
	{
		Instance = this;
		ResetModifiers();
	}

	void Start()
	{
		HH_GameController.Instance.OnBeforeLoadLevel += ResetModifiers;
	}

	void OnDestroy()
	{
		if (HH_GameController.Instance)
		{
			HH_GameController.Instance.OnBeforeLoadLevel -= ResetModifiers;
		}
	}

	void LateUpdate()
	{
		if (BuyingUpgrade)
		{
			BuyingUpgrade = false;
			HH_ProfileController.Instance.Save();
		}
	}

	private void ResetModifiers()
	{
		HH_GlobalModifiers.Instance.SelfCleaningBeds = false;
		HH_GlobalModifiers.Instance.OperationTimeMultiplier = 1f;
		HH_GlobalModifiers.Instance.MovementSpeedMultiplier = 1f;
	}

	public void ClearNotMaxList()
	{
		NotMaxUpgrade.Clear();
	}

	/// <summary>
	/// Object levels follow only the level that ends up in force (notFinalLevel false); the other
	/// effects are set for every level applied.
	/// </summary>
	public void ApplyUpgrades(HH_UpgradeLevel level, int levelIndex, bool notFinalLevel, HH_UIUpgrade source)
	{
		foreach (HH_UpgradeEffect effect in level.UpgradeEffects)
		{
			string value = effect.UpgradeParams;
			switch (effect.UpgradeType)
			{
			case HH_UpgradeType.ObjectLevel:
				if (notFinalLevel)
					break;
				foreach (HH_InteractiveObject io in HH_InteractiveObject.Interactables)
				{
					if (io.ID == value)
						io.SetUpgradeLevel(levelIndex);
				}
				break;
			case HH_UpgradeType.SelfCleaningBeds:
				HH_GlobalModifiers.Instance.SelfCleaningBeds = bool.Parse(value);
				break;
			case HH_UpgradeType.OperationTime:
				HH_GlobalModifiers.Instance.OperationTimeMultiplier = float.Parse(value, CultureInfo.InvariantCulture);
				break;
			case HH_UpgradeType.MovementSpeed:
				HH_GlobalModifiers.Instance.MovementSpeedMultiplier = float.Parse(value, CultureInfo.InvariantCulture);
				break;
			case HH_UpgradeType.NurseInventory:
				HH_Nurse.Instance.inventorySize = int.Parse(value);
				break;
			case HH_UpgradeType.BedPrice:
				foreach (HH_InteractiveObject io in HH_InteractiveObject.Interactables)
				{
					if (io is HH_Bed)
						((HH_Bed)io).Price = int.Parse(value);
				}
				break;
			case HH_UpgradeType.InfectionDamage:
				HH_InfectionMachine.Instance.DamageMultiplier = float.Parse(value, CultureInfo.InvariantCulture);
				break;
			}
		}
	}
}
