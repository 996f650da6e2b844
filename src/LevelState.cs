/// <summary>
/// Look of a level button on the map; None means not set yet.
/// </summary>
public enum LevelState
{
	None,
	Locked,
	Unlocked,
	PassedNormal,
	PassedRelax,
	PassedNormalStar,
	PassedRelaxStar
}
