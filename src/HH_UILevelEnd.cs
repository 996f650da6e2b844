/*
 * Each enable restarts the sequence: OnEnable plays the points counter and schedules CountBalance,
 * which schedules Finish, and Finish sets finished and defers ShowOffer through Invoke. A button
 * press cancels the schedule, stops both counters and calls Finish at once, and restart acts only
 * once finished is set.
 */
using UnityEngine;

/// <summary>
/// Results screen of a hospital level: counts the points obtained, shows the star, then counts the
/// balance up from the level's starting balance. Any of the buttons skips to the end. The result
/// buttons of HH_UIController wait while ShouldDelay is true.
/// </summary>
public class HH_UILevelEnd : MonoBehaviour {

	public static HH_UILevelEnd Instance { get; private set; }

	void Awake () {
		Instance = this;
	}

	[SerializeField]
	float obtainedFxDelay = 0.5f;

	public HH_AnimatedCounter counter;
	public HH_AnimatedCounter balance;
	public tk2dButton[] buttons = new tk2dButton[0];
	public tk2dButton BtnRestart;

	bool finished = false;

	void Start () {
		foreach (var b in buttons) {
			b.ButtonPressedEvent += OnButtonPressed;
		}
		if (BtnRestart)
			BtnRestart.ButtonPressedEvent += OnRestartPressed;
	}

	void OnDestroy () {
		foreach (var b in buttons) {
			if (b)
				b.ButtonPressedEvent -= OnButtonPressed;
		}
		if (BtnRestart)
			BtnRestart.ButtonPressedEvent -= OnRestartPressed;
	}

	void OnEnable () {
		finished = false;
		counter.Points = HH_PointsController.Instance.Points;
		counter.Play();
		// The balance starts once the points count has run plus obtainedFxDelay; for example, a 2
		// s count and 0.5 s give 2.5 s.
		Invoke("CountBalance", counter.GetTotalTime() + obtainedFxDelay);
	}

	void OnDisable () {
		// Pending steps are dropped, so a screen hidden mid-count plays again from the start on
		// its next enable.
		CancelInvoke();
	}

	void CountBalance () {
		HH_UIController.Instance.ShowStar();
		balance.Points = HH_PointsController.Instance.Balance;
		balance.PlayRange(HH_PointsController.Instance.Balance, HH_PointsController.Instance.OldBalance);
		HH_AudioController.Play("counting_points");
		Invoke("Finish", balance.GetTotalTime());
	}

	void Finish () {
		finished = true;
		Invoke("ShowOffer", 0f);
	}

	void ShowOffer () {
		var offer = HH_GameController.Instance.OfferNeedBeShown();
		if (offer == HH_UIScreenState.Null)
			return;
		var popup = HH_UIController.Instance.ShowPopUp(offer);
		if (popup)
			popup.OnFinish += OnOfferFinished;
	}

	void OnOfferFinished (bool success) {
		HH_UIPopUpBase.Instance.OnFinish -= OnOfferFinished;
		// A confirmed offer presses the second pack, which buys it or, when it is already bought,
		// downloads its content.
		if (success)
			HH_UILevelSelect.Packs[1].OnClick(null);
	}

	void OnButtonPressed (tk2dButton button) {
		if (finished)
			return;
		// Without this, a pending CountBalance or Finish would still run after the skip, showing
		// the star again and calling Finish a second time.
		CancelInvoke();
		counter.Stop(false);
		HH_UIController.Instance.SkipAnimations();
		HH_UIController.Instance.ShowStar();
		balance.Points = HH_PointsController.Instance.Balance;
		balance.Stop(false);
		Finish();
	}

	void OnRestartPressed (tk2dButton button) {
		if (finished)
			HH_GameController.Instance.RestartLevel();
	}

	public bool ShouldDelay () {
		return !finished;
	}
}
