using UnityEngine;

/// <summary>
/// A two-state button: each press of the tk2dButton on this object flips IsOn, and onMark shows
/// the state.
/// </summary>
public class HH_UIToggleRadioButton : MonoBehaviour
{
	public bool IsOn;
	public GameObject onMark;

	private void Start()
	{
		GetComponent<tk2dButton>().ButtonPressedEvent += OnButton;
		Refresh();
	}

	private void OnButton(tk2dButton source)
	{
		IsOn = !IsOn;
		Refresh();
	}

	private void Refresh()
	{
		if (onMark)
			onMark.SetActive(IsOn);
	}
}
