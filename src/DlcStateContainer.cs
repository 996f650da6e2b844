/// <summary>
/// One pack's download as AdSystemBridge keeps it (one object per pack code); the UI polls it.
/// </summary>
public class DlcStateContainer
{
	public DlcState state;
	// Size in Mb.
	public int total;
	// Downloaded part, 0..1.
	public float progress;
	// The download's ID in the ad system's DLC module, -1 while none runs.
	internal int id = -1;
}
