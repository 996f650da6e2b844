using UnityEngine;

/// <summary>
/// Lets the player drag the patient on the same object to seats, beds and cabinets.
/// </summary>
public class HH_InteractivePatient : HH_InteractiveObject {

    public static bool allBlocked;

    /// <summary>
    /// Patients follow the patientsBlocked switch of StopTime, not the exception object, so a
    /// tutorial can stop time and still let patients be dragged to its one receiver. While blocked
    /// they neither lose nor gain health.
    /// </summary>
    public new bool Blocked {
        get {
            return allBlocked;
        }
    }

    protected override void Awake() {
        base.Awake();
        Interaction = HH_InteractionType.Dragging;
    }

    public HH_Patient GetPatient() {
        return GetComponent<HH_Patient>();
    }

    public override void OnDown() {
        if (Blocked || !GetPatient().Draggable()) {
            return;
        }

        if (OnDownImmediately != null) {
            OnDownImmediately();
        }

        collider.enabled = false;
        HH_InteractionController.Instance.Dragging = this;
        OnDragging();
    }

    public override void OnDragging() {
        HH_Patient patient = GetPatient();
        patient.dragging = true;
        patient.SetDraggingAnimation();
    }

    public override void OnDropped() {
        GetPatient().Dropped();
    }
}
