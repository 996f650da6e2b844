/*
 * Shows the download progress of one DLC container and lets the player cancel that download. The
 * static Show stores the container and an optional start height, then switches the UI state to
 * this popup. OnEnable passes the height to the window and resets the shown progress, and Update
 * polls the container every frame. CloseIfMy closes the popup only while it is showing for the
 * given container.
 */
using UnityEngine;

public class HH_UIDownloadDlcPopUp : MonoBehaviour {
	[SerializeField]
	private tk2dClippedSprite progressBar;
	[SerializeField]
	private tk2dTextMesh counter;
	[SerializeField]
	private tk2dButton stopButton;
	
	[SerializeField]
	private HH_UIWindowScaling window;

	/// <summary>
	/// Starts at -1 so that the first SetProgress call, even with 0, passes the greater-than check
	/// and draws the text.
	/// </summary>
	private int currentProgress = -1;
	
	private static DlcStateContainer dlcContainer = null;
	private static float startY = -1;
    public static void Show(DlcStateContainer container, float startY = -1) {
        dlcContainer = container;
		if (startY >= 0) {
			HH_UIDownloadDlcPopUp.startY = startY;
		}
        HH_UIController.Instance.CurrentState = HH_UIScreenState.DownloadDLCPopUp;
    }
	
	void OnEnable () {
		if (window && startY >= 0) {
			window.startY = startY;
		}
		currentProgress = -1;
		Update();
	}

    void Awake() {
        stopButton.ButtonPressedEvent += OnClick;
    }

    void OnDestroy() {
        stopButton.ButtonPressedEvent -= OnClick;
    }

	void Update () {
		if (dlcContainer == null) {
			SetProgress(0, 0, 0);
		} else if (dlcContainer.state == DlcState.Downloading || dlcContainer.state == DlcState.Ready) {
			// For example, total 40 and progress 0.25 give "10/40 Mb" and a bar clipped at 0.25 of
			// its width. Other states leave the display as it was.
			SetProgress((int)(dlcContainer.total * dlcContainer.progress), dlcContainer.total, dlcContainer.progress);
		}
	}
	
	void OnClick (tk2dButton source) {
		if (AdSystemBridge.instance) {
			// With no bridge instance the press does nothing and the popup stays open.
			AdSystemBridge.instance.CancelDlc(dlcContainer);
			HH_UIController.Instance.SimulateBackButton();
		}
	}
	
	private void SetProgress (int current, int total, float value) {
		// The display only moves forward, so a value that is equal or lower than the last one is
		// ignored until OnEnable resets it.
		if (current > currentProgress) {
			currentProgress = current;
			counter.text = string.Format("{0}/{1} Mb", current, total);
			progressBar.clipTopRight = new Vector2(value, 1);
		}
	}

	public static void CloseIfMy (DlcStateContainer container) {
		if (HH_UIController.Instance.CurrentState == HH_UIScreenState.DownloadDLCPopUp && dlcContainer == container) {
			HH_UIController.Instance.SimulateBackButton();
		}
	}
}
