using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the location's tutorials one at a time, later ones waiting their turn. While one runs during
/// play the game is in the Tutorial state with its clock stopped, so patients lose no health and the
/// schedule waits. Game events reach the running tutorial by name.
/// </summary>
public class HH_TutorialController : MonoBehaviour
{
	public static HH_TutorialController Instance;

	public static HH_Patient currentTutorialPatient;
	public static int maximumQueueLength;

	[HideInInspector]
	public HH_Tutorial currentTutorial;

	private List<HH_Tutorial> waitingTutorials = new List<HH_Tutorial>();
	private List<HH_Tutorial.Mechanic> mechanicsUsed = new List<HH_Tutorial.Mechanic>();
	private bool gamePaused;

	void Awake()
	{
		Instance = this;
		maximumQueueLength = 0;
	}

	/// <summary>
	/// The event is named after the handler, so the handler learns which event fired.
	/// </summary>
	public static void BindEvent(GameObject source, SerializedUnityAction evt, Action<string, GameObject> handler)
	{
		evt.SetNameAndSource(handler.Method.Name, source);
		if (!evt.Contains(handler))
		{
			evt.Add(handler);
		}
	}

	public void OnOrder(string name, GameObject source) { OnEvent(name); }
	public void OnHealed(string name, GameObject source) { OnEvent(name); }
	public void OnCleaned(string name, GameObject source) { OnEvent(name); }
	public void OnPatient(string name, GameObject source) { OnEvent(name); }
	public void OnProfessorCalled(string name, GameObject source) { OnEvent(name); }
	public void OnPossibleCombo(string name, GameObject source) { OnEvent(name); }

	public void OnSeatUsed()
	{
		OnEvent("OnSeatUsed");
	}

	public void OnEvent(string name)
	{
		if (currentTutorial)
		{
			currentTutorial.OnEvent(name);
		}
	}

	/// <summary>
	/// The player used the mechanic without being taught: its tutorial is shown as its alternative.
	/// </summary>
	public static void SafeSwitchMechanicToAlternative(HH_Tutorial.Mechanic mechanic)
	{
		if (Instance && !Instance.mechanicsUsed.Contains(mechanic))
		{
			Instance.mechanicsUsed.Add(mechanic);
		}
	}

	public static void SafeAddTutorialIfContains(HH_Tutorial.Mechanic mechanic, HH_InteractiveObject target)
	{
		if (!Instance)
		{
			return;
		}
		foreach (HH_Tutorial tutorial in HH_GameController.Instance.locationGO.GetComponentsInChildren<HH_Tutorial>(true))
		{
			if (tutorial.mechanic == mechanic)
			{
				if (tutorial.alternative && Instance.mechanicsUsed.Contains(mechanic))
				{
					tutorial.alternative.Activate(target);
				}
				else
				{
					tutorial.Activate(target);
				}
				return;
			}
		}
	}

	public void Begin(HH_Tutorial tutorial)
	{
		if (currentTutorial)
		{
			waitingTutorials.Add(tutorial);
			return;
		}
		currentTutorial = tutorial;
		maximumQueueLength = tutorial.maximumQueueLength;
		if (HH_GameController.Instance.State == GameState.Game)
		{
			HH_GameController.Instance.State = GameState.Tutorial;
			HH_GameController.Instance.Pause();
			gamePaused = true;
		}
		tutorial.Run();
	}

	public void End(HH_Tutorial tutorial)
	{
		currentTutorial = null;
		maximumQueueLength = 0;
		if (gamePaused)
		{
			gamePaused = false;
			if (HH_GameController.Instance.State == GameState.Tutorial)
			{
				HH_GameController.Instance.State = GameState.Game;
			}
			HH_GameController.Instance.Unpause();
		}
		if (waitingTutorials.Count > 0)
		{
			HH_Tutorial next = waitingTutorials[0];
			waitingTutorials.RemoveAt(0);
			Begin(next);
		}
	}
}
