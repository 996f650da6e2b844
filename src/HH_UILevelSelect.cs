/*
 * Drives the level-select map. On start and on every profile change, Init syncs each shown
 * location's bought flag, enables the locations the profile has both unlocked and bought, and
 * disables the rest. It then activates the highest-indexed such location. UnlockLocation does not
 * activate a location right away: it stores the index, and ActivateCachedLocation applies it on
 * the next OnEnable. OnEnable also runs the cutscene check once after each Init. The
 * level-progress methods read CurrentLocation and CurrentLevel, which a location sets when it is
 * activated.
 */
using UnityEngine;

public class HH_UILevelSelect : MonoBehaviour {

	public static HH_UILevelSelect Instance;

	public HH_UILocation[] Locations;

	public GameObject LevelsContainer;

	public int CurrentLocation;

	public int CurrentLevel;
	
	bool initialized = false;
	
	bool cutsceneChecked = false;
	
	bool isLocationActivationCached = false;
	
	int locationActivationCachedNumber = 0;

	private void Awake(){
		Instance = this;
	}

	private void OnDestroy() {

		Instance = null;
		// Clearing the static cache makes the next map instance scan its own children instead of
		// reusing this one's packs.
		packs = null;

		//Unsubscribing from event
		if (HH_ProfileController.Instance) {
			HH_ProfileController.Instance.ProfileChanged -= Init;
		}

	}

	private void Start(){
		
		HH_ProfileController.Instance.ProfileChanged += Init;
		
		Init();
		
		// Unity runs OnEnable before Start, while initialized is still false. Calling it here
		// makes the cutscene check and any pending activation happen now rather than on the next
		// enable.
		OnEnable();
	}

	private static HH_UILocationPack[] packs;

	public static HH_UILocationPack[] Packs {
		get {
			// With no map present, the UI controller is put into the level-select pop-up state and
			// a back press is simulated, with animations stopped before and after.
			if (!Instance) {
				HH_UIController.Instance.CurrentState = HH_UIScreenState.LevelSelectPopUp;
				HH_UIController.Instance.StopAnimations();
				HH_UIController.Instance.SimulateBackButton();
				HH_UIController.Instance.StopAnimations();
			}
			// Cached until the map is destroyed, including inactive children.
			if (packs == null) {
				packs = Instance.gameObject.GetComponentsInChildren<HH_UILocationPack>(true);
			}
			return packs;
		}
	}

	public static void UpdatePacks() {
		foreach (var pack in Packs) {
			pack.Refresh();
		}
	}

	public void Init(){
		
		// The default of 0 means location 0 is activated and marked Unlocked even when no location
		// passes the unlocked-and-bought test.
		var lastUnlockedLocation = 0;
		for( int i =0; i < Locations.Length; i++) {
			// Locations whose parent object is inactive are skipped entirely and keep whatever
			// state they had.
			if(Locations[i].transform.parent.gameObject.activeSelf) {
				
				// BoughtUpdate runs first so that the IsLocationBought check below sees the pack's
				// bought state.
				Locations[i].BoughtUpdate();
				
				var isUnlocked = HH_ProfileController.Instance.CurrentProfile.IsLocationUnlocked(i) 
					&& HH_ProfileController.Instance.CurrentProfile.IsLocationBought(i);
				if (isUnlocked) {
					// find last unlocked location
					lastUnlockedLocation = i;
					Locations[i].Enable();
				}
				else {
					Locations[i].Disable();
				}
			}
		}
		
		// activate last unlocked location
		Locations[lastUnlockedLocation].Activate();
		
		Locations[lastUnlockedLocation].Unlocked = true;
		
		initialized = true;
		cutsceneChecked = false;
		// Init has just activated a location, so any pending activation is dropped. Clearing
		// cutsceneChecked makes the next OnEnable run the check again.
		isLocationActivationCached = false;
	}
	
	void OnEnable() {
		if (initialized && !cutsceneChecked) {
			HH_GameController.Instance.CheckForCutscenes(true);
			cutsceneChecked = true;
		}
		
		ActivateCachedLocation();
	}
	
	public bool UnlockLocation(int number, bool fully = false){
		// The profile records the unlock even for an unbought location, but then the method
		// returns false and leaves the map button unchanged.
		if (number >= Locations.Length) return false;
		HH_ProfileController.Instance.CurrentProfile.UnlockLocation(number);
		if (!HH_ProfileController.Instance.CurrentProfile.IsLocationBought(number)) {
			return false;
		}
		Locations[number].Unlocked = true;
		Locations[number].Enable();
		// Only one pending index is kept, so several unlocks before ActivateCachedLocation leave
		// just the last one to activate.
		locationActivationCachedNumber = number;
		isLocationActivationCached = true;
		return true;
	}
	
	public void ActivateCachedLocation() {
		if (!isLocationActivationCached) return;
		Locations[locationActivationCachedNumber].Activate();
		isLocationActivationCached = false;
	}
	
	public bool UnlockLevelInCurrentLocation(int number){
		return Locations[CurrentLocation].UnlockLevel(number);	
	}
	
	public void UnlockNextLocation(){
		UnlockLocation((CurrentLocation + 1), false);
	}
	
	public void UnlockNextLevel(bool locationIfLastLevel = false){
		// UnlockLevel fails once the index reaches levelsNumber. For example, with CurrentLevel 14
		// and 15 levels, level 15 fails, and the next location is unlocked only if
		// locationIfLastLevel is set.
		if (UnlockLevelInCurrentLocation(CurrentLevel + 1)){
		} else if (locationIfLastLevel) {
			UnlockLocation((CurrentLocation + 1), false);
		}
	}

	public bool IsLastLevel()
	{
		// With 15 levels, CurrentLevel 14 is the last level.
		return Locations[CurrentLocation].levelsNumber - 1 == CurrentLevel;
	}
	
	public bool IsLastLocation(){
		return Locations.Length - 1 == CurrentLocation;
	}
	
	/// <summary>
	/// Returns true, meaning the caller must stop, only when the current location is 0, the level
	/// is not free, and profile location 1 is not bought. In that case it also sets
	/// congratulationsAShowState to -1 and shows the waiting message.
	/// </summary>
	public bool CheckFreeLevel(int levelNumber)
	{
		if (CurrentLocation == 0)
		{
			if (!HH_UIFreeLevelButton.IsFree(levelNumber, true))
			{
				if (!HH_ProfileController.Instance.CurrentProfile.LocationSaveDatas[1].Bought)
				{
					HH_ProfileController.Instance.CurrentProfile.congratulationsAShowState = -1;

					HH_UIController.Instance.ShowWaitedMessage();
					return true;
				}
			}
		}
        return false;
	}
	
	public void StartNextLevel(){
		// Before the last level, the current level is unloaded and the next level button is
		// activated, unless CheckFreeLevel blocks it. On the last level, the game unloads with the
		// second flag true, clears the UI state and calls StartZumaGame.
		if (!IsLastLevel())
		{
			if (CheckFreeLevel(CurrentLevel + 1))
				return;
			HH_GameController.Instance.UnloadLevel(false, false);
			Locations[CurrentLocation].levels[CurrentLevel + 1].Activate();
		}
		else
		{
			HH_GameController.Instance.UnloadLevel(false, true);					
			HH_UIController.Instance.CurrentState = HH_UIScreenState.Null;
			HH_UIController.Instance.StopAnimations();				
			HH_GameController.Instance.StartZumaGame(null);
		}
	}
	
	public bool UnlockLevel(int location, int level) {
		if (location >= Locations.Length) return false;
		return Locations[location].UnlockLevel(level);
	}
}
