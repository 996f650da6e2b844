/*
 * A route-graph vertex placed at its transform's position; HH_PathingGraph's special-priority
 * paths charge extra to enter one a patient holds.
 */
using System;
using UnityEngine;

public class HH_PathingVertex : HH_PathingUnit {

    public event Action<HH_PathingVertex> OnUnoccupied;

    private bool occupied;

    public Vector3 position {
        get {
            return transform.position;
        }
    }

    /// <summary>
    /// Freeing an occupied vertex raises OnUnoccupied.
    /// </summary>
    public bool occupiedByPatient {
        get {
            return occupied;
        }
        set {
            bool wasOccupied = occupied;
            occupied = value;
            // Raised only on a change from held to free, so setting false again raises nothing.
            if (wasOccupied && !occupied && OnUnoccupied != null) {
                OnUnoccupied(this);
            }
        }
    }

    public void NurseCheckIn() {
    }
}
