using System;
using UnityEngine;

/// <summary>
/// Pauses a running level or mini-game: shows the Pause screen, stops game time and the game
/// clock. The game goes on as soon as the UI leaves the Pause screen, whichever way it left.
/// </summary>
public class HH_PauseController : MonoBehaviour
{
	public static HH_PauseController Instance;

	public static Action OnPauseStateChanged;

	public tk2dButton[] pauseButtons = new tk2dButton[0];

	bool paused;
	float timeScaleBeforePause = 1f;
	GameState stateBeforePause;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		HH_UIController.Instance.OnStateChanged += OnUIStateChanged;
	}

	void OnDestroy()
	{
		if (HH_UIController.Instance)
			HH_UIController.Instance.OnStateChanged -= OnUIStateChanged;
	}

	public void PauseGame(tk2dButton source = null)
	{
		if (paused)
			return;

		// The screen change is refused while a window animates; the game then goes on unpaused.
		HH_UIController.Instance.CurrentState = HH_UIScreenState.Pause;
		if (HH_UIController.Instance.CurrentState != HH_UIScreenState.Pause)
			return;

		paused = true;
		timeScaleBeforePause = Time.timeScale;
		Time.timeScale = 0;
		HH_GameController.Instance.Pause();
		stateBeforePause = HH_GameController.Instance.State;
		HH_GameController.Instance.State = GameState.Pause;

		if (OnPauseStateChanged != null)
			OnPauseStateChanged();
	}

	public void ResumeGame()
	{
		HH_UIController.Instance.SimulateBackButton();
	}

	void OnUIStateChanged()
	{
		if (!paused || HH_UIController.Instance.CurrentState == HH_UIScreenState.Pause)
			return;

		paused = false;
		Time.timeScale = timeScaleBeforePause;
		// A tutorial's stop of the game clock outlasts the pause.
		if (stateBeforePause != GameState.Tutorial)
			HH_GameController.Instance.Unpause();
		// A level left from the pause keeps the state it was given.
		if (HH_GameController.Instance.State == GameState.Pause)
			HH_GameController.Instance.State = stateBeforePause;

		if (OnPauseStateChanged != null)
			OnPauseStateChanged();
	}
}
