/*
 * Clicks queue this receiver for the nurse; OnNurseInteraction later fires the down-success
 * handlers and returns false.
 */
using UnityEngine;

public class HH_ComboInteractiveObject : HH_PatientReceiver {

    public override void OnInteraction() 
    {
        HH_Nurse.Instance.AddToQueue(this);
    }

    public virtual bool OnNurseInteraction()
    {
        OnDownSuccess();
        return false;
    }

    public virtual bool InteractionFreeze()
    {
        return false;
    }
}
