/*
 * A hospital patient that walks a pathing graph to the end of a waiting line, loses health while
 * it waits, and then leaves in one of three ways: cured, dead, or turned angry. Update drives each
 * frame: it counts animation loops, moves health up or down through the HP setter (which recolors
 * the bars and picks the emotion suffix for clips), and steps the patient along currentPath.
 * Movement uses vertex occupancy flags, so patients queue behind one another. The Inited setter
 * fires when the patient first stops in line; it starts health loss, infection counting and the
 * icon animation. Cure, death and irritation all call TurnOff and then walk to dieVertex or
 * StartingVertex, where DestinationReached or a delayed Invoke destroys the object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;


public class HH_Patient : HH_Human {
	
	#region Public fields
	/// <summary>
	/// Target of the first walk set up in Start; when no path remains and the patient stands here,
	/// Update counts it into the queue.
	/// </summary>
	public HH_PathingVertex endOfTheLineVertex;

	/// <summary>
	/// Reference for every health ratio: the bar turns green above 66%, yellow above 25% and red
	/// below that, and the emotion is Fine above 50%.
	/// </summary>
	public float	MaxHP				= 100f;
	/// <summary>
	/// Percent of MaxHP regained per second; with 5 and MaxHP 100, Update adds 5 HP per second, so
	/// healing from 0 to full takes 20 s.
	/// </summary>
	public float	HealingSpeed		= 5f;
	/// <summary>
	/// Scales the summed disease, hazard and infection damage per second in Update.
	/// </summary>
	public float damageSpeedMultiplier = 1.0f;
	/// <summary>
	/// While true, Update returns at once and ShowPatientShadow does nothing; Dropped clears it.
	/// </summary>
	[HideInInspector]
	public bool dragging;

	/// <summary>
	/// Selects the voice set: below 70 uses child sounds, below 95 woman sounds, otherwise man
	/// sounds; below 70 also shifts the sitting health bar by (4, 1).
	/// </summary>
	public float height = 100f;
	
	/// <summary>
	/// Supplies damage per second (clamped to at least 0 in Start), the icon sprite name and the
	/// infectious and unidentified flags.
	/// </summary>
	public HH_Disease disease;
	
	/// <summary>
	/// Turned on by the Inited setter and off in Awake and Cure; it gates the damage branch of
	/// Update.
	/// </summary>
	public bool shouldLoseHealth;
	/// <summary>
	/// When set, Update raises HP each frame and calls Cure once HP reaches MaxHP.
	/// </summary>
	public bool shouldGainHealth;
	
	/// <summary>
	/// Cleared by TeleportToVertex together with irritated and transparent, so a patient can turn
	/// back at most until it is next teleported.
	/// </summary>
	public bool Irritable; //can turn back to exit
	
	/// <summary>
	/// Overwritten in Start from the controller's basic price and paid out by Cure.
	/// </summary>
	public int Bounty = 100;
	
	/// <summary>
	/// Both timers store the game time of the last damage or heal tick.
	/// </summary>
	private float damageTimer;
	private float healTimer;
	
	public string[] Orders;
	
	[HideInInspector]
	public HH_InteractivePatient interactivePatient;
	[HideInInspector]
	public HH_Order currentOrder;
	#endregion
	
	#region Private fields
	
	[HideInInspector]
	private HH_InteractiveObject _currBed;
	/// <summary>
	/// Cleared when the patient is handed to a receiver other than a seat or diagnostic cabinet;
	/// the infection count is dropped at that moment.
	/// </summary>
	private bool infectionApplicable = true; //patient that healed at least once becomes not infectable unit he returns to the cabinet(=leave a hospital)
	/// <summary>
	/// True while this patient is counted in InfectiousPatients; each decrement path checks and
	/// clears it, so the counter drops once per patient.
	/// </summary>
	private bool infectionRegistered;
	/// <summary>
	/// Set by TurnOff. A transparent patient neither claims nor respects vertex occupancy unless it
	/// is irritated or dead, skips the health updates, and is destroyed when it reaches its
	/// destination.
	/// </summary>
	private bool transparent;
	protected string currentEmotion = HH_Constants.EmotionFine;
	
	
	private bool criticalSoundPlayed; //далжен ли сыграть звук "Пациент в гневе" (ругающийся пациент)
	/// <summary>
	/// Marks a patient that got angry and is leaving; TurnOff keeps its collider enabled in this
	/// state, and Dropped sends it toward the exit.
	/// </summary>
	private bool irritated;
	
	
	/// <summary>
	/// True while this patient has been counted with IncreaseQueue; each path that clears it calls
	/// DecreaseQueue first, so the count stays balanced.
	/// </summary>
	private bool inQueue;
	private bool inited;
	
	/// <summary>
	/// Next(1, 4) returns 1, 2 or 3, which selects one of three sound variants.
	/// </summary>
	private System.Random randomSound = new System.Random();
	
	#endregion
	
	#region Patient elements
	public Renderer HealthBarMask;
	public tk2dSprite HealthBar;
	public GameObject infectionEffect;
	
	/// <summary>
	/// Instance created from the controller's prefab in Start; it hangs under the patient, or under
	/// the bed while currBed is set.
	/// </summary>
	private GameObject VerticalHealthGO;
	/// <summary>
	/// Whichever of the disease icon or the vertical bar is currently used as the health display;
	/// IsVerticalHealthBar switches it.
	/// </summary>
	private GameObject ActiveHealthBarGO;
	private tk2dSlicedSprite VerticalHealthBar;
	/// <summary>
	/// Full height of the sliced sprite; the HP setter scales it by hp / MaxHP.
	/// </summary>
	private float VerticalHealthBarMax;
	private bool isVerticalHealthBar;
	/// <summary>
	/// Set at level end; it stops both Update and PlayAnimation.
	/// </summary>
	public	bool			stopped;
	private HH_PatientReceiver	currentPatientReceiver;
	private float hp;
	private bool _diagnosed;
	
	/// <summary>
	/// Set when the cured-patient removal is scheduled; from then on Update fades the materials
	/// until DestroyTime.
	/// </summary>
	private bool Destroying = false;
	private float DestroyTime = 0f;
	
	public Transform diseaseSprite;
	private SphereCollider iconCollider;
	
	private GameObject patientShadow;
	private SkinnedMeshRenderer sMeshRenderer;
	
	#endregion
	
	/// <summary>
	/// The setter dereferences the new bed and its "ScreenHealthBar" child, so it needs a non-null
	/// bed that has that child. It moves the vertical bar onto the bed at that child's position.
	/// </summary>
	public HH_InteractiveObject currBed {
		get {
			return _currBed;
		}
		set {
			_currBed = value;
			VerticalHealthGO.transform.parent = _currBed.transform;

			VerticalHealthGO.transform.localPosition = _currBed.transform.FindChild("ScreenHealthBar").transform.localPosition;
		}
	}
	
	/// <summary>
	/// Target state for the icon coroutine: true grows the icon, false shrinks it.
	/// </summary>
	private bool show;
	private float animationTime = 0f;
	private float elapsedAnimationTime = 0f;
	private float percent = 0f;
	private Vector3 baseScale;
	private bool coroutineEnabled; //идет анимация (иконки болезни) 
	/// <summary>
	/// Set when a show or hide request arrives while the coroutine runs; the coroutine then
	/// restarts once with the latest value of show.
	/// </summary>
	private bool iconAnimationQueued;
	
	/// <summary>
	/// Clears shouldLoseHealth before base.Awake, so no damage applies until the Inited setter
	/// turns it on.
	/// </summary>
	protected override void Awake() {
		shouldLoseHealth = false;
		base.Awake();
		
		Transform rotationAnchor = transform.Find("RotationAnchor");
		if (rotationAnchor) {
			RotationAnchor = rotationAnchor;
		}
		
		if (animation) {
			PlayAnimation(HH_Constants.AnimationWalk, string.Empty, false);
		}
		if (HH_GameController.Instance) {
			// OnDestroy unsubscribes this handler, so the controller does not call a destroyed
			// patient.
			HH_GameController.Instance.OnStartEndingLevel += OnLevelEnd;
		}
		
		HF_QualityManager.SetShaderOnObject(gameObject);
	}
	
	/// <summary>
	/// Also stops the icon coroutines and any pending InvokeDestroy call.
	/// </summary>
	private void OnDestroy() {
		if (HH_GameController.Instance) {
			HH_GameController.Instance.OnStartEndingLevel -= OnLevelEnd;
		}
		StopAllCoroutines();
		CancelInvoke();
	}
	
	/// <summary>
	/// Only a patient that is walking with no receiver drops to idle. Idle is played before stopped
	/// is set because PlayAnimation ignores every call once stopped is true.
	/// </summary>
	private void OnLevelEnd() {
		Debug.Log("Stopping patient " + gameObject.name);
		if(CurrentPatientReceiver == null && animation && currentAnimation == HH_Constants.AnimationWalk) {
			PlayAnimation(HH_Constants.AnimationIdle);
			Debug.Log("Play AnimationIdle " + gameObject.name);
		}
		stopped = true;
	}
	
	/// <summary>
	/// Setting frozen presumably pauses movement in the base class; the patient also faces the
	/// neutral direction without changing its clip.
	/// </summary>
	public void Stop() {
		frozen = true;
		AssumeNeutralDirection(true);
	}
	
	public void Go() {
		frozen = false;
	}

	/// <summary>
	/// Claims the spawn vertex and starts the walk to the end of the line, then sets up the shadow,
	/// icon sprite, material alpha, sorting and the hidden vertical bar.
	/// </summary>
	protected override void Start() {
		base.Start();
		
		HideDiseaseIcon();
		
		// Claiming the spawn vertex makes the next spawned patient queue behind this one.
		StartingVertex.occupiedByPatient = true;
		
		GoToVertex(StartingVertex, endOfTheLineVertex, false);
		
		if (HH_PatientController.Instance) {
			Bounty = HH_PatientController.Instance.basicPatientPrice;
		}
		else {
			Debug.LogError("PatientController is not initialized yet. Cant set basic patient price!");
		}
		
		Transform patientShadowAnchor = transform.Find("PatientShadow");
		if (patientShadowAnchor) {
			patientShadow = patientShadowAnchor.gameObject;
		}
		ShowPatientShadow();
		
		diseaseSprite = transform.Find("DiseaseSprite");
		if (diseaseSprite) {
			diseaseSprite.localPosition = HH_Utils.WithNewZ(diseaseSprite.localPosition, HH_Constants.DiseaseSpriteZOffset);
			string spriteName;
			// Unidentified diseases show the generic unknown sprite until Diagnose swaps in the
			// real one.
			if (disease.IsUnidentified) {
				spriteName = HH_DiseaseController.Instance.UnknownDiseaseSpriteName;
			}
			else {
				spriteName = disease.spriteName;
			}
			diseaseSprite.GetComponent<tk2dSprite>().SetSprite(spriteName);
		}
		
		sMeshRenderer = transform.GetComponentInChildren<SkinnedMeshRenderer>();

		// Resets alpha to 1 on every material, undoing any fade left on the shared look; the
		// Update fade later lowers it.
		for (int i = 0; i <  sMeshRenderer.materials.Length; i++) {
			sMeshRenderer.materials[i].SetColor("_Color", new Color(sMeshRenderer.materials[i].color.r, sMeshRenderer.materials[i].color.g, sMeshRenderer.materials[i].color.b, 1f));
		}
		
		tk2dSprite[] sprites = diseaseSprite.GetComponentsInChildren<tk2dSprite>();
		foreach(tk2dSprite sprite in sprites) {
			sprite.SortingOrder = 0;
		}
		
		tk2dUIMask[] masks = diseaseSprite.GetComponentsInChildren<tk2dUIMask>();
		foreach(tk2dUIMask mask in masks) {
			mask.renderer.sortingOrder = 0;
		}

		//VerticalHeakthBar
		if (VerticalHealthGO == null) {
			// Created once from the prefab, placed at (0, 10, -40) under the patient, then hidden.
			VerticalHealthGO = HH_PatientController.Instance.verticalHealthPrefab;
			if (VerticalHealthGO) {
				VerticalHealthGO = Instantiate(VerticalHealthGO) as GameObject;
			}
		}
		if (VerticalHealthGO) {
			VerticalHealthGO.transform.parent = transform;
			VerticalHealthGO.transform.localPosition = new Vector3(0f, 10f, -40f);
			VerticalHealthBar = VerticalHealthGO.GetComponentInChildren<tk2dSlicedSprite>();
			if (VerticalHealthBar) {
				VerticalHealthBarMax = VerticalHealthBar.dimensions.y;
			}
		VerticalHealthGO.SetActive(false);
		}
		ActiveHealthBarGO = diseaseSprite.gameObject;
		// isVerticalHealthBar already defaults to false, so this setter call returns at once and
		// only the line above picks the icon.
		IsVerticalHealthBar = false;
		HideDiseaseIcon();
		interactivePatient = GetComponent<HH_InteractivePatient>();
		
		// Negative damage is clamped so that the disease never heals the patient.
		if (disease.Damage < 0) {
			disease.Damage = 0;
		}
	}
	
	public bool diagnosed {
		get {
			return _diagnosed;
		}
	}
	
	/// <summary>
	/// Hides the icon first. Assigning false starts the shrink coroutine, which sets
	/// coroutineEnabled before its first yield, so the loop waits for the shrink to finish. The
	/// icon then grows back and gets the real disease sprite.
	/// </summary>
	public IEnumerator Diagnose() {
		DiseaseSpriteAnimation = false;
		
		while (coroutineEnabled) {
			
			yield return null;
		}
		DiseaseSpriteAnimation = true;
		
		_diagnosed = true;
		
		HH_PatientController.Instance.SimulateIncreasingQueue(this);
		
		diseaseSprite = transform.Find("DiseaseSprite");
		if (diseaseSprite) {
			diseaseSprite.GetComponent<tk2dSprite>().SetSprite(disease.spriteName);
		}
	}
	
	/// <summary>
	/// Detaches the patient from the hospital flow: it leaves the waiting list and its receiver,
	/// becomes transparent, and its vertical bar moves back under it hidden. The collider stays on
	/// only for irritated patients.
	/// </summary>
	protected void TurnOff() {
		HH_PatientController.Instance.RemovePatientFromWaiting(this);
		if (!irritated)
			collider.enabled = false;
		UnlinkPatientReceiver();
		transparent = true;
		VerticalHealthGO.transform.parent = transform;
		VerticalHealthGO.SetActive(false);
	}

	/// <summary>
	/// A non-transparent or irritated patient refuses an occupied vertex and claims the target; the
	/// vertex it leaves is released in either case. Any path in progress is dropped.
	/// </summary>
	public override bool TeleportToVertex(HH_PathingVertex vertex) {
		if (!transparent || irritated) {
			if (vertex.occupiedByPatient) {
				return false;
			}
			
			vertex.occupiedByPatient = true;
		}
		if(currentPathingUnit.GetType() == typeof(HH_PathingVertex)) {
			(currentPathingUnit as HH_PathingVertex).occupiedByPatient = false;
		}
		UnlinkPatientReceiver();
		currentPathingUnit = vertex;
		transform.position = vertex.position;
		currentPathingEdge = null;
		nextPathingVertex = null;
		currentPath = null;
		AssumeNeutralDirection();
		
		// Teleporting an Irritable patient resets irritation and transparency, so it walks with
		// occupancy rules again.
		if (Irritable) {
			irritated = false;
			Irritable = false;
			transparent = false;
		}
		
		return true;
	}
	
	public override void AssumeNeutralDirection(bool withAnimation = true) {
		direction = Direction.BottomRight;
		if (animation && withAnimation) {
			PlayAnimation(HH_Constants.AnimationIdle);
		}
	}
	
	/// <summary>
	/// In vertical-bar mode the bar stays visible; only the icon display is hidden.
	/// </summary>
	public void HideDiseaseIcon() {
		if (ActiveHealthBarGO) {
			if(!isVerticalHealthBar) {
			ActiveHealthBarGO.SetActive(false);
			}
		}
	}
	
	public void ShowPatientShadow() {
		if (dragging) {
			return;
		}
		if (patientShadow) {
			patientShadow.SetActive(true);
		}
	}
	
	/// <summary>
	/// Adds a radius-7 sphere collider centred on the icon the first time it is called, then only
	/// re-enables it.
	/// </summary>
	public void TurnOnIconCollider() {
		if (diseaseSprite) {
			if (!iconCollider) {
				iconCollider = gameObject.AddComponent<SphereCollider>();
				iconCollider.radius = 7f;
				iconCollider.center = diseaseSprite.localPosition;
			}
			
			iconCollider.enabled = true;
		}
	}
	
	public void TurnOffIconCollider() {
		if (iconCollider) {
			iconCollider.enabled = false;
		}
	}
	
	public void HidePatientShadow() {
		if (patientShadow) {
			patientShadow.SetActive(false);
		}
	}
	
	public void ShowDiseaseIcon() {
		if (ActiveHealthBarGO) {
			ActiveHealthBarGO.SetActive(true);
		}
	}
	
	/// <summary>
	/// Moves the health bar's parent to the preset offset for the posture and turns the model.
	/// Sitting and standing keep the shadow; lying and couch hide it.
	/// </summary>
	public void SwitchPatientPosition(PatientPosition pos, Direction dir) {
		Transform barAnchor = null;
		if (HealthBar != null) {
			barAnchor = HealthBar.gameObject.transform.parent;
		}
		
		direction = dir;
		RotateInstantly();
		switch (pos) {
			case PatientPosition.Sit:
				if (barAnchor != null) barAnchor.localPosition = new Vector3(HH_Constants.healthBarSittingX, HH_Constants.healthBarSittingY, barAnchor.localPosition.z);
				if (barAnchor != null && height < 70f) {
					barAnchor.localPosition -= new Vector3(4, 1, 0);
				}
				if (animation) {
					PlayAnimation(HH_Constants.AnimationSitting);
				}
				ShowPatientShadow();
				break;
			case PatientPosition.Lay:
				if (barAnchor != null) barAnchor.localPosition = new Vector3(HH_Constants.healthBarLyingX, HH_Constants.healthBarLyingY, barAnchor.localPosition.z);
				if (animation) {
					PlayAnimation(HH_Constants.AnimationLaying);
				}
				HidePatientShadow();
				break;
			case PatientPosition.Couch:
				if (barAnchor != null) barAnchor.localPosition = new Vector3(HH_Constants.healthBarCouchX, HH_Constants.healthBarCouchY, barAnchor.localPosition.z);
				if (animation) {
					PlayAnimation(HH_Constants.AnimationCouch);
				}
				HidePatientShadow();
				break;
			default:
				if (barAnchor != null) barAnchor.localPosition = new Vector3(HH_Constants.healthBarDefaultX, HH_Constants.healthBarDefaultY, barAnchor.localPosition.z);
				ShowPatientShadow();
				if (animation) {
					PlayAnimation(HH_Constants.AnimationIdle);
				}
				break;
		}

		// Off a bed, the vertical bar follows the same anchor position; on a bed it stays where
		// the currBed setter put it.
		if (currBed == null && barAnchor != null) {
			VerticalHealthGO.transform.localPosition = barAnchor.localPosition;
		}

	}
	
	/// <summary>
	/// With an empty emotion, only a change of clip triggers playback, and the previous emotion is
	/// kept. With an emotion, a call is skipped when the clip and emotion both match, or when the
	/// clip matches and has no emotion variants. Example: walk_Fine playing, call (walk, Sad):
	/// walk_Sad is cross-faded.
	/// </summary>
	public override void PlayAnimation(string animationName, string emotionName = "", bool blend = false) {
		if (stopped)
			return;
		
		if (emotionName == string.Empty) {
			if (currentAnimation == animationName) {
				return;
			}
			
			currentAnimation = animationName;
		} else {
			if (currentAnimation == animationName) {
				if (currentEmotion == emotionName || !EmotionalAnimation()) {
					return;
				}
			}
			currentAnimation = animationName;
			currentEmotion = emotionName;
		}
		
		PlayAnimationWithEmotion();
	}
	
	/// <summary>
	/// Grr and Recovery have a single clip with no emotion suffix.
	/// </summary>
	protected bool EmotionalAnimation() {
		return currentAnimation != HH_Constants.AnimationGrr && currentAnimation != HH_Constants.AnimationRecovery;
	}
	
	/// <summary>
	/// Resets animationCycles so that Update counts loops of the new clip from zero.
	/// </summary>
	protected void PlayAnimationWithEmotion() {
		if (!EmotionalAnimation()) {
			animation.CrossFade(currentAnimation);
		}
		else {
			animation.CrossFade(currentAnimation + '_' + currentEmotion);
		}
		
		animationCycles = 0;
	}
	
	protected override String GetCurrentAnimation() {
		if (!EmotionalAnimation()) {
			return currentAnimation;
		}
		return currentAnimation + '_' + currentEmotion;
	}
	
	/// <summary>
	/// Stores the value without clamping and then redraws. Example with MaxHP 100 and hp 40:
	/// _Progress is 0.6, the color is yellow (40 is above 25 but not above 66), and the vertical
	/// bar is 40% of its full height.
	/// </summary>
	public float HP {
		get {
			return hp;
		}
		set {
			hp = value;

			if (HealthBar && HealthBarMask) {
				HealthBarMask.material.SetFloat("_Progress", 1 - hp / MaxHP);
				
				Color color = Color.red;
				if (HP > MaxHP * 0.66f) {
					color = Color.green;
				} else if (HP > MaxHP * 0.25f) {
					color = Color.yellow;
				}
				
				HealthBar.color = color;
				HealthBar.UpgradeShading();
				
				if (VerticalHealthBar) {
					VerticalHealthBar.color = color;
					VerticalHealthBar.UpgradeShading();
					VerticalHealthBar.dimensions = new Vector2(VerticalHealthBar.dimensions.x, VerticalHealthBarMax * (hp / MaxHP));
				}
			}
			
			// Emotion bands: above 50% Fine, above the angry coefficient Sad, above 15% Angry,
			// otherwise Shake.
			String emotionName;
			if (hp > MaxHP * 0.5f) {
				emotionName = HH_Constants.EmotionFine;
			} else if (hp > MaxHP * HH_Constants.EmotionAngryMaxCoefficient) {
				emotionName = HH_Constants.EmotionSad;
			} else if (hp > MaxHP * 0.15f) {
				emotionName = HH_Constants.EmotionAngry;
				
				// Nothing here resets criticalSoundPlayed, so the complaint sound plays once per
				// patient. The angry callback below still fires on every set within this band.
				if (!criticalSoundPlayed) {
					if (height < 70) {
						HH_AudioController.Play("patient_sad_child_" + randomSound.Next(1,4));
					}
					else if (height < 95) {
						HH_AudioController.Play("patient_sad_woman_" + randomSound.Next(1,4));
					}
					else {
						HH_AudioController.Play("patient_sad_man_" + randomSound.Next(1,4));
					}
					criticalSoundPlayed = true;
				}
				
				HH_TutorialController.currentTutorialPatient = this;
				HH_PatientController.Instance.OnPatientAngry();
			} else {
				emotionName = HH_Constants.EmotionShake;
			}
			
			// Re-applies the current clip with the new emotion; PlayAnimation skips the call if
			// nothing changed.
			PlayAnimation(currentAnimation, emotionName);
		}
	}
	
	/// <summary>
	/// Patients cannot be picked up before they first reach the line. On a receiver, the receiver
	/// decides through Interruptible.
	/// </summary>
	public bool Draggable() {
		if (!Inited) {
			return false;
		}
		if (CurrentPatientReceiver) {
			return CurrentPatientReceiver.Interruptible();
		}
		
		return true;
	}
	
	/// <summary>
	/// With a receiver, the patient takes that receiver's posture. Without one, an irritated
	/// patient heads out; any other patient stands idle.
	/// </summary>
	public void Dropped() {
			dragging = false;

			if (CurrentPatientReceiver != null) {
				SwitchPatientPosition(CurrentPatientReceiver.patientPosition, CurrentPatientReceiver.patientDirection);
			}
			else {
				if (irritated) {
					IrritatedGoToExit();
				}
				else {
					SwitchPatientPosition(PatientPosition.Stand, direction);
					PlayAnimation(HH_Constants.AnimationIdle);
				}
			}
	}
	
	public void CancelDraggingAnimation() {
		PlayAnimation(HH_Constants.AnimationIdle);
	}

	public void SetDraggingAnimation() {
		PlayAnimation(HH_Constants.AnimationDrag);
	}

	/// <summary>
	/// Notifies the receiver before clearing the link; the property setter does nothing further for
	/// null.
	/// </summary>
	public void UnlinkPatientReceiver() {
		if (CurrentPatientReceiver) {
			CurrentPatientReceiver.OnPatientLeft();
			CurrentPatientReceiver = null;
		}
	}
	
	/// <summary>
	/// Setting HP to MaxHP also switches the emotion to Fine and turns the bar green. With noReport
	/// the method returns after scoring and achievements, leaving the caller to move the patient.
	/// </summary>
	public void Cure(bool noReport = false) {
		HideDiseaseIcon();
		HP = MaxHP;
		shouldLoseHealth = false;

		HH_PointsController.Instance.Add(Bounty, transform);
		HH_PointsController.Instance.CuredPatients++;

		if (infectionRegistered) {
			HH_InfectionMachine.Instance.InfectiousPatients--;
			infectionRegistered = false;
		}

		foreach(HH_Achievement ach in HH_AchievementsController.Instance.achievements) {
			switch(ach.ID) {
			case HH_AchievementsController.AchievementIDs.FivePatientsCured:
				ach.Progress += 1;
				break;
			case HH_AchievementsController.AchievementIDs.HundredPatientsCured:
				ach.Progress += 1;
				break;
			case HH_AchievementsController.AchievementIDs.TenInfectiousPatientsCured:
				if (disease.IsInfectious) {
					ach.Progress += 1;
				}
				break;
			case HH_AchievementsController.AchievementIDs.TwentyFivePatientsCuredInRow:
				ach.Progress += 1;
				break;
			}
		}
		
		HH_AudioController.Play("patient_cured");
		
		if (noReport) {
			return;
		}
		
		if (currentPatientReceiver && currentPatientReceiver.CuredVertex) {
			TeleportToVertex(currentPatientReceiver.CuredVertex);
		}
		
		// Once the Recovery clip stops playing, Update walks the patient back toward
		// StartingVertex and schedules its destruction.
		PlayAnimation(HH_Constants.AnimationRecovery);
		
		TurnOff();

		// TeleportToVertex claimed this vertex while the patient was not yet transparent; it is
		// released here because a transparent patient holds no occupancy.
		if(currentPathingUnit.GetType() == typeof(HH_PathingVertex)) {
			(currentPathingUnit as HH_PathingVertex).occupiedByPatient = false;
		}
	}
	
	/// <summary>
	/// Called by name through Invoke from Update.
	/// </summary>
	private void InvokeDestroy() {
		Destroy(gameObject);
	}

	/// <summary>
	/// A patient caught mid-edge gets a temporary vertex that splits the edge, so a path can start
	/// there. Temporary units are cleared after the route is set. Leaving angry also breaks the
	/// cured-in-a-row streak.
	/// </summary>
	private void IrritatedGoToExit(){
		TurnOff();
		HH_PathingVertex  temporaryVertex;
		if (currentPathingUnit.GetType() == typeof(HH_PathingEdge)) {
			temporaryVertex = CreateTemporaryVertex(currentPathingUnit as HH_PathingEdge);
			currentPathingUnit  = temporaryVertex;

		} else {
			temporaryVertex = (currentPathingUnit as HH_PathingVertex);
		}
		
		if (HH_PatientController.Instance.dieVertex) {
			GoToVertex(temporaryVertex, HH_PatientController.Instance.dieVertex, true);
		} else {
			GoToVertex(temporaryVertex, StartingVertex, true);
		}
		
		HH_PathingGraph.Instance.ClearTemporaryUnits();
		AchievementRowDropToZero();
	}
	
	/// <summary>
	/// Resets only the in-a-row achievement, and only while it is not yet achieved.
	/// </summary>
	public static void AchievementRowDropToZero() {
		foreach (HH_Achievement ach in HH_AchievementsController.Instance.achievements) {
			switch(ach.ID) {
				case HH_AchievementsController.AchievementIDs.TwentyFivePatientsCuredInRow:
					if (!ach.IsAchieved) {
						ach.Progress = 0;
					}
					break;
			}
		}
	}
	
	/// <summary>
	/// Inclusive: HP exactly at the angry coefficient times MaxHP already counts as angry.
	/// </summary>
	public bool IsAngry() {
		return HP <=  MaxHP * HH_Constants.EmotionAngryMaxCoefficient;
	}
	
	protected override void Update() {
		if (dragging || stopped) {
			return;
		}
		
		if (animation) {
			// A loop completes when normalizedTime passes the next whole number. After
			// AnimationActCycles loops outside a cabinet, an act animation plays.
			if (animation[GetCurrentAnimation()].normalizedTime - animationCycles >= 1) {
				animationCycles++;
			}
			
			
			if (CurrentPatientReceiver == null || (CurrentPatientReceiver != null && CurrentPatientReceiver.GetType() != typeof(HH_Cabinet))) {
				if (animationCycles == HH_Constants.AnimationActCycles) {
					PlayActAnimation();
				}
			}
		}
		
			// Health changes only for patients still in the flow, or for irritated ones.
			if (!transparent || irritated) {
				if (shouldGainHealth && !interactivePatient.Blocked) {
					// HealingSpeed percent of MaxHP per second, scaled by frame time.
					HP += HealingSpeed * MaxHP / 100f * Time.deltaTime;
					healTimer = HH_GameController.Instance.GameTime;
					if (HP >= MaxHP) {
						Cure();
					}
				}
				if (shouldLoseHealth && !interactivePatient.Blocked) {
				// No health is lost during the tutorial state.
				if (HH_GameController.Instance.State != GameState.Tutorial)
				{
					// Example: disease damage 2, an active hazard adding 1 (the upgrade level is
					// not 2), infection 0.5 and multiplier 1 give a loss of 3.5 HP per second.
					float damage = disease.Damage;
					if (HH_HazardMachine.Instance && HH_HazardMachine.Instance.HazardActive) {
						if (HH_HazardMachine.Instance.UpgradeLevel != 2) {
							damage += HH_HazardMachine.Instance.Damage;
						}
					}
					if (HH_InfectionMachine.Instance) {
						damage += HH_InfectionMachine.Instance.CurrentDamage;
					}
					
					HP -= damage * damageSpeedMultiplier * Time.deltaTime;
					damageTimer = HH_GameController.Instance.GameTime;
					
					// Death: the patient counts as lost, leaves its infection count, returns to
					// the cured vertex if it has one, turns off and walks out as a transparent
					// patient.
					if (HP <= 0) {
						HH_PointsController.Instance.LostPatients++;
						if (infectionRegistered) {
							HH_InfectionMachine.Instance.InfectiousPatients--;
							infectionRegistered = false;
						}

						if (currentPatientReceiver && currentPatientReceiver.CuredVertex) {
							TeleportToVertex(currentPatientReceiver.CuredVertex);
						}
						TurnOff();
						
						HH_PathingVertex temporaryVertex;
						if (currentPathingUnit.GetType() == typeof(HH_PathingEdge)) {
							temporaryVertex = CreateTemporaryVertex(currentPathingUnit as HH_PathingEdge);
							currentPathingUnit	= temporaryVertex;
						} else {
							temporaryVertex = (currentPathingUnit as HH_PathingVertex);
						}
						
						if (HH_PatientController.Instance.dieVertex) {
							GoToVertex(temporaryVertex, HH_PatientController.Instance.dieVertex, true);
						} else {
							GoToVertex(temporaryVertex, StartingVertex, true);
						}
						
						HH_PathingGraph.Instance.ClearTemporaryUnits();
						
						// Same height bands as the complaint sounds.
						if (height < 70) {
							HH_AudioController.Play("patient_away_child");
						} else if (height < 95) {
							HH_AudioController.Play("patient_away_woman");
						} else {
							HH_AudioController.Play("patient_away_man");
						}
					} else if (Irritable && !irritated && !transparent && IsAngry()) {
						if (currentPatientReceiver && currentPatientReceiver.CuredVertex) {
							TeleportToVertex(currentPatientReceiver.CuredVertex);
						}
						
						UnlinkPatientReceiver();
						irritated = true;
						
						PlayAnimation(HH_Constants.AnimationGrr);
						HH_AudioController.Play("patient_grr");
						HH_TutorialController.currentTutorialPatient = this;
						HH_PatientController.Instance.OnPatientAngry();
					}
				}
			}
			}
		
		// When no clip is playing, an irritated patient leaves. Any other patient walks to
		// StartingVertex and is destroyed after CuredPatientDisappearenceDelay / Speed seconds.
		if (animation && !animation.isPlaying) {
			if (irritated) {
				IrritatedGoToExit();
			}
			else {
					GoToVertex(currentPathingUnit as HH_PathingVertex, StartingVertex);
					Invoke("InvokeDestroy", HH_Constants.CuredPatientDisappearenceDelay / Speed);
					Destroying = true;
					DestroyTime = Time.time + HH_Constants.CuredPatientDisappearenceDelay / Speed;
			}
		}
		
		if (Destroying) {
			// Alpha falls linearly from 1 to 0 across the delay; halfway through, it is 0.5.
			float alpha = (DestroyTime - Time.time) / (HH_Constants.CuredPatientDisappearenceDelay / Speed);
			for (int i = 0; i <  sMeshRenderer.materials.Length; i++) {
            	sMeshRenderer.materials[i].SetColor("_Color", new Color(sMeshRenderer.materials[i].color.r, sMeshRenderer.materials[i].color.g, sMeshRenderer.materials[i].color.b, alpha));
			}
		}
		
		if (currentPath != null && currentPath.list.Count > 0) {
			// Choosing the edge to walk: if a next vertex is already known, use the path's next
			// edge; if the patient stands on a vertex, look up the edge to the next vertex;
			// otherwise it is already on an edge.
			if (currentPathingEdge == null) {
				HH_PathingVertex nextVertex = currentPath.GetNextVertex();
				if (nextPathingVertex != null) {
					currentPathingEdge = currentPath.GetNextEdge();
				} else if (currentPathingUnit.GetType() == typeof(HH_PathingVertex)) {
					HH_PathingEdge edgeToNextVertex = HH_PathingGraph.Instance.GetPathingEdge(currentPathingUnit as HH_PathingVertex, nextVertex);
					if (edgeToNextVertex != null) {
						currentPathingEdge = edgeToNextVertex;
					} else {
						Debug.LogError("Couldn't find edge for " + nextVertex.name + " and " + (currentPathingUnit as HH_PathingVertex).name);
					}
				} else {
					currentPathingEdge = currentPathingUnit as HH_PathingEdge;
				}
				nextPathingVertex = nextVertex;
			}

			// A dead patient blocked by an occupied vertex idles and waits instead of joining the
			// queue.
			if (nextPathingVertex.occupiedByPatient && HP <= 0) {
				if (animation) {
					PlayAnimation(HH_Constants.AnimationIdle);
				}
				return;
			}

			// A blocked patient in the flow stops and counts itself into the queue once. The first
			// block also fires the Inited setter.
			if (nextPathingVertex.occupiedByPatient && !transparent) {
				AssumeNeutralDirection();
				if (!inQueue) {
					HH_PatientController.Instance.IncreaseQueue(this);
					inQueue = true;
					
					if (!Inited) {
						Inited = true;
					}
				}

				RotateSmoothly();

				return;
			} else {
				if (inQueue) {
					HH_PatientController.Instance.DecreaseQueue();
					inQueue	= false;
				}
			}
			
			if (animation) {
				PlayAnimation(HH_Constants.AnimationWalk);
			}
			
			// The edge end that is not the target is the start point for measuring progress.
			HH_PathingVertex previousVertex = currentPathingEdge.Vertex1 == nextPathingVertex ? currentPathingEdge.Vertex2 : currentPathingEdge.Vertex1;
			// The step is Speed·dt along the 3D direction, scaled by the 3D edge length over its
			// XY length, so that XY progress advances by about Speed·dt. Example: dx 3, dy 4, dz
			// 12 gives a factor of 13 / 5 = 2.6.
			Vector3 directionVector = (nextPathingVertex.position - transform.position).normalized * Speed * Time.deltaTime * Mathf.Sqrt((Mathf.Pow(previousVertex.position.x - nextPathingVertex.position.x, 2) + Mathf.Pow(previousVertex.position.y - nextPathingVertex.position.y, 2) + Mathf.Pow(previousVertex.position.z - nextPathingVertex.position.z, 2)) / (Mathf.Pow(previousVertex.position.x - nextPathingVertex.position.x, 2) + Mathf.Pow(previousVertex.position.y - nextPathingVertex.position.y, 2)));
			
			MoveHumanOnVector(directionVector);
			
			// Progress is measured in XY only, matching the XY-based scaling above.
			float lengthPassed = Vector2.Distance(transform.position, previousVertex.position);
			
			if (lengthPassed == currentPathingEdge.Length) {
				if (!transparent || HP <= 0) {
					// Occupancy moves with the patient only when it is in the flow or dead.
					if (currentPathingUnit.GetType() == typeof(HH_PathingVertex)) {
						(currentPathingUnit as HH_PathingVertex).occupiedByPatient = false;
					}
					
					nextPathingVertex.occupiedByPatient = true;
				}
				
				currentPathingUnit = nextPathingVertex;
				
				nextPathingVertex = currentPath.GetNextVertex();
				
				if (nextPathingVertex == null) {
					DestinationReached();
				} else {
					currentPathingEdge = currentPath.GetNextEdge();
				}
			} else if (lengthPassed > currentPathingEdge.Length) {
				// Overshoot: the patient snaps onto the vertex and carries the remainder onto the
				// next edge if that vertex is free. Example: Length 10 and lengthPassed 10.4 carry
				// 0.4.
				transform.position = nextPathingVertex.position;
				
				if (!transparent || HP <= 0) {
					if (currentPathingUnit.GetType() == typeof(HH_PathingVertex)) {
						(currentPathingUnit as HH_PathingVertex).occupiedByPatient = false;
					}
					
					nextPathingVertex.occupiedByPatient = true;
				}
				
				currentPathingUnit = nextPathingVertex;
				previousVertex = nextPathingVertex;
				
				nextPathingVertex = currentPath.GetNextVertex();
				
				if (nextPathingVertex == null) {
					DestinationReached();
				} else {
					if (!nextPathingVertex.occupiedByPatient) {
						// Uses the old edge's Length, since currentPathingEdge is advanced only
						// afterwards.
						float rest = lengthPassed - currentPathingEdge.Length;
						directionVector = (nextPathingVertex.position - transform.position).normalized * rest   * Mathf.Sqrt((Mathf.Pow(previousVertex.position.x - nextPathingVertex.position.x, 2) + Mathf.Pow(previousVertex.position.y - nextPathingVertex.position.y, 2) + Mathf.Pow(previousVertex.position.z - nextPathingVertex.position.z, 2)) / (Mathf.Pow(previousVertex.position.x - nextPathingVertex.position.x, 2) + Mathf.Pow(previousVertex.position.y - nextPathingVertex.position.y, 2)));
						MoveHumanOnVector(directionVector);
					}
					
					currentPathingEdge = currentPath.GetNextEdge();
				}
			}
		} else {
			// With no path left, reaching the end-of-line vertex joins the queue and fires Inited.
			if (!inQueue && currentPathingUnit == endOfTheLineVertex) {
				HH_PatientController.Instance.IncreaseQueue(this);
				inQueue = true;
				if (!Inited) {
					Inited = true;
				}
			}
		}

		RotateSmoothly();
	}
	
	/// <summary>
	/// Arrival fires Inited if it has not fired yet. Transparent or dead patients are removed here:
	/// the vertex they stand on is released and the object destroyed. Irritated ones are counted as
	/// lost at this point.
	/// </summary>
	protected override void DestinationReached() {
		currentPath = null;
		
		if (!Inited) {
			Inited = true;
		}
		
		AssumeNeutralDirection();
		
		if (transparent || HP <= 0) {
			if (irritated){
				HH_PointsController.Instance.LostPatients++;
				if (infectionRegistered) {
					HH_InfectionMachine.Instance.InfectiousPatients--;
					infectionRegistered = false;
				}
			}
			HH_PathingVertex vertex = currentPathingUnit as HH_PathingVertex;
			if (vertex) {
				vertex.occupiedByPatient = false;
			}
			
			Destroy(gameObject);
		}
	}

    /// <summary>
    /// Returns false when no bed is linked; otherwise the bed handles the patient again as if it
    /// had been dropped on it.
    /// </summary>
    public bool ReturnToCurrentBed(){
        if (currBed == null){
            return false;
        }
    currBed.OnInteraction(interactivePatient);
    return true;
    }


	/// <summary>
	/// Moves the patient by (dx, dy) but, when correcting, shifts the bar and icon back so they
	/// stay in place on screen.
	/// </summary>
	public void PositionCorrection(float dx, float dy, bool needToCorrect = true) {
		transform.position += new Vector3(dx, dy, 0);
		if (needToCorrect) {
			VerticalHealthGO.transform.position -= new Vector3(dx, dy, 0);
			diseaseSprite.transform.position -= new Vector3(dx, dy, 0);
		}
	}

	/// <summary>
	/// The collider center is in local units, so the offset is divided by scale; dx 10 at scale 2
	/// moves the center by 5.
	/// </summary>
	public void ColliderPositionCorrection(float dx, float dy) {
		BoxCollider myCollider = GetComponent<BoxCollider>();
		if (myCollider) {
			myCollider.center += new Vector3(dx / transform.localScale.x, dy / transform.localScale.y, 0);
		}
	}
	
	/// <summary>
	/// Write-only trigger. When idle it starts the coroutine at once. While the coroutine runs it
	/// only records the request, and the last value assigned wins.
	/// </summary>
	public bool DiseaseSpriteAnimation {
		set {
			if (!coroutineEnabled) {
				show = value;
				StartCoroutine(DiseaseIconAnimationCoroutine());
			}
			else {
				iconAnimationQueued = true;
				show = value;
			}
		}
	}
	
	/// <summary>
	/// coroutineEnabled stays true across a queued restart, so two icon animations never overlap.
	/// The scale of the icon at the start of each run is taken as its full size.
	/// </summary>
	public IEnumerator DiseaseIconAnimationCoroutine() {
		
		coroutineEnabled = true;
		
		animationTime = HH_Constants.DiseaseSpriteAnimationTime;
		baseScale = diseaseSprite.transform.localScale;
		if (show) {
			elapsedAnimationTime = 0;
			diseaseSprite.transform.localScale = new Vector3(0,0,baseScale.z);
			diseaseSprite.gameObject.SetActive(true);
			// Scale grows until x reaches the base scale, where Lerp clamps.
			while (diseaseSprite.transform.localScale.x < baseScale.x) {
				elapsedAnimationTime += Time.deltaTime;
				diseaseSprite.transform.localScale = new Vector3(Mathf.Lerp(0, baseScale.x, elapsedAnimationTime/animationTime), Mathf.Lerp(0, baseScale.x, elapsedAnimationTime/animationTime), baseScale.z);
				yield return null;
			}
		}
		else {
			// Shrinks to 0 over animationTime, then hides the icon and restores its scale for the
			// next show.
			elapsedAnimationTime = 0;
			diseaseSprite.transform.localScale = baseScale;
			while (diseaseSprite.transform.localScale.x > 0) {
				elapsedAnimationTime += Time.deltaTime;
				diseaseSprite.transform.localScale = new Vector3(Mathf.Lerp(baseScale.x, 0, elapsedAnimationTime/animationTime), Mathf.Lerp(baseScale.x, 0, elapsedAnimationTime/animationTime), baseScale.z);
				yield return null;
			}
			diseaseSprite.gameObject.SetActive(false);
			diseaseSprite.transform.localScale = baseScale;
		}
		
		if (iconAnimationQueued){
			StartCoroutine(DiseaseIconAnimationCoroutine());
			iconAnimationQueued = false;
		}
		else {
			coroutineEnabled = false;
		}
	}
	
	/// <summary>
	/// The setter ignores false and does not check whether it already ran, so callers test !Inited
	/// first. It starts health loss, decrements PatientsLeft, registers infection and plays the
	/// arrival sound.
	/// </summary>
	private bool Inited {
		get {
			return inited;
		}
		set {
			if (!value) {
				return;
			}
			inited = value;
			DiseaseSpriteAnimation = true;
			shouldLoseHealth = true;
			HH_UIController.Instance.PatientsLeft--;
			if (disease.IsInfectious && HH_InfectionMachine.Instance) {
				HH_InfectionMachine.Instance.InfectiousPatients++;
				
				infectionRegistered = true;
				
				// The infection effect is instantiated once from the prefab and sits at the
				// patient's origin.
				if (infectionEffect == null) {
					infectionEffect = HH_PatientController.Instance.infectionEffectPrefab;
					if (infectionEffect) {
						infectionEffect = Instantiate(infectionEffect) as GameObject;
					}
					if (infectionEffect) {
						infectionEffect.SetActive(false);
						infectionEffect.transform.parent = transform;
						infectionEffect.transform.localPosition = Vector3.zero;
					}
				}
				
				if (infectionEffect) {
					infectionEffect.SetActive(true);
				}
			}
			
			
			// The arrival sound is skipped when the controller's sound ID is empty.
			if (HH_PatientController.Instance.PatientArrivalSoundID != string.Empty) {
				HH_AudioController.Play(HH_PatientController.Instance.PatientArrivalSoundID);
			}

			HH_PatientController.Instance.FirstTimeInQueue();
		}
	}
	
	/// <summary>
	/// Switching modes starts the icon hide animation and carries the old display's visibility over
	/// to the new one. ActiveHealthBarGO must be set by then, because it is activated
	/// unconditionally.
	/// </summary>
	public bool IsVerticalHealthBar {
		get {
			return isVerticalHealthBar;
		}
		set {
			if (isVerticalHealthBar == value) {
				return;
			}
				bool savedState = false;
				if(ActiveHealthBarGO) {
					savedState = ActiveHealthBarGO.activeSelf;
					DiseaseSpriteAnimation = false;
				}
			isVerticalHealthBar = value;
			if (isVerticalHealthBar) {
				if (VerticalHealthGO) {
					ActiveHealthBarGO = VerticalHealthGO;
				}
			} else {
				if (diseaseSprite) {
					ActiveHealthBarGO = diseaseSprite.gameObject;
				}
			}
			ActiveHealthBarGO.SetActive(savedState);
		}
	}
	
	/// <summary>
	/// Assigning a receiver takes the patient out of the queue. Seats and diagnostic cabinets keep
	/// it waiting and infectious; any other receiver removes it from waiting and, the first time,
	/// ends its infection count and effect.
	/// </summary>
	public HH_PatientReceiver CurrentPatientReceiver {
		get {
			return currentPatientReceiver;
		}
		set {
			currentPatientReceiver = value;
			if (currentPatientReceiver != null) {
				if (inQueue) {
					HH_PatientController.Instance.DecreaseQueue();
					inQueue = false;
				}
				Type type = currentPatientReceiver.GetType();
				if (type == typeof(HH_Seat)) {
				} else if (type == typeof(HH_Cabinet) && (currentPatientReceiver as HH_Cabinet).cabinetType == CabinetType.Diagnostic) {
				} else {
					HH_PatientController.Instance.RemovePatientFromWaiting(this);
					
					if (infectionApplicable) {
						infectionApplicable = false;
						
						if (infectionRegistered) {
							HH_InfectionMachine.Instance.InfectiousPatients--;
							infectionRegistered = false;
							if (infectionEffect) {
								infectionEffect.SetActive(false);
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Fixed at 35. Reading it also sets the playback speed of the walk clip and of every emotion
	/// variant, so movement and animation stay in step.
	/// </summary>
	public override float Speed {
		get {
			float speedPatient = 35f;
			if (animation && animation[HH_Constants.AnimationWalk]) {
				animation[HH_Constants.AnimationWalk].speed = speedPatient * HH_Constants.SpeedOfAnimationWalk;
			}
			if (animation) {
				animation[HH_Constants.AnimationWalk + '_' + HH_Constants.EmotionAngry].speed = speedPatient * HH_Constants.SpeedOfAnimationWalk;
				animation[HH_Constants.AnimationWalk + '_' + HH_Constants.EmotionFine].speed = speedPatient * HH_Constants.SpeedOfAnimationWalk;
				animation[HH_Constants.AnimationWalk + '_' + HH_Constants.EmotionSad].speed = speedPatient * HH_Constants.SpeedOfAnimationWalk;
				animation[HH_Constants.AnimationWalk + '_' + HH_Constants.EmotionShake].speed = speedPatient * HH_Constants.SpeedOfAnimationWalk;
			}
			return speedPatient;
		}
	}
}
