using System;
using UnityEngine;

/// <summary>
/// Alt+Enter switches between fullscreen and a window and tells AltEnterPressed which way
/// (true: to fullscreen).
/// </summary>
public class HH_UISwitchFullscreen : MonoBehaviour
{
	public static HH_UISwitchFullscreen Instance;

	public event Action<bool> AltEnterPressed;

	public static bool CurrentIsFullscreen
	{
		get { return Screen.fullScreen; }
	}

	private void Awake()
	{
		Instance = this;
	}

	private void Update()
	{
		if ((Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt)) && Input.GetKeyDown(KeyCode.Return))
		{
			bool toFullscreen = !Screen.fullScreen;
			Screen.fullScreen = toFullscreen;
			if (AltEnterPressed != null)
				AltEnterPressed(toFullscreen);
		}
	}
}
