using UnityEngine;

/// <summary>
/// A store the nurse takes a copy of Item from.
/// </summary>
public class HH_Warehouse : HH_NurseInteractiveObject {

    public GameObject Item;

    public override bool OnNurseInteraction() {
        base.OnNurseInteraction();
        return HH_Nurse.Instance.AddItem(Item);
    }
}
