/*
 * Runs the game's UI as a single MonoBehaviour whose child objects are screens named after
 * HH_UIScreenState values. Setting CurrentState shows and animates the matching child and hides or
 * animates out the others. A short StatesHistory list records earlier states so the back button
 * and the Escape key can return to them. Messages, offers and the language screen are queued
 * through static fields and shown only once HH_UIAnimatingWindow.windows is empty. The class also
 * fills the level-end results, runs the loading screen, wires the pause buttons through
 * EscapeAllowed, and maps Escape and Enter onto the current HH_UINavigator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HH_UIController : MonoBehaviour
{
	/// <summary>
	/// Maximum length of StatesHistory. Adding a sixth entry drops the oldest one at index 0.
	/// </summary>
	const int StatesHistoryRange = 5;

	/// <summary>
	/// Assigned in Awake, so the most recently awakened controller wins. The static entry points
	/// test it with Unity's bool conversion before using it.
	/// </summary>
	public static HH_UIController Instance;

	/// <summary>
	/// Set by ShowWaitedMessage when a congratulations offer should be shown.
	/// ShowWaitedMessageCoroutine reads it and clears it.
	/// </summary>
	static bool IsWaitingOffer;
	/// <summary>
	/// Static so the request can be made before any controller exists. ShowWaitedMessageCoroutine
	/// consumes it only when no message and no offer are pending.
	/// </summary>
	static bool IsWaitingLanguageScreen;
	/// <summary>
	/// Only stores the key and shows nothing. A second call before ShowWaitedMessage runs
	/// overwrites the first key, so at most one message is queued.
	/// </summary>
	public static void LeaveMessage(string messageKey)
	{
		WaitingMessageKey = messageKey;
	}

	/// <summary>
	/// A null or empty key is ignored. With a live controller the message waits for a suitable
	/// screen. Without one, it is parked in WaitingMessageKey for a later ShowWaitedMessage.
	/// </summary>
	public static void LeaveInGameMessage(string messageKey)
	{
		if (string.IsNullOrEmpty(messageKey))
			return;

		if (Instance)
			Instance.StartCoroutine(Instance.LeaveInGameMessageCoroutine(messageKey));
		else
			LeaveMessage(messageKey);
	}

	IEnumerator LeaveInGameMessageCoroutine(string messageKey)
	{
		// Polls once per frame until the state is MainMenu, LevelSelectPopUp or LevelEnd and no
		// window animation is running. If neither condition is ever met, the coroutine keeps
		// waiting.
		while ((CurrentState != HH_UIScreenState.MainMenu
			&& CurrentState != HH_UIScreenState.LevelSelectPopUp
			&& CurrentState != HH_UIScreenState.LevelEnd)
			|| HH_UIAnimatingWindow.windows.Count > 0) {
			yield return null;
		}			

		ShowTextOnInfoPopup(messageKey);
	}

	/// <summary>
	/// Only raises the flag. The language popup appears on a later ShowWaitedMessage call that
	/// finds no message and no offer pending.
	/// </summary>
	public static void ShowLanguageScreen()
	{
		IsWaitingLanguageScreen = true;
	}

	/// <summary>
	/// An offer is queued only when no text message is waiting, offers are enabled, and either
	/// congratulations show state has absolute value 1. For example, a state of -1 qualifies.
	/// CallWaitingOffer then increments it to 0, so the same offer does not qualify again.
	/// </summary>
	public void ShowWaitedMessage()
	{
		if (string.IsNullOrEmpty(WaitingMessageKey)
			&& HH_GameController.Instance	&& HH_GameController.Instance.ShowOffers
			&& HH_ProfileController.Instance && HH_ProfileController.Instance.CurrentProfile
			&& (Mathf.Abs(HH_ProfileController.Instance.CurrentProfile.congratulationsAShowState) == 1
				|| Mathf.Abs(HH_ProfileController.Instance.CurrentProfile.congratulationsBShowState) == 1)) {
			IsWaitingOffer = true;
		}

		StartCoroutine(ShowWaitedMessageCoroutine());
	}

	/// <summary>
	/// A key of the form "K+X+Y" looks up K and replaces every X in the localized text with Y. Keys
	/// containing '+' must therefore have at least three parts. Keys without '+' are looked up as
	/// they are.
	/// </summary>
	void ShowTextOnInfoPopup(string key)
	{
		string info;
		//Workaround for adding Country to the message.
		if (key.Contains("+")) {
			string[] parts = key.Split('+');
			info = HH_LocalizationController.Get(parts[0]).Replace(parts[1], parts[2]);		
		}
		else
			info = HH_LocalizationController.Get(key);

		// ShowPopUp assigns CurrentState, which does nothing while a window is animating. Both
		// callers in this class wait until HH_UIAnimatingWindow.windows is empty before reaching
		// this point.
		Instance.ShowPopUp(HH_UIScreenState.InfoPopUp).SetParameters(info);
	}

	IEnumerator ShowWaitedMessageCoroutine()
	{
		// The pending check runs both before and after the wait. Several calls to
		// ShowWaitedMessage can start several of these coroutines, and an earlier one may consume
		// the pending item during the wait.
		if (string.IsNullOrEmpty(WaitingMessageKey) && !IsWaitingOffer && !IsWaitingLanguageScreen)
			yield break;

		while (HH_UIAnimatingWindow.windows.Count > 0) {
			yield return null;
		}

		if (string.IsNullOrEmpty(WaitingMessageKey) && !IsWaitingOffer && !IsWaitingLanguageScreen)
			yield break;

		// Priority order is text message, then offer, then language screen, and each run shows
		// only one of them. The key is cleared after showing so the message is not shown twice.
		if (!string.IsNullOrEmpty(WaitingMessageKey)) {
			ShowTextOnInfoPopup(WaitingMessageKey);
			WaitingMessageKey = string.Empty;
			HH_ProfileController.Instance.Save();
		}
		else if (IsWaitingOffer) {
			// Offer A is shown when both A and B qualify. The flag is cleared even if neither
			// state still has absolute value 1 by now.
			if (Mathf.Abs(HH_ProfileController.Instance.CurrentProfile.congratulationsAShowState) == 1)
				CallWaitingOffer(HH_UIScreenState.OfferCongratulationsAPopUp);
			else if (Mathf.Abs(HH_ProfileController.Instance.CurrentProfile.congratulationsBShowState) == 1)
				CallWaitingOffer(HH_UIScreenState.OfferCongratulationsBPopUp);

			IsWaitingOffer = false;
		}
		else {
			// The language popup is shown by default, including when no localization controller
			// exists. It is suppressed only when the locale configuration is LC_One. PlayerPrefs
			// "FirstRun" is set to 0 either way.
			var showLanguageScreen = true;
			if (HH_LocalizationController.Instance)
				showLanguageScreen = HH_LocalizationController.Instance.GetLocsConfig() != HH_LocalizationController.LocsConfig.LC_One;

			if (showLanguageScreen)
				CurrentState = HH_UIScreenState.LanguagesPopUp;

			IsWaitingLanguageScreen = false;
			PlayerPrefs.SetInt("FirstRun", 0);
		}
	}

	/// <summary>
	/// Shows the popup with special identifiers.
	/// </summary>
	/// <param name="identifier">Identifiers are HH_UIScreenStateOfferCongratulationsA or B or ExtrasPopUp.</param>
	public void CallWaitingOffer(HH_UIScreenState identifier)
	{
		// Shows the popup and increments the matching congratulations state so its absolute value
		// leaves 1 (1→2, -1→0). It then subscribes a result handler. An unexpected identifier logs
		// an error and returns before saving. Every other path saves, including when the screen
		// has no HH_UIPopUpBase component and popup is null.
		HH_UIPopUpBase popup = Instance.ShowPopUp(identifier);
		if (popup)
			switch (identifier) 	{
				case HH_UIScreenState.OfferCongratulationsAPopUp:
					HH_ProfileController.Instance.CurrentProfile.congratulationsAShowState++;
					popup.OnFinish += OnCongratulationsOfferShown;
					break;
				case HH_UIScreenState.OfferCongratulationsBPopUp:
					HH_ProfileController.Instance.CurrentProfile.congratulationsBShowState++;
					popup.OnFinish += OnCongratulationsOfferShown;
					break;
				case HH_UIScreenState.OfferExtrasPopUp:
					popup.OnFinish += OnExtrasShown;
					break;
				case HH_UIScreenState.OfferCEPopUp:
					popup.OnFinish += OnExtrasShown;
					break;
				case HH_UIScreenState.ExtrasPopUp:
				break;
				default:
					Debug.LogError("Unexpected argument!");
					return;
			}
		
		HH_SaveController.Instance.Save();
	}

	/// <summary>
	/// Works out which offer finished by checking whether the current popup's name contains the A
	/// state's name; any other name counts as B. Accepting clicks level-select pack 1 for A or pack
	/// 2 for B. Declining unsubscribes this handler, and each path picks an analytics event name.
	/// </summary>
	void OnCongratulationsOfferShown(bool success)
	{
		var sendEvent = string.Empty;
		if (success)
		{
			if (HH_UIPopUpBase.Instance.name.Contains(HH_UIScreenState.OfferCongratulationsAPopUp.ToString())) {
				sendEvent = "BUY_UPGRADE_SE";
				HH_UILevelSelect.Packs[1].OnClick(null);
			}
			else {
				sendEvent = "BUY_UPGRADE_CE";
				HH_UILevelSelect.Packs[2].OnClick(null);
			}
		}
		else
		{
			HH_UIPopUpBase.Instance.OnFinish -= OnCongratulationsOfferShown;
			if (HH_UIPopUpBase.Instance.name.Contains(HH_UIScreenState.OfferCongratulationsAPopUp.ToString())) {
				sendEvent = "NO_UPGRADE_SE";
			}
			else {
				sendEvent = "NO_UPGRADE_CE";
			}
		}

		// The event is sent only when an AdSystemBridge instance exists. sendEvent is always set
		// by this point.
		if (sendEvent != string.Empty && AdSystemBridge.instance)
			AdSystemBridge.instance.SendEvent(sendEvent);
	}

	/// <summary>
	/// Uses the same name test as the congratulations handler. An OfferExtrasPopUp acceptance buys
	/// all location packs. Any other popup, such as OfferCEPopUp, clicks pack 2. Declining
	/// unsubscribes this handler.
	/// </summary>
	void OnExtrasShown(bool success)
	{
		var sendEvent = string.Empty;
		if (success)
		{
			if (HH_UIPopUpBase.Instance.name.Contains(HH_UIScreenState.OfferExtrasPopUp.ToString())) {
				sendEvent = "BUY_CE_EXTRAS_1";
				HH_UILocationPack.ByAllPacks(false);
			}
			else {
				sendEvent = "BUY_CE_EXTRAS_2";
				HH_UILevelSelect.Packs[2].OnClick(null);
			}
		}
		else
		{
			HH_UIPopUpBase.Instance.OnFinish -= OnExtrasShown;
			if (HH_UIPopUpBase.Instance.name.Contains(HH_UIScreenState.OfferExtrasPopUp.ToString())) {
				sendEvent = "NO_CE_EXTRAS_1";
			}
			else {
				sendEvent = "NO_CE_EXTRAS_2";
			}
		}

		if (sendEvent != string.Empty && AdSystemBridge.instance)
			AdSystemBridge.instance.SendEvent(sendEvent);
	}


	/// <summary>
	/// HUD target bar, set through UpdateTargetBar.
	/// </summary>
	[SerializeField] 
	tk2dUIProgressBar TargetProgressBar;
	/// <summary>
	/// The children of this object are toggled by UpdateStarTargetAnimation.
	/// </summary>
	[SerializeField] 
	GameObject StarTarget;

	[SerializeField]
	HH_UILabel ObtainedOnLevelCounter;

	[SerializeField] 
	GameObject targetReach;

	/// <summary>
	/// An empty value means no message is queued. Being static, the key survives the controller
	/// being destroyed and recreated.
	/// </summary>
	static string WaitingMessageKey = string.Empty;

	/// <summary>
	/// Shown for the level-start intro in InitLetsGoCoroutine.
	/// </summary>
	public GameObject letsGoObject;

	int patientsLeft;

	/// <summary>
	/// The setter also rewrites PatientsLeftTextMesh, so that mesh must be assigned before the
	/// first assignment.
	/// </summary>
	public int PatientsLeft
	{
		get
		{
			return patientsLeft;
		}
		set
		{
			patientsLeft = value;
			PatientsLeftTextMesh.text = patientsLeft.ToString();
		}
	}

	public tk2dTextMesh PatientsLeftTextMesh;

	void Awake()
	{
		Instance = this;
	}
		
	/// <summary>
	/// Setting EscapeAllowed to false detaches PauseGame from the pause buttons. The loop then
	/// removes the back-button handlers under the same HasOnlySoundNoAction and HasCloseWindowSound
	/// tests Start used to add them, so each removal matches an earlier subscription.
	/// </summary>
	void OnDestroy()
	{
		EscapeAllowed = false;

		foreach (var button in BackButtons) {
			var back = button.GetComponent<HH_BackButton>();
			if (back != null) {
				if (!back.HasOnlySoundNoAction)
					button.ButtonPressedEvent -= tk2dOnBackButtonPressed;
				if (back.HasCloseWindowSound)
					button.ButtonPressedEvent -= OnCloseWindowSound;
			}
		}

		if (BtnMenu)
			BtnMenu.ButtonPressedEvent -= tk2dOnResultMenuPressed;
		if (BtnContinue)
			BtnContinue.ButtonPressedEvent -= tk2dOnResultContinuePressed;

		StopAllCoroutines();
	}

	public GameObject LoadingScreen;
	[SerializeField] GameObject LoadingLevelSubscreen;
	/// <summary>
	/// The last element is the state the back button returns to. The CurrentState setter pushes
	/// onto this list and tk2dOnBackButtonPressed pops from it.
	/// </summary>
	public List<HH_UIScreenState> StatesHistory = new List<HH_UIScreenState>();
	/// <summary>
	/// Serialized, so its inspector value selects the screen Start activates.
	/// </summary>
	[SerializeField] HH_UIScreenState _currentState;
	HH_UINavigator currentNavigator;

	/// <summary>
	/// On a change, the old navigator's dark background is hidden only when the new navigator also
	/// has one, and then the new background is shown. A navigator with no background leaves the
	/// previous one visible.
	/// </summary>
	HH_UINavigator CurrentNavigator
	{
		get
		{
			return currentNavigator;
		}
		set
		{
			if (value != currentNavigator)
			{
				if (value && value.DarkBackground
					&& currentNavigator && currentNavigator.DarkBackground)
					currentNavigator.DarkBackground.SetActive(false);

				if (value && value.DarkBackground)
					value.DarkBackground.SetActive(true);
			}
			
			currentNavigator = value;
		}
	}

	/// <summary>
	/// States listed here skip the scale and fade effect in WindowAnimation. Showing one just waits
	/// a frame before it counts as finished.
	/// </summary>
	[SerializeField] List<HH_UIScreenState> ExclusionsForFading = new List<HH_UIScreenState> {
		HH_UIScreenState.MainMenu,
		HH_UIScreenState.LevelSelectPopUp,
		HH_UIScreenState.HUD,
	};

	public HH_UIScreenState CurrentState 
	{
		get {
			return _currentState;
		}
		set {
			// Assignments made while any window is animating are dropped silently. Callers that
			// need the change should read CurrentState afterwards.
			if (HH_UIAnimatingWindow.windows.Count > 0) return;	//Prevent changing during animation

			if (value == _currentState) return; //Do nothing if you set the same state

			// Forward moves push the outgoing state. Back moves set backButton and do not push,
			// because tk2dOnBackButtonPressed pops the entry itself.
			if (!backButton) {
				StatesHistory.Add(_currentState);

				// Example: history [A,B,C,D,E] becomes [A,B,C,D,E,F] when F is added. A is then
				// removed, leaving five entries.
				if (StatesHistory.Count > StatesHistoryRange) {
					StatesHistory.RemoveAt(0);
				}
			}

			// The main menu object is hidden only for LevelSelectPopUp and re-enabled for
			// MainMenu. Popups opened over the main menu leave it visible.
			if (value == HH_UIScreenState.LevelSelectPopUp) {
				mainMenu.SetActive(false);
			}
			if (value == HH_UIScreenState.MainMenu) {
				if (!mainMenu.activeSelf) {
					mainMenu.SetActive(true);
				}
				HH_Utils.SetActiveAll(MainMenuOnlyObjects, true);
			}
			else {
				HH_Utils.SetActiveAll(MainMenuOnlyObjects, false);
			}

			// Leaving the settings popup saves the profile.
			if (_currentState == HH_UIScreenState.SettingsPopUp && HH_ProfileController.Instance)
				HH_ProfileController.Instance.Save();

			bool popup = IsPopup(value);

			if (popup) {
				HH_AudioController.Play("next_window");
			}

			// Each of the two break sites sets endCycle on its first visit and breaks on the next
			// visit. The loop therefore stops after both the target window and, when going back to
			// a popup, the outgoing window have been handled.
			bool endCycle = false; //Two lines needed to update CurrentNavigator

			foreach (Transform window in transform) { //Looking for correct UI screen on hierarchy
				if (window.name == value.ToString()) {
					// On a back move, history has not been pushed, so its last entry names the
					// target window. That window is not animated again unless it is HUD or
					// Zuma_HUD. With an empty history the target is always animated in.
					if (StatesHistory.Count >= 1) {
						if (StatesHistory [StatesHistory.Count - 1].ToString() != window.gameObject.name) {
							StartAnimation(window.gameObject, true);
						} 
						else if (value == HH_UIScreenState.HUD || value == HH_UIScreenState.Zuma_HUD) { //Backward compatibility for in game
							StartAnimation(window.gameObject, true);
						}
					}
					else {
						StartAnimation(window.gameObject, true);
					}

					// While the loading screen is up, the navigator stays on it. HideLoadingScreen
					// restores the navigator through SetNavigatorToCurrentState.
					if (loading == false) {
						CurrentNavigator = window.GetComponent<HH_UINavigator>();

						if (endCycle) {
							break;
						}

						endCycle = !endCycle;
					}
				}
				else {
					// On a back move the outgoing window animates out. For a non-popup target the
					// loop moves on to the next child, so the generic hiding below is skipped for
					// this window.
					if (backButton && window.name == _currentState.ToString()) {
						StartAnimation(window.gameObject, false);

						if (!popup) {
							continue;
						}

						if (endCycle) {
							break;
						}

						endCycle = !endCycle;
					}
					// _currentState is still the outgoing state here. For a non-popup target the
					// outgoing window animates out, and every other child whose name does not
					// start with "_" is switched off at once. For popup targets the screens
					// underneath stay active, except that LevelEnd is hidden when moving to
					// LevelSelectPopUp.
					if (!popup && !window.name.StartsWith("_")) {
						if (window.name == CurrentState.ToString()) { //Simulating pressing back button
							StartAnimation(window.gameObject, false);
						}
						else {
							window.gameObject.SetActive(false);
						}
					}
					else if (window.name == HH_UIScreenState.LevelEnd.ToString() && value == HH_UIScreenState.LevelSelectPopUp) {
						window.gameObject.SetActive(false);
					}
				}
			}
				
			backButton = false;

			// The field is written only after the loop, so CurrentState inside the loop still
			// names the outgoing screen.
			_currentState = value;

			if (OnStateChanged != null) {
				OnStateChanged();
			}
		}
	}

	/// <summary>
	/// The test is by name: InfoPopUp and LevelSelectPopUp count as popups, while LevelEnd and
	/// Pause do not.
	/// </summary>
	bool IsPopup(HH_UIScreenState state) {
		return state.ToString().Contains("PopUp");
	}

	/// <summary>
	/// Animations are stopped first so the CurrentState setter is not blocked. Each simulated back
	/// pops one history entry until the current state is no longer a popup.
	/// </summary>
	public void ClosePopUps() {
		StopAnimations();

		while (IsPopup(CurrentState)) {
			SimulateBackButton();

			StopAnimations();
		}
	}

	bool backButton = false;
	GameObject mainMenu;

	/// <summary>
	/// Holds every coroutine started through StartAnimation and the nested scale coroutines, so
	/// StopAnimations can halt them. Entries stay in the list after finishing normally until
	/// StopAnimations clears it.
	/// </summary>
	List<IEnumerator> lastWindowAnimations = new List<IEnumerator>();

	void StartAnimation(GameObject window, bool isShowing = true) {
		var coroutine = WindowAnimation(window, isShowing);
		StartCoroutine(coroutine);
		lastWindowAnimations.Add(coroutine);
	}

	/// <summary>
	/// After stopping the coroutines, each registered window is ended through EndWindowAnimation.
	/// Null entries are removed here, so the second loop depends on EndWindowAnimation taking the
	/// window out of the list.
	/// </summary>
	public void StopAnimations() {
		while (lastWindowAnimations.Count > 0) {
			StopCoroutine(lastWindowAnimations[0]);
			lastWindowAnimations.RemoveAt(0);
		}

		while (HH_UIAnimatingWindow.windows.Count > 0) {
			if (HH_UIAnimatingWindow.windows[0] != null) {
				HH_UIAnimatingWindow.windows[0].EndWindowAnimation();
			} else {
				HH_UIAnimatingWindow.windows.RemoveAt(0);
			}
		}
	}

	#region Animation

	/// <summary>
	/// The window is activated even when hiding so the hide animation is visible. window.name must
	/// parse as an HH_UIScreenState, or Enum.Parse throws. Registering in
	/// HH_UIAnimatingWindow.windows blocks state changes, Escape, Enter and the result buttons
	/// until the animation ends.
	/// </summary>
	IEnumerator WindowAnimation(GameObject window, bool isShowing = true) {
		window.gameObject.SetActive(true);

		var animatedState = (HH_UIScreenState)Enum.Parse(typeof(HH_UIScreenState), window.name);
		var shouldAnimate = !ExclusionsForFading.Contains(animatedState);

		tk2dBaseSprite[] sprites = null;
		tk2dTextMesh[] labels = null;
		Color[] spritesBaseColor = null;
		var baseScale = Vector3.one;
		var finalScale = Vector3.one;

		var scaleAnimation = window.GetComponentInChildren<HH_UIWindowScaling>();

		var animatingWindow = new HH_UIAnimatingWindow(window, isShowing, shouldAnimate, scaleAnimation);
		HH_UIAnimatingWindow.windows.Add(animatingWindow);

		// With an HH_UIWindowScaling component, the scaling coroutine does all the work. The yield
		// break skips the EndWindowAnimation call at the end of this method.
		if (shouldAnimate) {
			if (scaleAnimation)
			{
				if (isShowing) {
					IEnumerator anim = scaleAnimation.ShowCoroutine(animatingWindow);
					lastWindowAnimations.Add(anim);
					yield return StartCoroutine(anim);
					yield break;
				} else if (!isShowing) {
					IEnumerator anim = scaleAnimation.HideCoroutine(animatingWindow);
					lastWindowAnimations.Add(anim);
					yield return StartCoroutine(anim);
					yield break;
				} 
			} else {

			// HH_AttachToAnchor components are disabled for the whole fade and re-enabled when it
			// finishes.
			HH_AttachToAnchor[] anchors = window.GetComponentsInChildren<HH_AttachToAnchor>();
			for (int i = 0; i < anchors.Length; i++) {
				anchors[i].enabled = false;
			}
			sprites = window.GetComponentsInChildren<tk2dBaseSprite>();
			spritesBaseColor = new Color[sprites.Length];
			for (int i = 0; i < spritesBaseColor.Length; i++) {
				spritesBaseColor[i] = sprites[i].color;
			}
			labels = window.GetComponentsInChildren<tk2dTextMesh>();
			for (int i = 0; i < labels.Length; i++) {
				labels[i].gameObject.SetActive(true);
			}

			baseScale = window.transform.localScale;
			// The window scales between its own scale and 85% of it. For example, a base scale of
			// 1 animates from 0.85 to 1 when showing.
			finalScale = baseScale * 0.85f;

			animatingWindow.baseScale = baseScale;
			animatingWindow.spritesBaseColor = spritesBaseColor;
			animatingWindow.sprites = sprites;
			animatingWindow.labels = labels;

			bool labelsHidden = false;

			float time = 0;
			var startTime = Time.realtimeSinceStartup;
			while (time < 1f) {
				// Uses real time, so the fade still runs when Time.timeScale is 0. The effect
				// lasts 1 / WindowsFadingTimeMultiplier seconds.
				time = (Time.realtimeSinceStartup - startTime) * HH_Constants.WindowsFadingTimeMultiplier;

				// Text meshes are not faded. When hiding, they are switched off 0.15 real seconds
				// in.
				if (!isShowing && !labelsHidden && Time.realtimeSinceStartup > startTime + 0.15f) {
						for (int i = 0; i < labels.Length; i++) {
							labels[i].gameObject.SetActive(false);
						}
						labelsHidden = true;
				}	

				// Lerp clamps its factor to 0..1, so the last frame, where time can exceed 1,
				// lands exactly on the end scale and alpha.
				window.transform.localScale = isShowing ? Vector3.Lerp(finalScale, baseScale, time) : Vector3.Lerp(baseScale, finalScale, time);
				for (int i = 0; i < sprites.Length; i++) {
					var fadedColor = sprites[i].color;
					// Only alpha changes, moving between 0 and each sprite's alpha captured at the
					// start; RGB is left as it is.
					fadedColor.a = isShowing ? Mathf.Lerp(0, spritesBaseColor[i].a, time) : Mathf.Lerp(spritesBaseColor[i].a, 0, time);
					sprites[i].color = fadedColor;
				}

				yield return null;
			}

			for (int i = 0; i < anchors.Length; i++) {
				anchors[i].enabled = true;
			}
		}
		} else if (isShowing) {
			yield return null;
		}

		animatingWindow.EndWindowAnimation();
	}
	#endregion

	/// <summary>
	/// Besides gating Escape in Update, the setter adds or removes PauseGame on every pause button.
	/// The equality guard prevents double subscription. Without an HH_PauseController, the value
	/// cannot change.
	/// </summary>
	public bool EscapeAllowed 
	{
		get 
		{
			return pausingAllowed;
		}
		set 
		{
			if (pausingAllowed == value || !HH_PauseController.Instance)
				return;

			if (!value) {
				foreach (tk2dButton pauseButton in HH_PauseController.Instance.pauseButtons) {
					pauseButton.ButtonPressedEvent -= HH_PauseController.Instance.PauseGame;
				}

				pausingAllowed = false;
			}
			else {
				foreach (tk2dButton pauseButton in HH_PauseController.Instance.pauseButtons) {
					pauseButton.ButtonPressedEvent += HH_PauseController.Instance.PauseGame;
				}

				pausingAllowed = true;
			}
		}
	}

	bool pausingAllowed = true;

	/// <summary>
	/// Invoked after every Escape press that Update handles.
	/// </summary>
	public Action OnEscapePressed;
	/// <summary>
	/// Invoked after each state change that is actually applied.
	/// </summary>
	public Action OnStateChanged;

	public AudioClip MenuMusic;

	public tk2dUIScrollbar Sound;
	public tk2dUIScrollbar Music;

	List<tk2dButton>	BackButtons;
	[SerializeField] HH_UILabel LevelNumber;
	[SerializeField] HH_UILabel CuredPatients;
	[SerializeField] HH_UILabel LostPatients;
	[SerializeField] HH_UILabel Obtained;
	[SerializeField] HH_UILabel CurrBalance;
  
  	[SerializeField] tk2dButton BtnContinue;
	[SerializeField] tk2dButton BtnMenu;
	[SerializeField] tk2dButton BtnRestart;

	[SerializeField] GameObject VeryHappy;
	[SerializeField] GameObject Happy;
	[SerializeField] GameObject Unhappy;
	[SerializeField] GameObject EndStar;
	[SerializeField] tk2dTextMesh deviceIDText;
	[SerializeField] GameObject[] MainMenuOnlyObjects;

	/// <summary>
	/// Shared guard so only one Menu or Continue result coroutine runs at a time. Later presses
	/// exit at once.
	/// </summary>
	public static bool anyMenuButtonPressed = false;

	/// <summary>
	/// Activates the starting screen and caches the child named MainMenu, which must exist. It
	/// collects back buttons including inactive ones and wires them under the same conditions
	/// OnDestroy uses to unwire. It then preloads the listed screens and starts menu music a frame
	/// later.
	/// </summary>
	void Start() 
	{
		var state = transform.FindChild(_currentState.ToString());

		if (state) {
			state.gameObject.SetActive(true);
			CurrentNavigator = state.GetComponent<HH_UINavigator>();
		}

		mainMenu = transform.FindChild(HH_UIScreenState.MainMenu.ToString()).gameObject;

		BackButtons = new List<tk2dButton>();
		var backs = GetComponentsInChildren<HH_BackButton>(true); //Because SettingsPopUp is disabled
		foreach (var back in backs) {
			BackButtons.Add(back.gameObject.GetComponent<tk2dButton>());
		}

		foreach (var button in BackButtons) {
			var back = button.GetComponent<HH_BackButton>();
			if (back != null) {
				if (!back.HasOnlySoundNoAction)
					button.ButtonPressedEvent += tk2dOnBackButtonPressed;
				if (back.HasCloseWindowSound)
					button.ButtonPressedEvent += OnCloseWindowSound;
			}
		}

		if (BtnMenu)
			BtnMenu.ButtonPressedEvent += tk2dOnResultMenuPressed;
		else Debug.LogWarning("BtnMenu is not set");
		if (BtnContinue)
			BtnContinue.ButtonPressedEvent += tk2dOnResultContinuePressed;
		else Debug.LogWarning("BtnContinue is not set");
			
		for (int i = 0; i < transform.childCount; ++i) {
			var window = transform.GetChild(i);

			// Switching an inactive screen on and straight off again lets its components
			// initialise once before it is first shown.
			for (int j = 0; j < screensToPreload.Length; ++j) {	//for preloading
				if (!window.gameObject.activeSelf && screensToPreload[j].ToString() == window.name) {
					window.gameObject.SetActive(true);
					window.gameObject.SetActive(false);
				}
			}				
		}
			
		StartCoroutine(DelayedMusicStart());
	}

	IEnumerator DelayedMusicStart() 
	{
		yield return null; //Delay for 1 frame (Audio can start working not immediately)

		HH_AudioController.PlayMusic(MenuMusic);
	}
		
	void tk2dOnResultMenuPressed(tk2dButton source) 
	{
		if (HH_UIAnimatingWindow.windows.Count > 0) return;	//Prevent changing during animation

		StartCoroutine(DelayedOnResultMenuPressed());
	}

	void tk2dOnResultContinuePressed(tk2dButton source) 
	{
		if (HH_UIAnimatingWindow.windows.Count > 0) return;	//Prevent changing during animation

		StartCoroutine(DelayedOnResultContinuePressed());
	}

    /// <summary>
    /// Waits while the level-end screen asks for a delay, then unloads the level and clears the
    /// shared guard.
    /// </summary>
    IEnumerator DelayedOnResultMenuPressed() 
	{
		if (anyMenuButtonPressed) yield break;

		anyMenuButtonPressed = true;

		while (HH_UILevelEnd.Instance && HH_UILevelEnd.Instance.ShouldDelay()) {
			yield return null;
		}

		HH_GameController.Instance.UnloadLevel(true, true);

		anyMenuButtonPressed = false;
    }

	/// <summary>
	/// Same flow as the Menu path, but starts the next level instead.
	/// </summary>
	IEnumerator DelayedOnResultContinuePressed() 
	{
		if (anyMenuButtonPressed) yield break;

		anyMenuButtonPressed = true;

		while (HH_UILevelEnd.Instance && HH_UILevelEnd.Instance.ShouldDelay()) {
			yield return null;
		}

		HH_UILevelSelect.Instance.StartNextLevel();

		anyMenuButtonPressed = false;
    }

	/// <summary>
	/// Pops the last history entry, substituting MainMenu when the history is empty. backButton
	/// tells the setter not to push. The entry is removed even if the setter made no change because
	/// the target equals the current state.
	/// </summary>
	void tk2dOnBackButtonPressed(tk2dButton source) 
	{
		if (HH_UIAnimatingWindow.windows.Count > 0) return;	//Prevent changing during animation

		if (StatesHistory.Count < 1) {					
			StatesHistory.Add(HH_UIScreenState.MainMenu);
		}
			
		var state = StatesHistory [StatesHistory.Count - 1];

		backButton = true;

		CurrentState = state;

		// Checked after the assignment, so this fires when the back move lands on the accounts
		// popup.
		if (CurrentState == HH_UIScreenState.AccountsPopUp)
			HH_ProfileController.Instance.OnBackButton();

		StatesHistory.RemoveAt(StatesHistory.Count - 1);

		// The close sound is played on every back move, including simulated ones.
		OnCloseWindowSound(null);
	}

	public void SimulateBackButton() 
	{
		tk2dOnBackButtonPressed(null);
	}

	void SetNavigatorToCurrentState()
	{
		var state = transform.FindChild(_currentState.ToString());

		if (state) {
			state.gameObject.SetActive(true);
			CurrentNavigator = state.GetComponent<HH_UINavigator>();
		}
	}

	void OnCloseWindowSound(tk2dButton source) 
	{
		HH_AudioController.Play("window_close");
	}

	/// <summary>
	/// Sets the shared HH_UIPopUpBase.Instance that the offer handlers read. Because the lookup
	/// uses CurrentState after the assignment, an ignored assignment returns the component of the
	/// screen that is still current.
	/// </summary>
	public HH_UIPopUpBase ShowPopUp(HH_UIScreenState popup) 
	{
		CurrentState = popup;

		HH_UIPopUpBase.Instance = transform.FindChild(CurrentState.ToString()).GetComponent<HH_UIPopUpBase>();	

		return HH_UIPopUpBase.Instance;
	}
		
	bool loading = false;
	public bool IsLoadingScreen
	{
		get
		{ 
			return loading;
		}
	}

	/// <summary>
	/// Disables Escape and the pause buttons, and marks loading so the CurrentState setter leaves
	/// the navigator alone. The level subscreen appears only when loadingLevel is true.
	/// </summary>
	public void ShowLoadingScreen(bool loadingLevel = false) 
	{
		EscapeAllowed = false;

		LoadingScreen.SetActive(true);

		loading = true;

		CurrentNavigator = LoadingScreen.GetComponent<HH_UINavigator>();

		LoadingLevelSubscreen.SetActive(loadingLevel);
	}

	/// <summary>
	/// Looks up the goal labels by fixed child paths under the loading screen; those paths must
	/// exist.
	/// </summary>
	public void UpdateLoadingScreenData(int target, int starTarget) 
	{
		var targetText = LoadingScreen.transform.Find("Visual/LoadingLevel/Goal_text_2");
		var targetTextMesh = targetText.GetComponent<tk2dTextMesh>();
		targetTextMesh.text = target.ToString();

		var starTargetText = LoadingScreen.transform.Find("Visual/LoadingLevel/Star Goal_text_2");
		var starTargetTextMesh = starTargetText.GetComponent<tk2dTextMesh>();
		starTargetTextMesh.text = starTarget.ToString();
	}

	/// <summary>
	/// Clears the loading mark and restores the navigator and screen for the current state.
	/// </summary>
	public void HideLoadingScreen() 
	{
		LoadingScreen.SetActive(false);
		loading = false;
		SetNavigatorToCurrentState();
	}

	/// <summary>
	/// Animations are stopped first so the assignment below is not ignored. After every screen is
	/// hidden and level select is shown, history is reset to [MainMenu], so back from level select
	/// returns to the main menu.
	/// </summary>
	public void LevelEnded() 
	{
		StopAnimations();

		HH_UILocation.Instance.Activate();

		foreach (Transform window in transform) {
			if (window.gameObject.activeSelf) {
				window.gameObject.SetActive(false);
			}
		}

		Instance.CurrentState = HH_UIScreenState.LevelSelectPopUp;

		StatesHistory.Clear();
		StatesHistory.Add(HH_UIScreenState.MainMenu);

		HH_AudioController.EnableMenuMusic();
	}

	/// <summary>
	/// easyMode counts as reaching the target. The star target shows VeryHappy. Otherwise Happy
	/// follows the target, and Unhappy appears when the target is missed. Continue is shown in easy
	/// mode or when the target is reached, while Menu and Restart start visible.
	/// </summary>
	public void ShowResultsScreen(int levelNumber, int curedPatients, int lostPatients, int obtained) 
	{
		CuredPatients.Set(curedPatients);
		LostPatients.Set(lostPatients);
		Obtained.Set(0);
		CurrBalance.Set(HH_PointsController.Instance.OldBalance);

		bool targetReached = HH_GameController.Instance.CurrentLevel.TargetReached() || HH_ProfileController.Instance.CurrentProfile.easyMode;
		isStarTargetReached = HH_GameController.Instance.CurrentLevel.StarTargetReached();

		if (isStarTargetReached) {
			Happy.SetActive(false);
			VeryHappy.SetActive(true);
		}
		else {
			Happy.SetActive(targetReached);
		}

		if (!isStarTargetReached) {
			VeryHappy.SetActive(false);
		}

		Unhappy.SetActive(!targetReached);

		if (HH_ProfileController.Instance.CurrentProfile.easyMode) {
			BtnContinue.gameObject.SetActive(true);
		}
		else {
			BtnContinue.gameObject.SetActive(targetReached);
		}

		BtnMenu.gameObject.SetActive(true);
		BtnRestart.gameObject.SetActive(true);

		// Applies only when the target is reached on level 15. In location 4 or 6, with that
		// location's cutscene not yet played, Menu and Restart are hidden and the cutscene flags
		// are set; location 6 also sets finalCutsceneGameShouldPlay.
		if (levelNumber == 15 && targetReached) {
			if (HH_UILevelSelect.Instance.CurrentLocation == 4
				&& !HH_ProfileController.Instance.CurrentProfile.finalCutsceneNewYorkPlayed) {
				BtnMenu.gameObject.SetActive(false);
				BtnRestart.gameObject.SetActive(false);
				HH_ProfileController.Instance.CurrentProfile.finalCutsceneNewYorkShouldPlay = true;
			}
			else if (HH_UILevelSelect.Instance.CurrentLocation == 6
				&& !HH_ProfileController.Instance.CurrentProfile.finalCutsceneJapanPlayed) {
				BtnMenu.gameObject.SetActive(false);
				BtnRestart.gameObject.SetActive(false);
				HH_ProfileController.Instance.CurrentProfile.finalCutsceneJapanShouldPlay = true;
				HH_ProfileController.Instance.CurrentProfile.finalCutsceneGameShouldPlay = true;
			}
		}

		EndStar.SetActive(false);

		// The title is the localized flight label, the level number, then the localized passed or
		// failed label.
		LevelNumber.Set(HH_LocalizationController.Get(HH_LocalizationController.Instance.LvlEndFlight)
			+ " " + levelNumber
			+ " " + HH_LocalizationController.Get((targetReached) ? HH_LocalizationController.Instance.LvlEndFlightPassed : HH_LocalizationController.Instance.LvlFailedLbl));

		// Assigned last, after all labels and buttons are set, so the screen animates in fully
		// populated.
		CurrentState = HH_UIScreenState.LevelEnd;
	}

	/// <summary>
	/// Only for the star result: every curve animation and particle start delay under EndStar is
	/// cut to 0.001 seconds so the effects start almost at once.
	/// </summary>
	public void SkipAnimations() 
	{		
		if (isStarTargetReached) {
			NcCurveAnimation[] starAnimations = (EndStar.GetComponentsInChildren<NcCurveAnimation>());

			foreach (NcCurveAnimation star in starAnimations) {
				star.m_fDelayTime = 0.001f;
			}

			NcParticleSystem[] starParticles = (EndStar.GetComponentsInChildren<NcParticleSystem>());

			foreach (NcParticleSystem star in starParticles) {
				star.m_fStartDelayTime = 0.001f;
			}
		}
	}

	bool isStarTargetReached = false;
	GameObject endStarFX = null;

	/// <summary>
	/// Acts only when the star target was reached and no effect instance exists yet.
	/// </summary>
	public void ShowStar()
	{
		if (isStarTargetReached && endStarFX == null)
		{
			GameObject particle = null;

			if (particle != null)
			{
				endStarFX = (GameObject)GameObject.Instantiate(particle, EndStar.transform.position, Quaternion.identity);
				endStarFX.transform.parent = EndStar.transform;
			}
			else {
				Debug.LogError("Particles/'EndStar' particle doesn't found.");
			}

			EndStar.SetActive(true);
		}
	}

	public void DisposeStar() 
	{
		Destroy(endStarFX);
	}

	public void HideAchievements() 
	{
	}

	public void ShowAchievements()
	{		
	}

	/// <summary>
	/// Input is ignored while any window animates. Escape is handled first. The second check stops
	/// Enter from acting in a frame where Escape has just started an animation.
	/// </summary>
	void Update() 
	{
		if (HH_UIAnimatingWindow.windows.Count > 0) return;	//Prevent changing during animation	

		if (EscapeAllowed && Input.GetKeyDown(KeyCode.Escape)) { //EscapeAllowed is needed to enable/disable escape from the loading screen
			switch (CurrentState) {
			case HH_UIScreenState.HUD:
			case HH_UIScreenState.Zuma_HUD:
				HH_PauseController.Instance.PauseGame();
				break;
			case HH_UIScreenState.Pause:
				HH_PauseController.Instance.ResumeGame();
				break;
			case HH_UIScreenState.ExitPopUp:
			case HH_UIScreenState.InfoPopUp:
			case HH_UIScreenState.UnlockPopUp:
				HH_UIPopUpBase.Instance.EscapePressed();
				break;
			case HH_UIScreenState.AccountsPopUp:
				if (HH_ProfileController.Instance && HH_ProfileController.Instance.CurrentProfile.exists) {
					HH_ProfileController.Instance.SimulateProfileButton();
				}
				break;
			// For Null and UpgradeScreen, Escape acts only when the game controller reports the
			// upgrade screen. It plays the back button's click sound and unloads the level.
			case HH_UIScreenState.Null:
			case HH_UIScreenState.UpgradeScreen:
				if (HH_GameController.Instance.UpgradeScreen()) {
					if (CurrentNavigator && CurrentNavigator.Back) {
						CurrentNavigator.Back.SimulateClickSound();
					}

					HH_GameController.Instance.UnloadLevel(true, true);
				}
				break;
			// Other states use the navigator's Back button. Without a navigator, Escape logs an
			// error and falls back to the history-based back handler.
			default:
				if (CurrentNavigator) {
					if (CurrentNavigator.Back) {
						CurrentNavigator.Back.SimulateClickImmediately();
					}
				}
				else {
					Debug.LogError("That wasn't Navigator.");
					tk2dOnBackButtonPressed(null);
				}
				break;
			}

			if (OnEscapePressed != null) {
				OnEscapePressed();
			}
		}

		if (HH_UIAnimatingWindow.windows.Count > 0) return;	//Prevent changing during animation	

		// Enter clicks Forward only when it is active in the hierarchy and no tutorial is running
		// on the upgrade screen.
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
			var tutorialRunning = CurrentState == HH_UIScreenState.UpgradeScreen
				&& HH_TutorialController.Instance && HH_TutorialController.Instance.currentTutorial;
			
			if (CurrentNavigator && CurrentNavigator.Forward && (CurrentNavigator.Forward.gameObject.activeInHierarchy) && !tutorialRunning) {
				CurrentNavigator.Forward.SimulateClickImmediately();
			}
		}
	}

	public void ShowBtnContinue() 
	{
		BtnContinue.gameObject.SetActive(true);
	}

	/// <summary>
	/// Unsubscribes itself and unloads the level only when the player confirms.
	/// </summary>
	void OnWannaExitFromPause(bool success) 
	{
		if (HH_UIAnimatingWindow.windows.Count > 0) return;	//Prevent changing during animation	

		HH_UIPopUpBase.Instance.OnFinish -= OnWannaExitFromPause;

		if (success) {
			HH_GameController.Instance.UnloadLevel(true, true);
		}
	}

	public void UpdateTargetBar(float percent) 
	{
		TargetProgressBar.Value = percent;
	}

	/// <summary>
	/// Switching off also stops the star target animations; switching on leaves them as they are.
	/// </summary>
	public void TargetAnimation(bool active) 
	{
		if (targetReach) 
			targetReach.SetActive(active);

		if (!active) 
			UpdateStarTargetAnimation(active);
	}

	public void UpdateStarTarget(bool active) 
	{
		StarTarget.SetActive(active);
		UpdateStarTargetAnimation(active);
	}

	/// <summary>
	/// Children with an Animator stay visible and only their animator is toggled. Other children
	/// are switched on or off.
	/// </summary>
	public void UpdateStarTargetAnimation(bool active) 
	{
		if (!StarTarget) {
			return;
		}

		int childCount = StarTarget.transform.childCount;
		GameObject go;

		for (int i = 0; i < childCount; i++) {
			go = StarTarget.transform.GetChild(i).gameObject;

			Animator anim = go.GetComponent<Animator>();

			if (anim != null) {
				anim.enabled = active;
			}
			else {
				go.SetActive(active);
			}
		}
	}

	public void UpdateMoneyCounter(string value) 
	{
		if (ObtainedOnLevelCounter) 
			ObtainedOnLevelCounter.Set(value);
	}

	/// <summary>
	/// Escape and the pause buttons are off for the intro. If the first Animator is enabled, the
	/// coroutine waits for each animator to leave the "levelstart_anim" state on layer 0. Otherwise
	/// it waits for each HH_Animations to stop playing. It then sets the level timer and enters the
	/// Game state.
	/// </summary>
	public IEnumerator InitLetsGoCoroutine() 
	{
		EscapeAllowed = false;

		if (letsGoObject) {
			letsGoObject.SetActive(true);
			// Wait for "Ready" animation
			var animators = letsGoObject.GetComponentsInChildren<Animator>();
			if (animators.Length > 0 && animators[0].enabled) {
				foreach (var animator in animators) {				
					while (animator.GetCurrentAnimatorStateInfo (0).IsName ("levelstart_anim")) {
						yield return null;
					}
				}				
			} else {
				var animations = letsGoObject.GetComponentsInChildren<HH_Animations>();
				foreach (var childAnimation in animations)
					while (childAnimation.isPlaying)
						yield return null;
			}

			letsGoObject.SetActive(false);
		}

		EscapeAllowed = true;

		HH_TimeController.Instance.SetTime(HH_GameController.Instance.CurrentLevel.LevelLength);

		HH_GameController.Instance.State = GameState.Game;
	}

	/// <summary>
	/// Screens Start switches on and off once so they initialise before first use.
	/// </summary>
	[SerializeField] HH_UIScreenState[] screensToPreload;
}
