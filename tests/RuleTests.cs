/*
 * Checks the rules the job tests rest on by calling the game's classes directly inside the test
 * process rather than through Play. These tests share one process, so static state such as
 * Map.chunkDictionary and singleton instances carries over between them. Engine.Frame() advances
 * one frame wherever a result only appears after the frame has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendeMex.Controllers;
using FendeMex.CoreProtected;
using FendeMex.Interfaces;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

/// <summary>The rules that the jobs rest on, through the project's own classes on the stand-in.</summary>
public class RuleTests
{
    [Fact]
    public void CanBuildNeedsKnownResourcesAndCostWithinMoney()
    {
        Building building = new GameObject().AddComponent<Building>();
        // A cost equal to Money still builds, so the limit is inclusive, while one cent more
        // fails.
        building.cost = Builder.Money;
        building.resources.Add(new Resource("Sandstone", 1, Vector3.zero));
        Assert.True(building.CanBuild());

        building.cost = Builder.Money + 0.01;
        Assert.False(building.CanBuild());

        building.cost = 0;
        // Even at zero cost, adding Marble, a resource CanBuild does not know, makes it refuse.
        building.resources.Add(new Resource("Marble", 1, Vector3.zero));
        Assert.False(building.CanBuild());
    }

    [Fact]
    public void TileTakesCornerHeightsAndCentrePoint()
    {
        Chunk chunk = new GameObject().AddComponent<Chunk>();
        // Heights 1 to 4 land on the corners at +x+z, +x−z, −x−z and −x+z, in that order.
        List<List<Vector3>> quads = TerrainGenerator.InitializeTileVerticies(0, chunk, new float[] { 1, 2, 3, 4 }, new Vector3(0, 7, 0));
        List<Vector3> points = quads.SelectMany(q => q).ToList();

        Assert.Equal(256, quads.Count);
        Assert.Contains(new Vector3(5, 1, 5), points);
        Assert.Contains(new Vector3(5, 2, -5), points);
        Assert.Contains(new Vector3(-5, 3, -5), points);
        Assert.Contains(new Vector3(-5, 4, 5), points);
        // The centre vertex is shared by the four quads around it.
        Assert.Equal(4, quads.Count(q => q.Contains(new Vector3(0, 7, 0))));

        // Without a centre point, the centre is the corners' average.
        points = TerrainGenerator.InitializeTileVerticies(0, chunk, new float[] { 1, 2, 3, 4 }).SelectMany(q => q).ToList();
        // The average of the four corners is (1 + 2 + 3 + 4) / 4 = 2.5.
        Assert.Contains(new Vector3(0, 2.5f, 0), points);

        // Without heights, the corners facing the neighbour below on z take the height of its edge.
        Chunk below = new GameObject().AddComponent<Chunk>();
        below.position = new Vector3(0, 0, 1000);
        below.zPosEdge.AddRange(new[] { new Vector3(5, 2, 5), new Vector3(-5, 2, 5) });
        Map.chunkDictionary.Add(below.position, below);
        // This chunk sits 10 further along z than below, so the edge height of 2 from below's
        // zPosEdge becomes its −z corners, while the +z corner, with no neighbour, stays at 0.
        chunk.position = new Vector3(0, 0, 1010);
        points = TerrainGenerator.InitializeTileVerticies(0, chunk).SelectMany(q => q).ToList();
        Assert.Contains(new Vector3(5, 2, -5), points);
        Assert.Contains(new Vector3(-5, 2, -5), points);
        Assert.Contains(new Vector3(5, 0, 5), points);
    }

    [Fact]
    public void GeneratedFeatureSharesCornersAndResetsWhereverItStands()
    {
        TerrainFeature feature = new GameObject().AddComponent<TerrainFeature>();
        feature.Generate();
        // A corner changed in the same frame as the centre point still reaches the neighbours.
        feature.chunks[11].centerPoint = new Vector3(0, 3, 0);
        feature.chunks[11].yPoints[0] = 5;
        Engine.Frame();
        // These corners match the ones Chunk 22 and Chunk 23 take from Chunk 12 in the job test.
        Assert.Equal(5, feature.chunks[21].yPoints[3]);
        Assert.Equal(5, feature.chunks[22].yPoints[2]);

        // Reset after the feature was moved still forgets its chunks, so Generate can run again.
        feature.transform.position = new Vector3(100, 0, 0);
        feature.Reset();
        feature.transform.position = Vector3.zero;
        feature.Generate();
        Assert.Equal(100, feature.chunks.Count);
        // The final Reset removes the chunks again before the test ends.
        feature.Reset();
    }

    class Queue : JalverixThread
    {
        /// <summary>
        /// The queue is filled with that many no-op actions, and QueAction always agrees, so only
        /// the queue length decides the result.
        /// </summary>
        public Queue(int queued) { QueuedActions.AddRange(Enumerable.Repeat<Action>(() => { }, queued)); }
        public override void StartThread() { }
        public override void ThreadUpdate() { }
        public override void EndThread() { }
        protected override bool QueAction(string intendedAction) => true;
    }

    [Fact]
    public void TryQueActionAsksTheControllerUntilTheQueueIsFull()
    {
        Assert.False(new FactionThread().TryQueAction("build"));
        IThread thread = new CoreThread();
        // FactionThread and CoreThread both refuse, including when called through IThread.
        Assert.False(thread.TryQueAction("build"));
        Assert.True(new Queue(10000).TryQueAction("build"));
        // With 10000 queued the queue still accepts, and with 10001 it refuses.
        Assert.False(new Queue(10001).TryQueAction("build"));
    }

    [Fact]
    public void MaterialFactoryCachesOneMaterialPerShader()
    {
        // The shader must be registered before Get can find it by name.
        Shader.Register("Hidden/Post FX/Test");
        var factory = new MaterialFactory();
        Material first = factory.Get("Hidden/Post FX/Test");
        Assert.Same(first, factory.Get("Hidden/Post FX/Test"));
        // The material's name is built from the shader path: "Hidden/Post FX/Test" becomes "PostFX
        // - Test".
        Assert.Equal("PostFX - Test", first.name);

        factory.Dispose();
        // The engine's equality treats a destroyed object as null, so Dispose destroyed the cached
        // material, and the next Get makes a new one.
        Assert.True(first == null);
        Assert.NotSame(first, factory.Get("Hidden/Post FX/Test"));
        // An unregistered shader name throws ArgumentException.
        Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Post FX/Missing"));
    }

    class Lone : Singleton<Lone> { }
    class Pair : Singleton<Pair> { }

    [Fact]
    public void SingletonCreatesOneOrKeepsTheFirst()
    {
        // With no Lone in the scene, instance creates an object named after the type and returns
        // that same one again.
        Lone created = Lone.instance;
        Assert.Equal("Lone", created.gameObject.name);
        Assert.Same(created, Lone.instance);

        Pair first = new GameObject().AddComponent<Pair>(), second = new GameObject().AddComponent<Pair>();
        Assert.Same(first, Pair.instance);
        // The second Pair is gone only after a frame, because the engine destroys objects at the
        // end of the frame.
        Engine.Frame();
        Assert.True(second == null);
        Assert.True(first != null);
    }

    [Fact]
    public void CryptoRandomStaysWithinMinAndMax()
    {
        for (int i = 0; i < 200; i++)
        {
            // The maximum is exclusive: all 200 draws fall within [2, 6) and none equals 6.
            float value = new CryptoRandom(2, 6).randomValue;
            Assert.InRange(value, 2, 6);
            Assert.NotEqual(6, value);
        }
    }

    [Fact]
    public void AddChunkToDictionaryKeysByPosition()
    {
        Chunk chunk = new GameObject().AddComponent<Chunk>();
        chunk.transform.position = new Vector3(-1000, 0, 30);
        Map.AddChunkToDictionary(chunk);
        Assert.Same(chunk, Map.chunkDictionary[new Vector3(-1000, 0, 30)]);
        // Chunks are keyed by transform position, so adding the same chunk a second time throws
        // ArgumentException.
        Assert.Throws<ArgumentException>(() => Map.AddChunkToDictionary(chunk));
    }
}
