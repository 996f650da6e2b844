/// <summary>
/// Effects of bought upgrades that reach every bed, cabinet and walker of the level.
/// </summary>
public class HH_GlobalModifiers {

    public static readonly HH_GlobalModifiers Instance = new HH_GlobalModifiers();

    public bool SelfCleaningBeds;
    public float OperationTimeMultiplier = 1f;
    public float MovementSpeedMultiplier = 1f;
}
