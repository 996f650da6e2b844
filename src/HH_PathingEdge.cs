using UnityEngine;

/// <summary>
/// Joins two vertices. An escalator edge is walked only from EscalatorStartVertex to
/// EscalatorFinishVertex.
/// </summary>
public class HH_PathingEdge : HH_PathingUnit {

    public HH_PathingVertex Vertex1;
    public HH_PathingVertex Vertex2;

    public bool isEscalator;
    public HH_Human.Direction escalatorDirection;
    public bool EscalatorFrom1To2 = true;
    [HideInInspector] public HH_PathingVertex EscalatorStartVertex;
    [HideInInspector] public HH_PathingVertex EscalatorFinishVertex;

    void Awake() {
        EscalatorStartVertex = EscalatorFrom1To2 ? Vertex1 : Vertex2;
        EscalatorFinishVertex = EscalatorFrom1To2 ? Vertex2 : Vertex1;
    }

    /// <summary>
    /// Measured flat (x, y), the way walkers measure how far they went along the edge.
    /// </summary>
    public float Length {
        get {
            return Vector2.Distance(Vertex1.position, Vertex2.position);
        }
    }

    public void HumanOn(bool on) {
    }

    public HH_PathingVertex ReturnNextVertex() {
        return EscalatorFinishVertex;
    }
}
