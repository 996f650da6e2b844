using System.Collections.Generic;

/// <summary>
/// Vertices from start to finish, with edges[i] joining list[i] and list[i + 1]. The walker starts
/// on list[0]; each GetNextVertex steps one vertex on, and GetNextEdge gives the edge just stepped.
/// </summary>
public class HH_Path {

    public List<HH_PathingVertex> list;
    private List<HH_PathingEdge> edges;
    private int current;

    public HH_Path(List<HH_PathingVertex> vertices, List<HH_PathingEdge> edges) {
        list = vertices;
        this.edges = edges;
    }

    public HH_PathingVertex GetNextVertex() {
        if (current + 1 >= list.Count) {
            return null;
        }
        current++;
        return list[current];
    }

    public HH_PathingEdge GetNextEdge() {
        return edges[current - 1];
    }

    public HH_PathingVertex GetNextAfterNextVertex() {
        return current + 1 < list.Count ? list[current + 1] : null;
    }
}
