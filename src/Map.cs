/*
 * Keeps a static lookup from chunk position to Chunk that generating chunks read to find
 * neighbours nearer the origin.
 */
using System.Collections.Generic;
using UnityEngine;

public class Map
{
    public static int terrainResolution = 3;
    public static Dictionary<Vector3, Chunk> chunkDictionary = new Dictionary<Vector3, Chunk>();


    public static void AddChunkToDictionary(Chunk newChunk)
    {
        if(chunkDictionary == null)
        {
            chunkDictionary = new Dictionary<Vector3, Chunk>();
        }
        chunkDictionary.Add(newChunk.transform.position, newChunk);
    }
}
