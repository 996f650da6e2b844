/*
 * Runs one hospital bed as a small state machine: a patient dropped on a clean bed gets doctor and
 * professor call buttons, and once a doctor is working the bed watches the patient's HP rise and
 * raises staged orders (items, special-room visits, lab analysis) at fixed HP steps for the nurse
 * to fulfil. When the patient leaves, the bed turns Dirty, and the nurse's cleaning or the bed's
 * self-cleaning timer, run from FixedUpdate, brings it back to Clean, possibly leaving Trash.
 * Start hooks the buttons and level events, LevelSet hooks the upgrade button, and LevelStart
 * swaps in upgraded art and resets the bed. A paired SecondBed lets an idle doctor be handed
 * across when the disease sprite name starts with "disease_" plus the doctor's specialty, which
 * pays a combo reward.
 */
using UnityEngine;
using System.Collections.Generic;

public class HH_Bed : HH_ComboInteractiveObject
{
	/// <summary>
	/// Clean accepts a new patient, Order means pending orders pause healing, Dirty waits for
	/// cleaning and Trash waits for the nurse to pick trash up; CanReceive refuses patients in
	/// Dirty and Trash.
	/// </summary>
	public enum BedState
	{
		Clean,
		Order,
		Dirty,
		Trash
	}
	
	public tk2dButton DoctorButton;
	public tk2dButton ProfessorButton;

	public GameObject inactiveDoctor;
	
	[HideInInspector]
	public BedState state= BedState.Clean;
	
	/// <summary>
	/// Set by the call buttons or handed over from SecondBed in OnInteraction and FixedUpdate; null
	/// when no doctor belongs to this bed.
	/// </summary>
	public HH_Doctor currentDoctor;
	
	public HH_PathingVertex DoctorVertex;

	public GameObject bedClean;
	public GameObject bedDirty;
	public GameObject bedTrash;
	public GameObject bedAnalysis;
	public GameObject bedPatient;
	public GameObject bedCreased;
	public GameObject analysisIcon;
	public GameObject labIcon;
	
	public HH_Animations bedDirtyCautionAnimation;
	public HH_Animations bedCleanCautionAnimation;
	public HH_Animations bedCleaningAnimation;
	public HH_Animations bedSelfCleaningAnimation;

	/// <summary>
	/// Paired bed that can give an idle doctor to this bed or take this bed's doctor, when the
	/// disease specialty matches.
	/// </summary>
	public HH_Bed SecondBed;
	
	[HideInInspector]
	public int Price;
	
	/// <summary>
	/// -1 means cleaning has not started; OnNurseInteraction only starts cleaning at -1, and
	/// FixedUpdate finishes it CleaningDuration after the stored time.
	/// </summary>
	private float cleaningStartTime = -1;
	public float CleaningDuration = 2;
	
	[HideInInspector]
	public List<HH_Order> currentOrders = new List<HH_Order>();
	
	/// <summary>
	/// Together with orderDeltaHP and currentOrderIndex this sets HP thresholds: MaxHP 100, entry
	/// HP 40 and 2 orders give delta 60 / 3 = 20, so stage 0 fires at HP 60 and stage 1 at HP 80,
	/// and the last 20 HP heal with no order.
	/// </summary>
	private float patientStartingHP;
	private float orderDeltaHP;
	private int currentOrderIndex;
	/// <summary>
	/// True while no order may be created: set when the patient has no orders and after CreateOrder
	/// runs, cleared by OnSuccessfulOrder when another stage remains.
	/// </summary>
	private bool orderDone;
	
	/// <summary>
	/// Replaced in Start by the first collider among the children; SR events and OnPatientLeft
	/// enable it again.
	/// </summary>
	public Collider collider;

	public GameObject fxPatientReturn;

	// bed art names
	public string bed_clean;
	public string bed_dirty;
	public string bed_creased;
	public string bed_patient;

	// events
	public SerializedUnityAction OnPatient;
	public SerializedUnityAction OnOrder;
	public SerializedUnityAction OnOrderDone;
	public SerializedUnityAction OnHealed;
	public SerializedUnityAction OnCleaned;
	public SerializedUnityAction OnDoctorCalled;
	public SerializedUnityAction OnDoctorArrived;
	public SerializedUnityAction OnProfessorCalled;
	public SerializedUnityAction OnPossibleCombo;

	//order visual elements
	public GameObject orderCloud; // cloud by default
	public GameObject orderCloudSR; // cloud for special room item
	public GameObject orderCloudLab; // cloud for lab result
	private GameObject btnParent;
	private GameObject bedCleaningFX;
	/// <summary>
	/// Cloud last shown by CreateOrderVisual; DestroyOrderVisual hides this one, so it must be set
	/// before any order visual is destroyed.
	/// </summary>
	private GameObject currentCloud;
	
	private HH_UIUpgrade bedUpgrade;
	
	void Start()
	{
		// Each subscription here is undone in OnDestroy, so adding one means adding its removal
		// there too.
		DoctorButton.ButtonPressedEvent+= OnDoctorCall;
		ProfessorButton.ButtonPressedEvent+= OnProfessorCall;
		// Looks up the button group child by a name containing "btnParent"; OnInteraction shows it
		// and DisableButtons hides it.
		btnParent = HH_Utils.GetChildThatContains(transform, "btnParent").gameObject;
		collider = GetComponentInChildren<Collider>();

		if (DoctorVertex == null)
		{
			DoctorVertex = AssociatedVertex;
		}
		
		if (orderCloudSR == null) 
		{
			orderCloudSR = orderCloud;
		}

		if (orderCloudLab == null)
		{
			orderCloudLab = orderCloud;
		}

		if (labIcon == null) 
		{	
			// fallback to bedClean if labIcon isn't set
			labIcon = bedClean;
		}

		if (analysisIcon == null)
		{
			// fallback to bedAnalysis if analysisIcon isn't set
			analysisIcon = bedAnalysis;
		}

		// LevelStart resets the bed for every level, and LevelSet later also hooks it to the
		// upgrade button.
		HH_GameController.Instance.OnLevelStart += LevelStart;
		HH_GameController.Instance.OnLevelSet += LevelSet;

		// Tutorial events are bound only when a tutorial controller is present in the scene.
		if (HH_TutorialController.Instance != null)
		{
			HH_TutorialController.BindEvent(gameObject, OnOrder, HH_TutorialController.Instance.OnOrder);
			HH_TutorialController.BindEvent(gameObject, OnHealed, HH_TutorialController.Instance.OnHealed);
			HH_TutorialController.BindEvent(gameObject, OnCleaned, HH_TutorialController.Instance.OnCleaned);
			HH_TutorialController.BindEvent(gameObject, OnPatient, HH_TutorialController.Instance.OnPatient);
			HH_TutorialController.BindEvent(gameObject, OnProfessorCalled, HH_TutorialController.Instance.OnProfessorCalled);
			HH_TutorialController.BindEvent(gameObject, OnPossibleCombo, HH_TutorialController.Instance.OnPossibleCombo);
		}
	}

	/// <summary>
	/// Need to be called later, because first upgrade should
	/// be handled before.
	/// </summary>
	void LevelSet()
	{
		// the bed should care of it's own upgrade
		GameObject upgrade = GameObject.FindWithTag("BedUpgrade");
		// Only the object found by the "BedUpgrade" tag is used; without it the bed keeps its art
		// across upgrades and only logs an error.
		if (upgrade) 
		{
			bedUpgrade = upgrade.GetComponent<HH_UIUpgrade>();
			if (bedUpgrade)
			{
				// Rerunning LevelStart after an upgrade swaps the bed art for the newly active
				// upgrade art and resets the bed to Clean.
				bedUpgrade.OnUpgrade += LevelStart;
			}
		}
		else
		{
			Debug.LogError("Bed " + gameObject.name + " can't find Upgrade button");
		}
	}

	/// <summary>
	/// Removes every handler added in Start and LevelSet; each target is null-checked through
	/// Unity's object test, so missing or destroyed objects are skipped.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (bedUpgrade)
		{
			bedUpgrade.OnUpgrade -= LevelStart;
		}

		if (HH_GameController.Instance)
		{
			HH_GameController.Instance.OnLevelStart -= LevelStart;
			HH_GameController.Instance.OnLevelSet -= LevelSet;
		}

		if (DoctorButton) 
		{
			DoctorButton.ButtonPressedEvent -= OnDoctorCall;
		}

		if (ProfessorButton)
		{
			ProfessorButton.ButtonPressedEvent -= OnProfessorCall;
		}

		StopAnimationIfPlaying(bedDirtyCautionAnimation);
		StopAnimationIfPlaying(bedCleanCautionAnimation);
		StopAnimationIfPlaying(bedCleaningAnimation);
		StopAnimationIfPlaying(bedSelfCleaningAnimation);
	}

	// returns the respective gameobject from upgraded art
	// or null if no such object was found
	GameObject FindUpgradedObject(GameObject upgrade, string objectName)
	{
		Transform objectFromUpgrade = upgrade.transform.Find(objectName);
		if (objectFromUpgrade != null)
		{
			return objectFromUpgrade.gameObject;
		}
		else
		{
			return null;
		}
	}

	void LevelStart()
	{
		// Only an empty name gets the default; any other value is used as given.
		if (bed_clean == string.Empty)
		{
			bed_clean = "BedClean";
		}
		if (bed_dirty == string.Empty)
		{
			bed_dirty = "BedDirty";
		}
		if (bed_creased == string.Empty)
		{
			bed_creased = "BedCreased";
		}
		if (bed_patient == string.Empty)
		{
			bed_patient = "BedPatient";
		}

		// Only the first active child whose name contains "Upgrade" is used, thanks to the break;
		// art names not found there keep their previous objects.
		for (int i = 0; i < gameObject.transform.childCount; i++)
		{
			GameObject child = gameObject.transform.GetChild(i).gameObject;
			if (child.name.Contains("Upgrade"))
			{
				if (child.activeSelf)
				{
					// assign arts from upgrade, if such arts exist
					// START
					GameObject sprite = FindUpgradedObject(child, bed_clean);
					if (sprite)
					{
						bedClean = sprite;
					}

					sprite = FindUpgradedObject(child, bed_dirty);
					if (sprite)
					{
						bedDirty = sprite;
					}

					sprite = FindUpgradedObject(child, bed_creased);
					if (sprite)
					{
						bedCreased = sprite;
					}

					sprite = FindUpgradedObject(child, bed_patient);
					if (sprite)
					{
						bedPatient = sprite;
					}
					// END

					break;
				}
			}
		}

		// Every level start forces Clean and shows only the clean art, whatever state the bed was
		// in.
		state = BedState.Clean;
		
		if (bedClean)
		{
			bedClean.SetActive(true);	
		}
		
		if (bedDirty)
		{
			bedDirty.SetActive(false);
		}
		
		if (bedCreased)
		{
			bedCreased.SetActive(false);
		}
		
		if (bedPatient)
		{
			bedPatient.SetActive(false);
		}
	}

	/// <summary>
	/// While an SR order waits with its cloud showing, a press on the bed goes to the patient lying
	/// on it, shrunk first with GrowDown, instead of to the bed.
	/// </summary>
	public override void OnDown ()
	{
		if (Interruptible())
		{
			currentPatient.interactivePatient.GrowDown();
			currentPatient.interactivePatient.OnDown();
		}
		else
		{
			base.OnDown();	
		}
	}

	/// <summary>
	/// Shows either the empty clean art or the art with a patient, never both.
	/// </summary>
	public void FoldBed (bool layPatient)
	{
		if (bedClean)
		{
			bedClean.SetActive(!layPatient);
		}
		if (bedPatient)
		{
			bedPatient.SetActive(layPatient);
		}
	}

	/// <summary>
	/// Counts fixed steps the dirty-bed caution stays up; each new attempt sets it back to 3, and
	/// FixedUpdate hides the animation once it reaches 0.
	/// </summary>
	int tryingInteractWithDirtyBedDuration;
	public void OnTryInteractWithDirtyBed()
	{
		tryingInteractWithDirtyBedDuration = 3;
		if (bedDirtyCautionAnimation)
		{
			if (!bedDirtyCautionAnimation.isPlaying)
			{
				bedDirtyCautionAnimation.Play ();
			}
		}
		else
		{
			if (HH_Constants.debugMode) Debug.Log ("No bedDirtyCautionAnimation in "+this.name);
		}
	}
	
	int tryingInteractWithCleanBedDuration;
	public void OnTryInteractWithCleanBed()
	{
		tryingInteractWithCleanBedDuration = 3;
		if (bedCleanCautionAnimation)
		{
			if (!bedCleanCautionAnimation.isPlaying)
			{
				bedCleanCautionAnimation.Play ();
			}
		}
	}

	/// <summary>
	/// The base class must accept the drop first; then a Clean bed takes in a new patient, or a bed
	/// in Order with an SR order takes its patient back from the special room.
	/// </summary>
	public override bool OnInteraction (HH_InteractiveObject dropped)
	{
		if (!base.OnInteraction (dropped))
		{
			return false;
		}

		if (state == BedState.Clean)
		{
			if (bedClean!=null) bedClean.SetActive(false);
			// Entry bounty is multiplied before it is divided: hpBasedPatientPrice 50, HP 30,
			// MaxHP 100 give 50 * 30 / 100 = 15, plus Price.
			currentPatient.Bounty += Mathf.RoundToInt(HH_PatientController.Instance.hpBasedPatientPrice * currentPatient.HP / currentPatient.MaxHP) + Price;//bounty for patient just came in the bed 
			Debug.Log ("Bounty for enter of " + currentPatient.gameObject.name + " = " + currentPatient.Bounty);
			patientStartingHP = currentPatient.HP;
			
			currentPatient.currBed = this;
			
			currentOrderIndex = 0;
			if (currentPatient.Orders.Length > 0)
			{
				// Dividing by Orders.Length + 1 leaves one step above the last order, so no order
				// is raised when the patient reaches full health.
				orderDeltaHP = (currentPatient.MaxHP - patientStartingHP) / (currentPatient.Orders.Length + 1); // +1 because when patient is fully healed n-th order should not be created since it it will be created automatically by doctor
				orderDone = false;
			}
			else
			{
				orderDone = true;
			}

			// A doctor already waiting here whose specialty prefixes the disease sprite name
			// treats the patient at once and pays the combo.
			if ((currentDoctor) && (currentPatient.disease.spriteName.StartsWith("disease_"+currentDoctor.specialty)))
			{
				currentDoctor.DoctorDestinationReached();
				RewardForCombo();
			}
			else
			{
				if (currentDoctor)
				{
					currentDoctor.GoHome();
					currentDoctor = null;
				}
				// Otherwise an idle matching doctor is borrowed from an empty SecondBed and sent
				// here, also paying the combo.
				if ((SecondBed) && (SecondBed.currentPatient == null) && (SecondBed.currentDoctor) && (currentPatient.disease.spriteName.StartsWith("disease_"+SecondBed.currentDoctor.specialty)))
				{
					currentDoctor = SecondBed.currentDoctor;
					SecondBed.currentDoctor = null;
					currentDoctor.GoToBed(this);
					RewardForCombo();
				}
				else
				{
					btnParent.SetActive(true);
					// Takes the text between the first and second underscore, so "disease_bone"
					// gives "bone"; a name with no underscore would throw here.
					string docSpec  = currentPatient.disease.spriteName.Split('_')[1];
					HH_DoctorController.Instance.RegisterButtons(DoctorButton.gameObject,
					                                             ProfessorButton.gameObject,
					                                             docSpec,
					                                             inactiveDoctor);
					
					// Achivment:
					if (currentPatient && currentPatient.IsAngry()) 
					{
						// The switch only touches the matching achievement; continue just moves on
						// to the next one.
						foreach(HH_Achievement achievement in HH_AchievementsController.Instance.achievements)
						{
							switch (achievement.ID) 
							{
							case HH_AchievementsController.AchievementIDs.AngryPatientCatched: 
								achievement.Progress++;
								continue;
							}
						}
					}

					OnPatient.Invoke();
				}
			}
		}
		else if (state == BedState.Order && SrOrderActive())
		{
			// currentOrder was set by Interruptible(target) when the patient was sent to the room,
			// and completing it here ends the SR order.
			OnSuccessfulOrder(currentPatient.currentOrder);
			if (bedCreased)
			{
				bedCreased.SetActive(false);
			}
			
			if (fxPatientReturn)
			{
				GameObject fx = (GameObject)Instantiate(fxPatientReturn);
				fx.transform.parent = transform;
				fx.transform.localPosition = HH_Constants.fxPatientReturnLocalPosition;
			}
		}
		
		// Both entry paths stop health loss and move the patient to Ignore Raycast; an SR order in
		// CreateOrder puts the patient back on Default.
		currentPatient.shouldLoseHealth = false;
		currentPatient.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
		if (bedPatient)
		{
			bedPatient.SetActive(true);
		}
		
		return true;
	}

	/// <summary>
	/// Adds the controller's combo reward to the bounty, updates tutorial, sound and achievements,
	/// then spawns the floating "+reward" text at the bed's x and y with z -800.
	/// </summary>
	public void RewardForCombo()
	{
		//bounty for combo
		currentPatient.Bounty += HH_DoctorController.Instance.RewardForCombo;
		Debug.Log ("Bounty for combo of " + currentPatient.gameObject.name + " = " + currentPatient.Bounty);
		
		HH_TutorialController.SafeSwitchMechanicToAlternative(HH_Tutorial.Mechanic.Combo);
		HH_TutorialController.SafeAddTutorialIfContains(HH_Tutorial.Mechanic.Combo, this);

		HH_AudioController.Play("combo");
		
		// Achivment:
		foreach(HH_Achievement achievement in HH_AchievementsController.Instance.achievements)
		{
			switch (achievement.ID) 
			{
				case HH_AchievementsController.AchievementIDs.ComboPatientsInBed: 
					achievement.Progress++;
					continue;
			}
		}

		GameObject comboPoints = null;
		if (HH_PointsController.Instance.comboPointsPrefab)
		{
			comboPoints = (GameObject)Instantiate (HH_PointsController.Instance.comboPointsPrefab);
			Debug.Log ("comboPointsPrefab created");
		} else {
			Debug.Log ("No comboPointsPrefab");
		}
		if (comboPoints) {
			comboPoints.transform.position = new Vector3(transform.position.x, transform.position.y, -800);
			comboPoints.GetComponentInChildren<tk2dTextMesh> ().text = "+"+HH_DoctorController.Instance.RewardForCombo.ToString();
		} else {
			Debug.Log ("No instantiated comboPointsPrefab");
		}
	}
	
	public override bool SwitchPatientPosition(HH_Patient patient)
	{
		patient.SwitchPatientPosition(this.patientPosition, this.patientDirection);
		return true;
	}

	/// <summary>
	/// Handles the special room producing its item: the SR order matching the patient's
	/// currentOrder becomes an item order keyed by that item's ID and shows the item in the default
	/// cloud, and only the first match is changed.
	/// </summary>
	public void OnSRItemCreated()
	{
		foreach(HH_Order order in currentOrders)
		{
			if (order != currentPatient.currentOrder) continue;

			order.orderType = HH_Order.OrderType.Item;
			order.orderID = order.orderSrItem.GetComponent<HH_Item>().ID;
			DestroyOrderVisual(order);
			
			if (collider != null) 
			{
				collider.enabled = true;
			}
			CreateOrderVisual(order.orderSrItem, orderCloud, order); //creating item order
			HH_AudioController.Play("additional_item");
			break;
		}
	}
	
	/// <summary>
	/// Hides the SR cloud, through its cloud animation when it has one, and enables the collider
	/// while the patient is away.
	/// </summary>
	public void OnSRPatientReceived()
	{
		if (orderCloudSR.GetComponent<HH_CloudAnimation>())
		{
			orderCloudSR.GetComponent<HH_CloudAnimation>().disable();
		}
		else
		{
			orderCloudSR.SetActive(false);
		}
		if (collider)
		{
			collider.enabled = true;
		}
	}

	public void OnSRTablet()
	{
		currentDoctor.PlayTabletAnimation();
	}

	/// <summary>
	/// The base result is ignored; the return value says whether the nurse changed anything here:
	/// started cleaning, took trash, delivered items, took a sample or delivered a result.
	/// </summary>
	public override bool OnNurseInteraction ()
	{
		base.OnNurseInteraction ();
		//CLEAN bed
		if (state == BedState.Dirty && cleaningStartTime == -1) 
		{
			// Self-cleaning beds start their own timer when they turn Dirty, so the nurse is
			// refused.
			if (HH_GlobalModifiers.Instance.SelfCleaningBeds)
			{
				return false;
			}

			cleaningStartTime = GetTime ();
			HH_Nurse.Instance.direction = HH_Human.Direction.TopLeft;
			HH_AudioController.Play("bed_clean", true, CleaningDuration);
			return true;
		}
		//add TRASH to nurse
		else if (state == BedState.Trash) 
		{
			// If the nurse cannot take the trash, the bed stays Trash and the method returns
			// false.
			if (HH_Nurse.Instance.AddItem(HH_DoctorController.Instance.trashExample))
			{
				state = BedState.Clean;
				bedTrash.SetActive(false);
				return true;
			}
			
		}
			//return "changed" (true) if: 
		else if (state == BedState.Order && ItemOrderActive()) //there is an unfinished order
		{
			bool changed = false;
			bool relysOnSR = false;
			// Finished orders are gathered and completed after the loop because OnSuccessfulOrder
			// removes them from currentOrders, and removing inside the foreach would break the
			// enumeration.
			List<HH_Order> tempOrders = new List<HH_Order>();
			foreach (HH_Order order in currentOrders) 
			{
				if (order.orderType != HH_Order.OrderType.Item) continue;
				
				HH_Patient tempPatient;
				if (HH_Nurse.Instance.RemoveItem (order.orderID, out tempPatient, currentPatient)) 
				{

					// An item made by a special room turns back into an SR order: its visual goes,
					// the cabinet is asked to return the patient, and the order completes when the
					// patient is dropped on the bed again.
					if (order.orderSrNeedsItem)
					{
						order.orderType = HH_Order.OrderType.SpecialRoom;
						DestroyOrderVisual(order);
						relysOnSR = true;
					}
					else
					{
						tempOrders.Add(order);
					}
					changed = true;
				}
			}
			
			if (changed)
			{
				if (relysOnSR)
				{
					// Assumes the patient's current receiver is an HH_Cabinet; any other receiver
					// makes the cast throw.
					HH_Cabinet srCabinet = (HH_Cabinet)currentPatient.CurrentPatientReceiver;
					srCabinet.ReturnPatient();
				}

				foreach (HH_Order order in tempOrders)
				{
					OnSuccessfulOrder(order);
				}
				tempOrders.Clear();
				HH_AudioController.Play("item_apply_success");
				return true; //bing!
			}
			else
			{
				HH_AudioController.Play("item_apply_fail");
			}
		}
		else if (state == BedState.Order && AnalysisOrderActive()) //there is an unfinished
		{
			// While the analysis art shows, the sample is still on the bed; taking it hides the
			// art and moves the cloud to the lab icon.
			if (bedAnalysis.activeSelf) //taking analysis sample
			{
				// TargetPatient is set on the shared analysis example before AddItem is called
				// with it.
				HH_DoctorController.Instance.analysisExample.GetComponent<HH_Item>().TargetPatient = currentPatient;
				if (HH_Nurse.Instance.AddItem(HH_DoctorController.Instance.analysisExample))
				{
					bedAnalysis.SetActive(false);
					foreach (HH_Order order in currentOrders) 
					{
						if (order.orderType == HH_Order.OrderType.Analysis)
						{
							// Passing true lets the cloud animation keep the cloud active while
							// the lab icon replaces the sample icon.
							DestroyOrderVisual(order, true);
							CreateOrderVisual(labIcon, orderCloudLab, order);
							break;
						}
					}
					return true; //bing!
				}
			}
			else //taking the result
			{
				bool changed = false;
				List<HH_Order> tempOrders = new List<HH_Order>();
				foreach (HH_Order order in currentOrders) 
				{
					if (order.orderType != HH_Order.OrderType.Analysis) continue;
					
					HH_Patient tempPatient;
					if (HH_Nurse.Instance.RemoveItem (order.orderID, out tempPatient, currentPatient)) 
					{
						tempOrders.Add(order);
						changed = true;
					}
				}
				
				if (changed)
				{
					foreach (HH_Order order in tempOrders)
					{
						OnSuccessfulOrder(order);
					}
					tempOrders.Clear();
					HH_AudioController.Play("item_apply_success");
					return true; //bing!
				}
				else
				{
					HH_AudioController.Play("item_apply_fail");
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Called when the lab has the sample: the first analysis order's cloud now shows the "result"
	/// item the nurse must bring.
	/// </summary>
	public void OnLabReceiveAnalysis()
	{
		foreach (HH_Order order in currentOrders) 
		{
			if (order.orderType == HH_Order.OrderType.Analysis)
			{
				DestroyOrderVisual(order);

				HH_Item item = HH_InteractionController.Instance.GetItemByID("result");
				CreateOrderVisual(item.gameObject, orderCloud, order);
				break;
			}
		}
	}

	/// <summary>
	/// The bed ignores interaction while Dirty and less than CleaningDuration has passed since
	/// cleaningStartTime.
	/// </summary>
	public override bool InteractionFreeze()
	{
		if (state == BedState.Dirty && ( (GetTime() - cleaningStartTime) < CleaningDuration)) {
			return true;
		}

		return base.InteractionFreeze ();
	}

	/// <summary>
	/// Each fixed step times out caution animations, finishes or animates cleaning, raises orders
	/// as HP crosses thresholds, and turns the bed Dirty once a working doctor has no patient.
	/// </summary>
	void FixedUpdate()
	{
		//caauion goes off
		if (tryingInteractWithDirtyBedDuration > 0)
		{
			tryingInteractWithDirtyBedDuration--;
		}
		else if (bedDirtyCautionAnimation && bedDirtyCautionAnimation.isPlaying)
		{
			bedDirtyCautionAnimation.Stop();
			bedDirtyCautionAnimation.gameObject.SetActive(false);
		}
		
		//caauion goes off
		if (tryingInteractWithCleanBedDuration > 0)
		{
			tryingInteractWithCleanBedDuration--;
		}
		else if (bedCleanCautionAnimation && bedCleanCautionAnimation.isPlaying)
		{
			bedCleanCautionAnimation.Stop();
			bedCleanCautionAnimation.gameObject.SetActive(false);
		}

		//cleaning of bed is done
		if (state == BedState.Dirty && cleaningStartTime != -1 )
		{
			// With cleaningStartTime 10 and CleaningDuration 2, cleaning ends on the first step
			// where GetTime() is 12 or more.
			if (GetTime() - cleaningStartTime >= CleaningDuration)
			{
				// Self-cleaning always leaves trash on the bed for the nurse to collect.
				if (HH_GlobalModifiers.Instance.SelfCleaningBeds)
				{
					if (bedSelfCleaningAnimation)
					{
						bedSelfCleaningAnimation.Stop ();
					}
					
					state = BedState.Trash;
					bedTrash.SetActive(true);
				}
				else
				{
					if (bedCleaningFX)
					{
						GameObject.Destroy(bedCleaningFX);
					}
					// Manual cleaning hands the trash to the nurse; if she cannot take it, it
					// stays on the bed as Trash.
					if (HH_Nurse.Instance.AddItem(HH_DoctorController.Instance.trashExample))
					{
						state = BedState.Clean;
					}
					//if no place in nurse trash goes to ground
					else
					{
						state = BedState.Trash;
						bedTrash.SetActive(true);
					}
					
					//if cleaning with freeze nurse, say 'i'm already free' :)
					HH_Nurse.Instance.Unfreeze();
				}
								
				// Clean art returns whether the bed ends Clean or Trash.
				if (bedClean!=null) bedClean.SetActive(true);
				if (bedDirty!=null) bedDirty.SetActive(false);
						
				// Achivment:
				foreach(HH_Achievement achievement in HH_AchievementsController.Instance.achievements)
				{
					switch (achievement.ID) 
					{
						case HH_AchievementsController.AchievementIDs.TwoHundredFiftyBedsCleaned: 
							achievement.Progress++;
							continue;
					}
				}
				// A doctor who stays idle at the freshly cleaned bed signals a possible combo.
				if (currentDoctor && (!currentDoctor.Working))
				{
					OnPossibleCombo.Invoke ();
				}

				OnCleaned.Invoke();
			}
			else 
			{
				if (HH_GlobalModifiers.Instance.SelfCleaningBeds)
				{
					if (bedSelfCleaningAnimation && !bedSelfCleaningAnimation.isPlaying)
					{
						bedSelfCleaningAnimation.Play();
					}
				}
				else
				{
					if (!bedCleaningFX)
					{
						bedCleaningFX = (GameObject)Instantiate(HH_PatientController.Instance.bedCleaningFXPrefab);
						bedCleaningFX.transform.parent = transform;
						bedCleaningFX.transform.localPosition = HH_Constants.fxPatientReturnLocalPosition;
					}
				}
			}
		}
		
		if (currentDoctor && currentDoctor.Working)
		{
			if (currentPatient)
			{
				if (!orderDone)
				{
					// Threshold for the current stage: entry HP 40, delta 20 and index 1 give 40 +
					// 20 * 2 = 80; orderDone keeps it from firing twice.
					if (currentPatient.HP >= patientStartingHP + (orderDeltaHP * (currentOrderIndex + 1)))
					{
						CreateOrder();
					}
				}
			}
			else
			{
				// The patient has left; the checks below run only when DelayedGoHome reports true.
				bool doctorGoHome = currentDoctor.DelayedGoHome();
				if ((doctorGoHome) && (SecondBed) && (SecondBed.currentDoctor == null) && (SecondBed.state == BedState.Clean) && (SecondBed.currentPatient == null))
				{
					SecondBed.OnPossibleCombo.Invoke ();
				}
				// If the paired bed has a patient of this doctor's specialty and no doctor, the
				// doctor goes there with a combo instead of going home.
				if ((doctorGoHome) && (SecondBed) && (SecondBed.currentDoctor == null) && (SecondBed.currentPatient) && (SecondBed.currentPatient.disease.spriteName.StartsWith("disease_"+currentDoctor.specialty)))
				{
					SecondBed.currentDoctor = currentDoctor;
					SecondBed.DisableButtons ();
					currentDoctor.GoToBed(SecondBed);
					SecondBed.RewardForCombo();
					currentDoctor = null;
				}//bounty for combo
				// Self-cleaning beds start timing at once; others wait at -1 for the nurse.
				state = BedState.Dirty;
				if (HH_GlobalModifiers.Instance.SelfCleaningBeds)
				{
					cleaningStartTime = GetTime ();
				}
				else
				{
					cleaningStartTime = -1;
				}
				if (bedDirty!=null) bedDirty.SetActive(true);

			}
		}
	}

	/// <summary>
	/// Hides the call buttons and unregisters them, so DoctorController stops driving them for this
	/// bed.
	/// </summary>
	public void DisableButtons ()
	{
		btnParent.SetActive(false);
		HH_DoctorController.Instance.UnregisterButtons(DoctorButton.gameObject,
		                                               ProfessorButton.gameObject);
	}
	
	void OnDoctorCall(tk2dButton source)
	{
		// A null result leaves the buttons up so the player can call again.
		currentDoctor = HH_DoctorController.Instance.CallDoctor (this, false);
		if (!currentDoctor)
		{
			return;
		}

		HH_AudioController.Play("doctor_call");
		
		DisableButtons();

		// Achivment:
		foreach(HH_Achievement achievement in HH_AchievementsController.Instance.achievements)
		{
			switch (achievement.ID) 
			{
				case HH_AchievementsController.AchievementIDs.TwoHundredFiftyDoctorCalls: 
					achievement.Progress++;
					continue;
			}
		}

		OnDoctorCalled.Invoke();
	}
	
	void OnProfessorCall(tk2dButton source)
	{
		// Passing true asks the controller for a professor instead of a doctor.
		currentDoctor = HH_DoctorController.Instance.CallDoctor (this, true);
		HH_AudioController.Play("professor_call");
		DisableButtons();

		// Achivment:
		foreach(HH_Achievement achievement in HH_AchievementsController.Instance.achievements)
		{
			switch (achievement.ID) 
			{
				case HH_AchievementsController.AchievementIDs.TenProfessorCalls: 
					achievement.Progress++;
					continue;
			}
		}

		OnProfessorCalled.Invoke();
	}
	
	/// <summary>
	/// Starts healing at the arrived doctor's speed, then counts beds of exactly type HH_Bed whose
	/// doctor is working; exactly six bumps the achievement.
	/// </summary>
	public void OnDoctorArrive()
	{
		currentPatient.shouldGainHealth = true;
		currentPatient.IsVerticalHealthBar = true;
		currentPatient.HealingSpeed = currentDoctor.HealingSpeed;
		
		int activeBedsCount = 0;
		foreach(HH_InteractiveObject io in HH_InteractiveObject.Interactables)
		{
			if (io.GetType() == typeof(HH_Bed)) 
			{
				HH_Bed bed = (HH_Bed)io;
				if (bed.currentDoctor && bed.currentDoctor.Working)
				{
					++activeBedsCount;
				}
			}
		}

		if (activeBedsCount == 6)
		{
			foreach(HH_Achievement achievement in HH_AchievementsController.Instance.achievements)
			{
				switch (achievement.ID) 
				{
					case HH_AchievementsController.AchievementIDs.SixDoctorsWorkingSimultaneously: 
						achievement.Progress++;
						continue;
				}
			}
		}

		OnDoctorArrived.Invoke();
	}
	
	/// <summary>
	/// Parses the current stage string: comma-separated entries of "type:id", where type is item,
	/// sr or analysis; "item:drink,analysis" gives two orders, drawn left and right; an unknown
	/// type adds nothing.
	/// </summary>
	void CreateOrder()
	{
		if (currentPatient.Orders[currentOrderIndex] == null)
		{
			return;
		}

		// Order is set before parsing, even if every entry fails.
		state = BedState.Order;
		string[] parts = currentPatient.Orders[currentOrderIndex].Split(',');
		int ordersCount = parts.Length;
		for(int i = 0; i < parts.Length; i++)
		{
			string[] paramsArray = parts[i].Split(':');
			HH_Order newOrder = null;
			switch (paramsArray[0])
			{
			case "item":
			{
				HH_Item item = HH_InteractionController.Instance.GetItemByID(paramsArray[1]);
				if (item == null)
				{
					Debug.LogError("No item with id: "+paramsArray[1]);
					// A failed lookup completes a null order so the stage can still move on when
					// nothing else is pending.
					OnSuccessfulOrder(null);
					continue;
				}
				
				newOrder = new HH_Order();
				newOrder.orderType = HH_Order.OrderType.Item;
				newOrder.orderID = paramsArray[1];
				CreateOrderVisual(item.gameObject,orderCloud, newOrder, ordersCount, i);
				// Healing pauses until OnSuccessfulOrder clears the stage.
				currentPatient.shouldGainHealth = false;
				currentPatient.Bounty+= item.Price;
				Debug.Log ("Bounty for item of " + currentPatient.gameObject.name + " = " + currentPatient.Bounty);
			}
			break;
			
			case "sr":
			{
				HH_InteractiveObject io = HH_InteractionController.Instance.GetInteractiveObjectByID(paramsArray[1]);
				if (io == null)
				{
					Debug.LogError("No InteractiveObject with id: "+paramsArray[1]);
					OnSuccessfulOrder(null);
					continue;
				}
				
				if (io.GetType() != typeof(HH_Cabinet))
				{
					Debug.LogError("InteractiveObject is not HH_Cabinet: "+paramsArray[1]);
					OnSuccessfulOrder(null);
					continue;
				}
				
				HH_Cabinet cabinet = (HH_Cabinet)io;
				if (cabinet.cabinetType != CabinetType.SpecialRoom)
				{
					Debug.LogError("Cabinet in not SR: "+paramsArray[1]);
					OnSuccessfulOrder(null);
					continue;
				}
				
				newOrder = new HH_Order();
				newOrder.orderType = HH_Order.OrderType.SpecialRoom;
				
				// When the room hands out an item, the order keeps the item to produce, used later
				// by OnSRItemCreated.
				newOrder.orderSrNeedsItem = cabinet.IsItemGiven;
				if (newOrder.orderSrNeedsItem)
				{
					newOrder.orderSrItem = cabinet.ItemToCreate;
				}
				
				newOrder.orderID = paramsArray[1];
				currentPatient.shouldGainHealth = false;
				currentPatient.Bounty+= cabinet.Price;
				Debug.Log ("Bounty for cabinet in HH_Bed of " + currentPatient.gameObject.name + " = " + currentPatient.Bounty);
				
				// Undoes the Ignore Raycast layer from OnInteraction so the patient can be picked
				// up again.
				currentPatient.gameObject.layer = LayerMask.NameToLayer("Default");
				CreateOrderVisual(cabinet.orderIcon, orderCloudSR, newOrder, ordersCount, i);
			}
			break;
			
			case "analysis":
			{
				var item = HH_InteractionController.Instance.GetItemByID("result");
				if (item == null)
				{
					Debug.LogError("Can't find analysis result item");
					OnSuccessfulOrder(null);
					continue;
				}
				
				bedAnalysis.SetActive(true);
				newOrder = new HH_Order();
				newOrder.orderType = HH_Order.OrderType.Analysis;
				newOrder.orderID = "result";						
				CreateOrderVisual(analysisIcon, orderCloudLab, newOrder, ordersCount, i);
				currentPatient.shouldGainHealth = false;
				currentPatient.Bounty+= item.Price;
				Debug.Log ("Bounty for result of " + currentPatient.gameObject.name + " = " + currentPatient.Bounty);
			}
			break;
			}
			
			if (newOrder != null)
			{
				currentOrders.Add(newOrder);
				currentDoctor.OrderWait(); 
				HH_AudioController.Play("new_order");
				OnOrder.Invoke();
			}
		}
		
		// Blocks FixedUpdate from raising this stage again; OnSuccessfulOrder reopens it only for
		// a following stage.
		orderDone = true;
	}

	/// <summary>
	/// Instantiates the order art under the cloud at 0.9 scale when its offset asks to resize,
	/// pulled 5 units toward the camera; a single order gets the center offset, two orders get left
	/// and right offsets with the right one 10 more units forward, and three or more all sit at the
	/// center offset.
	/// </summary>
	void CreateOrderVisual(GameObject source, GameObject cloud, HH_Order order, int ordersCount = 1, int orderIndex = 0)
	{
		if (!source)
		{
			Debug.LogError("The 'source' variable should not be empty!");
		}

		order.orderVisual = (GameObject)Instantiate(source);
		order.orderVisual.transform.parent = cloud.transform;
		
		HH_ItemsCloudOffset offset = order.orderVisual.GetComponent<HH_ItemsCloudOffset>();
		tk2dSprite sprite = order.orderVisual.GetComponent<tk2dSprite>();
		if (offset && offset.resize) {
			sprite.scale = Vector3.one * 0.9f;
		}
		order.orderVisual.transform.localPosition = Vector3.zero;
		if (offset && ordersCount != 2)
		{
			order.orderVisual.transform.localPosition += offset.centerItemOffset;	
		}
		order.orderVisual.transform.position += new Vector3(0, 0, -5);
		order.orderVisual.SetActive(true);
		
		if (ordersCount == 2)
		{
			if (orderIndex == 0)
			{
				if (offset)
				{
					order.orderVisual.transform.localPosition += offset.leftItemOffset;
				}
				else
				{
					order.orderVisual.transform.localPosition += new Vector3(-HH_Constants.MultipleItemsOrderOffset, 0, 0);
				}
			}
			else
			{
				if (offset)
				{
					order.orderVisual.transform.localPosition += offset.rightItemOffset + new Vector3(0f, 0f, -10f);
				}
				else
				{
					order.orderVisual.transform.localPosition += new Vector3(HH_Constants.MultipleItemsOrderOffset, 0, 0) + new Vector3(0, 0, -10);
				}
			}
		}
		
		cloud.SetActive(true);
		currentCloud = cloud;
		HH_TutorialItem.CatchGameObjectToShade(order.orderVisual);
	}

	/// <summary>
	/// Destroys the order art, then hides currentCloud only when no orders remain or the order is
	/// an analysis; `active` goes to the cloud animation's disable.
	/// </summary>
	void DestroyOrderVisual(HH_Order order, bool active = false)
	{
		if (order.orderVisual)
		{
			GameObject.Destroy(order.orderVisual);
		}
		
		if (currentOrders.Count == 0 || order.orderType == HH_Order.OrderType.Analysis) 
		{
			if (currentCloud.GetComponent<HH_CloudAnimation>())
			{
				currentCloud.GetComponent<HH_CloudAnimation>().disable(active);
			}
			else
			{
				currentCloud.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// A patient leaving with no SR order pending is done: the bed clears it, fires OnHealed and
	/// shows dirty art; otherwise the patient went to a special room, so the bed keeps it and shows
	/// creased art.
	/// </summary>
	public override void OnPatientLeft()
	{
		if (state != BedState.Order ||
		    !SrOrderActive())
		{
			currentPatient = null;
			base.OnPatientLeft ();
			OnHealed.Invoke();
			if (bedDirty!=null) bedDirty.SetActive(true);
		}
		else
		{
			if (collider)
			{
				collider.enabled = true;
			}
			if (bedCreased)
			{
				bedCreased.SetActive(true);	
			}
		}

		if (bedPatient)
		{
			bedPatient.SetActive(false);
		}
	}

	/// <summary>
	/// &amp;&amp; binds before ||, so the bed accepts either a diagnosed or identifiable,
	/// non-unique patient the base class accepts, or its own patient coming back for an SR order.
	/// </summary>
	public override bool CanReceive(HH_Patient patient)
	{
		if (state == BedState.Dirty ||
		    state == BedState.Trash) 
		{
			return false; //patient can't come in dirty bed
		}
		
		if (patient.currBed != null && patient.currBed != this)
		{
			return false; //patient can only come in to the previously available bed
		}
		
		if ((base.CanReceive(patient)) && ((patient.diagnosed) || (!patient.disease.IsUnidentified)) && (!patient.disease.IsUnique) || //bed is empty or patient waiting for the CURRENT bed
		    (currentPatient == patient && state == BedState.Order && SrOrderActive()))
		{
			return true;	
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Null stands for a skipped order; achievements look up the item only through the order ID,
	/// and item is dereferenced only for Item orders.
	/// </summary>
	public void OnSuccessfulOrder(HH_Order order)
	{
		if (order != null)
		{
			HH_Item item = HH_InteractionController.Instance.GetItemByID(order.orderID);
	
			foreach(HH_Achievement achievement in HH_AchievementsController.Instance.achievements)
			{
				switch (achievement.ID) 
				{
				case HH_AchievementsController.AchievementIDs.FiftyItemsBrought: 
					if ((order.orderType == HH_Order.OrderType.Item)&&(item.itemType == HH_Item.ItemType.UniversalItem))
					{
						achievement.Progress++;
					}
					break;
				case HH_AchievementsController.AchievementIDs.HundredMedicinesBrought: 
					if ((order.orderType == HH_Order.OrderType.Item)&&(item.isMedicament))
					{
						achievement.Progress++;
					}
					break;
				case HH_AchievementsController.AchievementIDs.HundredDrinkBrought: 
					if ((order.orderType == HH_Order.OrderType.Item)&&(item.ID == "drink"))
					{
						achievement.Progress++;
					}
					break;
				}
			}

			currentOrders.Remove(order);
			DestroyOrderVisual(order);
		}

		// Ending a stage resumes healing and moves the index on: with 2 stages, index 1 reopens
		// orderDone and index 2 leaves it set, so the patient heals to full.
		if (currentOrders.Count == 0 && !currentDoctor.TabletAnimation)
		{
			currentPatient.shouldGainHealth = true;
			currentOrderIndex++; // No more orders, just keep the patient healing
			if (currentOrderIndex < currentPatient.Orders.Length)
			{
				orderDone = false;
			}			
			
			currentDoctor.OrderDone();
		}
		OnOrderDone.Invoke();
	}

	/// <summary>
	/// True when an idle doctor of the disease's specialty is at this bed or the paired bed.
	/// </summary>
	public bool IsDoctorInChamber(string diseaseSpriteName)
	{
		if ((currentDoctor != null) && 
		    (!currentDoctor.Working) && 
		    (diseaseSpriteName.StartsWith("disease_"+currentDoctor.specialty)))
		{
			return true;
		}
		if ((SecondBed) && 
		    (SecondBed.currentDoctor != null) && 
		    (!SecondBed.currentDoctor.Working) && 
		    (diseaseSpriteName.StartsWith("disease_"+SecondBed.currentDoctor.specialty)))
		{
			return true;	
		}
		return false;
	}
	
	/// <summary>
	/// The patient can be picked off the bed only while an SR order waits and the SR cloud is still
	/// showing.
	/// </summary>
	public override bool Interruptible()
	{
		if (state == BedState.Order &&
		    SrOrderActive() &&
		    orderCloudSR.activeSelf)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Also records the matching SR order as the patient's currentOrder, which OnInteraction and
	/// OnSRItemCreated rely on later.
	/// </summary>
	public override bool Interruptible(HH_PatientReceiver target)
	{
		foreach(HH_Order o in currentOrders)
		{
			if ((o.orderType == HH_Order.OrderType.SpecialRoom) && 
			    (o.orderID == target.ID))
			{
				currentPatient.currentOrder = o;
				return true;
			}
		}
		return false;
	}
	
	public bool ItemOrderActive()
	{
		foreach(HH_Order o in currentOrders)
		{
			if (o.orderType == HH_Order.OrderType.Item)
			{
				return true;
			}
		}
		return false;
	}
	
	public bool SrOrderActive()
	{
		foreach(HH_Order o in currentOrders)
		{
			if (o.orderType == HH_Order.OrderType.SpecialRoom)
			{
				return true;
			}
		}
		return false;
	}

	public bool AnalysisOrderActive()
	{
		foreach(HH_Order o in currentOrders)
		{
			if (o.orderType == HH_Order.OrderType.Analysis)
			{
				return true;
			}
		}
		return false;
	}

	//workaround for purpose to don't scale bed when patient come in dirty or empty bed
	public override bool DoNotScale()
	{
		// While dragging, only an empty Clean bed scales; when not dragging, an empty Clean bed
		// does not.
		if (HH_InteractionController.Instance.IsDragging && (state != BedState.Clean||currentPatient)) return true;
		if (!HH_InteractionController.Instance.IsDragging && (state == BedState.Clean && currentPatient==null)) return true;
		// A bed with a patient but no doctor never scales.
		if (currentPatient && !currentDoctor) return true;
		return base.DoNotScale();
	}
}
