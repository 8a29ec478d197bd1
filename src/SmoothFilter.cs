/*
 * Smooths mesh vertex positions. laplacianFilter moves each vertex to the average of the neighbour
 * positions that MeshUtils reports for it. hcFilter runs that pass first and then pulls each
 * result back by a blend of its own offset and its neighbours' offsets. Both methods take the
 * triangle index array t only to pass it to the neighbour lookups, and both return a new array
 * without writing to their inputs.
 */
using System.Collections.Generic;
using UnityEngine;

public class SmoothFilter : MonoBehaviour {
    /// <summary>
    /// Neighbours are always looked up and read from the unmodified sv, never from
    /// smoothedVertices, so results do not depend on vertex order. A vertex with no neighbours
    /// keeps its position from the clone.
    /// </summary>
    public static Vector3[] laplacianFilter(Vector3[] sv, int[] t) {
        Vector3[] smoothedVertices = (Vector3[])sv.Clone();
        List<Vector3> listOfAdjacent = new List<Vector3>();
        float sumOfVerticesX = 0, sumOfVerticesY = 0, sumOfVerticesZ = 0;

        for (int i = 0; i < sv.Length; i++) {
            listOfAdjacent = MeshUtils.findAdjacentNeighbors(sv, t, sv[i]);

            // The count check guards the divisions below. Example: neighbours (0,0,0) and (2,4,0)
            // put the vertex at (1,2,0).
            if (listOfAdjacent.Count != 0) {
                sumOfVerticesX = 0;
                sumOfVerticesY = 0;
                sumOfVerticesZ = 0;
                for (int j = 0; j < listOfAdjacent.Count; j++) {
                    sumOfVerticesX += listOfAdjacent[j].x;
                    sumOfVerticesY += listOfAdjacent[j].y;
                    sumOfVerticesZ += listOfAdjacent[j].z;
                }
                smoothedVertices[i].x = sumOfVerticesX / listOfAdjacent.Count;
                smoothedVertices[i].y = sumOfVerticesY / listOfAdjacent.Count;
                smoothedVertices[i].z = sumOfVerticesZ / listOfAdjacent.Count;
            }
        }
        return smoothedVertices;
    }

    /// <summary>
    /// pv is indexed with the same indexes as sv, so it needs at least sv.Length entries. alpha
    /// weighs pv against sv when measuring how far the plain average moved each vertex. beta weighs
    /// a vertex's own offset against the mean offset of its neighbours.
    /// </summary>
    public static Vector3[] hcFilter(Vector3[] sv, Vector3[] pv, int[] t, float alpha, float beta) {
        Vector3[] smoothedVertices = new Vector3[sv.Length];
        Vector3[] differenceVertices = new Vector3[sv.Length];
        smoothedVertices = laplacianFilter(sv, t);

        for (int i = 0; i < smoothedVertices.Length; i++) {
            // Example with alpha 0: the offset is just the smoothed position minus sv, so a vertex
            // moved from x=3 to x=1 gets an offset of -2.
            differenceVertices[i].x = smoothedVertices[i].x - (alpha * pv[i].x + (1f - alpha) * sv[i].x);
            differenceVertices[i].y = smoothedVertices[i].y - (alpha * pv[i].y + (1f - alpha) * sv[i].y);
            differenceVertices[i].z = smoothedVertices[i].z - (alpha * pv[i].z + (1f - alpha) * sv[i].z);
        }

        List<int> adjacentVertexIndexes = new List<int>();
        float newVertexCoordinateX = 0, newVertexCoordinateY = 0, newVertexCoordinateZ = 0;
        for (int i = 0; i < differenceVertices.Length; i++) {
            adjacentVertexIndexes.Clear();
            adjacentVertexIndexes = MeshUtils.findAdjacentNeighborIndexes(sv, t, sv[i]);
            newVertexCoordinateX = 0;
            newVertexCoordinateY = 0;
            newVertexCoordinateZ = 0;
            // Vertices without neighbours are not corrected. The Laplacian pass already left them
            // at their sv position.
            if (adjacentVertexIndexes.Count == 0) {
                continue;
            }

            for (int j = 0; j < adjacentVertexIndexes.Count; j++) {
                newVertexCoordinateX += differenceVertices[adjacentVertexIndexes[j]].x;
                newVertexCoordinateY += differenceVertices[adjacentVertexIndexes[j]].y;
                newVertexCoordinateZ += differenceVertices[adjacentVertexIndexes[j]].z;
            }

            // Example with beta 0.5, own offset -2 and two neighbours whose offsets sum to 2: x -=
            // 0.5*(-2) + 0.25*2, so x goes from 1 to 1.5.
            smoothedVertices[i].x -= beta * differenceVertices[i].x + (1f - beta) / (adjacentVertexIndexes.Count) * newVertexCoordinateX;
            smoothedVertices[i].y -= beta * differenceVertices[i].y + (1f - beta) / (adjacentVertexIndexes.Count) * newVertexCoordinateY;
            smoothedVertices[i].z -= beta * differenceVertices[i].z + (1f - beta) / (adjacentVertexIndexes.Count) * newVertexCoordinateZ;
        }

        return smoothedVertices;
    }
}
