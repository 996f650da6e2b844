/*
 * Button that tells the Zuma controller the tutorial was shown when pressed, if a controller
 * instance exists.
 */
using UnityEngine;

public class HH_UIZumaTutorialPlayButton : MonoBehaviour {
    tk2dButton button;
	
	void Awake () {
        button = GetComponent<tk2dButton>();
        if (button) {
            button.ButtonPressedEvent += OnClick;
        }
	
	}

    void OnDestroy() {
        if (button) {
            button.ButtonPressedEvent -= OnClick;
        }
    }

    void OnClick(tk2dButton sender) {
        if (ZumaController.instance) {
            ZumaController.instance.TutorialShown();
        }
    }
}
