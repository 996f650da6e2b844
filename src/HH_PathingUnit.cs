using UnityEngine;

/// <summary>
/// A place of the route graph a human can stand on: a vertex or an edge.
/// </summary>
public class HH_PathingUnit : MonoBehaviour {

    public bool canStopHere = true;

    public bool CanStopHere() {
        return canStopHere;
    }
}
