/*
 * Popup with one confirm button that follows the base popup's button visibility, and that treats
 * Escape as a press of that button.
 */
using UnityEngine;

public class HH_UIInfoPopUp : HH_UIPopUpBase {
    [SerializeField]
    private tk2dButton confirmButton;

    void Start () {
        confirmButton.ButtonPressedEvent += OnClick;
	}

    void OnDestroy() {
        if (confirmButton) confirmButton.ButtonPressedEvent -= OnClick;
    }

    public override void ShowButtons(bool show) {
        base.ShowButtons(show);
        confirmButton.gameObject.SetActive(show);
    }

    public override void EscapePressed() {
        base.EscapePressed();
        // The base handler runs first, then the click is simulated so that Escape and the button
        // take the same path.
        confirmButton.SimulateClickImmediately();
    }
}
