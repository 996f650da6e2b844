using UnityEngine;

/// <summary>
/// Sits on a screen root: the buttons Escape and Enter press, and the screen's dark background.
/// </summary>
public class HH_UINavigator : MonoBehaviour
{
	public GameObject DarkBackground;
	public tk2dButton Back;
	public tk2dButton Forward;
}
