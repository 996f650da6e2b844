// Stand-in for 2D Toolkit's tk2dButton (legacy GUI button).
using UnityEngine;

public class tk2dButton : MonoBehaviour
{
	public delegate void ButtonHandlerDelegate(tk2dButton source);

	public event ButtonHandlerDelegate ButtonPressedEvent;

	public AudioClip buttonPressedSound;

	bool pressedOnThis;

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			pressedOnThis = UnderMouse(gameObject);
		}
		if (Input.GetMouseButtonUp(0))
		{
			bool click = pressedOnThis && UnderMouse(gameObject);
			pressedOnThis = false;
			if (click)
			{
				SimulateClickImmediately();
			}
		}
	}

	internal static bool UnderMouse(GameObject target)
	{
		RaycastHit hit;
		return Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit) && hit.collider.gameObject == target;
	}

	/// <summary>
	/// Plays nothing even when buttonPressedSound is set; 2D Toolkit's button plays that clip here.
	/// </summary>
	public void SimulateClickSound()
	{
	}

	public void SimulateClickImmediately()
	{
		SimulateClickSound();
		if (ButtonPressedEvent != null)
		{
			ButtonPressedEvent(this);
		}
	}
}
