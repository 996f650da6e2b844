/*
 * A waiting seat. Every enabled seat is kept in a static list so EnableHitzones can toggle all of
 * them at once. A seated patient keeps losing health, but its damage multiplier is divided by
 * SeatDamageCoefficient; OnPatientLeft multiplies it back and undoes the position and collider
 * offsets applied when the patient was placed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HH_Seat : HH_PatientReceiver
{
    private bool isChild = false;

    public SerializedUnityAction OnPatient;

    private bool positionCorrected = false;
    private const float childDx = 4f;
    private const float childDy = 1f;
    private const float colliderDx = 6f;

    private static List<HH_Seat> Seats = new List<HH_Seat>();

    private void OnEnable()
    {
        if (!Seats.Contains(this))
        {
            Seats.Add(this);
        }
    }

    private void OnDisable()
    {
        if (Seats.Contains(this))
        {
            Seats.Remove(this);
        }
    }

    /// <summary>
    /// An occupied seat's patient collider follows enable. The seat's own collider stays on
    /// whenever the seat is empty.
    /// </summary>
    public static void EnableHitzones(bool enable)
    {
        foreach (var seat in Seats)
        {
            Collider collider = null;
            if (seat.currentPatient)
            {
                collider = seat.currentPatient.GetComponent<Collider>();
                if (collider)
                {
                    collider.enabled = enable;
                }
            }
            collider = seat.GetComponent<Collider>();
            if (collider)
            {
                collider.enabled = enable || seat.currentPatient == null;
            }
        }
    }

    public override bool OnInteraction(HH_InteractiveObject dropped)
    {
        bool result = base.OnInteraction(dropped);
        if (result)
        {
            OnPatient.Invoke();
            if (HH_TutorialController.Instance)
                HH_TutorialController.Instance.OnSeatUsed();
            currentPatient.shouldLoseHealth = true;
            // Paired with the multiplication in OnPatientLeft, so every seating must be followed
            // by one leave.
            currentPatient.damageSpeedMultiplier /= HH_Constants.SeatDamageCoefficient;
            currentPatient.TurnOnIconCollider();
        }
        return result;
    }

    /// <summary>
    /// Patients under 70 get a (4, 1) offset, and their collider moves a further 2 so its total
    /// offset matches the adult value of 6. The last argument is true only on the first correction
    /// since the seat was emptied.
    /// </summary>
    protected override void CorrectPatientPosition(HH_Patient patient, bool assign)
    {        
        if (patient.height < 70)
        {
            isChild = true;
            patient.PositionCorrection(childDx, childDy, !positionCorrected);
            if (assign)
                patient.ColliderPositionCorrection(colliderDx - childDx, 0);
        }
        else if (assign)
            patient.ColliderPositionCorrection(colliderDx, 0);
        positionCorrected = true;
        base.CorrectPatientPosition(patient, assign);
    }

    /// <summary>
    /// Presses on an occupied seat go to the seated patient, so it can be picked up.
    /// </summary>
    public override void OnDown()
    {
        if (currentPatient)
            currentPatient.interactivePatient.OnDown();
        else
            base.OnDown();
    }

    public override bool SwitchPatientPosition(HH_Patient patient)
    {
        patient.SwitchPatientPosition(patientPosition, patientDirection);
        return true;
    }

    /// <summary>
    /// Reverses the offsets from CorrectPatientPosition: children get (-4, -1) and a collider shift
    /// of -2, adults a collider shift of -6. The patient then stands again before the base call
    /// clears currentPatient.
    /// </summary>
    public override void OnPatientLeft()
    {
        if (isChild)
        {
            isChild = false;
            currentPatient.PositionCorrection( -childDx, -childDy, true);
            currentPatient.ColliderPositionCorrection(childDx - colliderDx, 0);
        }
        else
        {
            currentPatient.ColliderPositionCorrection(-colliderDx, 0);
        }
        positionCorrected = false;
        currentPatient.damageSpeedMultiplier *= HH_Constants.SeatDamageCoefficient;
        currentPatient.TurnOffIconCollider();
        currentPatient.SwitchPatientPosition(PatientPosition.Stand, patientDirection);
        base.OnPatientLeft();
    }

    public override bool DoNotScale()
    {
        if (!HH_InteractionController.Instance.IsDragging)
        {
            return true;
        }
        return base.DoNotScale();
    }

}
