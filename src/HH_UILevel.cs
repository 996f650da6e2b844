/*
 * Map button for one level, or with number -1 a button that picks the furthest open level of the
 * current location. State drives the visuals: setting it hides every part and then shows only the
 * parts for that state. Enable reads the profile's score and flags to choose a passed or unlocked
 * state, and Disable sets Locked. Activate stores the chosen location and level in the statics,
 * may redirect to a pack offer, and then loads the level, after the location's cutscene if it has
 * not been played yet.
 */
using UnityEngine;

public class HH_UILevel : MapElement {
    /// <summary>
    /// Shared with OnLoadLevel, which may run later as a cutscene callback; the value stored here
    /// is one less than the number passed to LoadLevel.
    /// </summary>
    public static int SelectedLevelNumber = 1;
    public static string SelectedLocation = "Australia";
    public static HH_UILevel Instance;

	public string location;

    [SerializeField]
    private GameObject unlockedLabel;
    [SerializeField]
    private GameObject lockedLabel;
    [SerializeField]
    private GameObject lockedButton;
    [SerializeField]
    private GameObject passedButton;
    [SerializeField]
    private GameObject unlockedButton;
    [SerializeField]
    private GameObject noobIcon;
	[SerializeField]
	private GameObject noobStar;
	[SerializeField]
	private GameObject normalIcon;
	[SerializeField]
	private GameObject normalStar;

    private bool initialized;

    [SerializeField]
    private LevelState state;

    /// <summary>
    /// Every setter call first hides all visuals through DisableVisuals, so each state shows only
    /// its own parts. Null fields are skipped, and None shows nothing.
    /// </summary>
    private LevelState State {
        get {
            return state;
        }
        set {
            DisableVisuals();
            switch (value) {
                case LevelState.Locked:
                    if (lockedButton != null)
                        lockedButton.SetActive(true);
                    if (lockedLabel != null)
                        lockedLabel.SetActive(true);
                    break;
                case LevelState.Unlocked:
                    if (unlockedButton != null)
                        unlockedButton.SetActive(true);
                    if (unlockedLabel != null)
                        unlockedLabel.SetActive(true);
                    break;
                case LevelState.PassedNormal:
                    if (passedButton != null)
                        passedButton.SetActive(true);
                    if (unlockedLabel != null)
                        unlockedLabel.SetActive(true);
                    if (normalIcon != null)
                        normalIcon.SetActive(true);
                    break;
                case LevelState.PassedRelax:
                    if (passedButton != null)
                        passedButton.SetActive(true);
                    if (unlockedLabel != null)
                        unlockedLabel.SetActive(true);
                    if (noobIcon != null)
                        noobIcon.SetActive(true);
                    break;
				case LevelState.PassedNormalStar:
					if (passedButton != null)
						passedButton.SetActive(true);
					if (unlockedLabel != null)
						unlockedLabel.SetActive(true);
					if (normalStar != null)
						normalStar.SetActive(true);
					break;
				case LevelState.PassedRelaxStar:
					if (passedButton != null)
						passedButton.SetActive(true);
					if (unlockedLabel != null)
						unlockedLabel.SetActive(true);
					if (noobStar != null)
						noobStar.SetActive(true);
					break;
            }
            state = value;
        }
    }

    [SerializeField]
    string _enabled = "1-03";
    [SerializeField]
    string _disabled = "1-04";

    /// <summary>
    /// Start sets Locked only when nothing has set a state yet, so a state chosen earlier by Enable
    /// is kept.
    /// </summary>
    void Start() {
        Initialize();
        if (State == LevelState.None) {
            State = LevelState.Locked;
        }
    }

    void DisableVisuals() {
        if (lockedButton != null)
            lockedButton.SetActive(false);
        if (passedButton != null)
            passedButton.SetActive(false);
        if (unlockedButton != null)
            unlockedButton.SetActive(false);
        if (noobIcon != null)
            noobIcon.SetActive(false);
		if (noobStar != null)
			noobStar.SetActive(false);
		if (normalStar != null)
			normalStar.SetActive(false);
		if (normalIcon != null)
			normalIcon.SetActive(false);
        if (unlockedLabel != null)
            unlockedLabel.SetActive(false);
        if (lockedLabel != null)
            lockedLabel.SetActive(false);
    }

    /// <summary>
    /// Runs once. Unassigned fields are looked up by child name, and each named child must exist,
    /// because .gameObject is read from the lookup result. The -1 button looks up nothing.
    /// </summary>
    void Initialize() {
        if (initialized)
            return;

        if (number != -1) {
            if (lockedButton == null) lockedButton = transform.Find("NonActivLvllButton").gameObject;
            if (passedButton == null) passedButton = transform.Find("BackLvlButton").gameObject;
            if (unlockedButton == null) unlockedButton = transform.Find("ActivLvllButton").gameObject;
            if (noobIcon == null) noobIcon = transform.Find("NoobIcon").gameObject;
			if (noobStar == null) noobStar = transform.Find("NoobStar").gameObject;
			if (normalStar == null) normalStar = transform.Find("NormalStar").gameObject;
			if (normalIcon == null) normalIcon = transform.Find("NormalIcon").gameObject;
            if (unlockedLabel == null) unlockedLabel = transform.Find("EnabledLabel").gameObject;
            if (lockedLabel == null) lockedLabel = transform.Find("PassedLabel").gameObject;
        }

        initialized = true;
    }

    public override void Activate() {
        base.Activate();
		

		int selectedLevel = this.number;		
		if (number == -1) {
			// Picks the last unlocked level. For example, with 5 levels all counted and levels 0
			// to 2 unlocked, level 3 fails the check and the choice is 2. If every level passes,
			// the last index is chosen. If level 0 is locked, the result is -1.
			for (int i = 0; i < HH_UILocation.Instance.levels.Length; i++) {
				if (i < HH_UILocation.Instance.levelsNumber && !HH_ProfileController.Instance.CurrentProfile.IsLevelUnlocked(HH_UILocation.Instance.number, i)) {
					selectedLevel = i - 1;
					break;
				} else if (i + 1 == HH_UILocation.Instance.levels.Length) {
					selectedLevel = i;
				}
			}
			SelectedLocation = HH_UILocation.Instance.locationName;
			
			// On the last level with offers on, a next location that is not bought sends the
			// player to a buy offer instead of the level. The offer screen depends on whether the
			// current location number is above 0.
			if (selectedLevel + 1 == HH_UILocation.Instance.levels.Length && HH_GameController.Instance.ShowOffers) {
				HH_LocationSaveData[] locs = HH_ProfileController.Instance.CurrentProfile.LocationSaveDatas;
				if (HH_UILocation.Instance.number + 1 < locs.Length && !locs[HH_UILocation.Instance.number+1].Bought) {
					HH_UIController.Instance.CurrentState = HH_UILocation.Instance.number > 0 ? HH_UIScreenState.PreportraitBuyPackOffer : HH_UIScreenState.PumpkinBuyPackOffer;
					return;
				}
			}
		} else {
			SelectedLocation = location;
		}
		SelectedLevelNumber = selectedLevel;
		
		HH_UILevelSelect.Instance.CurrentLevel = selectedLevel;
        // The selection is already stored at this point, so an animating window only stops the
        // load, not the selection.
        if (HH_UIAnimatingWindow.windows.Count > 0) return;
		
		if (HH_UILevelSelect.Instance.CheckFreeLevel(selectedLevel)) return;

        // With a cutscene, OnLoadLevel is passed as its callback and runs afterwards; without one
        // it runs at once.
        if (!HH_ProfileController.Instance.CurrentProfile.IsCutscenePlayed(HH_UILevelSelect.Instance.CurrentLocation) && !string.IsNullOrEmpty(HH_UILocation.Instance.locationName)) {
            HH_GameController.Instance.LoadCutscene("Cutscene_"+HH_UILocation.Instance.locationName, HH_UILevelSelect.Instance.CurrentLocation, OnLoadLevel);
        } else {
            OnLoadLevel();
        } 
		
    }
	
	private void OnLoadLevel () {
		HH_GameController.Instance.LoadLevel(SelectedLocation, SelectedLevelNumber + 1);
	}

    public override void Enable() {
        if (number == -1) return;
        base.Enable();
        Initialize();
        HH_UILevelSelect levelSelect = HH_UILevelSelect.Instance;
        // A score of -1 means the level is not passed. The relaxed flag takes priority over the
        // star flag, and Enable never sets PassedRelaxStar.
        if (HH_ProfileController.Instance.CurrentProfile.GetScore(levelSelect.CurrentLocation, number) != -1) {
			bool starTarget = HH_ProfileController.Instance.CurrentProfile.GetStarTarget(levelSelect.CurrentLocation, number);
			bool relaxed = HH_ProfileController.Instance.CurrentProfile.GetRelaxed(levelSelect.CurrentLocation, number);
			if (relaxed) {
				State = LevelState.PassedRelax;
			} else if (starTarget) {
				State = LevelState.PassedNormalStar;
			} else {
				State = LevelState.PassedNormal;
			}
		} else {
			State = LevelState.Unlocked;
        }
    }

    public override void Disable() {
        if (number == -1) return;
        base.Disable();
        State = LevelState.Locked;
    }

    protected override void OnClick(tk2dButton source) {
        // The -1 button can always be pressed. Other buttons need enabledToPress; otherwise only a
        // sound plays.
        if (number == -1) {
            enabledToPress = true;
        }
        if (enabledToPress) {
            Activate();
        } else {
            HH_AudioController.Play("unactive_button");
        }
    }

    protected override void OnUnlockConfirm(bool success) {
        // Unsubscribes first, so one confirmation is handled once, whether or not it succeeded.
        HH_UIPopUpBase.Instance.OnFinish -= OnUnlockConfirm;
        if (success) {
            Enable();
        }
    }
}
