/*
 * Builds the vertex grid for one 10-by-10 terrain tile and turns it into a mesh.
 * InitializeTileVerticies sets the four corner heights, either from given values or from the
 * touching edges of neighboring chunks read from Map.chunkDictionary, then quarters the square
 * repeatedly through InitializeASquare into a list of small quads. GenerateTrianglesFromQuads
 * turns one quad into two triangles by looking its points up in a Vector3-to-index dictionary that
 * the caller fills, and MeshSetup writes that dictionary's keys and the triangle list into the
 * chunk's mesh with upward normals and tile-wide UVs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TerrainGenerator {
    //Set biomeofsetto be the bounds of the Y Axis of the quad for now.
    public static List<List<Vector3>> InitializeTileVerticies(float biomeOffset, Chunk chunk, float[] inYs = null, Vector3? inMidPoint = null) {
        // Returns 4 * 4^terrainResolution quads: the first split makes 4, and each of the
        // terrainResolution passes below quarters every quad again, so a resolution of 2 gives 4,
        // then 16, then 64, and a resolution of 0 gives 4.
        int totalDivisions = Map.terrainResolution;

        // Corners are listed as NE (+x, +z), SE, SW, NW of a tile spanning -5 to 5 on x and z; the
        // corner index numbers used for edge matching below depend on this order.
        List<Vector3> initialPoints = new List<Vector3>() { new Vector3(5f, 0f, 5f), new Vector3(5f, 0f, -5f), new Vector3(-5f, 0f, -5f), new Vector3(-5f, 0f, 5f) };
        // Given heights must hold at least four values, read in the same corner order; when they
        // are given, neighbors are not consulted.
        if (inYs != null) {
            initialPoints[0] = new Vector3(initialPoints[0].x, inYs[0], initialPoints[0].z);
            initialPoints[1] = new Vector3(initialPoints[1].x, inYs[1], initialPoints[1].z);
            initialPoints[2] = new Vector3(initialPoints[2].x, inYs[2], initialPoints[2].z);
            initialPoints[3] = new Vector3(initialPoints[3].x, inYs[3], initialPoints[3].z);
        } else {
            initialPoints[0] = new Vector3(initialPoints[0].x, biomeOffset, initialPoints[0].z);
            initialPoints[1] = new Vector3(initialPoints[1].x, biomeOffset, initialPoints[1].z);
            initialPoints[2] = new Vector3(initialPoints[2].x, biomeOffset, initialPoints[2].z);
            initialPoints[3] = new Vector3(initialPoints[3].x, biomeOffset, initialPoints[3].z);

            // Only neighbors one tile (10 units) closer to the origin on each axis are looked up.
            // Example: a chunk at (20,0,-10) checks (10,0,-10) and (20,0,0); a chunk on an axis
            // checks one neighbor; the chunk at the origin checks none, so every corner stays at
            // biomeOffset.
            List<Vector3> nodesFound = new List<Vector3>();
            if (chunk.position.x == 0) {
                if (chunk.position.z < 0) {
                    // Subtracting a negative offset moves toward zero: a chunk at z -10 looks up z
                    // 0.
                    nodesFound.Add(chunk.position - new Vector3(0, 0, -10));
                }
                else if (chunk.position.z > 0) {
                    nodesFound.Add(chunk.position - new Vector3(0, 0, 10));
                }
            }
            else if (chunk.position.z == 0) {
                if (chunk.position.x < 0) {
                    nodesFound.Add(chunk.position - new Vector3(-10, 0, 0));
                }
                else if (chunk.position.x > 0) {
                    nodesFound.Add(chunk.position - new Vector3(10, 0, 0));
                }
            }
            else {
                if (chunk.position.x > 0) { nodesFound.Add(chunk.position - new Vector3(10, 0, 0)); }
                else if (chunk.position.x < 0) { nodesFound.Add(chunk.position - new Vector3(-10, 0, 0)); }
                if (chunk.position.z > 0) { nodesFound.Add(chunk.position - new Vector3(0, 0, 10)); }
                else if (chunk.position.z < 0) { nodesFound.Add(chunk.position - new Vector3(0, 0, -10)); }
            }
            // A neighbor on the +x side gives its negative-x edge to corners 0 and 1 (x = 5), and
            // one on the -x side gives its positive-x edge to corners 3 and 2 (x = -5); the z
            // cases match corners 0 and 3, or 1 and 2, the same way.
            nodesFound.ForEach(p => {
                Chunk foundChunkNeighbor = Map.chunkDictionary[p];
                if (p.x != chunk.position.x) {
                    if (p.x > chunk.position.x) {
                        YIndexFinder(ref initialPoints, true, foundChunkNeighbor.xNegEdge, new int[] { 0, 1 });
                    }
                    else {
                        YIndexFinder(ref initialPoints, true, foundChunkNeighbor.xPosEdge, new int[] { 3, 2 });
                    }
                }
                if (p.z != chunk.position.z) {
                    if (p.z > chunk.position.z) {
                        YIndexFinder(ref initialPoints, false, foundChunkNeighbor.zNegEdge, new int[] { 0, 3 });
                    }
                    else {
                        YIndexFinder(ref initialPoints, false, foundChunkNeighbor.zPosEdge, new int[] { 1, 2 });
                    }
                }
            });
        }
        // The first split centers on inMidPoint when one is given, so the height of the tile's
        // middle can be set from outside; every later split centers on the average of its quad's
        // corners.
        List<List<Vector3>> toDivide = InitializeASquare(initialPoints, biomeOffset / 2, inMidPoint);
        for (int i = totalDivisions; i > 0; i--) {
            // The copy lets toDivide be cleared and refilled while the quads from the previous
            // pass are still being walked.
            List<List<Vector3>> toDivideReference = new List<List<Vector3>>(toDivide);
            toDivide.Clear();
            foreach (List<Vector3> list in toDivideReference) {
                List<List<Vector3>> divided = InitializeASquare(list, biomeOffset);
                foreach (List<Vector3> dividedList in divided) {
                    toDivide.Add(dividedList);
                }
            }
        }
        return toDivide;
    }

    /// <summary>
    /// For each listed corner, copies the height of the neighbor's edge vertices that lie on the
    /// touching side: a corner with x &lt; 0 (or z &lt; 0) takes vertices at 5, otherwise vertices
    /// at -5. Each matching vertex overwrites the height, so the last one in the edge list decides
    /// it, and the two corners of one side end up with the same height; with no match the corner
    /// keeps its height.
    /// </summary>
    private static void YIndexFinder(ref List<Vector3> corners, bool xDriven, List<Vector3> correspondingEdge, int[] indexes) {
        for (int i = 0; i < indexes.Length; i++) {
            if (xDriven) {
                foreach (Vector3 toInterogate in correspondingEdge) {
                    if (corners[indexes[i]].x < 0) {
                        if (toInterogate.x == 5) {
                            corners[indexes[i]] = new Vector3(corners[indexes[i]].x, toInterogate.y, corners[indexes[i]].z);
                        }
                    }
                    else {
                        if (toInterogate.x == -5) {
                            corners[indexes[i]] = new Vector3(corners[indexes[i]].x, toInterogate.y, corners[indexes[i]].z);
                        }
                    }
                }
            }
            else {
                foreach (Vector3 toInterogate in correspondingEdge) {
                    if (corners[indexes[i]].z < 0) {
                        if (toInterogate.z == 5) {
                            corners[indexes[i]] = new Vector3(corners[indexes[i]].x, toInterogate.y, corners[indexes[i]].z);
                        }
                    }
                    else {
                        if (toInterogate.z == -5) {
                            corners[indexes[i]] = new Vector3(corners[indexes[i]].x, toInterogate.y, corners[indexes[i]].z);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Initialize the 4 new squares from a square after the first is divided
    /// </summary>
    /// <param name="squareCoordinates">Square Coordinates that were passed in will determine to midpoint.
    /// Offsets will be based on this</param>
    private static List<List<Vector3>> InitializeASquare(List<Vector3> squareCoordinates, float biomeOffset, Vector3? inMidpoint = null) {
        // Splits one quad into four around a center point: each corner is sorted into a compass
        // slot by comparing it with the center, edge midpoints are averaged from adjacent corners,
        // and each returned quad lists its corner, an edge midpoint, the center, then the other
        // edge midpoint.
        Vector3 midpoint;
        if (inMidpoint == null) {
            // Averaging also sets the center's height to the mean of the four corner heights; for
            // example, corners at heights 0, 0, 2 and 2 give 1.
            midpoint = AverageVectors(squareCoordinates);
        }
        else {
            midpoint = (Vector3)inMidpoint;
        }
        Vector3 northEast = new Vector3();
        Vector3 northWest = new Vector3();
        Vector3 southEast = new Vector3();
        Vector3 southWest = new Vector3();
        // Comparisons are strict, so a point level with the center on x or z fills no slot, and
        // that slot stays at the zero vector. Because slots are chosen by position, the order of
        // the input points does not matter, which lets the rotated lists returned below be split
        // again.
        foreach (Vector3 coords in squareCoordinates) {
            //Get the NorthEastern Corner
            if (coords.x > midpoint.x && coords.z > midpoint.z) {
                northEast = coords;
            }
            //Get the SouthEastern Corner
            else if (coords.x > midpoint.x && coords.z < midpoint.z) {
                southEast = coords;
            }
            //Get the NorthWestern Corner
            else if (coords.x < midpoint.x && coords.z > midpoint.z) {
                northWest = coords;
            }
            //Get the SouthWestern Corner
            else if (coords.x < midpoint.x && coords.z < midpoint.z) {
                southWest = coords;
            }
        }
        // Each edge midpoint takes the average height of its two corners, so a split adds no new
        // height variation beyond the center point.
        Vector3 northNeighbor = AverageVectors(northWest, northEast);
        Vector3 eastNeighbor = AverageVectors(northEast, southEast);
        Vector3 southNeighbor = AverageVectors(southEast, southWest);
        Vector3 westNeighbor = AverageVectors(southWest, northWest);

        // Each list runs clockwise when seen from above (+y) and keeps its outer corner at index 0
        // and the center at index 2, which GenerateTrianglesFromQuads relies on to cut along the
        // corner-to-center diagonal.
        List<Vector3> upperSquareLeft = new List<Vector3>() {
                    northWest,
                    northNeighbor,
                    midpoint,
                    westNeighbor
                };
        List<Vector3> upperSquareRight = new List<Vector3>() {
                    northEast,
                    eastNeighbor,
                    midpoint,
                    northNeighbor
                };
        List<Vector3> bottomSquareLeft = new List<Vector3>() {
                    southWest,
                    westNeighbor,
                    midpoint,
                    southNeighbor
                };
        List<Vector3> bottomSquareRight = new List<Vector3>() {
                    southEast,
                    southNeighbor,
                    midpoint,
                    eastNeighbor
                };

        return new List<List<Vector3>>() { upperSquareLeft, upperSquareRight, bottomSquareLeft, bottomSquareRight };
    }

    //AVERAGE VECTORS FUNCTION
    private static Vector3 AverageVectors(Vector3 vec1, Vector3 vec2) {
        // Wraps the two points in a list so that the list overload does the averaging.
        List<Vector3> vectorsToAverage = new List<Vector3>();
        vectorsToAverage.Add(vec1);
        vectorsToAverage.Add(vec2);
        return AverageVectors(vectorsToAverage);
    }

    /// <summary>
    /// Sums each axis and divides by the count; an empty list divides zero by zero and yields NaN
    /// components.
    /// </summary>
    private static Vector3 AverageVectors(List<Vector3> vectorsToAverage) {
        float averageX = 0;
        float averageY = 0;
        float averageZ = 0;
        foreach (Vector3 vec in vectorsToAverage) {
            averageX += vec.x;
            averageY += vec.y;
            averageZ += vec.z;
        }
        averageX /= vectorsToAverage.Count;
        averageZ /= vectorsToAverage.Count;
        averageY /= vectorsToAverage.Count;
        return new Vector3(averageX, averageY, averageZ);
    }

    /// <summary>
    /// Looks up the vertex indices of a quad's corners and adds them as 2 new triangles
    /// </summary>
    /// <param name="squareCoords">Four sets of coordinates from which I will build 2 triangles.</param>
    public static void GenerateTrianglesFromQuads(List<Vector3> squareCoords, ref Dictionary<Vector3, int> verticeLookup, ref List<int> newTriangles) {
        //First triangle is UpperRight -> LowerLeft -> LowerRight
        //Second triangle is LowerLeft -> UpperRight -> UpperLeft
        List<Vector3> triangle1 = new List<Vector3>() { squareCoords[2], squareCoords[3], squareCoords[0] };
        // Both triangles share squareCoords[0] and [2], and each keeps the quad's cyclic order, so
        // both face the same way as the quad.
        CreateNewTriangle(triangle1, ref verticeLookup, ref newTriangles);

        List<Vector3> triangle2 = new List<Vector3>() { squareCoords[0], squareCoords[1], squareCoords[2] };
        CreateNewTriangle(triangle2, ref verticeLookup, ref newTriangles);
    }

    /// <summary>
    /// Appends the three vertex indices in the order given, which fixes the triangle's facing. Keys
    /// match only on exactly equal coordinates, and a point missing from the lookup makes the
    /// dictionary indexer throw KeyNotFoundException, so every quad point must be registered first.
    /// </summary>
    private static void CreateNewTriangle(List<Vector3> coordinates, ref Dictionary<Vector3, int> verticyLookup, ref List<int> newTriangles) {
        newTriangles.Add(verticyLookup[coordinates[0]]);
        newTriangles.Add(verticyLookup[coordinates[1]]);
        newTriangles.Add(verticyLookup[coordinates[2]]);
    }

    /// <summary>
    /// Takes Into Account the finalized triangle list and verticy lookup to attach to chunk's mesh and do calculations to meshcollider
    /// </summary>
    public static void MeshSetup(Chunk chunk, Dictionary<Vector3, int> verticyRefrence, ref List<int> newTriangles) {
        // Vertices come from the lookup's keys in enumeration order, so each stored index must
        // equal its key's position in that order, or the triangles will point at the wrong
        // vertices.
        Mesh mesh = new Mesh();
        mesh.name = "Generated Terrain Mesh";
        chunk.chunkFilter.mesh = mesh;
        // Vertices are set before triangles because Unity rejects triangle indices beyond the
        // mesh's current vertex count.
        mesh.vertices = verticyRefrence.Keys.ToArray();
        mesh.triangles = newTriangles.ToArray();

        //Normals Calculation...to make Lighting look awesome
        Vector3[] normals = new Vector3[verticyRefrence.Count];
        for (int i = 0; i < normals.Length; i++) {
            // Every normal points straight up, so lighting ignores the terrain's slope.
            normals[i] = Vector3.up;
        }
        mesh.normals = normals;
        Vector2[] UV = new Vector2[verticyRefrence.Count];
        Vector3[] vertices = mesh.vertices;
        // Example: a vertex at x -5, z 0 maps to UV (0, 0.5), and one at x 5, z 5 maps to (1, 1).
        for (int i = 0; i < UV.Length; i++) {
            // The tile's x and z, -5 to 5, span the texture once.
            UV[i] = new Vector2((vertices[i].x + 5) / 10, (vertices[i].z + 5) / 10);
        }
        mesh.uv = UV;

        //Mesh Collider Calculation
        if (chunk.gameObject.GetComponent<MeshCollider>() != null) {
            // Destroy takes effect at the end of the frame, so the old collider still exists for
            // the rest of this frame.
            GameObject.Destroy(chunk.gameObject.GetComponent<MeshCollider>());
        }
    }
}
