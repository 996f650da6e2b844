using UnityEngine;

/// <summary>
/// An object the nurse serves: a tap queues it for her, and she calls OnNurseInteraction on
/// arrival.
/// </summary>
public class HH_NurseInteractiveObject : HH_InteractiveObject {

    [SerializeField]
    private string id;

    public override string ID {
        get {
            return id;
        }
    }

    public override void OnInteraction() {
        HH_Nurse.Instance.AddToQueue(this);
    }

    /// <summary>
    /// Returns whether the nurse did something here; false plays her failure.
    /// </summary>
    public virtual bool OnNurseInteraction() {
        OnDownSuccess();
        return false;
    }

    public virtual bool InteractionFreeze() {
        return false;
    }
}
