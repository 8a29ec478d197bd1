using System.Collections.Generic;
using UnityEngine;

public static class MeshUtils {
    // Vertices (by position) that share a triangle with the vertex at this position.
    public static List<Vector3> findAdjacentNeighbors(Vector3[] v, int[] t, Vector3 vertex) {
        List<Vector3> adjacent = new List<Vector3>();
        foreach (int i in findAdjacentNeighborIndexes(v, t, vertex)) {
            if (!adjacent.Contains(v[i])) {
                adjacent.Add(v[i]);
            }
        }
        return adjacent;
    }

    // Indexes of the vertices that share a triangle with the vertex at this position.
    public static List<int> findAdjacentNeighborIndexes(Vector3[] v, int[] t, Vector3 vertex) {
        List<int> adjacent = new List<int>();
        for (int i = 0; i + 2 < t.Length; i += 3) {
            for (int j = 0; j < 3; j++) {
                if (v[t[i + j]] == vertex) {
                    for (int k = 1; k < 3; k++) {
                        int n = t[i + (j + k) % 3];
                        if (v[n] != vertex && !adjacent.Contains(n)) {
                            adjacent.Add(n);
                        }
                    }
                }
            }
        }
        return adjacent;
    }
}
