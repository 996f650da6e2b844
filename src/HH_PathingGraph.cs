using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The location's route graph: the edges placed under this object, plus the temporary ones a human
/// adds to start from the middle of an edge. Paths are shortest by edge length.
/// </summary>
public class HH_PathingGraph : MonoBehaviour {

    public static HH_PathingGraph Instance;

    public float EscalatorSpeed = HH_Constants.DefaultEscalatorSpeed;

    // On a special-priority path (a patient leaving angry or dead) a vertex held by another patient
    // costs this much more, so the leaver goes round the waiting line when there is another way.
    private const float OccupiedVertexCost = 10000f;

    private List<HH_PathingEdge> edges;
    private List<HH_PathingUnit> temporaryUnits = new List<HH_PathingUnit>();

    void Awake() {
        Instance = this;
        edges = new List<HH_PathingEdge>(GetComponentsInChildren<HH_PathingEdge>(true));
    }

    void OnDestroy() {
        Instance = null;
    }

    /// <summary>
    /// The third argument is false at every call site and changes nothing here.
    /// </summary>
    public HH_Path CalculatePath(HH_PathingVertex start, HH_PathingVertex finish, bool unused, bool specialPriority) {
        return FindPath(start, vertex => vertex == finish, specialPriority);
    }

    public HH_Path PathToClosestPassable(HH_PathingVertex start) {
        return FindPath(start, vertex => vertex != start && vertex.CanStopHere(), false);
    }

    public HH_PathingEdge GetPathingEdge(HH_PathingVertex a, HH_PathingVertex b) {
        foreach (HH_PathingEdge edge in edges) {
            if ((edge.Vertex1 == a && edge.Vertex2 == b) || (edge.Vertex1 == b && edge.Vertex2 == a)) {
                return edge;
            }
        }
        return null;
    }

    public void AddTemporaryVertex(HH_PathingVertex vertex) {
        temporaryUnits.Add(vertex);
    }

    public void AddTemporaryEdge(HH_PathingEdge edge) {
        edges.Add(edge);
        temporaryUnits.Add(edge);
    }

    public void ClearTemporaryUnits() {
        foreach (HH_PathingUnit unit in temporaryUnits) {
            edges.Remove(unit as HH_PathingEdge);
            Destroy(unit.gameObject);
        }
        temporaryUnits.Clear();
    }

    /// <summary>
    /// Dijkstra from start to the nearest vertex isTarget accepts; escalators are taken only from
    /// their start vertex. The path is empty when start is the target or no target is reachable.
    /// </summary>
    private HH_Path FindPath(HH_PathingVertex start, Predicate<HH_PathingVertex> isTarget, bool avoidOccupied) {
        Dictionary<HH_PathingVertex, float> cost = new Dictionary<HH_PathingVertex, float>();
        Dictionary<HH_PathingVertex, HH_PathingEdge> reachedBy = new Dictionary<HH_PathingVertex, HH_PathingEdge>();
        List<HH_PathingVertex> open = new List<HH_PathingVertex>();
        HashSet<HH_PathingVertex> done = new HashSet<HH_PathingVertex>();
        cost[start] = 0;
        open.Add(start);

        while (open.Count > 0) {
            HH_PathingVertex current = open[0];
            foreach (HH_PathingVertex vertex in open) {
                if (cost[vertex] < cost[current]) {
                    current = vertex;
                }
            }
            open.Remove(current);
            done.Add(current);
            if (isTarget(current)) {
                return BuildPath(start, current, reachedBy);
            }

            foreach (HH_PathingEdge edge in edges) {
                if (edge.Vertex1 != current && edge.Vertex2 != current) {
                    continue;
                }
                if (edge.isEscalator && edge.EscalatorStartVertex != current) {
                    continue;
                }
                HH_PathingVertex next = edge.Vertex1 == current ? edge.Vertex2 : edge.Vertex1;
                if (done.Contains(next)) {
                    continue;
                }
                float nextCost = cost[current] + edge.Length;
                if (avoidOccupied && next.occupiedByPatient) {
                    nextCost += OccupiedVertexCost;
                }
                float knownCost;
                if (cost.TryGetValue(next, out knownCost) && knownCost <= nextCost) {
                    continue;
                }
                if (!cost.ContainsKey(next)) {
                    open.Add(next);
                }
                cost[next] = nextCost;
                reachedBy[next] = edge;
            }
        }

        Debug.LogError("No path from " + start.name);
        return new HH_Path(new List<HH_PathingVertex>(), new List<HH_PathingEdge>());
    }

    private HH_Path BuildPath(HH_PathingVertex start, HH_PathingVertex finish,
                              Dictionary<HH_PathingVertex, HH_PathingEdge> reachedBy) {
        List<HH_PathingVertex> vertices = new List<HH_PathingVertex>();
        List<HH_PathingEdge> pathEdges = new List<HH_PathingEdge>();
        HH_PathingVertex vertex = finish;
        while (vertex != start) {
            HH_PathingEdge edge = reachedBy[vertex];
            vertices.Insert(0, vertex);
            pathEdges.Insert(0, edge);
            vertex = edge.Vertex1 == vertex ? edge.Vertex2 : edge.Vertex1;
        }
        if (vertices.Count > 0) {
            vertices.Insert(0, start);
        }
        return new HH_Path(vertices, pathEdges);
    }
}
