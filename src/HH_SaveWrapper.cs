/// <summary>
/// The save accessors the profile code uses, forwarded to HH_SaveController.Instance, which keeps
/// the only store.
/// </summary>
public class HH_SaveWrapper
{
	/// <summary>
	/// Holds no state, so this one shared instance forwards each call to whichever
	/// HH_SaveController.Instance exists when the call is made.
	/// </summary>
	public static readonly HH_SaveWrapper Instance = new HH_SaveWrapper();

	/// <summary>
	/// Without the last two arguments the call goes to the Profiles container of profile 0, so code
	/// working on another profile slot must pass profile itself; the other three accessors have the
	/// same defaults.
	/// </summary>
	public int GetInt(string name, int defaultValue = 0, HH_SaveController.ContainerType container = HH_SaveController.ContainerType.Profiles, int profile = 0)
	{
		return HH_SaveController.Instance.GetInt(name, defaultValue, container, profile);
	}

	public void SetInt(string name, int value, HH_SaveController.ContainerType container = HH_SaveController.ContainerType.Profiles, int profile = 0)
	{
		HH_SaveController.Instance.SetInt(name, value, container, profile);
	}

	public string GetString(string name, string defaultValue = "", HH_SaveController.ContainerType container = HH_SaveController.ContainerType.Profiles, int profile = 0)
	{
		return HH_SaveController.Instance.GetString(name, defaultValue, container, profile);
	}

	public void SetString(string name, string value, HH_SaveController.ContainerType container = HH_SaveController.ContainerType.Profiles, int profile = 0)
	{
		HH_SaveController.Instance.SetString(name, value, container, profile);
	}
}
