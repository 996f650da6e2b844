/// <summary>
/// None: the pack is not there and not being downloaded.
/// </summary>
public enum DlcState
{
	None,
	Downloading,
	Ready
}
