/*
 * Map button that opens the Zuma minigame once the current profile has unlocked it for the current
 * location, swapping between active and inactive child visuals. Refresh reads the unlock state
 * into the inherited enabledToPress flag, and Enable or Disable then shows the matching child.
 */
using UnityEngine;

public class HH_ZumaLevelButton : MapElement 
{
	private GameObject activeButton;
	private GameObject inactiveButton;
	
	/// <summary>
	/// Only the first button to run Awake is stored here; later instances leave it unchanged.
	/// </summary>
	public static HH_ZumaLevelButton Instance = null;
	
	protected override void Awake()
	{
		base.Awake();
		if (Instance == null)
		{
			Instance = this;
		}
	}
	
	void Start()
	{
		// Throws if the child named "mini game_non_activ" or "mini game_activ" is missing.
		inactiveButton = transform.Find("mini game_non_activ").gameObject;
		activeButton = transform.Find("mini game_activ").gameObject;
		// Runs after the children are found, so the first ShowButtonState call can toggle them.
		Refresh();
	}
	
	public void Refresh()
	{
		enabledToPress = HH_ProfileController.Instance.CurrentProfile.IsMinigameUnlocked(HH_UILevelSelect.Instance.CurrentLocation);
		if (enabledToPress)
		{
			Enable();
		}
		else
		{
			Disable();
		}
	}
	
	public override void Activate()
	{
		base.Activate();
		HH_GameController.Instance.StartZumaGame(button);
	}
	
	protected override void OnClick(tk2dButton source)
	{
		if (enabledToPress)
		{
			Activate();
		}
		else
		{
			HH_AudioController.Play("unactive_button", false, 0f);
		}
	}
	
	public override void Enable()
	{
		base.Enable();
		ShowButtonState();
	}
	
	public override void Disable()
	{
		base.Disable();
		ShowButtonState();
	}
	
	private void ShowButtonState()
	{
		if (activeButton)
		{
			activeButton.SetActive(enabledToPress);
		}
		if (inactiveButton)
		{
			inactiveButton.SetActive(!enabledToPress);
		}
	}
	
	/// <summary>
	/// Unsubscribes from the popup before acting, so a later popup finish does not call this again.
	/// </summary>
	protected override void OnUnlockConfirm(bool success)
	{
		HH_UIPopUpBase.Instance.OnFinish -= OnUnlockConfirm;
		if (success)
		{
			Enable();
		}
	}
}
