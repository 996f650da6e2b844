/*
 * Base for objects that take a dragged patient. OnInteraction checks CanReceive, places the
 * patient with AssignToVertex, links patient and receiver both ways and then calls
 * SwitchPatientPosition. Subclasses change behaviour through the virtual hooks
 * CorrectPatientPosition, SwitchPatientPosition, CanReceive, Interruptible and OnPatientLeft.
 */
using UnityEngine;

public class HH_PatientReceiver : HH_InteractiveObject
{
    [HideInInspector]
    public HH_Patient currentPatient;
    public HH_PathingVertex CuredVertex;
    public PatientPosition patientPosition;
    public HH_Human.Direction patientDirection;
    public bool needCorrection = false;

    public override bool OnInteraction(HH_InteractiveObject dropped)
    {
        base.OnInteraction(dropped);
        // Assumes the dropped object is an HH_InteractivePatient. CanReceive runs before any move,
        // so a rejected drop leaves the patient where it was.
        HH_Patient patient = ((HH_InteractivePatient)dropped).GetPatient();
        if (!CanReceive(patient))
            return false;
        if (!AssignToVertex(patient))
            return false;
        currentPatient = patient;        
        currentPatient.dragging = false;
        currentPatient.CurrentPatientReceiver = this;
        HH_AudioController.Play("patient_received");
        OnDraggingSuccess();

        SwitchPatientPosition(currentPatient);
        return true;
    }

    /// <summary>
    /// Patients shorter than 80 go to ChildAnchor when one exists; others go to PatientAnchor, or
    /// AssociatedVertex when that is unset. If the teleport fails, false is returned and
    /// currentPatient stays unset.
    /// </summary>
    public virtual bool AssignToVertex(HH_Patient patient)
    {
        HH_PathingVertex targetVertex = PatientAnchor;
        if (targetVertex == null)
            targetVertex = AssociatedVertex;

        if (ChildAnchor && patient.height < 80)
        {
            if (!patient.TeleportToVertex(ChildAnchor))
                return false;
        }
        else
        {
            if (!patient.TeleportToVertex(targetVertex))
                return false;
        }
        CorrectPatientPosition(patient, true);
        return true;
    }

    /// <summary>
    /// Moves the patient by transform only, without vertex occupancy, and passes assign false so
    /// subclasses skip one-off corrections.
    /// </summary>
    public virtual void TeleportToVertex(HH_Patient patient)
    {
        HH_PathingVertex targetVertex = PatientAnchor;
        if (targetVertex == null)
            targetVertex = AssociatedVertex;

        if (ChildAnchor && patient.height < 80)
        {
            patient.transform.position = ChildAnchor.transform.position;
        }
        else
        {
            patient.transform.position = targetVertex.transform.position;
        }
        CorrectPatientPosition(patient, false);
    }

    protected virtual void CorrectPatientPosition(HH_Patient patient, bool assign)
    {
    }

    public virtual bool SwitchPatientPosition(HH_Patient patient)
    {
        return false;
    }

    public virtual void OnPatientLeft()
    {
        currentPatient = null;
    }

    /// <summary>
    /// Accepts only when unblocked and empty, and only if the patient has no receiver or its
    /// receiver allows a move to this one.
    /// </summary>
    public virtual bool CanReceive(HH_Patient patient)
    {
        if (Blocked(HH_InteractionType.Dragging))
            return false;

        if (currentPatient == null)
        {
            if (patient.CurrentPatientReceiver == null || patient.CurrentPatientReceiver.Interruptible(this))
            {
                return true;
            }
        }
        return false;
    }

    public virtual bool Interruptible()
    {
        return true;
    }

    public virtual bool Interruptible(HH_PatientReceiver target)
    {
        return true;
    }

    /// <summary>
    /// Scales up only the patient that still belongs to this receiver.
    /// </summary>
    public override void OnSelectionActive()
    {
        base.OnSelectionActive();
        if (DoNotScale())
            return;
        if (currentPatient && currentPatient.CurrentPatientReceiver == this)
        {
            var interactivePatient = currentPatient.GetComponent<HH_InteractivePatient>();
            if (interactivePatient)
                interactivePatient.GrowUp();
            
        }
    }

    public override void OnSelectionLost()
    {
        base.OnSelectionLost();

        if (currentPatient && currentPatient.CurrentPatientReceiver == this)
        {
            var interactivePatient = currentPatient.GetComponent<HH_InteractivePatient>();
            if (interactivePatient)
                interactivePatient.GrowDown();
        }
    }


}
