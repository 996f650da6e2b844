/*
 * Runs the nurse character: a limited tray inventory of items, reactions to the objects in its
 * task queue, and the animations, tray visuals and freeze state that follow from them. Interact
 * sends each object to its nurse or combo handler. On failure it drops that object from the front
 * of the queue, plays a bad-interaction clip and freezes; Update later sees the clip has ended and
 * calls Unfreeze, which resumes ProcessQueue. Every queue change is pushed to HH_UITaskVisualizer.
 * Awake must run first, because the direction setter does nothing until Awake has collected the
 * tray sprites; LevelStart then records the anchor that StabilizeTray uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HH_Nurse : HH_Human {

    #region external parameters

    /// <summary>
    /// Per-slot z offset. UpdateItemsVisuals sets it from each placed item's local z, and Update
    /// reads it every frame. Slot i here matches ItemAnchors[i] and inventory[i], so it needs at
    /// least inventorySize entries.
    /// </summary>
    public float[] offsetItemZ;
    /// <summary>
    /// Awake collects the first three children of this object whose names start with "tray". The
    /// direction setter moves and scales it, and ShowTrays toggles it.
    /// </summary>
    public GameObject TrayGameObject;
    /// <summary>
    /// Inventory item i is parented to ItemAnchors[i]. The parent of ItemAnchors[0] is the
    /// transform that StabilizeTray rotates.
    /// </summary>
    public Transform[] ItemAnchors;

    #endregion

    #region parameters

    /// <summary>
    /// Set together with frozen after a failed interaction. Update then unfreezes once the current
    /// clip stops; while it is set, Update does not toggle the trays.
    /// </summary>
    protected bool unfreezeOnAnimation;

    /// <summary>
    /// Set by PlayEndLevelAnimation. Update waits until neither the win clip nor the lose clip is
    /// playing, then fires EndLevelAnimationDone and clears this flag.
    /// </summary>
    private bool endLevelAnimation;
    public Action EndLevelAnimationDone;
    
    //может остановиться после ClearQueue в конце уровня
    
    private bool stopped;
    /// <summary>
    /// Raised at the end of ClearQueue, including the ClearQueue that Update runs after the
    /// end-level animation. StashQueue does not raise it, because it calls base.ClearQueue
    /// directly.
    /// </summary>
    public Action OnQueueCanceled;

    /// <summary>
    /// If this is not assigned, both StabilizeTray and SaveTrayPosition return without doing
    /// anything.
    /// </summary>
    [SerializeField] private Transform trayRotationAnchor;
    /// <summary>
    /// Created by SaveTrayPosition as a child of trayRotationAnchor, so it follows that anchor.
    /// During long work StabilizeTray snaps the tray meshes to its position.
    /// </summary>
    private Transform trayPositionAnchor;
    /// <summary>
    /// Filled on the first StabilizeTray call. These rest values are the targets the tray eases
    /// back to after stabilizing.
    /// </summary>
    private Quaternion[] startTrayLocalRotation;
    private Quaternion startItemAnchorLocalRotation;
    private Vector3[] savedTrayLocalPosition;
    /// <summary>
    /// Stays true while stabilizing or while the tray is still easing back. As long as it is true,
    /// StabilizeTray keeps running after activeStabilize turns false.
    /// </summary>
    private bool lastStabilizeParameter;

    #endregion

    #region instance

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the most recent Awake wins.
    /// </summary>
    public static HH_Nurse Instance { get; private set; }

    /// <summary>
    /// Unsubscribes both handlers that Awake added. The Unity object check skips this when the
    /// controller is missing or already destroyed.
    /// </summary>
    private void OnDestroy() {
        Instance = null;
        if (HH_GameController.Instance) {
            HH_GameController.Instance.OnLevelStart -= LevelStart;
            HH_GameController.Instance.OnLevelSet -= LevelStart;
        }
    }

    /// <summary>
    /// True for freezes that do not end when an animation ends, such as long work or the end-level
    /// animation. It is false during the freeze after a bad interaction.
    /// </summary>
    public bool FrozenWithWork { get { return frozen && !unfreezeOnAnimation; } }
    #endregion

    #region Inventory

    /// <summary>
    /// Order matters: the item at index i is drawn on ItemAnchors[i] and offset with
    /// offsetItemZ[i].
    /// </summary>
    private List<HH_Item> inventory = new List<HH_Item>();
    /// <summary>
    /// Capacity, checked by both AddItem overloads and by InventoryNotFull and FreeSlots.
    /// </summary>
    public int inventorySize = 1;

    #endregion

    #region trays

    /// <summary>
    /// Three fixed slots filled in Awake. The direction setter returns early while any slot is null
    /// and otherwise writes all three.
    /// </summary>
    private Transform[] traySprites = new Transform[3];
    /// <summary>
    /// Holds the first child of each Helper_nurse_anchor. Update reads trayMeshes[0] every frame,
    /// so at least one must exist.
    /// </summary>
    private List<GameObject> trayMeshes = new List<GameObject>();

    #endregion

    #region stashing

    /// <summary>
    /// Holds the task queue between StashQueue and StashApplyQueue.
    /// </summary>
    private Queue<HH_InteractiveObject> stashedObjectsQueue = new Queue<HH_InteractiveObject>();

    #endregion

    /// <summary>
    /// Besides storing the facing, the setter moves, scales and tilts the tray to match it.
    /// </summary>
    public override Direction direction {
        get { return base.direction; }

        set {
            // An unchanged value returns early, so the tray transforms are not written again.
            if (_direction == value)
                return;
            
            base.direction = value;

            //выполняю эти проверки только если выставил направление после Instance = this в Awake
            foreach (var traySprite in traySprites) { if (traySprite == null) return; }
            
            // BottomLeft and TopRight use the horizontal scale and tilt the sprites 20 degrees
            // about z. BottomRight, TopLeft and every other direction use the vertical scale with
            // no tilt.
            if (value == Direction.BottomRight) {
                TrayGameObject.transform.localPosition = HH_Constants.nurseItemAnchorPositionBottomRight;
                TrayGameObject.transform.localScale = HH_Constants.nurseItemAnchorScaleVertical;
                for (int i = 0; i < 3; i++)
                    traySprites[i].localEulerAngles = new Vector3(0, 0, 0);
            } else if (value == Direction.BottomLeft) {
                TrayGameObject.transform.localPosition = HH_Constants.nurseItemAnchorPositionBottomLeft;
                TrayGameObject.transform.localScale = HH_Constants.nurseItemAnchorScaleHorizontal;
                for (int i = 0; i < 3; i++)
                    traySprites[i].localEulerAngles = new Vector3(0, 0, 20);
            } else if (value == Direction.TopRight) {
                TrayGameObject.transform.localPosition = HH_Constants.nurseItemAnchorPositionTopRight;
                TrayGameObject.transform.localScale = HH_Constants.nurseItemAnchorScaleHorizontal;
                for (int i = 0; i < 3; i++)
                    traySprites[i].localEulerAngles = new Vector3(0, 0, 20);
            } else if (value == Direction.TopLeft) {
                TrayGameObject.transform.localPosition = HH_Constants.nurseItemAnchorPositionTopLeft;
                TrayGameObject.transform.localScale = HH_Constants.nurseItemAnchorScaleVertical;
                for (int i = 0; i < 3; i++)
                    traySprites[i].localEulerAngles = new Vector3(0, 0, 0);
            } else {
                TrayGameObject.transform.localPosition = HH_Constants.nurseItemAnchorPositionForward;
                TrayGameObject.transform.localScale = HH_Constants.nurseItemAnchorScaleVertical;
                for (int i = 0; i < 3; i++)
                    traySprites[i].localEulerAngles = new Vector3(0, 0, 0);
            }
        }
    }

    #region monobehaviour

    void Awake() {
        base.Awake();

        // FindChild searches direct children only.
        RotationAnchor = transform.FindChild("RotationAnchor");
        
        Transform tray = TrayGameObject.transform;
        int traySpriteCount = 0;
        // Takes the first three children whose names start with "tray". If there are fewer, the
        // rest of traySprites stays null and direction changes never update the tray.
        for (int i = 0; i < tray.childCount; i++) {
            if (tray.GetChild(i).name.StartsWith("tray")) {
                traySprites[traySpriteCount] = tray.GetChild(i);
                traySpriteCount++;
            }
            if (traySpriteCount == 3) break;
        }
        
        Instance = this;
        
        if (animation) {
            // Work plays once so that it ends; Update's not-playing check can then return the
            // nurse to idle.
            animation[HH_Constants.AnimationWork].wrapMode = WrapMode.Once;
            PlayAnimation(HH_Constants.AnimationIdle);
        }
        
        trayMeshes.Clear();
        // The true argument includes inactive children, so meshes hidden at startup are still
        // collected.
        foreach (Helper_nurse_anchor anchor in GetComponentsInChildren<Helper_nurse_anchor>(true)) {
            GameObject mesh = anchor.transform.GetChild(0).gameObject;
            trayMeshes.Add(mesh);
            HF_QualityManager.SetShaderOnObject(mesh.GetComponentInChildren<Renderer>());
        }
        HF_QualityManager.SetShaderOnObject(gameObject);

        // Level start and level set both go to LevelStart. This requires
        // HH_GameController.Instance to exist when Awake runs.
        HH_GameController.Instance.OnLevelStart += LevelStart;
        HH_GameController.Instance.OnLevelSet += LevelStart;
    }

    /// <summary>
    /// Fetches the Animation component from the children again, returns to idle and records the
    /// tray position for StabilizeTray.
    /// </summary>
    void LevelStart() {
        animation = GetComponentInChildren<Animation>();
        if (animation) {
            PlayAnimation(HH_Constants.AnimationIdle);
        }
        SaveTrayPosition();
    }

    #endregion

    #region stuff

    /// <summary>
    /// Returns the first item with a matching ID, or null, and leaves the inventory unchanged.
    /// </summary>
    public HH_Item GetItem(string ID) {
        foreach (HH_Item item in inventory) {
            if (item.ID == ID)
                return item;
        }
        return null;
    }
    #endregion

    #region position and direction managment

    /// <summary>
    /// Returns true for objects that are neither nurse nor combo objects, false when an interaction
    /// fails, and !frozen when it succeeds. A successful interaction that freezes the nurse
    /// therefore also returns false.
    /// </summary>
    protected override bool Interact(HH_InteractiveObject obj) {
        Type type = obj.GetType();

        bool interactionSuccess;
        bool interactionFreeze;
        // Accepts the exact type or any subclass of it.
        if (type.IsSubclassOf(typeof(HH_NurseInteractiveObject)) || type == typeof(HH_NurseInteractiveObject)) {
            HH_NurseInteractiveObject nurseObject = (HH_NurseInteractiveObject) obj;
            interactionSuccess = nurseObject.OnNurseInteraction();
            interactionFreeze = nurseObject.InteractionFreeze();
        } else if (type.IsSubclassOf(typeof(HH_ComboInteractiveObject)) || type == typeof(HH_ComboInteractiveObject)) {
            HH_ComboInteractiveObject comboObject = (HH_ComboInteractiveObject) obj;
            interactionSuccess = comboObject.OnNurseInteraction();
            interactionFreeze = comboObject.InteractionFreeze();
        } else {
            return true;
        }
        
        //если взаимодействие неудачно:
        if (!interactionSuccess) {
            
            // Removes every consecutive copy of the failed object from the head of the queue. For
            // example, [bed, bed, cabinet] with the bed failing leaves [cabinet]. The break stops
            // Peek from running on an empty queue. If the object is not at the head, nothing is
            // removed.
            if (objectsQueue.Count > 0) {
                while (objectsQueue.Peek() == obj) {
                    Dequeue();
                    if (objectsQueue.Count == 0)
                        break;
                }
            }
            
            
            AssumeNeutralDirection(false);
            // If a work or grab clip is current, the bad-interaction clip is queued after it
            // rather than cutting it off.
            if (currentAnimation == HH_Constants.AnimationWork ||
                    currentAnimation == HH_Constants.AnimationItemGrab) {
                animation.CrossFadeQueued(HH_Constants.AnimationBadInteraction);
            }
            else {
                PlayAnimation(HH_Constants.AnimationBadInteraction);
            }
            
            //всегда показываю поднос
            ShowTrays(true);

            // Holds the nurse until the clip finishes; Update then clears unfreezeOnAnimation and
            // calls Unfreeze.
            frozen = true;
            unfreezeOnAnimation = true;

            // A bed that still has an active item order or analysis order fails silently. The
            // check is for the exact type, so subclasses of HH_Bed still play the fail sound.
            if (obj.GetType() == typeof(HH_Bed)) {
                HH_Bed bed = (HH_Bed) obj;
                if ((bed.state == HH_Bed.BedState.Order && bed.ItemOrderActive()) || bed.AnalysisOrderActive())
                    return false;
            }

            HH_AudioController.Play("task_fail");
            return false;
        } else {
            // On success, the object decides whether the nurse stays frozen; a freezing
            // interaction plays the long-work clip.
            frozen = interactionFreeze;
            if (interactionFreeze) {
                if (animation)
                    PlayAnimation(HH_Constants.AnimationLongWork);
            }
            else {
                //если еще не был запущен грапнем, то
                if (animation) {
                    // Plays Work unless the grab clip is already running, but always plays it
                    // while walking is playing.
                    if (!animation.IsPlaying(HH_Constants.AnimationItemGrab) || animation.IsPlaying(HH_Constants.AnimationWalk))
                    PlayAnimation(HH_Constants.AnimationWork);
                }
            }

            return !frozen;
        }
    }

    #endregion

    #region queue

    //передаем информацию о заданиях в UITaskVisualizer каждый раз, когда изменяется очередь нюрса
    public override void AddToQueue(HH_InteractiveObject obj) {
        // Every queue change pushes the full queue, in order, to the task visualizer; each add
        // also plays the new-task sound.
        base.AddToQueue(obj);
        HH_UITaskVisualizer.Instance.SetTasks(objectsQueue.ToArray());
    
        HH_AudioController.Play("new_task");
    }
    
    protected override HH_InteractiveObject Dequeue() {
        HH_InteractiveObject dequeued = base.Dequeue();
        HH_UITaskVisualizer.Instance.SetTasks(objectsQueue.ToArray());
        return dequeued;
    }

    /// <summary>
    /// The tutorial hooks run before the queue is cleared; the UI update, the sound and
    /// OnQueueCanceled run after it.
    /// </summary>
    public override void ClearQueue() {
        HH_TutorialController.SafeSwitchMechanicToAlternative(
            HH_Tutorial.Mechanic.NurseCancel
        );
        
        HH_TutorialController.SafeAddTutorialIfContains(
            HH_Tutorial.Mechanic.NurseCancel, null
        );
        
        base.ClearQueue();
        HH_UITaskVisualizer.Instance.SetTasks(objectsQueue.ToArray());
        HH_AudioController.Play("clear_tasks");
        if (OnQueueCanceled != null) OnQueueCanceled();
    }

    #endregion

    #region stashing

    // Stash переносит очередь в сохраняющую коллекцию и очищает ее,
    // StashApply возвращает сохраненные объекты в очередь
    
    public void StashQueue() {
        // Clears the previous stash first, so a second StashQueue before StashApplyQueue replaces
        // the earlier stash. The base ClearQueue avoids the tutorial hooks, the cancel sound and
        // OnQueueCanceled.
        stashedObjectsQueue.Clear();
        while (objectsQueue.Count > 0) {
            stashedObjectsQueue.Enqueue(objectsQueue.Dequeue());
        }
        base.ClearQueue();
        
        if (HH_UITaskVisualizer.Instance) {
            HH_UITaskVisualizer.Instance.SetTasks(objectsQueue.ToArray());
        }
    }

    /// <summary>
    /// Uses base.AddToQueue, so items return in their original order with no new-task sound. They
    /// go after anything queued since the stash was made.
    /// </summary>
    public void StashApplyQueue() {
        while (stashedObjectsQueue.Count > 0) {
            base.AddToQueue(stashedObjectsQueue.Dequeue());
        }

        if (HH_UITaskVisualizer.Instance) {
            HH_UITaskVisualizer.Instance.SetTasks(objectsQueue.ToArray());
        }
    }
    #endregion

    #region items

    /// <summary>
    /// Instantiates the copy only when a slot is free, so a full inventory creates no object. The
    /// copy is registered for tutorial shading and passed to the HH_Item overload.
    /// </summary>
    public bool AddItem(GameObject source) {
        if (!source)
            return false;

        if (inventory.Count < inventorySize) {
            GameObject item = Instantiate(source) as GameObject;
            HH_TutorialItem.CatchGameObjectToShade(item);
            return AddItem(item.GetComponent<HH_Item>());
        }
        
        return false;
    }
    
    /// <summary>
    /// Plays a pickup sound by material; other materials play none. It then parents the item,
    /// resets its age, appends it and lays out all slots before playing the grab clip.
    /// </summary>
    public bool AddItem(HH_Item item) {
        if (!item)
            return false;

        if (inventory.Count < inventorySize) {
            switch (item.itemMaterial) {
                case HH_Item.ItemMaterial.Glass:
                    HH_AudioController.Play("take_glass_item");
                    break;
                case HH_Item.ItemMaterial.Metal:
                    HH_AudioController.Play("take_metal_item");
                    break;
                case HH_Item.ItemMaterial.Paper:
                    HH_AudioController.Play("take_paper_item");
                    break;
                case HH_Item.ItemMaterial.Plastic:
                    HH_AudioController.Play("take_plastic_item");
                    break;
            }
            
            
            // A temporary parent; UpdateItemsVisuals moves the item onto its slot anchor straight
            // after.
            item.transform.parent = TrayGameObject ? TrayGameObject.transform : transform;
            item.transform.localPosition = Vector3.zero;
            item.ResetAge();
            
            inventory.Add(item);

            UpdateItemsVisuals();
            
            PlayAnimation(HH_Constants.AnimationItemGrab);
            
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Removes and destroys every Trash item. If there are none, it removes every UniversalItem
    /// instead. For example, [Trash, Universal, Trash] loses both Trash items, and [Universal,
    /// Personal] loses only the Universal one. It returns false when neither type is present.
    /// </summary>
    public bool RemoveTrash() {
        if (inventory.Count == 0)
            return false;

        List<HH_Item> trashItems = new List<HH_Item>();

        HH_Item.ItemType trashType = HH_Item.ItemType.Trash;

        while (true) {
            foreach (HH_Item item in inventory)
                if (item.itemType == trashType)
                    trashItems.Add(item);
            if (trashItems.Count > 0)
                break;
            else {
                // The loop runs at most twice: first for Trash, then for UniversalItem.
                if (trashType == HH_Item.ItemType.Trash)
                    trashType = HH_Item.ItemType.UniversalItem;
                else
                    return false;
            }
                
        }

        // The loop walks trashItems, not inventory, so removing items from inventory during it is
        // fine.
        foreach (HH_Item item in trashItems) {
            inventory.Remove(item);
            Destroy(item.gameObject);
        }
        
        trashItems.Clear();

        return true;
    }

    /// <summary>
    /// Removes and destroys the first item with the ID. A PersonalItem meant for another patient is
    /// skipped only when targetPatient is given, so a null target takes the first match. The method
    /// returns straight after Remove, so the modified list is not enumerated further.
    /// </summary>
    public bool RemoveItem(string ID, out HH_Patient resultTargetPatient, HH_Patient targetPatient = null) {
        foreach (HH_Item item in inventory) {
            if (item.ID == ID) {
                if (item.itemType == HH_Item.ItemType.PersonalItem && targetPatient != null && item.TargetPatient != targetPatient)
                    continue;
                resultTargetPatient = item.TargetPatient;
                inventory.Remove(item);
                Destroy(item.gameObject);
                return true;
            }
        }

        resultTargetPatient = null;
        return false;
    }
    
       /// <summary>
       /// Removes and destroys the first item with the ID, whatever patient it is for.
       /// </summary>
       public bool RemoveItem(string ID) {
        foreach (HH_Item item in inventory) {
            if (item.ID == ID) {
                inventory.Remove(item);
                Destroy(item.gameObject);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Keeps the inventory items whose IDs HH_InteractionController reports as ordered; duplicates
    /// stay in the list.
    /// </summary>
    public List<HH_Item> OrderedItemsInInventory() {
        List<HH_Item> ordered = new List<HH_Item>();
        foreach (var item in inventory) {
            if (HH_InteractionController.Instance.IsItemOrdered(item.ID))
                ordered.Add(item);
        }
        
        return ordered;
    }
    
    public bool InventoryEmpty() {
        return inventory.Count == 0;
    }

    public List<string> GetItemsInInventory() {
        // Lists the IDs in slot order, including duplicates.
        return inventory.ConvertAll(item => item.ID);
    }

    public bool InventoryNotFull() {
        return inventory.Count < inventorySize;
    }

    /// <summary>
    /// Capacity minus the number of items held; for example, a size of 3 holding 1 gives 2.
    /// </summary>
    public int FreeSlots {
        get {
            return inventorySize - inventory.Count;
        }
    }

    public bool ItemInInventory(string ID) {
        foreach (HH_Item item in inventory) {
            if (item.ID == ID)
                return true;
        }

        return false;
    }

    public int ItemInInventoryCount(string ID) {
        int count = 0;
        foreach (HH_Item item in inventory) {
            if (item.ID == ID)
                count++;
        }
        return count;
    }
    
    /// <summary>
    /// Returns the first matching item's age, or 0 when the ID is not held.
    /// </summary>
    public float GetItemAge(string ID) {
        foreach (HH_Item item in inventory) {
            if (item.ID == ID)
                return item.GetAge();
        }
        
        return 0;
    }

    /// <summary>
    /// Picks one item to give up, ignoring IDs in exceptions, and removes it from inventory without
    /// destroying it. Priority: Trash first; then universal items that are neither ordered nor
    /// prerequisites; then universal prerequisites; then personal items; then ordered universal
    /// items. Within a group the oldest wins. For example, [ordered universal A, personal P]
    /// returns P and keeps A. It returns null when no item qualifies.
    /// </summary>
    public HH_Item GetLowestPriorityItem(List<string> exceptions) {
        if (inventory.Count == 0)
            return null;
        
        List<HH_Item> trash = new List<HH_Item>();
        
        foreach (HH_Item item in inventory)
            if (item.itemType == HH_Item.ItemType.Trash && !exceptions.Contains(item.ID))
                trash.Add(item);
        
        if (trash.Count == 0) {
            foreach (HH_Item item in inventory) {
                if (item.itemType == HH_Item.ItemType.UniversalItem && !exceptions.Contains(item.ID))
                    trash.Add(item);
            }
            
            // Ordered IDs come from the current item orders, and their prerequisite IDs are
            // derived from that list.
            List<string> itemsOrdered = HH_InteractionController.Instance
                .GetCurrentItemOrderInfos().ConvertAll(info => info.ID);
            List<string> itemsPrerequisites = HH_InteractionController.Instance
                .GetPrerequisiteItems(itemsOrdered);
            
            List<HH_Item> itemsTypeOrdered = new List<HH_Item>();
            List<HH_Item> itemsTypePrerequisites = new List<HH_Item>();
            List<HH_Item> itemsTypeOtherDiseaseUniversal = new List<HH_Item>();
            // Splits the eligible universal items into ordered, prerequisite and other; an item
            // listed as both ordered and prerequisite counts as ordered.
            foreach (HH_Item item in trash) {
                if (itemsOrdered.Contains(item.ID)) {
                    itemsTypeOrdered.Add(item);
                }
                else if (itemsPrerequisites.Contains(item.ID)) {
                    itemsTypePrerequisites.Add(item);
                }
                else {
                    itemsTypeOtherDiseaseUniversal.Add(item);
                }
            }
            
            if (itemsTypeOtherDiseaseUniversal.Count == 0) {
                if (itemsTypePrerequisites.Count == 0) {
                    // The trash list is reused for personal items here.
                    trash.Clear();
                    foreach (HH_Item item in inventory) {
                        if (item.itemType == HH_Item.ItemType.PersonalItem && !exceptions.Contains(item.ID))
                            trash.Add(item);
                    }
                    
                    if (trash.Count == 0) {
                        if (itemsTypeOrdered.Count == 0) {
                            return null;
                        }
                        else {
                            SortItemsByAge(ref itemsTypeOrdered);
                            inventory.Remove(itemsTypeOrdered[0]);
                            return itemsTypeOrdered[0];
                        }
                    }
                    else {
                        SortItemsByAge(ref trash);
                        inventory.Remove(trash[0]);
                        return trash[0];
                    }
                }
                else {
                    SortItemsByAge(ref itemsTypePrerequisites);
                    inventory.Remove(itemsTypePrerequisites[0]);
                    return itemsTypePrerequisites[0];
                }
            }
            else {
                SortItemsByAge(ref itemsTypeOtherDiseaseUniversal);
                inventory.Remove(itemsTypeOtherDiseaseUniversal[0]);
                return itemsTypeOtherDiseaseUniversal[0];
            }
        }

        SortItemsByAge(ref trash);
        inventory.Remove(trash[0]);
        return trash[0];
    }
    
    /// <summary>
    /// Sorts by age, descending, so index 0 is the oldest; ages 3, 7, 5 become 7, 5, 3.
    /// </summary>
    private void SortItemsByAge(ref List<HH_Item> items) {
        items.Sort((item1, item2) => item2.GetAge().CompareTo(item1.GetAge()));
    }

    #endregion

    #region frozen dependent methods

    /// <summary>
    /// Sets only frozen. It does not set unfreezeOnAnimation, so Update will not undo this freeze.
    /// </summary>
    public void Freeze() {
        if (frozen)
            return;

        frozen = true;
    }

    /// <summary>
    /// Resumes the queue if it has work; otherwise it turns the nurse to a neutral direction.
    /// </summary>
    public void Unfreeze() {
        if (!frozen)
            return;

        frozen = false;
        if (objectsQueue.Count > 0) {
            ProcessQueue();
        }
        else
            AssumeNeutralDirection(true);
    }

    /// <summary>
    /// Walk always blends, whatever the caller passes.
    /// </summary>
    public override void PlayAnimation(string animationName, string emotionName = "", bool blend = false) {
        //просто влияет на переходы анимаций нюрса по-другому
        if (animationName == HH_Constants.AnimationWalk)
            blend = true;
        
        base.PlayAnimation(animationName, emotionName, blend);
    }
    
    /// <summary>
    /// Plays the remote clip only while idle, so it never interrupts work or walking.
    /// </summary>
    public void PlayRemoteAnimation() {
        if (animation.IsPlaying(HH_Constants.AnimationIdle)) {
            AssumeNeutralDirection(false);

            PlayAnimation(HH_Constants.AnimationRemote);
        }
    }

    #endregion

    #region end level

    /// <summary>
    /// Freezes with unfreezeOnAnimation off, so Update's idle check will not unfreeze early. The
    /// end-level branch in Update releases the freeze once the clip finishes.
    /// </summary>
    public void PlayEndLevelAnimation(bool win) {
        AssumeNeutralDirection(false);

        endLevelAnimation = true;

        frozen = true;

        unfreezeOnAnimation = false;

        if (win) {
            PlayAnimation(HH_Constants.AnimationLevelWin);
        }
        else {
            PlayAnimation(HH_Constants.AnimationLevelLose);
        }
    }
    #endregion

    #region update

    protected override void Update() {

        for (int i = 0; i < ItemAnchors.Length; ++i) {
            ItemAnchors[i].rotation = Quaternion.identity; // prevents stupid visual rotation (hack)
            
            if (inventory.Count > i &&
                inventory[i] != null) {
                // Maps the anchor's local x angle into a blend factor: x = 130 gives (130 − 20) /
                // 220 = 0.5. With an offset of 0.1, slot 0 then gets z = 0.1 × 0.5 × 0.2 − 0.30 +
                // 0.01 = −0.28. The 0.01 × (i + 1) term places each later slot slightly further
                // along z.
                float xRotation01 = (ItemAnchors[i].localEulerAngles.x-20)/220;
                inventory[i].transform.localPosition = new Vector3(
                    inventory[i].transform.localPosition.x,
                    inventory[i].transform.localPosition.y,
                    offsetItemZ[i] * xRotation01 * 0.2f - 0.30f + 0.01f*(i+1)
                );
            }
        }

        // Acts only when the mesh's visibility is out of step with frozen. It shows the trays when
        // unfrozen and hides them when frozen, except during a bad-interaction freeze, which keeps
        // them visible.
        if (trayMeshes[0].activeSelf == frozen) {
            if (!unfreezeOnAnimation)
                ShowTrays(!frozen);
        }

        // Holds the tray level while the long-work clip plays and eases it back afterwards.
        StabilizeTray(animation.IsPlaying(HH_Constants.AnimationLongWork));

        if (stopped)
            return;

        // Runs once: it sets stopped and clears endLevelAnimation. The ClearQueue here also fires
        // the tutorial hooks, the sound and OnQueueCanceled.
        if (animation &&
            endLevelAnimation &&
            !animation.IsPlaying(HH_Constants.AnimationLevelLose) &&
            !animation.IsPlaying(HH_Constants.AnimationLevelWin)) {
            
            if (EndLevelAnimationDone != null)
                EndLevelAnimationDone();

            stopped = true;
            endLevelAnimation = false;
            ClearQueue();
            AssumeNeutralDirection(true);
            frozen = false;
        }

        // When no clip is playing, returns to idle. The flag is cleared before Unfreeze so the
        // bad-interaction unfreeze happens only once.
        if (animation &&
            !animation.isPlaying) {
            PlayAnimation(HH_Constants.AnimationIdle);
            if (unfreezeOnAnimation) {
                unfreezeOnAnimation = false;
                Unfreeze();
            }
        }

        base.Update();
    }
    
    protected override void OnNextVertex(HH_PathingVertex vertex) {
        // Each vertex the nurse reaches on a path is told through NurseCheckIn.
        vertex.NurseCheckIn();
    }

    #endregion

    #region item positions

    /// <summary>
    /// Within this class only AddItem calls this. It places every item on the anchor with the same
    /// index, with zero rotation, at the anchor or at the anchor plus the HH_ItemsCloudOffset world
    /// offset. It then stores the resulting local z for Update.
    /// </summary>
    private void UpdateItemsVisuals() {
        for (int i = 0; i < inventory.Count; i++) {
            inventory[i].transform.parent = ItemAnchors[i];
            inventory[i].transform.localRotation = Quaternion.identity;

            if (inventory[i].GetComponent<HH_ItemsCloudOffset>()) {
                inventory[i].transform.position =
                    ItemAnchors[i].position +
                    inventory[i].GetComponent<HH_ItemsCloudOffset>().trayItemOffset;
            }
            else {
                inventory[i].transform.localPosition = Vector3.zero;
            }

            offsetItemZ[i] = inventory[i].transform.localPosition.z;
        }
    }
    
    #endregion
    #region tray
    
    /// <summary>
    /// Toggles the tray object and all tray meshes together.
    /// </summary>
    private void ShowTrays(bool show) {
        TrayGameObject.SetActive(show);
        foreach (GameObject trayMesh in trayMeshes) trayMesh.SetActive(show);
    }

    /// <summary>
    /// While activeStabilize is true, each frame it snaps the meshes and the item anchor parent to
    /// trayRotationAnchor's world rotation, and the meshes to trayPositionAnchor. Afterwards it
    /// eases them back to their rest values at 2000 degrees and 2 units per second; at 60 fps that
    /// is about 33.3 degrees and 0.033 units per frame. Once everything matches, it stops.
    /// </summary>
    private void StabilizeTray(bool activeStabilize) {
        if (trayRotationAnchor == null)
            return;
        
        // Rest values are captured lazily on the first call; ItemAnchors[0] must exist if the item
        // anchor is to be restored.
        if (startTrayLocalRotation == null) {
            if (ItemAnchors != null && ItemAnchors[0] != null)
                startItemAnchorLocalRotation = ItemAnchors[0].parent.localRotation;
            startTrayLocalRotation = new Quaternion[trayMeshes.Count];
            savedTrayLocalPosition = new Vector3[trayMeshes.Count];
            for (int i = 0; i < trayMeshes.Count; i++) {
                startTrayLocalRotation[i] = trayMeshes[i].transform.localRotation;
                savedTrayLocalPosition[i] = trayMeshes[i].transform.localPosition;
            }
        }
        
        // Skips all work when not stabilizing and nothing is left to restore.
        if (!activeStabilize && !lastStabilizeParameter)
            return;
        lastStabilizeParameter = activeStabilize;
        
        float posDelta = 2f*Time.deltaTime;
        float rotDelta = 2000f*Time.deltaTime;
        for (int i = 0; i < trayMeshes.Count; i++) {
            if (activeStabilize) {
                trayMeshes[i].transform.rotation = trayRotationAnchor.rotation;
                ItemAnchors[0].parent.rotation = trayRotationAnchor.rotation;
                trayMeshes[i].transform.position = trayPositionAnchor.position;
            }
            //Обратная операция
            else {
                trayMeshes[i].transform.localRotation = Quaternion.RotateTowards(trayMeshes[i].transform.localRotation, startTrayLocalRotation[i], rotDelta);
                ItemAnchors[0].parent.localRotation = Quaternion.RotateTowards(ItemAnchors[0].parent.localRotation, startItemAnchorLocalRotation, rotDelta);
                trayMeshes[i].transform.localPosition = Vector3.MoveTowards(trayMeshes[i].transform.localPosition, savedTrayLocalPosition[i], posDelta);
                
                // Any mesh not yet back at rest keeps the flag on for the next frame.
                if (trayMeshes[i].transform.localRotation != startTrayLocalRotation[i] ||
                    ItemAnchors[0].parent.localRotation != startItemAnchorLocalRotation ||
                    trayMeshes[i].transform.localPosition != savedTrayLocalPosition[i]) {
                    
                    lastStabilizeParameter = true;
                }
            }
        }
    }

    /// <summary>
    /// Runs on each level start or set. It places the position anchor at the first tray mesh's
    /// current world position under trayRotationAnchor, creating the anchor only once.
    /// </summary>
    private void SaveTrayPosition() {
        if (trayRotationAnchor == null || trayMeshes == null || trayMeshes.Count < 1)
            return;
        
        if (trayPositionAnchor == null) {
            trayPositionAnchor = new GameObject("TrayPositionAnchor").transform;
            trayPositionAnchor.parent = trayRotationAnchor;
        }
        trayPositionAnchor.position = trayMeshes[0].transform.position;
    }

    #endregion
}
