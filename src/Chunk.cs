/*
 * Builds and rebuilds one 10-by-10 square of terrain mesh that belongs to a TerrainFeature grid.
 * BuildChunk starts GenerateChunk on a worker thread. GenerateChunk copies edge vertices from
 * neighbours nearer the origin, merges them with the squares TerrainGenerator returns and raises
 * terrainGenerated. BuildChunk waits for that flag, then adds the mesh, renderer and collider on
 * the calling thread. In Update, a corner height edit is pushed into the matching corners of
 * adjacent chunks, and any corner or centre change runs UpdateChunk, which removes the components
 * and rebuilds from the current heights.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Threading;
using System.Linq;

[ExecuteInEditMode]
public class Chunk : MonoBehaviour
{
    /// <summary>
    /// Every vertex placed so far in this build, matched on x and z only, so a square corner
    /// landing on a known spot reuses that vertex and its height.
    /// </summary>
    List<Vector3> chunkVerticies = new List<Vector3>();
    List<List<Vector3>> chunkSquares = new List<List<Vector3>>();
    [HideInInspector]
    public TerrainFeature parentFeature;
    [HideInInspector]
    public MeshFilter chunkFilter;
    private MeshRenderer chunkRenderer;
    public float biomeHeightOffset;
    public float chunkHeightOffset = 0;
    [HideInInspector]
    public bool terrainGenerated = false;
    [HideInInspector]
    private bool initialized = false;
    public Material chunkMaterial;
    [HideInInspector]
    public Vector3 position;

    /// <summary>
    /// Side vertices in this chunk's local frame: x = 5 for xPosEdge, x = -5 for xNegEdge, z = 5
    /// and z = -5 for the z lists; a corner vertex sits in one x list and one z list. Later chunks
    /// copy these when they generate.
    /// </summary>
    [HideInInspector]
    public List<Vector3> xPosEdge = new List<Vector3>();
    [HideInInspector]
    public List<Vector3> xNegEdge = new List<Vector3>();
    
    [HideInInspector]
    public List<Vector3> zNegEdge = new List<Vector3>();
    [HideInInspector]
    public List<Vector3> zPosEdge = new List<Vector3>();

    /// <summary>
    /// Corner heights, indexed 0 = (+x, +z), 1 = (+x, -z), 2 = (-x, -z), 3 = (-x, +z), as the
    /// neighbour offsets in CheckCache show; they reach TerrainGenerator only on a rebuild through
    /// UpdateChunk.
    /// </summary>
    public float[] yPoints = new float[4];
    public Vector3 centerPoint = new Vector3(0, 0, 0);
    /// <summary>
    /// Last built corner heights and centre, compared each Update to spot edits.
    /// </summary>
    private float[] cachedYPoints = new float[4];
    private Vector3 cachedCP = new Vector3(0, 0, 0);

    /// <summary>
    /// Wraps the four live edge lists in a new list on each call, so clearing its items clears the
    /// fields themselves.
    /// </summary>
    private List<List<Vector3>> Edges
    {
        get
        {
            List<List<Vector3>> newList = new List<List<Vector3>>();
            newList.Add(xPosEdge);
            newList.Add(xNegEdge);
            newList.Add(zPosEdge);
            newList.Add(zNegEdge);
            return newList;
        }
    }

    [HideInInspector]
    public bool generating = true;

    /// <summary>
    /// When true a rebuild passes no midpoint to TerrainGenerator; when false centerPoint is
    /// passed.
    /// </summary>
    public bool simulateCenter = true;

    public void RegenerateMesh()
    {
        UpdateChunk();
    }

    /// <summary>
    /// With ExecuteInEditMode this also runs in the editor, so editing yPoints or centerPoint in
    /// the Inspector rebuilds the chunk.
    /// </summary>
    void Update()
    {
        // CheckCache runs first, so a corner changed in the same frame as the centre point still
        // reaches the neighbours before the cache is overwritten.
        if (CheckCache() || cachedCP != centerPoint)
        {
            cachedCP = centerPoint;
            // The cache is refreshed before rebuilding, so the next Update sees no change unless
            // the heights move again.
            UpdateCache();
            UpdateChunk();
        }
    }

    /// <summary>
    /// Reports whether any corner differs from the cache, and copies each changed corner into the
    /// matching corner of up to three chunks sharing that point. Example: corner 0 is corner 3 of
    /// the chunk at x + 10, corner 1 of the chunk at z + 10 and corner 2 of the chunk at x + 10, z
    /// + 10. Those chunks see a change on their next Update and rebuild; the value they write back
    /// equals this chunk's refreshed cache, so it counts as no change here.
    /// </summary>
    private bool CheckCache()
    {
        bool changed = false;
        for(int i = 0; i < 4; i++)
        {
            if(yPoints[i] != cachedYPoints[i])
            {
                Chunk xNeighbor = null;
                Chunk zNeighbor = null;
                Chunk diagonalNeighbor = null;

                switch(i)
                {
                    case 0:
                        // A neighbour absent from the list, as at the grid border, stays null and
                        // is skipped.
                        for (int f = 0; f < parentFeature.chunks.Count; f++)
                        {
                            if (parentFeature.chunks[f].position == new Vector3(position.x + 10, 0, position.z))
                            {
                                xNeighbor = parentFeature.chunks[f];
                            }
                            else if (parentFeature.chunks[f].position == new Vector3(position.x, 0, position.z + 10))
                            {
                                zNeighbor = parentFeature.chunks[f];
                            }
                            else if (parentFeature.chunks[f].position == new Vector3(position.x + 10, 0, position.z + 10))
                            {
                                diagonalNeighbor = parentFeature.chunks[f];
                            }
                        }
                        if (xNeighbor != null)
                        {
                            xNeighbor.yPoints[3] = yPoints[i];
                        }
                        if (zNeighbor != null)
                        {
                            zNeighbor.yPoints[1] = yPoints[i];
                        }
                        if (diagonalNeighbor != null)
                        {
                            diagonalNeighbor.yPoints[2] = yPoints[i];
                        }
                        break;
                    case 1:
                        for (int f = 0; f < parentFeature.chunks.Count; f++)
                        {
                            if (parentFeature.chunks[f].position == new Vector3(position.x + 10, 0, position.z))
                            {
                                xNeighbor = parentFeature.chunks[f];
                            }
                            else if (parentFeature.chunks[f].position == new Vector3(position.x, 0, position.z - 10))
                            {
                                zNeighbor = parentFeature.chunks[f];
                            }
                            else if (parentFeature.chunks[f].position == new Vector3(position.x + 10, 0, position.z - 10))
                            {
                                diagonalNeighbor = parentFeature.chunks[f];
                            }
                        }
                        if (xNeighbor != null)
                        {
                            xNeighbor.yPoints[2] = yPoints[i];
                        }
                        if (zNeighbor != null)
                        {
                            zNeighbor.yPoints[0] = yPoints[i];
                        }
                        if (diagonalNeighbor != null)
                        {
                            diagonalNeighbor.yPoints[3] = yPoints[i];
                        }
                        break;
                    case 2:
                        for (int f = 0; f < parentFeature.chunks.Count; f++)
                        {
                            if (parentFeature.chunks[f].position == new Vector3(position.x - 10, 0, position.z))
                            {
                                xNeighbor = parentFeature.chunks[f];
                            }
                            else if (parentFeature.chunks[f].position == new Vector3(position.x, 0, position.z - 10))
                            {
                                zNeighbor = parentFeature.chunks[f];
                            }
                            else if (parentFeature.chunks[f].position == new Vector3(position.x - 10, 0, position.z - 10))
                            {
                                diagonalNeighbor = parentFeature.chunks[f];
                            }
                        }
                        if (xNeighbor != null)
                        {
                            xNeighbor.yPoints[1] = yPoints[i];
                        }
                        if (zNeighbor != null)
                        {
                            zNeighbor.yPoints[3] = yPoints[i];
                        }
                        if (diagonalNeighbor != null)
                        {
                            diagonalNeighbor.yPoints[0] = yPoints[i];
                        }
                        break;
                    case 3:
                        for (int f = 0; f < parentFeature.chunks.Count; f++)
                        {
                            if (parentFeature.chunks[f].position == new Vector3(position.x - 10, 0, position.z))
                            {
                                xNeighbor = parentFeature.chunks[f];
                            }
                            else if (parentFeature.chunks[f].position == new Vector3(position.x, 0, position.z + 10))
                            {
                                zNeighbor = parentFeature.chunks[f];
                            }
                            else if (parentFeature.chunks[f].position == new Vector3(position.x - 10, 0, position.z + 10))
                            {
                                diagonalNeighbor = parentFeature.chunks[f];
                            }
                        }
                        if (xNeighbor != null)
                        {
                            xNeighbor.yPoints[0] = yPoints[i];
                        }
                        if (zNeighbor != null)
                        {
                            zNeighbor.yPoints[2] = yPoints[i];
                        }
                        if (diagonalNeighbor != null)
                        {
                            diagonalNeighbor.yPoints[1] = yPoints[i];
                        }
                        break;
                }

                changed = true;
            }
        }

        return changed;
    }

    private void UpdateCache()
    {
        for(int i = 0; i < 4; i++)
        {
            cachedYPoints[i] = yPoints[i];
        }
    }

    /// <summary>
    /// Blocks the caller until the chunk is built: the first pass starts GenerateChunk on a new
    /// thread, then the loop sleeps 1 ms per pass until terrainGenerated is set. points and
    /// midpoint are null on a first build, which makes GenerateChunk copy edges from neighbours; a
    /// rebuild passes the corner heights and optionally the centre.
    /// </summary>
    public void BuildChunk(float[] points = null, Vector3? midpoint = null)
    {
        while (generating)
        {
            if (!initialized)
            {
                Thread thread = new Thread(new ParameterizedThreadStart((System.Object p) =>
               {
                   GenerateChunk(points, midpoint);
               }));
               
                thread.Start();
                initialized = true;
            }
            if (terrainGenerated)
            {
                terrainGenerated = false;
                // Clearing generating ends the loop and releases a later chunk waiting on this one
                // in GenerateChunk.
                generating = false;
                chunkRenderer = gameObject.AddComponent<MeshRenderer>();
                chunkFilter = gameObject.AddComponent<MeshFilter>();
                CreateTileMesh();
            }
            Thread.Sleep(1);
        }
    }

    /// <summary>
    /// Runs on the worker thread. The parameter yPoints hides the field, so a first build sees null
    /// here whatever the field holds. The chunk at local (0, 0) copies nothing; any other first
    /// build takes the facing edges of the one or two neighbours one step nearer the origin.
    /// </summary>
    void GenerateChunk(float[] yPoints = null, Vector3? midpoint = null)
    {
        if (position.x != 0 || position.z != 0)
        {
            if (yPoints == null)
            {
                // Waits on the chunk built just before this one, the one before it in the
                // feature's list, so edges from chunks built earlier are ready before being copied.
                Chunk prevChunk = parentFeature.chunks[parentFeature.chunks.IndexOf(this)-1];
                while (prevChunk.generating)
                {
                    Thread.Sleep(5);
                }
                // One step toward the origin on each non-zero axis; subtracting a negative step
                // moves up. Example: (-20, 0, 30) gives (-10, 0, 30) and (-20, 0, 20).
                List<Vector3> predecessors = new List<Vector3>();
                if(position.x == 0)
                {
                    if(position.z < 0)
                    {
                        predecessors.Add(position - new Vector3(0, 0, -10));
                    }
                    else if(position.z > 0)
                    {
                        predecessors.Add(position - new Vector3(0, 0, 10));
                    }
                }
                else if(position.z == 0)
                {
                    if(position.x < 0)
                    {
                        predecessors.Add(position - new Vector3(-10, 0, 0));
                    }
                    else if (position.x > 0)
                    {
                        predecessors.Add(position - new Vector3(10, 0, 0));
                    }
                }
                else
                {
                    if(position.x > 0)
                    {
                        predecessors.Add(position - new Vector3(10, 0, 0));
                    }
                    else if(position.x < 0)
                    {
                        predecessors.Add(position - new Vector3(-10, 0, 0));
                    }
                    if(position.z > 0)
                    {
                        predecessors.Add(position - new Vector3(0, 0, 10));
                    }
                    else if(position.z < 0)
                    {
                        predecessors.Add(position - new Vector3(0, 0, -10));
                    }
                }
                predecessors.ForEach((p) =>
                {
                    // Each predecessor must already be registered under its position; the
                    // dictionary indexer throws on a missing key.
                    Chunk otherChunk = Map.chunkDictionary[p];
                    // The facing edge is shifted 10 units into this chunk's frame with its height
                    // kept, so the seam matches. Example: (5, 2, 1) on the xPosEdge of the chunk
                    // 10 lower on x becomes (-5, 2, 1) on this xNegEdge.
                    if(p.x != position.x)
                    {
                        if(p.x > position.x)
                        {
                            otherChunk.xNegEdge.ForEach((n) =>
                            {
                                xPosEdge.Add(new Vector3(n.x + 10, n.y, n.z));
                            });
                        }
                        else
                        {
                            otherChunk.xPosEdge.ForEach((n) =>
                            {
                                xNegEdge.Add(new Vector3(n.x - 10, n.y, n.z));
                            });
                        }
                    }
                    if(p.z != position.z)
                    {
                        if(p.z > position.z)
                        {
                            otherChunk.zNegEdge.ForEach((n) =>
                            {
                                zPosEdge.Add(new Vector3(n.x, n.y, n.z + 10));
                            });
                        }
                        else
                        {
                            otherChunk.zPosEdge.ForEach((n) =>
                            {
                                zNegEdge.Add(new Vector3(n.x, n.y, n.z - 10));
                            });
                        }
                    }
                });
            }
        }
        // Copied edge vertices go in first, so the matching below prefers them to freshly
        // generated heights at the same x and z.
        xPosEdge.ForEach((p) =>
        {
            chunkVerticies.Add(p);
        });
        xNegEdge.ForEach((p) =>
        {
            chunkVerticies.Add(p);
        });
        zPosEdge.ForEach((p) =>
        {
            chunkVerticies.Add(p);
        });
        zNegEdge.ForEach((p) =>
        {
            chunkVerticies.Add(p);
        });

        List<List<Vector3>> squares = TerrainGenerator.InitializeTileVerticies(biomeHeightOffset, this, yPoints, midpoint);
        for (int i = 0; i < squares.Count; i++)
        {
            for (int f = 0; f < squares[i].Count; f++)
            {
                // When a match is found the square takes that exact vertex, so the point has one
                // value that CreateTileMesh gives a single index.
                List<Vector3> existingVerts = chunkVerticies.FindAll((g) => { return (g.x == squares[i][f].x && g.z == squares[i][f].z); });
                if (existingVerts.Count == 0)
                {
                    chunkVerticies.Add(squares[i][f]);
                }
                else
                {
                    squares[i][f] = existingVerts[0];
                }
                // Sorted into edge lists by exact local coordinate; (5, y, -5) goes into both
                // xPosEdge and zNegEdge.
                if (squares[i][f].x == 5)
                {
                    xPosEdge.Add(squares[i][f]);
                }
                else if(squares[i][f].x == -5)
                {
                    xNegEdge.Add(squares[i][f]);
                }
                if(squares[i][f].z == 5)
                {
                    zPosEdge.Add(squares[i][f]);
                }
                else if (squares[i][f].z == -5)
                {
                    zNegEdge.Add(squares[i][f]);
                }
            }
        }
        chunkSquares = squares;
        // Set last, because BuildChunk reads chunkSquares as soon as it sees this flag.
        terrainGenerated = true;
    }

    /// <summary>
    /// Numbers each distinct vertex in first-seen order, keyed on the exact Vector3, passes squares
    /// and index map to TerrainGenerator for triangles and mesh setup, then applies chunkMaterial
    /// and adds a MeshCollider. It relies on chunkRenderer and chunkFilter added by BuildChunk.
    /// Squares sharing a corner with identical values share one index; values differing at all get
    /// two.
    /// </summary>
    void CreateTileMesh()
    {
        List<int> triangles = new List<int>();
        Dictionary<Vector3, int> verticyLookup = new Dictionary<Vector3, int>();
        chunkSquares.ForEach((p) =>
        {
            p.ForEach((f) =>
            {
                if (!verticyLookup.ContainsKey(f))
                {
                    verticyLookup.Add(f, verticyLookup.Count);
                }
            });
        });
        foreach (List<Vector3> square in chunkSquares)
        {
            TerrainGenerator.GenerateTrianglesFromQuads(square, ref verticyLookup, ref triangles);
        }
        TerrainGenerator.MeshSetup(this, verticyLookup, ref triangles);
        chunkRenderer.material = chunkMaterial;
        gameObject.AddComponent<MeshCollider>();
    }

    /// <summary>
    /// Rebuilds in place: resets the flags so BuildChunk starts a new thread, removes the old
    /// components with DestroyImmediate, which also works in edit mode, and empties the vertex and
    /// edge lists. The heights are always passed, so GenerateChunk skips edge copying and does not
    /// read Map.chunkDictionary; chunkSquares is replaced when generation finishes.
    /// </summary>
    void UpdateChunk()
    {
        // Removed by position, the key Generate added it under.
        Map.chunkDictionary.Remove(position);
        terrainGenerated = false;
        initialized = false;
        generating = true;

        DestroyImmediate(gameObject.GetComponent<MeshRenderer>());
        DestroyImmediate(gameObject.GetComponent<MeshFilter>());
        DestroyImmediate(gameObject.GetComponent<MeshCollider>());
        chunkVerticies.Clear();
        // The worker thread gets its own copy of the heights, so later edits to the field don't
        // reach a build in progress.
        List<float> newYPoints = yPoints.ToList();
        Edges.ForEach((p) =>
        {
            p.Clear();
        });
        if (simulateCenter == false)
        {
            BuildChunk(newYPoints.ToArray(), centerPoint);
        }
        else
        {
            BuildChunk(newYPoints.ToArray());
        }
        
    }
}
