using System;
using UnityEngine;

/// <summary>
/// A popup that closes by stepping the UI back. OnFinish gets true when it was closed through its
/// confirm button (OnClick) and false when closed any other way; it fires once the popup is hidden.
/// </summary>
public class HH_UIPopUpBase : MonoBehaviour
{
	public static HH_UIPopUpBase Instance { get; set; }

	public Action<bool> OnFinish;

	public tk2dTextMesh text;

	bool confirmed;

	public void SetParameters(string parameters)
	{
		text.text = parameters;
	}

	public virtual void ShowButtons(bool show)
	{
		foreach (var back in GetComponentsInChildren<HH_BackButton>(true)) {
			back.gameObject.SetActive(show);
		}
	}

	public virtual void EscapePressed()
	{
		HH_UIController.Instance.SimulateBackButton();
	}

	protected void OnClick(tk2dButton source)
	{
		confirmed = true;
		HH_UIController.Instance.SimulateBackButton();
	}

	void OnDisable()
	{
		var success = confirmed;
		confirmed = false;
		if (OnFinish != null)
			OnFinish(success);
	}
}
