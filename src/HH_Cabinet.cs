/*
 * A treatment station that takes a dropped patient and moves it through timed phases in
 * FixedUpdate: arrival animation, work animation, finish animation, then a result that depends on
 * cabinetType (cure, special-room item or tablet, or diagnosis). OnInteraction records the start
 * time, captures the operation time into currentOperationTime and works out the phase timestamps
 * that FixedUpdate compares against GetTime(). A Medomatic cooldown and a nurse-triggered speed
 * boost run beside this on their own timestamps. CanReceive, the Interruptible overloads and
 * OnNurseInteraction decide when patients may enter or leave and when the nurse collects a created
 * item. A static diagnosticInstance lets EnableHitzones switch the Diagnostic cabinet's colliders
 * while a patient is dragged.
 */
using System;
using System.Collections;
using UnityEngine;

public class HH_Cabinet : HH_ComboInteractiveObject
{    
    /// <summary>
    /// Backing field for ID. FixedUpdate compares it with "height_weight", and CanReceive and
    /// Interruptible match it against special-room order IDs.
    /// </summary>
    [SerializeField]
    private string id;
    /// <summary>
    /// When true, a finished SpecialRoom plays TabletAnimation and notifies the bed instead of
    /// handing out ItemToCreate. It also suppresses WorkFinishedAnimation.
    /// </summary>
    public bool SRTablets = false;
    public CabinetType cabinetType;
    public int Price = 5;
    public float OperationTime = 1f;
    public bool IsSpeedBoostPossible = false;
    [SerializeField]
    private GameObject boostGO = null;
    /// <summary>
    /// While the boost lasts, operationTime returns BoostOperationTime and ignores the global
    /// multiplier.
    /// </summary>
    public float BoostDuration = 0f;
    public float BoostOperationTime = 1f;
    public string UniqueDiseaseID;
    public bool IsItemGiven = false;
    /// <summary>
    /// Seconds a Medomatic stays unavailable after a cure. The last cooldownEndAnimationDuration
    /// seconds of it play CooldownEndAnimation.
    /// </summary>
    public float Cooldown = 0f;
    public HH_Animations CooldownAnimation;
    public GameObject ItemToCreate;
    public Transform ItemAnchor;
    public GameObject readyIcon;
    public GameObject orderIcon;
    public GameObject cleanBlanket;
    public GameObject patientBlanket;

    public AudioClip WorkStartedClip;
    public AudioClip WorkFinishedClip;
    public AudioClip CooldownEndClip;

    public HH_Animations PatientArrivalAnimation;
    public HH_Animations WorkAnimation;
    public HH_Animations childWorkAnimation;
    public HH_Animations WorkFinishedAnimation;
    public HH_Animations TabletAnimation;
    public HH_Animations CooldownEndAnimation;
    public HH_Animations BoostAnimation;
    public Animation DiagnosticAnimation;
    
    public GameObject childStand;

    public SerializedUnityAction OnPatientArrived;
    public SerializedUnityAction OnWorkFinished;

    /// <summary>
    /// All of these hold GetTime() values or durations that are set in OnInteraction and checked in
    /// FixedUpdate.
    /// </summary>
    private float startTime;
    private float workStartTime;
    private float workPlayTime;
    private float workFinishedStartTime;
    private float currentOperationTime;
    private bool itemCreated;
    private bool boostActive = false;
    private float boostTime;
    private float cooldownTime;
    private float cooldownEndAnimationDuration = 0;
    private IEnumerator randomAnimationCoroutine;
    private bool playFinishedAnimation = false;
    private bool cooldownInProgress = false;
    protected bool stopped = false;

    /// <summary>
    /// Set by the first Diagnostic cabinet that wakes and cleared in OnDestroy of a Diagnostic
    /// cabinet, so the static EnableHitzones has a target.
    /// </summary>
    private static HH_Cabinet diagnosticInstance = null;

    private CabinetState state;

    public override string ID
    {
        get { return id; }
    }

    /// <summary>
    /// Read each time it is used, so a boost that starts or ends changes it. For example,
    /// OperationTime 10 with a multiplier of 0.5 gives 5, and an active boost gives
    /// BoostOperationTime instead.
    /// </summary>
    private float operationTime
    {
        get
        {
            float operTime = OperationTime * HH_GlobalModifiers.Instance.OperationTimeMultiplier;

            return boostActive ? BoostOperationTime : operTime;
        }
    }

    /// <summary>
    /// Parents ItemToCreate to the cabinet, caches the length of the cooldown-end clip for
    /// FixedUpdate and subscribes to level start and end. A Diagnostic cabinet that registers
    /// itself also starts with its colliders off until a drag enables them.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (ItemToCreate)
        {
            ItemToCreate.transform.parent = this.transform;
        }

        if(cabinetType == CabinetType.Diagnostic && DiagnosticAnimation != null)
        {
            DiagnosticAnimation.CrossFade(HH_Constants.AnimationDiagnosticIdle, 0.3f);
        }

        if (CooldownEndAnimation)
            cooldownEndAnimationDuration = CooldownEndAnimation.GetTime();

        if (HH_Nurse.Instance)
            HH_Nurse.Instance.EndLevelAnimationDone += OnLevelEnd;
        HH_GameController.Instance.OnLevelStart += OnLevelStart;

        if (cabinetType == CabinetType.Diagnostic && diagnosticInstance == null)
        {
            diagnosticInstance = this;            
            EnableHitzones(false);            
        }
    }

    /// <summary>
    /// Unsubscribes from the singletons' events so they do not call back into a destroyed cabinet,
    /// then halts every animation that may still be running.
    /// </summary>
    protected virtual void OnDestroy()
    {
        StopAllCoroutines();
        base.OnDestroy();

        if (HH_Nurse.Instance)
            HH_Nurse.Instance.EndLevelAnimationDone -= OnLevelEnd;
        if (HH_GameController.Instance)
            HH_GameController.Instance.OnLevelStart -= OnLevelStart;

        StopAnimationIfPlaying(CooldownAnimation);
        StopAnimationIfPlaying(PatientArrivalAnimation);
        StopAnimationIfPlaying(WorkAnimation);
        StopAnimationIfPlaying(childWorkAnimation);
        StopAnimationIfPlaying(WorkFinishedAnimation);
        StopAnimationIfPlaying(TabletAnimation);
        StopAnimationIfPlaying(CooldownEndAnimation);
        StopAnimationIfPlaying(BoostAnimation);

        if (cabinetType == CabinetType.Diagnostic)
            diagnosticInstance = null;
    }

    /// <summary>
    /// Resets the bed to the clean blanket at level start. onStart keeps this silent.
    /// </summary>
    private void OnLevelStart()
    {
        FoldBed(false, true);
    }

    /// <summary>
    /// Setting stopped makes FixedUpdate return at once, which freezes every timer and phase after
    /// the nurse's end-level animation.
    /// </summary>
    private void OnLevelEnd()
    {
        stopped = true;
    }

    /// <summary>
    /// layPatient true shows the patient blanket; false shows the clean blanket and hides the child
    /// stand. The sound depends on whether the cabinet has any blanket at all.
    /// </summary>
    public void FoldBed(bool layPatient, bool onStart = false)
    {
        if (patientBlanket)
            patientBlanket.SetActive(layPatient);
        if (cleanBlanket)
            cleanBlanket.SetActive(!layPatient);

        if (childStand && !layPatient)
        {
            childStand.SetActive(false);
        }

        if (onStart)
            return;

        if(patientBlanket == null && cleanBlanket == null)
        {
            HH_AudioController.Play("client_not_couch_stick");
        }
        else
        {
            HH_AudioController.Play("client_stick");
        }
    }

    /// <summary>
    /// The base call performs CanReceive and vertex assignment and sets currentPatient, so the code
    /// below runs only for an accepted patient.
    /// </summary>
    public override bool OnInteraction(HH_InteractiveObject dropped)
    {
        bool result = base.OnInteraction(dropped);
        if (result)
        {
            currentPatient.shouldLoseHealth = false;

            if (cabinetType == CabinetType.UniqueSpecialRoom)
            {
                currentPatient.HideDiseaseIcon();
                currentPatient.collider.enabled = false;
                currentPatient.shouldGainHealth = true;
                // Healing rate as missing HP spread over the operation time, as a percentage of
                // MaxHP. For example, MaxHP 100, HP 40 and operationTime 6 give 60 / 6 / 100 * 100
                // = 10.
                currentPatient.HealingSpeed = (currentPatient.MaxHP - currentPatient.HP) / operationTime / currentPatient.MaxHP * 100;
                currentPatient.Bounty += Price;
                Debug.Log("Bounty for cabinet in HH_Cabinet of " + currentPatient.gameObject.name + " = " + currentPatient.Bounty);
            }
            else if (cabinetType == CabinetType.Medomatic)
            {
                currentPatient.HideDiseaseIcon();
                currentPatient.collider.enabled = false;
                currentPatient.shouldGainHealth = true;
                // The divisor is shortened by three frames of deltaTime, so the rate is slightly
                // higher. For example, operationTime 6 with deltaTime 0.02 divides by 5.94.
                currentPatient.HealingSpeed = (currentPatient.MaxHP - currentPatient.HP) / (operationTime - Time.deltaTime*3 ) / currentPatient.MaxHP * 100;
                // Price acts as a percentage of the HP-based patient price here, not as a flat
                // amount.
                currentPatient.Bounty += HH_PatientController.Instance.hpBasedPatientPrice * Price / 100;
            }
            else if(cabinetType == CabinetType.SpecialRoom)
            {
                currentPatient.HideDiseaseIcon();
                currentPatient.collider.enabled = false;
                ((HH_Bed)currentPatient.currBed).OnSRPatientReceived();
                currentPatient.Bounty += Price;
                Debug.Log("Bounty for Special Room of " + currentPatient.gameObject.name + " = " + currentPatient.Bounty);
            }
            else if (cabinetType == CabinetType.Diagnostic && DiagnosticAnimation != null)
            {
                DiagnosticAnimation.CrossFade(HH_Constants.AnimationDiagnosticWork, 0.3f);
                currentPatient.Bounty += Price;
                Debug.Log("Bounty for Diagnostic of " + currentPatient.gameObject.name + " = " + currentPatient.Bounty);
            }

            if (WorkStartedClip != null)
            {
                HH_AudioController.Play(WorkStartedClip);
            }

            // Example: startTime 100, operationTime 10, arrival clip 1 and finish clip 2 give
            // workStartTime 101, workFinishedStartTime 108 and workPlayTime 7.
            startTime = GetTime();
            currentOperationTime = operationTime;
            workStartTime = startTime;
            if (PatientArrivalAnimation)
                workStartTime += PatientArrivalAnimation.GetTime();
            workFinishedStartTime =
                startTime + operationTime;
            if (WorkFinishedAnimation)                
                workFinishedStartTime -= WorkFinishedAnimation.GetTime();
            workPlayTime = workFinishedStartTime - workStartTime;
            // If the arrival and finish clips fill the whole operation, workPlayTime would be zero
            // or negative. For example, operationTime 2 with the clips above gives -1, which is
            // clamped so the work phase lasts 0.1 and ends at 101.1.
            if(workPlayTime < 0.1f)
            {
                workPlayTime = 0.1f;
                workFinishedStartTime = workStartTime + workPlayTime;
            }

            if (PatientArrivalAnimation)
                PatientArrivalAnimation.Play();
            state = CabinetState.PatientArrivalAnimation;
            OnPatientArrived.Invoke();
        }
        return result;
    }

    public override bool SwitchPatientPosition(HH_Patient patient)
    {
        patient.SwitchPatientPosition(patientPosition, patientDirection);
        return true;
    }

    /// <summary>
    /// The phase blocks are checked in order on the same tick, so a cabinet can pass through more
    /// than one phase in a single FixedUpdate.
    /// </summary>
    private void FixedUpdate()
    {
        if (stopped)
            return;
        // Cooldown
        if (CooldownAnimation && cooldownInProgress
            && GetTime() - cooldownTime >= Cooldown - cooldownEndAnimationDuration)
        {
            if ((CooldownAnimation != null && cooldownInProgress) && (GetTime() - cooldownTime >= Cooldown))
            {
                if (CooldownAnimation.isPlaying)
                    CooldownAnimation.Stop();
                if (CooldownEndAnimation)
                    CooldownEndAnimation.Stop();
                if (CooldownEndClip)
                {
                    HH_AudioController.Play(CooldownEndClip);
                }

                cooldownInProgress = false;
            }
            else
            {
                if (CooldownAnimation.isPlaying)
                    CooldownAnimation.Stop();
                if (CooldownEndAnimation && !CooldownEndAnimation.isPlaying)
                    CooldownEndAnimation.Play();
            }
        }

        // The boost expires BoostDuration after the nurse applied it, and operationTime falls back
        // to the normal value.
        if (boostActive && GetTime() - boostTime >= BoostDuration)
        {
            boostActive = false;
            if (boostGO)
                boostGO.SetActive(false);
        }

        if (state == CabinetState.PatientArrivalAnimation && GetTime() >= workStartTime)
        {
            if (PatientArrivalAnimation)
                PatientArrivalAnimation.Stop();
            // Moves the stand's first waypoint between the min and max Y in proportion to the
            // patient's height percentage. For example, height 50 places it halfway.
            if (id == "height_weight")
            {
                WorkAnimation.moveAnimations[0].waypoints[0].y = 
                    HH_Constants.HeightWeightStandMinY 
                    + (HH_Constants.HeightWeightStandMaxY - HH_Constants.HeightWeightStandMinY) 
                    * currentPatient.height / 100;
            }
            // Patients shorter than 80 use the child animation when one is assigned. Both
            // animations are played for workPlayTime.
            if (currentPatient.height < 80 && childWorkAnimation)
            {
                childWorkAnimation.Play(workPlayTime);
            }
            else if (WorkAnimation)
                WorkAnimation.Play(workPlayTime);
            state = CabinetState.WorkAnimation;
        }

        if (state == CabinetState.WorkAnimation)
        {
            if (GetTime() >= workFinishedStartTime)
            {
                if (WorkAnimation)
                    WorkAnimation.Stop();
                if (childWorkAnimation)
                    childWorkAnimation.Stop();

                if (WorkFinishedAnimation)
                {
                    // Tablet special rooms skip the finish animation. Their TabletAnimation plays
                    // later in the finishing block.
                    if (cabinetType != CabinetType.SpecialRoom || !SRTablets)
                    {
                        WorkFinishedAnimation.Play();
                    }
                }
                state = CabinetState.WorkFinishedAnimation;
            }
            else if (cabinetType == CabinetType.Medomatic)
            { 
                if (HH_GameController.Instance.CurrentLevel.Patients.Length - HH_PointsController.Instance.LostPatients - HH_PointsController.Instance.CuredPatients == 1) // 1 since we dont count patient being cured now
                {
                    startTime = GetTime() - currentOperationTime;
                    if (WorkAnimation)
                        WorkAnimation.Stop();
                    if (childWorkAnimation)
                        childWorkAnimation.Stop();

                    if (WorkFinishedAnimation)
                    {
                        WorkFinishedAnimation.Play();
                        startTime += WorkFinishedAnimation.GetTime();
                    }
                    state = CabinetState.WorkFinishedAnimation;
                }
            }
        }
        // Finishing block. It runs once the whole captured operation time has passed since
        // startTime.
        if (state == CabinetState.WorkFinishedAnimation &&
            (GetTime() - startTime >= currentOperationTime))
        {
            if (WorkFinishedAnimation)
                WorkFinishedAnimation.Stop();

            // Healing
            if (cabinetType == CabinetType.Medomatic || cabinetType == CabinetType.UniqueSpecialRoom)
            {
                if (currentPatient)
                {
                    currentPatient.Cure(false);
                    if (cabinetType == CabinetType.Medomatic)
                    {
                        HH_TutorialController.SafeAddTutorialIfContains(HH_Tutorial.Mechanic.MedomaticFinished, null);
                    }
                }
                

                if (cabinetType == CabinetType.Medomatic && CooldownAnimation)
                {
                    cooldownTime = GetTime();
                    // The looping cooldown clip is played for the cooldown minus the end-clip
                    // time, matching the first stage handled at the top of FixedUpdate.
                    CooldownAnimation.Play(Cooldown - cooldownEndAnimationDuration);
                    cooldownInProgress = true;
                }

                state = CabinetState.Free;
            }

            // Special Room
            else if (cabinetType == CabinetType.SpecialRoom)
            {
                // Tablet path: the bed is notified and the patient is returned. Item path: the
                // item is placed at the anchor and aimed at this patient, itemCreated blocks new
                // patients, and the WaitForNurse state matches no phase block, so the finishing
                // block does not run again.
                if (readyIcon && !readyIcon.activeSelf)
                    readyIcon.SetActive(true);

                if (IsItemGiven)
                {
                    Debug.Log("ItemGiven");
                    if (SRTablets)
                    {
                        Debug.Log("SRTablets On");
                        
                        if (TabletAnimation)
                            TabletAnimation.Play();
                        
                        ((HH_Bed)currentPatient.currBed).OnSRTablet();

                        state = CabinetState.Free;
                    }
                    else
                    {
                        Debug.Log("SRTablets Off");
                        if (ItemAnchor)
                        {
                            ItemToCreate.transform.position = ItemAnchor.position;
                        }

                        ItemToCreate.GetComponent<HH_Item>().TargetPatient = currentPatient;
                        itemCreated = true;
                        ((HH_Bed)currentPatient.currBed).OnSRItemCreated();

                        state = CabinetState.WaitForNurse;
                    }
                };

                // Covers the tablet path and the case where no item is given. In both, the patient
                // goes back to its bed.
                if (!itemCreated)
                {
                    ReturnPatient();
                }
            }
            // Diagnostic
            else if (cabinetType == CabinetType.Diagnostic && !currentPatient.diagnosed)
            {
                if(readyIcon && !readyIcon.activeSelf)
                {
                    readyIcon.SetActive(true);
                }

                StartCoroutine(currentPatient.Diagnose());
                currentPatient.shouldLoseHealth = true;
                currentPatient.TeleportToVertex(AssociatedVertex);

                state = CabinetState.Free;
                DiagnosticAnimation.CrossFade(HH_Constants.AnimationDiagnosticWorkFinish);

                StartCoroutine(randomAnimationCoroutine = DiagnosticRandomAnimationCoroutine());

                // PatientLeaveWaitingZone unsubscribes itself, so this subscription lasts for one
                // diagnosed patient.
                AssociatedVertex.OnUnoccupied += PatientLeaveWaitingZone;
            }            

            if (WorkFinishedClip != null)
            {
                HH_AudioController.Play(WorkFinishedClip);
            }            
            
            // Each achievement is advanced only by its matching cabinet type. The two unique-room
            // achievements are told apart by the UniqueDiseaseID literal.
            foreach (HH_Achievement achievement in HH_AchievementsController.Instance.achievements)
            {
                switch (achievement.ID)
                {
                    case HH_AchievementsController.AchievementIDs.TwentyFiveCuredInMedomatic:
                        if (cabinetType == CabinetType.Medomatic)
                        {
                            achievement.Progress++;
                        }
                        break;
                    case HH_AchievementsController.AchievementIDs.HundredSpecialRoomUses:
                        if (cabinetType == CabinetType.SpecialRoom)
                        {
                            achievement.Progress++;
                        }
                        break;
                    case HH_AchievementsController.AchievementIDs.HundredDiagnostics:
                        if (cabinetType == CabinetType.Diagnostic)
                        {
                            achievement.Progress++;
                        }
                        break;
                    case HH_AchievementsController.AchievementIDs.FiftyO2:
                        if (cabinetType == CabinetType.UniqueSpecialRoom && UniqueDiseaseID == "en_unique")
                        {
                            achievement.Progress++;
                        }
                        break;
                    case HH_AchievementsController.AchievementIDs.FiftyDonors:
                        if (cabinetType == CabinetType.UniqueSpecialRoom && UniqueDiseaseID == "jp_unique")
                        {
                            achievement.Progress++;
                        }
                        break;
                }
            }
            
            // Invoked for every cabinet type once its work finishes, after the type-specific
            // outcome.
            OnWorkFinished.Invoke();
        }
    }

    /// <summary>
    /// Ignores other vertices. It removes its own subscription, queues the idle clip after the
    /// current one and stops the latest random-animation coroutine, whose reference that coroutine
    /// keeps up to date.
    /// </summary>
    public void PatientLeaveWaitingZone(HH_PathingVertex vertex)
    {
        if (vertex == AssociatedVertex)
        {            
            AssociatedVertex.OnUnoccupied -= PatientLeaveWaitingZone;
            DiagnosticAnimation.CrossFadeQueued(HH_Constants.AnimationDiagnosticIdle, 0.3f);
            StopCoroutine(randomAnimationCoroutine);
        }
    }

    /// <summary>
    /// Sends the patient back to its bed with the disease icon shown and the selection scale
    /// undone, and frees the cabinet.
    /// </summary>
    public void ReturnPatient()
    {
        
        currentPatient.ShowDiseaseIcon();
        currentPatient.interactivePatient.GrowDown();
        currentPatient.ReturnToCurrentBed();
        state = CabinetState.Free;
    }

    /// <summary>
    /// The base hook does nothing, and cabinets without needCorrection keep the anchor position.
    /// Standing patients are raised by (1 - height/100) * 17.67; for example, height 80 gives
    /// 3.534.
    /// </summary>
    protected override void CorrectPatientPosition(HH_Patient patient, bool assign)
    {
        base.CorrectPatientPosition(patient, assign);
        if (!needCorrection)
            return;
        switch (patientPosition)
        {
            case PatientPosition.Lay:
                break;
            case PatientPosition.Couch:
                break;
            case PatientPosition.Stand:
                patient.transform.position += new Vector3(0, (1 - patient.height / 100) * 17.67f, 0);
                if(patient.height < 80 && childStand)
                {
                    childStand.SetActive(true);
                }
                break;
            case PatientPosition.Sit:
                if (patient.height < 80 && childStand)
                {
                    childStand.SetActive(true);
                    // Child sitters shift 2.84 sideways, mirrored for the BottomRight direction,
                    // and use a smaller vertical share than adults, who get half of the standing
                    // lift.
                    float directionModifierNegative = 1f;
                    if(patientDirection == HH_Human.Direction.BottomRight)
                    {
                        directionModifierNegative = -directionModifierNegative;
                    }
                    patient.transform.position += new Vector3(2.84f * directionModifierNegative, (1 - patient.height / 100) * 17.67f / 1.18f, 0);
                }
                else
                {
                    patient.transform.position += new Vector3(0, (1 - patient.height / 100) * 17.67f / 2, 0);
                }
                break;
        }
        
    }

    /// <summary>
    /// Checks run in order: occupancy and interruptibility in the base, then an uncollected item,
    /// then the Medomatic cooldown, then rules for each type.
    /// </summary>
    public override bool CanReceive(HH_Patient patient)
    {
        // Is Occupied
        if (!base.CanReceive(patient))
            return false;

        // Item was created and left in Special Room
        if (itemCreated)
            return false;

        // Medomatic is in Cooldown
        if (cooldownInProgress)
            return false;

        // Special Room
        if (cabinetType == CabinetType.SpecialRoom)
        {
            // A special room accepts only a patient that currently sits in an HH_Bed in Order
            // state with a special-room order naming this cabinet. The type comparison is exact,
            // so subclasses of HH_Bed fail.
            if (patient.CurrentPatientReceiver == null)
                return false;
            if (patient.CurrentPatientReceiver.GetType() != typeof(HH_Bed))
                return false;
            var bed = (HH_Bed)patient.CurrentPatientReceiver;
            if (bed.state != HH_Bed.BedState.Order)
                return false;
            foreach (var order in bed.currentOrders)
            {
                if (order.orderType == HH_Order.OrderType.SpecialRoom && order.orderID == ID)
                    return true;
            }
            return false;

        }

        // Diagnostic
        if (cabinetType == CabinetType.Diagnostic)
        {
            // Diagnosis needs a free waiting vertex and an unidentified, undiagnosed disease.
            if (!AssociatedVertex.occupiedByPatient && patient.disease.IsUnidentified && !patient.diagnosed)
            {
                return true;
            }
            return false;
        }

        // Unique Special Room
        if (cabinetType == CabinetType.UniqueSpecialRoom)
        {
            if (patient.disease.IsUnique && patient.disease.ID == UniqueDiseaseID)
                return true;
            return false;
        }

        // Remaining types, such as Medomatic, take any disease that is not unique. Unique diseases
        // go only to their own room.
        if (patient.disease.IsUnique)
            return false;
        return true;
    }

    /// <summary>
    /// Medomatic and unique rooms restore health loss on leaving. Other cabinets show the icon
    /// again for vertical health bars. The base call clears currentPatient, so it must come after
    /// these uses.
    /// </summary>
    public override void OnPatientLeft()
    {
        if (cabinetType == CabinetType.Medomatic || cabinetType == CabinetType.UniqueSpecialRoom)
        {
            currentPatient.shouldLoseHealth = true;
        }
        else if (currentPatient.IsVerticalHealthBar)
        {
            currentPatient.ShowDiseaseIcon();
        }
        base.OnPatientLeft();
        if (readyIcon)
            readyIcon.SetActive(false);
        FoldBed(false);
    }


    /// <summary>
    /// The patient can be taken away only after the operation time has passed with no item waiting,
    /// and only if it has no bed or its bed has an active special-room order.
    /// </summary>
    public override bool Interruptible()
    {
        //Special Room with Order
        if (GetTime() - startTime >= currentOperationTime && !itemCreated)
        {
            var currBed = (HH_Bed)currentPatient.currBed;
            if (!currBed || currBed.SrOrderActive())
                return true;
        }
        return false;
    }

    /// <summary>
    /// Says whether the patient here may be dragged to target: from a special room to a bed holding
    /// a matching special-room order, or from any Diagnostic cabinet.
    /// </summary>
    public override bool Interruptible(HH_PatientReceiver target)
    {
        //Special Room with Order
        if (cabinetType == CabinetType.SpecialRoom 
            && target.GetType() == typeof(HH_Bed))
        {
            var bed = (HH_Bed)target;
            if (bed.state == HH_Bed.BedState.Order)
            {
                foreach (var order in bed.currentOrders)
                {
                    if (order.orderType == HH_Order.OrderType.SpecialRoom && order.orderID == ID)
                        return true;
                }
            }
        }

        //Diagnostic
        if (cabinetType == CabinetType.Diagnostic)
            return true;

        return false;
    }

    /// <summary>
    /// Base interaction feedback happens only when the cabinet has a collectable item flow or can
    /// be boosted.
    /// </summary>
    public override void OnInteraction()
    {
        if ((!SRTablets && IsItemGiven) || IsSpeedBoostPossible)
        {
            base.OnInteraction();
        }
    }

    // On Nurse interaction with the SR
    public override bool OnNurseInteraction()
    {
        // The boost is tried first. It consumes the nurse's boost item, and while the boost is
        // active, a second boost is refused.
        base.OnNurseInteraction();

        if (IsSpeedBoostPossible && !boostActive && HH_Nurse.Instance.RemoveItem(HH_Constants.SRBoostItemID))
        {
            if (BoostAnimation)
            {
                boostActive = true;
                boostTime = GetTime();
                BoostAnimation.Play();                
            }
            else
            {
                Debug.LogError("BoostAnimation is not assigned!");
            }
            return true;
        }

        if (itemCreated)
        {
            // If the nurse accepts the item, it is parked off-screen and itemCreated is cleared,
            // which lets CanReceive accept patients again.
            bool result = HH_Nurse.Instance.AddItem(ItemToCreate);
            if (result)
            {
                ItemToCreate.transform.position = new Vector3(-200, 0);
                itemCreated = false;
                if (readyIcon)
                    readyIcon.SetActive(false);
            }

            return result;
        }
        return false;
    }

    /// <summary>
    /// Unless something is being dragged, cabinets without an item flow skip selection scaling.
    /// </summary>
    public override bool DoNotScale()
    {
        if (!HH_InteractionController.Instance.Dragging && !IsItemGiven)
        {
            return true;
        }
        return base.DoNotScale();
    }

    /// <summary>
    /// Waits for the current clip, then loops idle for a random 1 to Multiplier-1 clip lengths
    /// (Next excludes its upper bound), plays the finish clip and restarts itself. It stops as soon
    /// as the waiting vertex is empty.
    /// </summary>
    private IEnumerator DiagnosticRandomAnimationCoroutine()
    {
        System.Random random = new System.Random();
        while (DiagnosticAnimation.isPlaying)
        { yield return null; }

        if(!DiagnosticAnimation.isPlaying)
        {
            int animationLengthMultiplier = random.Next(1, HH_Constants.AnimationDiagnosticMultiplier);
            DiagnosticAnimation.CrossFade(HH_Constants.AnimationDiagnosticIdle, 0.3f);

            float waitingTime = Time.time + DiagnosticAnimation[HH_Constants.AnimationDiagnosticIdle].clip.length * animationLengthMultiplier;
            while (waitingTime > Time.time)
            {
                if (!AssociatedVertex.occupiedByPatient)
                {
                    DiagnosticAnimation.CrossFade(HH_Constants.AnimationDiagnosticIdle);
                    yield break;
                }
                yield return null;
            }

            DiagnosticAnimation.CrossFade(HH_Constants.AnimationDiagnosticWorkFinish, 0.3f);
        }
        if (AssociatedVertex.occupiedByPatient)
            StartCoroutine(randomAnimationCoroutine = DiagnosticRandomAnimationCoroutine());
    }

    /// <summary>
    /// The colliders are on only while a patient is dragged that the Diagnostic cabinet could
    /// accept. Calling this with false, as Awake does, switches them off.
    /// </summary>
    public static void EnableHitzones(bool isDragging)
    {
        if (diagnosticInstance != null)
        {
            bool enable = false;
            if (isDragging)
            {
                var patient = HH_InteractionController.Instance.Dragging as HH_InteractivePatient;
                if (patient != null)
                {
                    enable = diagnosticInstance.CanReceive(patient.GetPatient());
                }
            }

            Collider[] colliders = diagnosticInstance.GetComponents<Collider>();
            foreach (var collider in colliders)
            {
                collider.enabled = enable;
            }
        }
    }
}
