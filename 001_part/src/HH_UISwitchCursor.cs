using UnityEngine;

/// <summary>
/// The game's own cursor: while the system cursor is off, the cursor object follows the mouse.
/// </summary>
public class HH_UISwitchCursor : MonoBehaviour
{
	public static HH_UISwitchCursor Instance;

	public static bool IsMouseSystem = true;

	public Transform cursor;

	private void Awake()
	{
		Instance = this;
	}

	public void ProcessCursorRelativePosition()
	{
		if (IsMouseSystem || !cursor)
			return;
		Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		cursor.position = new Vector3(position.x, position.y, cursor.position.z);
	}
}
