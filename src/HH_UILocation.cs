/*
 * One map location: a button whose look is chosen from LocationState by showing one child object
 * per state, based on the profile's scores and star targets for its levels. The static Instance
 * holds the activated location. Activating a location makes it Instance, returns the previous one
 * to its normal look and button, and sets up the shared level buttons under the level-select's
 * LevelsContainer for this location. Enable and Disable set Unlocked, whose setter calls them
 * back; its equality guard ends that loop after one nested call. The unlock methods write to the
 * profile but touch level buttons only on the active location.
 */
using UnityEngine;

/// <summary>
/// The Active variants are used only for the location that is currently Instance. Nothing in this
/// class sets NotBought, and NotDefined is only the starting value.
/// </summary>
public enum LocationState{
	NotDefined, NotBought,
	Locked, 
	Unlocked, 
	Completed, 
	Starred,
	Active,
	ActiveCompleted,
	ActiveStarred
}

public class HH_UILocation : MapElement
{	
	/// <summary>
	/// Compared with this in SetStartImage, UnlockLevel and ReachOnAllLevels to tell whether this
	/// location owns the shared level buttons.
	/// </summary>
	public static HH_UILocation Instance;
	
	[HideInInspector]
	public tk2dSprite sprite;	
	[HideInInspector]
	public HH_UILocationPack myPack;
	
	public string locationName;

	public GameObject activeGO;
	public GameObject activeCompletedGO;
	public GameObject activeStarredGO;

	public GameObject unlockedGO;
	public GameObject completedGO;
	public GameObject starredGO;
	public GameObject lockedGO;
	
	bool _unlocked = false;
	public bool Unlocked
	{
		get { return _unlocked; }
		set 
		{
			// Without this guard, Enable to Unlocked to Enable would recurse without end.
			if (_unlocked == value) return;
			_unlocked = value;
			if (Unlocked) {
				Enable();
			} else {
				Disable();
			}
			SetStartImage(value);
		}
	}

	private bool starred;

	private bool Starred {
		get {
			return starred;
		}
		set {
			starred = value;
			if (starredGO) {
				starredGO.SetActive (starred);
			}
		}
	}

	private LocationState state;
	private LocationState State {
		get {
			return state;
		}
		// The first switch hides the old state's object, so state must be assigned last. Every
		// visible state also hides lockedGO. For example, going from Unlocked to Active turns
		// unlockedGO off, lockedGO off and activeGO on.
		set {
			// Disable previous state
			switch (state) {
			case LocationState.NotDefined:
				break;
			case LocationState.NotBought:
				break;
			case LocationState.Locked:
				if (lockedGO != null) {
					lockedGO.SetActive (false);
				}
				break;
			case LocationState.Unlocked:
				if (unlockedGO != null) {
					unlockedGO.SetActive (false);
				}
				break;
			case LocationState.Completed:
				if (completedGO != null) {
					completedGO.SetActive (false);
				}
				break;
			case LocationState.Starred:
				if (starredGO != null) {
					starredGO.SetActive (false);
				}
				break;
			case LocationState.Active:
				if (activeGO != null) {
					activeGO.SetActive (false);
				}
				break;
			case LocationState.ActiveCompleted:
				if (activeCompletedGO != null) {
					activeCompletedGO.SetActive (false);
				}
				break;
			case LocationState.ActiveStarred:
				if (activeStarredGO != null) {
					activeStarredGO.SetActive (false);
				}
				break;
			}
			// Enable next state
			switch (value) {
			case LocationState.NotDefined:
				if (lockedGO != null) {
					lockedGO.SetActive (false);
				}
				if (unlockedGO != null) {
					unlockedGO.SetActive (false);
				}
				if (completedGO != null) {
					completedGO.SetActive (false);
				}
				if (starredGO != null) {
					starredGO.SetActive (false);
				}
				if (activeGO != null) {
					activeGO.SetActive (false);
				}
				if (activeCompletedGO != null) {
					activeCompletedGO.SetActive (false);
				}
				if (activeStarredGO != null) {
					activeStarredGO.SetActive (false);
				}
				break;
			// NotBought shows nothing, so after the first switch no state object is left visible.
			case LocationState.NotBought:
				break;
			case LocationState.Locked:
				if (unlockedGO != null) {
					unlockedGO.SetActive (false);
				}
				if (lockedGO != null) {
					lockedGO.SetActive (true);
				}
				break;
			case LocationState.Unlocked:
				if (lockedGO != null) {
					lockedGO.SetActive (false);
				}
				if (unlockedGO != null) {
					unlockedGO.SetActive (true);
				}
				break;
			case LocationState.Completed:
				if (lockedGO != null) {
					lockedGO.SetActive (false);
				}
				if (completedGO != null) {
					completedGO.SetActive (true);
				}
				break;
			case LocationState.Starred:
				if (lockedGO != null) {
					lockedGO.SetActive (false);
				}
				if (starredGO != null) {
					starredGO.SetActive (true);
				}
				break;
			case LocationState.Active:
				if (lockedGO != null) {
					lockedGO.SetActive (false);
				}
				if (activeGO != null) {
					activeGO.SetActive (true);
				}
				break;
			case LocationState.ActiveCompleted:
				if (lockedGO != null) {
					lockedGO.SetActive (false);
				}
				if (activeCompletedGO != null) {
					activeCompletedGO.SetActive (true);
				}
				break;
			case LocationState.ActiveStarred:
				if (lockedGO != null) {
					lockedGO.SetActive (false);
				}
				if (activeStarredGO != null) {
					activeStarredGO.SetActive (true);
				}
				break;
			}
			state = value;
		}
	}

	/// <summary>
	/// The number of shared level buttons this location uses. Its level loops run over indices 0 to
	/// levelsNumber-1.
	/// </summary>
	public int levelsNumber = 15;

	public HH_UILevel[] levels;


	protected override void Awake () {
		base.Awake ();
		sprite = GetComponent<tk2dSprite>();
	}

	private void Start (){		
		// Start and OnEnable both rebuild the image so that it matches the profile whenever the
		// object is shown.
		SetStartImage(Unlocked);
	}
	
	public override void OnEnable(){
		base.OnEnable();		
		SetStartImage(Unlocked);		
	}

	public override void Enable(){
		Unlocked = true;
		base.Enable ();	
	}
	public override void Disable(){
		Unlocked = false;
		base.Disable();		
	}
	
	protected override void OnClick (tk2dButton source) {
		if(enabledToPress){
			Activate();
		}
		else HH_AudioController.Play("unactive_button", false, 0f);
	}
	
	protected override void OnUnlockConfirm(bool success){		
		// The handler is unsubscribed first so that a pop-up result is handled only once. Activate
		// comes before UnlockLevel(0) so that Instance is this and level 0's button gets enabled.
		HH_UIPopUpBase.Instance.OnFinish -= OnUnlockConfirm;
		if(success){			
			Unlocked = true;
			Enable();
			Activate();
			UnlockLevel(0);
		}
	}

	public bool IsStarTargetReached() {
		// With levelsNumber 0 the loop never runs and the result is true.
		var starTargetReached = true;
		for (int i = 0; i < levelsNumber; i++) {
			if (!HH_ProfileController.Instance.CurrentProfile.GetStarTarget(number, i)) {
				starTargetReached = false;
				break;
			}
		}
		return starTargetReached;
	}
	
	public void SetStartImage(bool unlocked)
	{
		if (unlocked)
		{
			bool completed = true;
			bool allStarred = true;
			// A score of -1 marks an unplayed level and ends both checks. For example, if all 15
			// levels are scored but level 7 lacks its star target, the result is Completed, or
			// ActiveCompleted when this is Instance. With zero levels, both flags stay true and
			// the result is Starred.
			for (var i = 0; i < levelsNumber; i++)
			{
				if (HH_ProfileController.Instance.CurrentProfile.GetScore(number, i) == -1) {
					completed = false;
					allStarred = false;
					break;
				}
				if (allStarred && !HH_ProfileController.Instance.CurrentProfile.GetStarTarget(number, i)) {
					allStarred = false;
				}
			}
			if (HH_UILocation.Instance == this) {
				if (allStarred) {
					State = LocationState.ActiveStarred;
				} else if (completed) {
					State = LocationState.ActiveCompleted;
				} else {
					State = LocationState.Active;
				}
				
			} else {
				if (allStarred) {
					State = LocationState.Starred;
				} else if (completed) {
					State = LocationState.Completed;
				} else {
					State = LocationState.Unlocked;
				}
			}
		}
		else
		{
			State = LocationState.Locked;
		}
	}
	
	public override void Activate()
	{
		base.Activate ();
		// Instance changes before Inactivate runs, so the previous location's SetStartImage picks
		// a non-active state, and this location's call below picks an active one.
		var prevInstance = Instance;
		Instance = this;
		if (prevInstance) {
			prevInstance.Inactivate();
		}				
		
		// The level buttons are shared, so they are re-read from the container on every
		// activation, inactive ones included.
		levels = HH_UILevelSelect.Instance.LevelsContainer.GetComponentsInChildren<HH_UILevel>(true);
		HH_UILevelSelect.Instance.CurrentLocation = number;		
		
		// The active location cannot be pressed again. Inactivate turns its button and hover back
		// on.
		GetComponent<tk2dButton>().enabled = false;
		GetComponent<tk2dUIHoverItem>().enabled = false;
		SetStartImage(Unlocked);
		
		if (Instance && Instance.unlockedGO) {
			var unlockedAnim = Instance.unlockedGO.GetComponent<tk2dSpriteAnimator>();
			if (unlockedAnim != null) {
				unlockedAnim.Play();
			}
		}

		// Buttons beyond levelsNumber are hidden. With 20 buttons and 15 levels, indices 15 to 19
		// are hidden, and each shown button gets this location's name, its index, and an enabled
		// state from the profile.
		for(int i = 0; i < levels.Length; i++){			
			if (i < levelsNumber)
			{			
				levels[i].gameObject.SetActive(true);
				levels[i].location = locationName;
				levels[i].number = i;
				if (HH_ProfileController.Instance.CurrentProfile.IsLevelUnlocked(number, i))
				{
					levels[i].Enable();
				}
				else
				{
					levels[i].Disable();
				}					
			}
			else
			{
				levels[i].gameObject.SetActive(false);
			}
		}
		if (HH_ZumaLevelButton.Instance) {
			HH_ZumaLevelButton.Instance.Refresh();
		}
	}
	
	void Inactivate()
	{		
		SetStartImage(Unlocked);
		GetComponent<tk2dButton>().enabled = true;
		GetComponent<tk2dUIHoverItem>().enabled = true;		
	}
	
	/// <summary>
	/// EnableButton and DisableButton switch the button, collider, renderer and game object
	/// together.
	/// </summary>
	public void EnableButton()
	{
		if(button)
			button.enabled = true;
		if(collider)
			collider.enabled = true;
		if(renderer)
			renderer.enabled = true;
		if(gameObject)
			gameObject.SetActive(true);
	}
	
	public void DisableButton()
	{
		if(button)
			button.enabled = false;
		if(collider)
			collider.enabled = false;
		if(renderer)
			renderer.enabled = false;
		if(gameObject)
			gameObject.SetActive(false);
	}	
	
	public bool UnlockLevel(int level)
	{
		if (level >= levelsNumber)
			return false;		
		// The level buttons are shared, so only the chosen location's button is enabled.
		if (Instance == this)
			levels[level].Enable();
		
		HH_ProfileController.Instance.CurrentProfile.UnlockLevel(this.number, level);
		
		return true;
	}
	
	/// <summary>
	/// The pack's Bought value wins: when the profile disagrees, it is overwritten, and OnEnable
	/// then refreshes hover and image.
	/// </summary>
	public void BoughtUpdate(){
		if (myPack && HH_ProfileController.Instance.CurrentProfile.IsLocationBought(number) != myPack.Bought)
		{
			HH_ProfileController.Instance.CurrentProfile.BuyLocation(number, myPack.Bought);
			OnEnable();
		}
	}

	public void ReachOnAllLevels(bool starTarget)
	{
		// Every level is unlocked and marked as hitting its star target or plain target, and its
		// score is set to 0. Setting the score also stops it from reading as -1, so SetStartImage
		// treats every level as completed.
		var location = number;
		for (var i = 0; i < levelsNumber; i++)
		{
			HH_ProfileController.Instance.CurrentProfile.UnlockLevel(location, i);
			if (starTarget)
			{
				HH_ProfileController.Instance.CurrentProfile.SetStarTarget(location, i, true);
			}
			else
			{
				HH_ProfileController.Instance.CurrentProfile.SetTarget(location, i, true);
			}
			var score = HH_ProfileController.Instance.CurrentProfile.GetScore(location, i);
			
			if (score < 0)
			{
				score = 0;
			}
			HH_ProfileController.Instance.CurrentProfile.SetScore(location, i, 0); //so won't get free coins	
			
			if (Instance == this)
				levels[i].Enable();
		}
	}
}
