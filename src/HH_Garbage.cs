/// <summary>
/// The garbage bin: the nurse throws her trash away here (HH_Nurse.RemoveTrash).
/// </summary>
public class HH_Garbage : HH_NurseInteractiveObject {

    public override bool OnNurseInteraction() {
        base.OnNurseInteraction();
        return HH_Nurse.Instance.RemoveTrash();
    }
}
