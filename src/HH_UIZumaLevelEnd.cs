/*
 * Runs the Zuma result screen. OnEnable fills the virus count and the play time, sets up the
 * points counter and starts it, and then begins a timed chain of Invoke calls that ends with the
 * balance counting up and finished becoming true. Any of the skip buttons cancels the pending
 * steps, stops both counters and marks the screen done. The continue button unloads the level and
 * hides the screen. ShouldDelay reports whether the counting has not finished yet.
 */
using UnityEngine;
public class HH_UIZumaLevelEnd : MonoBehaviour {

	public static HH_UIZumaLevelEnd Instance { get; private set; }

	void Awake () {
		// Set on Awake, so the last instance to wake is the one other code reaches.
		Instance = this;
	}

	[SerializeField]
	HH_UILabel TimeLabel;

	[SerializeField]
	HH_UILabel VirusesLabel;

	[SerializeField]
	float counterMinTime = 0.5f;
	[SerializeField]
	float counterMaxTime = 1.5f;
	[SerializeField]
	int counterMinPoints = 50;
	[SerializeField]
	int counterMaxPoints = 900;
	
	[SerializeField]
	HH_AnimatedCounter counter;
	[SerializeField]
	HH_AnimatedCounter balance;
	[SerializeField]
	float counterTimeOffset;

	/// <summary>
	/// Reset in OnEnable but not read elsewhere in the class.
	/// </summary>
	int currIndex = 0;
	float totalTime = 0;
	
	[SerializeField]
	private tk2dButton[] buttons;
	[SerializeField]
	private tk2dButton BtnContinue;

	[SerializeField]
	private string obtainedParticleName = "obtainedFX";
	[SerializeField]
	private float obtainedFxDelay = 0.5f;
	private GameObject FX;

	bool finished = false;
	bool done = false;

	public bool passed = false;

	void Start () {
		foreach (var b in buttons) {
			b.ButtonPressedEvent += OnButtonPressed;
		}
		BtnContinue.ButtonPressedEvent += OnButtonContinuePressed;
	}
	
	void OnDestroy () {
		foreach (var b in buttons) {
			if (b)
				b.ButtonPressedEvent -= OnButtonPressed;
		}
		if(BtnContinue)
			BtnContinue.ButtonPressedEvent -= OnButtonContinuePressed;
		CancelInvoke();
	}
	
	void OnEnable () {
		finished = false;
		done = false;
		totalTime = 0;
		VirusesLabel.Set(ZumaController.instance.virusCounter);
		// Elapsed time since the level began, in whole seconds. For example, 125 seconds gives 2
		// minutes and 5 seconds, shown as "2:05" because seconds below 10 get a leading zero.
		int totalSeconds = Mathf.FloorToInt(HH_GameController.Instance.GameTime - ZumaController.instance._levelStartedAt);
		int minutes = totalSeconds / 60;
		int seconds = totalSeconds % 60;
		TimeLabel.Set(minutes + ":" + (seconds<10?"0":string.Empty) + seconds);
		counter.Points = HH_PointsController.Instance.Points;
		counter.minTime = counterMinTime;
		counter.maxTime = counterMaxTime;
		counter.minPoints = counterMinPoints;
		counter.maxPoints = counterMaxPoints;
		
		// The chain starts only after the counter's own duration plus the configured offset, and
		// ShowNext then waits one more counter duration.
		totalTime = counter.GetTotalTime() + counterTimeOffset;
		currIndex = 0;
		counter.Play();
		
		HH_AudioController.Play("result_screen");
		Invoke("ShowNext", totalTime);
	}
	
	void OnDisable () {
		// Stops the pending chain, so a screen hidden during counting never sets finished later.
		CancelInvoke();
	}
	
	/// <summary>
	/// Chain of Invokes: ShowNext, then OnBasicCountingEnd after another counter duration, then
	/// CountBalance after obtainedFxDelay, then ShowAchievements once the balance has counted.
	/// </summary>
	void ShowNext () {
		Invoke("OnBasicCountingEnd", counter.GetTotalTime());
	}

	void OnBasicCountingEnd () {
		Invoke("CountBalance", obtainedFxDelay);
	}

	void CountBalance () {
		if (FX != null)
			Destroy(FX);
		balance.Points = HH_PointsController.Instance.Balance;
		// Balance counts between the current and old balance taken from the points controller. The
		// skip path instead sets the final value from the profile.
		balance.PlayRange(HH_PointsController.Instance.Balance, HH_PointsController.Instance.OldBalance);
		HH_AudioController.Play("counting_points");
		Invoke("ShowAchievements", balance.GetTotalTime());
	}

	void ShowAchievements () {
		finished = true;
	}
	
	void OnButtonPressed (tk2dButton button) {
		// Once counting has finished or been skipped, further presses are ignored.
		if (finished || done)
			return;
		if (FX != null)
			Destroy(FX);

		// Every step of the chain is cancelled, so none of them fires after the skip.
		CancelInvoke("ShowNext");
		CancelInvoke("OnBasicCountingEnd");
		CancelInvoke("CountBalance");
		CancelInvoke("ShowAchievements");
        ShowAchievements();
		counter.Stop(false);
		counter.transform.localScale = Vector3.one;
		HH_UIController.Instance.SkipAnimations();
		balance.Points = HH_ProfileController.Instance.CurrentProfile.Balance;
		balance.Stop(false);
		// ShowAchievements set finished; done marks the skipped state.
		done = true;
	}

	void OnButtonContinuePressed (tk2dButton button) {
		HH_GameController.Instance.UnloadLevel(true, true);
		HH_GameController.Instance.CleanUpZuma(false);
		// Escape is re-enabled before the screen hides itself.
		HH_UIController.Instance.EscapeAllowed = true;
		gameObject.SetActive(false);
	}

	public bool ShouldDelay () {
		return !finished;
	}

	public void HideButtons () {
		foreach (tk2dButton b in buttons) {
			b.gameObject.SetActive(false);
		}
	}
	public void ShowButtons () {
		foreach (tk2dButton b in buttons) {
			b.gameObject.SetActive(true);
		}
	}
}
