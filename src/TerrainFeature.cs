/*
 * Creates and owns a 10-by-10 grid of Chunk objects under a container, builds their meshes one by
 * one and keeps their material in step with groundMaterial. Generate fills chunks and
 * Map.chunkDictionary, RegenerateChunkMeshes rebuilds every chunk, and Reset destroys them and
 * removes their keys.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class TerrainFeature : MonoBehaviour {

    [HideInInspector]
    public List<Chunk> chunks = new List<Chunk>();
    public Material groundMaterial;
    private Material updatedMaterial;
    [HideInInspector]
    public bool generated = false;

    public bool terrainLocked = false;

    public GameObject chunkContainer;
    public GameObject treeContainer;
    public GameObject rockContainer;

    public GameObject water;
    public int waterLevel = 0;

    public List<GameObject> treePrefabs = new List<GameObject>();
    public List<GameObject> rockPrefabs = new List<GameObject>();

    private void Update()
    {
        if(updatedMaterial != groundMaterial)
        {
            updatedMaterial = groundMaterial;
            UpdateFeatureMaterial();
        }
    }

    public void RegenerateChunkMeshes()
    {
        chunks.ForEach((p) =>
        {
            p.RegenerateMesh();
        });
    }

    private void UpdateFeatureMaterial()
    {
        chunks.ForEach((p) =>
        {
            p.gameObject.GetComponent<MeshRenderer>().material = updatedMaterial;
            p.chunkMaterial = updatedMaterial;
        });
    }

    /// <summary>
    /// Chunks sit 10 units apart from 0 to 90 on x and z, x-major, and are built in list order;
    /// each BuildChunk blocks until done, so the neighbours a chunk copies from are finished.
    /// Example: (10, 0, 20) is index 12 and copies from (0, 0, 20), index 2, and (10, 0, 10), index
    /// 11.
    /// </summary>
    public void Generate()
    {
        generated = true;
        int chunkNumber = 0;

        CheckForNullObjects();
        for(int i = 0; i < 10; i++)
        {
            for(int f = 0; f < 10; f++)
            {
                chunkNumber += 1;
                GameObject chunk = new GameObject("Chunk " + chunkNumber);
                chunk.tag = "Ground";
                Chunk chunkScript = chunk.AddComponent<Chunk>();
                chunkScript.parentFeature = this;
                chunk.transform.position = new Vector3(i * 10, 0, f * 10);
                chunk.transform.parent = chunkContainer.transform;
                // Read after parenting, so it is relative to chunkContainer; this is the
                // dictionary key.
                chunkScript.position = chunk.transform.localPosition;
                chunkScript.chunkMaterial = groundMaterial;
                chunks.Add(chunkScript);
            }
        }

        chunks.ForEach((p) =>
        {
            Map.chunkDictionary.Add(p.position, p);
            p.BuildChunk();
        });
    }

    void CheckForNullObjects()
    {
        if(chunkContainer == null)
        {
            chunkContainer = new GameObject("Chunks");
            chunkContainer.transform.parent = gameObject.transform;
        }
        if(rockContainer == null)
        {
            rockContainer = new GameObject("Rocks");
            rockContainer.transform.parent = gameObject.transform;
        }
        if(treeContainer == null)
        {
            treeContainer = new GameObject("Trees");
            treeContainer.transform.parent = gameObject.transform;
        }
        if(water == null)
        {
            water = GameObject.CreatePrimitive(PrimitiveType.Plane);
            water.name = "Water";
            water.tag = "Ground";
            water.transform.parent = gameObject.transform;
            // Unity's plane primitive is 10 units wide, so scale 10 gives 100 units, centred at 45
            // to cover chunk centres from 0 to 90 and edges from -5 to 95.
            water.transform.localScale = new Vector3(10, 1, 10);
            water.transform.localPosition = new Vector3(45, waterLevel, 45);
        }
    }

    /// <summary>
    /// Unity also calls a method named Reset when the component is first added or reset in the
    /// Inspector.
    /// </summary>
    public void Reset()
    {
        chunks.ForEach((p) =>
        {
            // Removed by position, the key Generate added it under, wherever the feature now stands.
            Map.chunkDictionary.Remove(p.position);
            DestroyImmediate(p.gameObject);
        });
        chunks.Clear();
    }
}
