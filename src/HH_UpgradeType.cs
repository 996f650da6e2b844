/// <summary>
/// What an upgrade effect changes; its UpgradeParams gives the value the effect sets.
/// </summary>
public enum HH_UpgradeType
{
	ObjectLevel,		// the interactive objects with this ID take the upgrade's level
	SelfCleaningBeds,	// "true" or "false"
	OperationTime,		// multiplier of every cabinet's operation time
	MovementSpeed,		// multiplier of walking speed
	NurseInventory,		// items the nurse can carry
	BedPrice,			// coins each bed adds to the bounty of a patient laid on it
	InfectionDamage		// multiplier of the infection machine's damage
}
