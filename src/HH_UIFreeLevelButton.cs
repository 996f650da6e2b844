/// <summary>
/// Which levels of the first location may be played without buying the next pack. Levels below
/// both thresholds of HH_Constants are free; the level at a threshold is free once granted (by an
/// app install or a subscription), and the grant is kept in the device-wide save container.
/// </summary>
public static class HH_UIFreeLevelButton
{
	static string Key(int level)
	{
		return "FreeLevel" + level;
	}

	public static void Activate(int level, bool active)
	{
		HH_SaveWrapper.Instance.SetInt(Key(level), active ? 1 : 0, HH_SaveController.ContainerType.CurrentProfile);
	}

	/// <summary>
	/// Level is zero-based; withGranted counts the levels granted by Activate.
	/// </summary>
	public static bool IsFree(int level, bool withGranted)
	{
		if (level < HH_Constants.freeLevelForInstall && level < HH_Constants.freeLevelForSubscription)
			return true;
		return withGranted && HH_SaveWrapper.Instance.GetInt(Key(level), 0, HH_SaveController.ContainerType.CurrentProfile) == 1;
	}
}
