using UnityEngine;

/// <summary>
/// Switches between the system cursor and the game's own one. Nothing here switches the system
/// cursor off, so there is no own cursor to move.
/// </summary>
public class HH_UISwitchCursor : MonoBehaviour
{
	public static HH_UISwitchCursor Instance;

	public static bool IsMouseSystem = true;

	private void Awake()
	{
		Instance = this;
	}

	public void ProcessCursorRelativePosition()
	{
	}
}
