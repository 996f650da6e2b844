/*
 * Handles the pointer for the scene every frame: Update raycasts from the main camera along +Z
 * through a layer mask, highlights the object under the pointer and passes presses to it, while
 * BlockAll, BlockAllExceptions and ObjectsToDisable decide which hits count. A drag starts when
 * the Dragging property is assigned, which records the object's start position and facing, hides
 * the tk2d UI manager and swaps seat and cabinet hitzones. During a drag, Update moves the object
 * with the pointer and snaps the patient onto any receiver that accepts it. On release, the object
 * is handed to whatever lies under the pointer or goes back to its start. ForceDrop is hooked to
 * escape, level-ending and pause events in Start and unhooked in OnDestroy. The remaining methods
 * scan the shared static Interactables list to enable or disable objects by ID, collect producible
 * items and answer bed queries.
 */
using UnityEngine;
using System;
using System.Collections.Generic; 

public class HH_InteractionController : MonoBehaviour {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before this component wakes and after
    /// it is destroyed.
    /// </summary>
    public static HH_InteractionController Instance { get; private set; }
    
	/// <summary>
	/// Assigned from Camera.main in Start and used for every screen-to-world conversion in the hit
	/// tests.
	/// </summary>
	private Camera _UICamera;
	private Ray _ray;
	private RaycastHit _hitInfo;

	/// <summary>
	/// Found in Awake by the GameObject name tk2dUIManager; the Dragging setter deactivates it for
	/// the length of a drag and reactivates it when Dragging is cleared.
	/// </summary>
	private tk2dUIManager uiManager;

    [SerializeField]
    private LayerMask _layerMask;

    /// <summary>
    /// The receiver the dragged patient is stuck to right now; Unstick clears it, and so does every
    /// frame in which nothing is dragged.
    /// </summary>
    private HH_InteractiveObject lastInteractable;

    [SerializeField]
	private HH_InteractiveObject _dragging;
    /// <summary>
    /// The receiver the patient occupied when the drag began; Update never snaps the patient back
    /// onto it during that drag.
    /// </summary>
    private HH_InteractiveObject startDraggingReceiver;

	/// <summary>
	/// Z depth the dragged object is placed at every frame.
	/// </summary>
	public float DraggingZ;

	/// <summary>
	/// Vertical lift applied both to the pointer hit test and to the dragged object's position; it
	/// is zero whenever nothing is dragged.
	/// </summary>
	public float _draggingOffset;

	/// <summary>
	/// Captured when Dragging is set and restored by CancelDragging when a drop fails or is forced.
	/// </summary>
	private Vector3 _startPosition;
	private HH_Human.Direction _startDirection;

	/// <summary>
	/// Previous hover target; NewSelection calls OnSelectionLost on it when the hover target
	/// changes.
	/// </summary>
	private HH_InteractiveObject _lastSelectedInteractable;

	/// <summary>
	/// True once the patient has snapped onto lastInteractable, so folding, sound and
	/// SwitchPatientPosition run once per receiver rather than every frame.
	/// </summary>
	private bool sticked;

    /// <summary>
    /// Duplicates are allowed: AddOrderedItem always appends, so an ID added twice needs two
    /// removals.
    /// </summary>
    private List<string> orderedItems = new List<string>();

    /// <summary>
    /// With this set and no exceptions, Update returns right after the cursor step, so no hover,
    /// press or drag progress happens.
    /// </summary>
    internal bool BlockAll;
    internal List<HH_InteractiveObject> BlockAllExceptions = new List<HH_InteractiveObject>();
    /// <summary>
    /// Hits on these objects, or on redirect children whose parent is listed, are reported as
    /// nothing by GetInteractableAt.
    /// </summary>
    internal List<HH_InteractiveObject> ObjectsToDisable = new List<HH_InteractiveObject>();

	void Awake()
    {
        Instance = this;
        uiManager = GameObject.Find("tk2dUIManager").GetComponent<tk2dUIManager>();
    }

    void OnDestroy()
    {
        Instance = null;
        if (HH_UIController.Instance)
        {
            HH_UIController.Instance.OnEscapePressed -= ForceDrop;
        }

        if (HH_GameController.Instance)
        {
            HH_GameController.Instance.OnStartEndingLevel -= ForceDrop;
        }
		HH_PauseController.OnPauseStateChanged -= ForceDrop;
    }

    public List<string> OrderedItems
    {
        get { return orderedItems; }
    }

    public bool IsItemOrdered(string itemID)
    {
        return orderedItems.Contains(itemID);
    }

    public void AddOrderedItem(string itemID)
    {
        orderedItems.Add(itemID);
        Debug.Log("Added order for " + itemID);
    }

    public void RemoveOrderedItem(string itemID)
    {
        // List.Remove drops only the first matching entry and returns false when the ID is absent,
        // so the log line appears only after a real removal.
        if (orderedItems.Remove(itemID))
        {
            Debug.Log("Removed order for " + itemID);
        }
    }

    public void BlockAllInteractions()
    {
        BlockAll = true;
    }

    public void UnblockAllInteractions()
    {
        BlockAll = false;
    }

    public HH_InteractiveObject Dragging {
        get 
        {
            return _dragging;
        }
        set 
        { 
            // Non-null assignments are ignored outside the Game and Tutorial states; null passes
            // this check, so a drag can be ended in any state.
            if (value && HH_GameController.Instance.State != GameState.Game && HH_GameController.Instance.State != GameState.Tutorial )
            {
                return;
            }

            _dragging = value;
			if (_dragging)
            {
				_startPosition = _dragging.transform.position;
				_startDirection = ((HH_InteractivePatient)_dragging).GetPatient().direction;
				((HH_InteractivePatient)_dragging).GetPatient().HidePatientShadow();

				// Exact type comparison: subclasses of HH_InteractivePatient get no start
				// receiver.
				if (_dragging.GetType() == typeof(HH_InteractivePatient) && ((HH_InteractivePatient)_dragging).GetPatient().CurrentPatientReceiver)
				{
					startDraggingReceiver = ((HH_InteractivePatient)_dragging).GetPatient().CurrentPatientReceiver;
				}
				else
				{
					startDraggingReceiver = null;
				}

                // option 1: get title sprite
                tk2dSprite sprite = _dragging.GetComponent<tk2dSprite>();
                if (sprite)
                {
                    // The offset is half the sprite's scaled height; for example, a sprite 2 units
                    // tall at scale 1.5 gives 2 * 1.5 * 0.5 = 1.5.
                    _draggingOffset = sprite.GetBounds().size.y * _dragging.transform.localScale.y * bottomOffsetCoeff;
                }

                // option 2: set dpi depended offset
                else
                {
                    // Without a sprite, the offset comes from screen DPI clamped to the range
                    // 1..MaxDpiForDraggingOffset. Unity reports dpi 0 when it is unknown, and the
                    // clamp lifts that to 1, giving 0.1 * 1 * 1 * 0.5 = 0.05 at scale 1.
                    _draggingOffset = 0.1f * Mathf.Clamp(Screen.dpi, 1f, HH_Constants.MaxDpiForDraggingOffset) * _dragging.transform.localScale.y * bottomOffsetCoeff;
                }

				uiManager.gameObject.SetActive(false);

				// True turns seat hitzones off and cabinet hitzones on for the drag; the null
				// branch below reverses this.
				EnableHitzones(true);
            } 
            else 
            {
                // Zeroing the offset makes hover hit tests use the raw pointer position again.
                _draggingOffset = 0;
				uiManager.gameObject.SetActive(true);

				EnableHitzones(false);
            }
        }
    }

	private void EnableHitzones(bool isDraggingPatient)
	{
		HH_Seat.EnableHitzones(!isDraggingPatient);
		HH_Cabinet.EnableHitzones(isDraggingPatient);
	}

    private float bottomOffsetCoeff
    {
        get
        {
            return 0.5f;
        }
    }

    public bool IsDragging {
        get {
            return Dragging != null;
        }
    }

    /// <summary>
    /// Write-only: assigning a list disables every interactable registered at that moment whose ID
    /// appears in it. Nothing is stored, so objects registered later are not affected.
    /// </summary>
    internal List<string> ObjectsIDsToDisable
    {
        set
        {
            foreach (HH_InteractiveObject element in HH_InteractiveObject.Interactables)
            {
                if (value.Contains(element.ID))                
                {
                    element.DisableOnLevel();
                }
            }
        }
    }

    /// <summary>
    /// Matching objects stay active; only their linked upgrade objects are turned off, through
    /// HH_InteractiveObject.DisableUpgrading.
    /// </summary>
    public void DisableUpgrading(List<string> IDs)
    {
        foreach (HH_InteractiveObject element in HH_InteractiveObject.Interactables)
        {
            if (IDs.Contains(element.ID))
            {
                element.DisableUpgrading();
            }
        }
    }

    public void EnableObject(string ID)
    {
        foreach (HH_InteractiveObject element in HH_InteractiveObject.Interactables)
        {
            // Every match is enabled, not just the first, so all objects sharing an ID change
            // together.
            if (element.ID == ID)
            {
                element.EnableOnLevel();
            }
        }
    }

    public void DisableObject(string ID)
    {
        foreach (HH_InteractiveObject element in HH_InteractiveObject.Interactables)
        {
            // As in EnableObject, every object with this ID is disabled.
            if (element.ID == ID)
            {
                element.DisableOnLevel();
            }
        }
    }


	void Start() {
		_UICamera = Camera.main;

        // Subscriptions happen only if these singletons already exist at Start, and OnDestroy
        // unsubscribes under the same checks; the static pause event is subscribed
        // unconditionally.
        if (HH_UIController.Instance)
        {
            HH_UIController.Instance.OnEscapePressed += ForceDrop;
        }

        if (HH_GameController.Instance)
        {
            HH_GameController.Instance.OnStartEndingLevel += ForceDrop;
        }
		HH_PauseController.OnPauseStateChanged += ForceDrop;
	}

    /// <summary>
    /// Ends a drag from outside input and does nothing when no drag is active. It notifies the
    /// object, returns it to its start position and facing, and re-enables the collider that OnDown
    /// disabled. It then clears Dragging, which reactivates the UI manager and resets the hitzones.
    /// </summary>
    public void ForceDrop()
    {
        if (Dragging == null)
        {
            return;
        }

        Dragging.OnDropped();
        CancelDragging();

        if (Dragging.collider)
        {
            Dragging.collider.enabled = true;
        }

        Dragging = null;
    }
	
    
	void Update() {
        // The cursor update runs before the block check, so it continues even when all input is
        // blocked.
        if (HH_UISwitchCursor.Instance)
        {
            HH_UISwitchCursor.Instance.ProcessCursorRelativePosition();
        }

        if (BlockAll)
        {
            // With BlockAll set and a non-empty exception list, processing continues and
            // GetInteractableAt limits hits to the exceptions.
            if (BlockAllExceptions == null || BlockAllExceptions.Count == 0)
            {
                return;
            }
        }

		Vector3 mousePos = AInput.ScreenPos();
		// The hit point is raised by _draggingOffset, which is zero unless a drag is active.
		HH_InteractiveObject hitInteractable = GetInteractableAt(mousePos + new Vector3(0, _draggingOffset, 0));

		bool interactable = false;
		if (!IsDragging)
        {
			if (hitInteractable != null)
            {
				interactable = true;
				hitInteractable.OnSelectionActive();

				if (AInput.Down() && !IsDragging)
                {
					hitInteractable.OnDown();
				}
			}
			NewSelection(hitInteractable);
		}

        
		// This is not an else: when OnDown above starts a drag, the drag branch also runs in the
		// same frame.
		if(IsDragging)
        {
			_ray = _UICamera.ScreenPointToRay(mousePos);
			// The pointer ray's origin, raised by the offset and forced to DraggingZ, becomes the
			// anchor. The object is then placed there, shifted by its own DraggingOffset.
			Vector3 zedPoint = HH_Utils.WithNewZ(_ray.origin + new Vector3(0f, _draggingOffset, 0f), DraggingZ);
			Dragging.transform.position = HH_Utils.WithNewZ(zedPoint + Dragging.DraggingOffset, DraggingZ);

			// The drop target is tested at the raised point, not at the raw pointer position.
			hitInteractable = GetInteractableAt(_UICamera.WorldToScreenPoint(zedPoint));
			HH_Patient draggingPatient = ((HH_InteractivePatient)Dragging).GetPatient();

            HH_PatientReceiver hitReceiver = null;
            if (hitInteractable)
            {
           		interactable = true;

		        // IsSubclassOf excludes HH_PatientReceiver itself; a redirect child passes on its
		        // parent's receiver component, which is null if the parent has none.
		        if (hitInteractable.GetType().IsSubclassOf(typeof(HH_PatientReceiver)))
		        {
		        	hitReceiver = (HH_PatientReceiver)hitInteractable;
		        }
		        else if (hitInteractable is HH_RedirectClickToParent)
		        {
		        	hitReceiver = hitInteractable.transform.parent.GetComponent<HH_PatientReceiver>();
		        }
            }

			// Only receivers that accept this patient get the hover highlight.
			if (hitReceiver && hitReceiver.CanReceive(draggingPatient))
            {
				hitInteractable.OnSelectionActive();
			}

			// Exact HH_Bed type only; a dirty bed is notified on every frame it is hovered during
			// a drag.
			if (hitReceiver && hitReceiver.GetType() == typeof(HH_Bed) && ((HH_Bed)hitReceiver).state == HH_Bed.BedState.Dirty)
			{
				((HH_Bed)hitReceiver).OnTryInteractWithDirtyBed();
			}

            // The patient snaps to an accepting receiver, unless that receiver is the one it
            // started the drag in.
            if (hitReceiver && hitReceiver.CanReceive(draggingPatient) && (!startDraggingReceiver || hitReceiver != startDraggingReceiver))
            {
                hitReceiver.TeleportToVertex(draggingPatient);

                // When the patient moves straight from one receiver to another, the old one is
                // unfolded and sticked is cleared so the new one is processed below.
                if (lastInteractable && lastInteractable != hitReceiver)
                {
                   	if (lastInteractable.GetType() == typeof(HH_Bed))
                   	{
                   		((HH_Bed)lastInteractable).FoldBed(false);
                   	}
					if (lastInteractable.GetType() == typeof(HH_Cabinet))
					{
						((HH_Cabinet)lastInteractable).FoldBed (false);
					}
                    sticked = false;
                }

                if(!sticked)
                {
					// The stick sound plays only when lastInteractable is null, so moving directly
					// between receivers is silent; cabinets fold without the sound.
					if (hitReceiver.GetType () == typeof(HH_Bed))
					{
						((HH_Bed)hitReceiver).FoldBed (true);
						if (lastInteractable == null)
						{
							HH_AudioController.Play ("client_stick");
						}
					}
					else if (hitReceiver.GetType() == typeof(HH_Cabinet))
					{
						((HH_Cabinet)hitReceiver).FoldBed (true);
					}
					else
					{
						if (lastInteractable == null)
						{
							HH_AudioController.Play ("client_stick");
						}
					}
					// When the receiver refuses the position switch, the patient's dragging
					// animation is cancelled.
					if (!hitReceiver.SwitchPatientPosition (draggingPatient)) {
						draggingPatient.CancelDraggingAnimation ();
					}
					lastInteractable = hitReceiver;
					sticked = true;
				}
			}
			else
            {
				// Away from any accepting receiver, the patient is unstuck (the unstick sound
				// plays only if it was stuck), and its facing and dragging animation are reset
				// every frame.
				Unstick();
				draggingPatient.AssumeNeutralDirection(true);
				draggingPatient.RotateInstantly();
				draggingPatient.SetDraggingAnimation();
			}

			// On release, the collider is re-enabled first. The target's OnInteraction(Dragging)
			// then decides the outcome: a false result, or no target at all, sends the object back
			// through StopDraggingSafely.
			if (!AInput.Pressed())
            {
                if (Dragging.collider)
                {
                    Dragging.collider.enabled = true;
                }

                if (hitInteractable)
                {
                    if (!hitInteractable.OnInteraction(Dragging))
                    {
                        StopDraggingSafely();
                    }
                } 
                else
                {
                    StopDraggingSafely();
                }

                // Clearing Dragging here reactivates the UI manager and resets the hitzones for
                // both success and failure.
                Dragging = null;
				sticked = false;
			}
			NewSelection(hitInteractable);
		}
        else
        {
            HH_PatientReceiver hitReceiver = null;
			if (hitInteractable)
            {
		        if (hitInteractable.GetType().IsSubclassOf(typeof(HH_PatientReceiver)))
		        {
		        	hitReceiver = (HH_PatientReceiver)hitInteractable;
		        }
		        else if (hitInteractable is HH_RedirectClickToParent)
		        {
		        	hitReceiver = hitInteractable.transform.parent.GetComponent<HH_PatientReceiver>();
		        }
			}
			// Only an exact HH_Bed that is clean and empty is notified while hovered without a
			// drag.
			if (hitReceiver && hitReceiver.GetType() == typeof(HH_Bed) && ((HH_Bed)hitReceiver).state == HH_Bed.BedState.Clean && ((HH_Bed)hitReceiver).currentPatient == null)
			{
				((HH_Bed)hitReceiver).OnTryInteractWithCleanBed();
			}
			// lastInteractable is reset on every frame without a drag, so a new drag starts with
			// no stick history.
			lastInteractable = null;
		}

        // When nothing interactable was hit, the selection is cleared, which calls OnSelectionLost
        // on the previous target.
        if (!interactable)
        {
        	NewSelection(null);
        }
	}

    /// <summary>
    /// Calls OnDropped, then returns the object to its start through CancelDragging. It does not
    /// clear Dragging; the callers in Update do that next.
    /// </summary>
    public void StopDraggingSafely()
    {
        if (!IsDragging)
        {
            return;
        }
        Debug.Log("StopDraggingSafely");
        if (Dragging)
        {
            Dragging.OnDropped();
        }
        CancelDragging();
    }

	/// <summary>
	/// Only the outgoing target is notified; growing the new one is left to the OnSelectionActive
	/// calls in Update. Passing the current selection again changes nothing.
	/// </summary>
	private void NewSelection(HH_InteractiveObject interactable)
    {
		if (_lastSelectedInteractable == interactable)
        {
			return;
		}
		if (_lastSelectedInteractable)
        {
			_lastSelectedInteractable.OnSelectionLost();
		}
		_lastSelectedInteractable = interactable;
	}

    /// <summary>
    /// Callers check that a drag is active first, because this method reads Dragging and _dragging
    /// directly. It resets stick state, position, facing and hitzones, then fires OnDrop.
    /// </summary>
    private void CancelDragging()
    {
        Unstick();
        Dragging.transform.position = _startPosition;
		((HH_InteractivePatient)_dragging).GetPatient().direction = _startDirection;

		EnableHitzones(false);

        if (OnDrop != null)
        {
            OnDrop();
        }
    }

	/// <summary>
	/// Does nothing unless the patient is stuck; otherwise it plays the unstick sound, unfolds a
	/// bed or cabinet of exact type, and forgets the receiver.
	/// </summary>
	void Unstick()
    {
		if (sticked)
        {
			HH_AudioController.Play("client_unstik");
			sticked = false;

			if (lastInteractable)
			{
				if (lastInteractable.GetType()== typeof(HH_Bed))
				{
					((HH_Bed)lastInteractable).FoldBed(false);
				}
				if (lastInteractable.GetType()== typeof(HH_Cabinet)) {
					((HH_Cabinet)lastInteractable).FoldBed(false);
				}
			}
			lastInteractable = null;
		}     
	}

    /// <summary>
    /// Invoked only from CancelDragging, so it fires on failed or forced drops and never after a
    /// successful OnInteraction.
    /// </summary>
    public System.Action OnDrop;

    /// <summary>
    /// Turns a screen point into a world point, shifts it by worldOffset and casts along +Z with
    /// unlimited range through _layerMask. A collider without an HH_InteractiveObject yields null.
    /// </summary>
    private HH_InteractiveObject GetInteractableAt(Vector3 position, Vector3 worldOffset = default(Vector3)) 
    {
        HH_InteractiveObject interactable = null;

        _ray = new Ray(_UICamera.ScreenToWorldPoint(position) + worldOffset, Vector3.forward);

        if (Physics.Raycast(_ray, out _hitInfo, float.PositiveInfinity, _layerMask) && _hitInfo.collider != null)
        {
            interactable = _hitInfo.collider.gameObject.GetComponent<HH_InteractiveObject>();

            // Under BlockAll with exceptions, two kinds of hit pass: a listed exception, which is
            // not checked against ObjectsToDisable, and a redirect child of an exception, unless
            // the child or its parent is in ObjectsToDisable. Any other hit yields null.
            if (BlockAll && BlockAllExceptions != null && BlockAllExceptions.Count > 0)
            {
                if (BlockAllExceptions.Contains(interactable))
                {
                    return interactable;
                }
                if (interactable is HH_RedirectClickToParent && BlockAllExceptions.Contains(interactable.transform.parent.GetComponent<HH_InteractiveObject>()))
                {
                    if (ObjectsToDisable == null || ObjectsToDisable.Count == 0)
                    {
                        return interactable;
                    }
                    if (!ObjectsToDisable.Contains(interactable) && !ObjectsToDisable.Contains(interactable.transform.parent.GetComponent<HH_InteractiveObject>()))
                    {
                        return interactable;
                    }
                }
                return null;
            }
            else
            {
                if (ObjectsToDisable != null && ObjectsToDisable.Count > 0)
                {
                    // Without an active block, objects in ObjectsToDisable and redirect children
                    // of them yield null.
                    if (ObjectsToDisable.Contains(interactable) || (interactable is HH_RedirectClickToParent && ObjectsToDisable.Contains(interactable.transform.parent.GetComponent<HH_InteractiveObject>())))
                    {
                        return null;
                    }
                }
            }
        }

        return interactable;
    }

    /// <summary>
    /// Builds the list of items the scene can produce from warehouses, tanks and converters, in
    /// Interactables order, skipping duplicates by reference. The type checks are exact, so
    /// subclasses of HH_Warehouse or HH_Tank are skipped, while HH_ConverterLab is read as an
    /// HH_Converter.
    /// </summary>
    public HH_Item[] GetPossibleItems()
    {
        // item from warehouse
        List<HH_Item> possibleItemsPre = new List<HH_Item>();
        foreach (HH_InteractiveObject storage in HH_InteractiveObject.Interactables)
        {
            Type t = storage.GetType();
            if (t == typeof(HH_Warehouse))
            {
                HH_Item item = ((HH_Warehouse)storage).Item.GetComponent<HH_Item>();
                if (item == null)
                {
                    Debug.Log("No item found in Warehouse named as " + storage.transform.name);
                    continue;
                }
                if (possibleItemsPre.Contains(item))
                {
                    Debug.Log("Duplicate item: " + item.ID);
                    continue;
                }
                possibleItemsPre.Add(item);
            }

            if (t == typeof(HH_Tank))
            {
                HH_Item item = ((HH_Tank)storage).Item.GetComponent<HH_Item>();
                if (item == null)
                {
                    Debug.Log("No item found in Tank named as " + storage.transform.name);
                    continue;
                }
                if (possibleItemsPre.Contains(item))
                {
                    Debug.Log("Duplicate item: " + item.ID);
                    continue;
                }
                possibleItemsPre.Add(item);
            }

            if (t == typeof(HH_Converter) || t == typeof(HH_ConverterLab))
            {
                foreach (HH_ConverterResult result in ((HH_Converter)storage).Conversions)
                {
                    HH_Item item = result.resultItem;
                    if (item == null)
                    {
                        Debug.Log("No item found in Converter named as " + storage.transform.name);
                        continue;
                    }
                    if (possibleItemsPre.Contains(item))
                    {
                        Debug.Log("Duplicate item: " + item.ID);
                        continue;
                    }
                    possibleItemsPre.Add(item);
                }
            }
        }
        return possibleItemsPre.ToArray();
    }

    /// <summary>
    /// Rebuilds the full item list on every call; the first item with a matching ID wins.
    /// </summary>
    public HH_Item GetItemByID(string ID)
    {
        HH_Item[] possibleItemsPre = GetPossibleItems();
        foreach (HH_Item item in possibleItemsPre)
        {            
            if (item != null && item.ID == ID)
            {
                return item;            
            }
        }
        return null;
    }

    /// <summary>
    /// Collects only item-type orders, and only from objects whose exact type is HH_Bed.
    /// </summary>
    public List<HH_OrderInfo> GetCurrentItemOrderInfos()
    {
        List<HH_OrderInfo> orderInfos = new List<HH_OrderInfo>();       
        foreach (HH_InteractiveObject interactable in HH_InteractiveObject.Interactables)
        {
            if (interactable.GetType() == typeof(HH_Bed))
            {
                HH_Bed bed = (HH_Bed)interactable;
                foreach (HH_Order order in bed.currentOrders)
                {
                    if (order.orderType == HH_Order.OrderType.Item)
                    {
                        orderInfos.Add(new HH_OrderInfo(order.orderID, order.OrderAge));
                    }
                }
            }
        }
        return orderInfos;
    }

    /// <summary>
    /// Looks back one level only. If a converter turns A into B, asking for [B] returns [A], but
    /// the sources of A are not added; results are deduplicated.
    /// </summary>
    public List<string> GetPrerequisiteItems(List<string> resultingItems)
    {
        List<string> prerequisiteItems = new List<string>();

        foreach (HH_InteractiveObject interactable in HH_InteractiveObject.Interactables)
        {
            if (interactable.GetType() == typeof(HH_Converter) || interactable.GetType() == typeof(HH_ConverterLab))
            {
                foreach (HH_ConverterResult element in ((HH_Converter)interactable).Conversions)
                {
                    if (element.resultItem == null)
                    {
                        continue;
                    }
                    HH_Item newItem = element.resultItem.GetComponent<HH_Item>();
                    if (resultingItems.Contains(newItem.ID))
                    {
                        if (!prerequisiteItems.Contains(element.sourceID))
                        {
                            prerequisiteItems.Add(element.sourceID);
                        }
                    }
                }
            }
        }

        return prerequisiteItems;
    }

    /// <summary>
    /// Returns the first registered object with this ID, or null when none has it.
    /// </summary>
    public HH_InteractiveObject GetInteractiveObjectByID(string ID)
    {
        foreach (HH_InteractiveObject element in HH_InteractiveObject.Interactables)
        {
            if (element.ID == ID)
            {
                return element;
            }
        }
        return null;
    }

    /// <summary>
    /// True only for a bed that is both clean and unoccupied.
    /// </summary>
    public bool IsAnyBedClean()
    {
        foreach (HH_InteractiveObject interactable in HH_InteractiveObject.Interactables)
        {
            if (interactable.GetType() == typeof(HH_Bed))
            {
                HH_Bed bed = interactable as HH_Bed;
                if (bed.state == HH_Bed.BedState.Clean && bed.currentPatient == null)
                {
                    return true;
                }
            }

        }
        return false;
    }

    /// <summary>
    /// Unlike IsAnyBedClean, this ignores bed state and checks only occupancy.
    /// </summary>
    public bool IsAnyBedFree()
    {
        foreach (HH_InteractiveObject interactable in HH_InteractiveObject.Interactables)
        {
            if (interactable.GetType() == typeof(HH_Bed))
            {
                HH_Bed bed = interactable as HH_Bed;
                if (bed.currentPatient == null)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
