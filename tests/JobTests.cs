/*
 * Runs the built Play program as a child process for each test, feeds it a script of console
 * commands on standard input and asserts on the text it prints. Every call starts a new process,
 * so one test's edits never show up in another. Shown needs a heading line of the form `NAME
 * (state, tag …)` followed by lines indented two spaces. Full hierarchy listings carry no tag, so
 * only `show NAME` blocks match, and the escaped name must be followed by a space, which keeps
 * "Chunk 1" from matching "Chunk 100". Tests that compare listings split the output on the Terrain
 * root line and read the pieces in order.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// One test a job of shared/JOBS.md, each driving play with commands in a process of its own, as the
/// game's static state lives as long as one play session.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Scripts run through this overload must print no error at all.
    /// </summary>
    static string Play(string scene, params string[] commands) => Play(scene, 0, commands);

    /// <summary>Play, where that many lines are expected to print an error.</summary>
    static string Play(string scene, int errors, params string[] commands)
    {
        // Play.dll is taken from the test assembly's own output folder and is quoted so a path
        // with spaces stays one argument; the scene name follows as the only other argument.
        var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Play.dll")}\" {scene}")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        using Process play = Process.Start(start);
        // All commands go in at once, one per line, with a trailing newline so the last command is
        // a complete line too.
        play.StandardInput.Write(string.Join("\n", commands) + "\n");
        // Closing standard input gives Play end of input after the last command.
        play.StandardInput.Close();
        // Output is read to the end before WaitForExit, so a child that fills the pipe buffer
        // cannot stall while the test waits for it to exit.
        string output = play.StandardOutput.ReadToEnd();
        play.WaitForExit();
        // Counts every case-sensitive match of "error" in the whole output, so material names such
        // as Error do not add to it; the count must equal errors exactly, so an unexpected error
        // fails the test as surely as a missing one.
        Assert.Equal(errors, Count(output, "error"));
        return output;
    }

    /// <summary>The lines that `show NAME` printed, the n-th time that object was shown.</summary>
    static string Shown(string output, string name, int n = 0) =>
        Regex.Matches(output, $"^{Regex.Escape(name)} \\(\\w+, tag.*\\n(  .*\\n)*", RegexOptions.Multiline)[n].Value;

    /// <summary>
    /// Multiline makes ^ and $ anchor at each line, which the indented hierarchy patterns in the
    /// tests rely on.
    /// </summary>
    static int Count(string text, string pattern) => Regex.Matches(text, pattern, RegexOptions.Multiline).Count;

    [Fact]
    public void TerrainIsGeneratedAtLoad()
    {
        // With only show commands, the assertions describe the state right after the scene loads.
        string output = Play("game", "show", "show \"Chunk 100\"", "show Water");
        // Chunk lines sit four spaces deep, under Chunks under Terrain, and exactly 100 of them
        // must be active.
        Assert.Equal(100, Count(output, @"^    Chunk \d+ \(active\)$"));
        Assert.Matches(@"  Chunks \(active\)\n(    Chunk.*\n)+  Rocks \(active\)\n  Trees \(active\)\n  Water", output);
        string chunk = Shown(output, "Chunk 100");
        Assert.Contains("position (90, 0, 90)", chunk);
        // The 256 quads per tile asserted in RuleTests form a 16 by 16 grid, which has 17 × 17 =
        // 289 points and 2 × 256 = 512 triangles.
        Assert.Contains("mesh: Generated Terrain Mesh (289 vertices, 512 triangles", chunk);
        Assert.Contains("material: Grass", chunk);
        Assert.Contains("MeshCollider", chunk);
        // Tiles are 10 wide with centres from 0 to 90, so the grid spans −5 to 95 on x and z, and
        // (45, 0, 45) is its middle.
        Assert.Contains("position (45, 0, 45) euler (0, 0, 0) scale (10, 1, 10)", Shown(output, "Water"));
    }

    [Fact]
    public void CornerEditReachesTheChunksThatShareItAndCentreSetsTheMesh()
    {
        // The assertions trace Chunk 12's corner 0: Chunk 22 lies one tile along +x and holds it
        // as corner 3, Chunk 13 lies one tile along +z and holds it as corner 1, and the diagonal
        // Chunk 23 holds it as corner 2.
        string output = Play("game", "set \"Chunk 12\" yPoints[0] 5", "",
            "show \"Chunk 12\"", "show \"Chunk 22\"", "show \"Chunk 13\"", "show \"Chunk 23\"",
            "set \"Chunk 1\" simulateCenter false", "set \"Chunk 1\" centerPoint 0,3,0", "show \"Chunk 1\"");
        Assert.Contains("yPoints: [0, 0, 0, 5]", Shown(output, "Chunk 22"));
        Assert.Contains("yPoints: [0, 5, 0, 0]", Shown(output, "Chunk 13"));
        Assert.Contains("yPoints: [0, 0, 5, 0]", Shown(output, "Chunk 23"));
        // The seams meet: each side's edge holds the shared corner at height 5.
        Assert.Contains("xPosEdge: [(5, 5, 5)", Shown(output, "Chunk 12"));
        Assert.Contains("xNegEdge: [(-5, 5, 5)", Shown(output, "Chunk 22"));
        Assert.Matches(@"zNegEdge: \[.*\(5, 5, -5\)", Shown(output, "Chunk 13"));
        // All four meshes now reach height 5, so each chunk was rebuilt and did not only store the
        // new yPoints.
        foreach (string name in new[] { "Chunk 12", "Chunk 22", "Chunk 13", "Chunk 23" })
            Assert.Contains("(289 vertices, 512 triangles, y 0 to 5)", Shown(output, name));
        // With simulateCenter off, the set centre point's height of 3 becomes the top of Chunk 1's
        // mesh.
        Assert.Contains("(289 vertices, 512 triangles, y 0 to 3)", Shown(output, "Chunk 1"));
    }

    [Fact]
    public void NewGroundMaterialReachesEveryChunk()
    {
        // Both the first and the last chunk are checked, so the new material must reach both ends
        // of the grid.
        string output = Play("game", "set Terrain groundMaterial Sand", "show \"Chunk 1\"", "show \"Chunk 100\"");
        Assert.Contains("materials: [Sand]", Shown(output, "Chunk 1"));
        Assert.Contains("materials: [Sand]", Shown(output, "Chunk 100"));
    }

    [Fact]
    public void EditorButtonsRegenerateAndReset()
    {
        string output = Play("game", "show \"Chunk 12\"", "call Terrain RegenerateChunkMeshes", "show \"Chunk 12\"",
            "call Terrain Reset", "show", "call Terrain Generate", "show", "show \"Chunk 100\"",
            "set \"Chunk 45\" yPoints[2] 4", "", "show \"Chunk 34\"");
        // Each full show prints one Terrain root, so trees[1] is the listing after Reset, and
        // trees[2] holds the listing after Generate plus everything that follows it.
        string[] trees = output.Split("Terrain (active)");
        // Rebuilt from its own corners, the chunk no longer holds the edges it took from its neighbours.
        Assert.NotEqual(Shown(output, "Chunk 12"), Shown(output, "Chunk 12", 1));
        Assert.Contains("(289 vertices, 512 triangles", Shown(output, "Chunk 12", 1));
        // After Reset the Chunks group is still listed, but it holds no chunk lines.
        Assert.Equal(0, Count(trees[1], @"^    Chunk"));
        Assert.Contains("  Chunks (active)\n  Rocks", trees[1]);
        // Generate after Reset makes the terrain again.
        Assert.Equal(100, Count(trees[2], @"^    Chunk \d+ \(active\)$"));
        // The regenerated Chunk 100 again carries the Ground tag, the Grass material and the full
        // mesh.
        Assert.Matches(@"^Chunk 100 \(active, tag Ground\)(.*\n)*.*materials: \[Grass\]\n(.*\n)*.*\(289 vertices, 512 triangles", Shown(output, "Chunk 100"));
        // Chunk 34 sits one tile back on both x and z from Chunk 45, so corner 2 of Chunk 45 is
        // corner 0 of Chunk 34; corner sharing still works on the regenerated grid.
        Assert.Contains("yPoints: [4, 0, 0, 0]", Shown(output, "Chunk 34"));
    }

    [Fact]
    public void BuildMenuPicksAndRightClickBacksOut()
    {
        // The hidden House Button can't be pressed: one error line.
        string output = Play("game", 1, "show", "click \"Tower Button\"", "", "click \"House Button\"", "show",
            "Mouse1", "", "show", "Mouse1", "show", "Mouse1", "show");
        // Skip(1) drops the text before the first listing, so trees[k] starts with the listing
        // printed by the (k+1)-th full show.
        string[] trees = output.Split("Terrain (active)").Skip(1).ToArray();
        Assert.Contains("  Tower Button (active)", trees[0]);
        Assert.Contains("  House Button (inactive)", trees[1]);
        // The Tower click leaves a Tower object at the root, and the refused House click adds
        // none.
        Assert.Contains("\nTower (active)", trees[1]);
        Assert.DoesNotContain("\nHouse (active)", trees[1]);
        // One right click removes the Tower again; the next two right clicks first leave the
        // Temple Button active, then inactive.
        Assert.DoesNotContain("\nTower (active)", trees[2]);
        Assert.Contains("  Temple Button (active)", trees[3]);
        Assert.Contains("  Temple Button (inactive)", trees[4]);
    }

    [Fact]
    public void GhostFollowsThePointerAndIsPlacedWhenAffordable()
    {
        // Funds fall to $4000 once the $1000 House shown in Cost is placed. The Temple click later
        // costs nothing, because CanBuild refuses an unknown resource, so the final Funds are
        // still $4000.
        string output = Play("game", "mouse 400 300", "click \"House Button\"", "", "show House", "show Cost",
            "mouse 500 300", "", "show Model", "Mouse0", "", "", "show Funds", "show Model",
            "Mouse1", "", "Mouse1", "click \"Temple Button\"", "", "", "show Model", "Mouse0", "", "show Funds");
        // Moving the pointer from x 400 to x 500 moves the ghost from x 46 to x 50 at the same z.
        Assert.Contains("position (46, 0, 6)", Shown(output, "House"));
        Assert.Contains("text: - $1000", Shown(output, "Cost"));
        Assert.Contains("position (50, 0, 6)", Shown(output, "Model"));
        // As a ghost, every material slot shows Selection; once placed, the model takes its own
        // materials and its collider is enabled.
        Assert.Contains("materials: [Selection, Selection, Selection, Selection]", Shown(output, "Model"));
        Assert.Contains("text: $4000", Shown(output, "Funds"));
        Assert.Contains("materials: [Wall, Roof, Door, Window]", Shown(output, "Model", 1));
        Assert.Contains("MeshCollider\n    enabled: True", Shown(output, "Model", 1));
        Assert.Contains("materials: [Selection, Selection, Selection, Selection]", Shown(output, "Model", 2));
        // The Temple needs Marble, which is not known.
        Assert.Contains("materials: [Error, Error, Error, Error]", Shown(output, "Model", 4));
        Assert.Contains("text: $4000", Shown(output, "Funds", 1));
    }

    [Fact]
    public void RotateScaleAndSnapping()
    {
        string output = Play("game", "mouse 400 300", "click \"House Button\"", "",
            "R", "", "RightBracket", "", "show House",
            "Z", "R", "RightBracket", "", "show House",
            "Y", "R", "", "show House",
            "N", "B", "M", "R", "RightBracket", "", "show House");
        // Without Z, R turns the House by 90 and ] raises its scale from 1 to 1.2, while the
        // position stays at (46, 0, 6).
        Assert.Contains("position (46, 0, 6) euler (0, 90, 0) scale (1.2, 1.2, 1.2)", Shown(output, "House"));
        // After Z, the same keys step by 1 degree and 0.01, and the position moves to (45, 0, 5).
        Assert.Contains("position (45, 0, 5) euler (0, 91, 0) scale (1.21, 1.21, 1.21)", Shown(output, "House", 1));
        // After Y, one R goes from 91 to 180 rather than 181, and the position returns to (46, 0,
        // 6).
        Assert.Contains("position (46, 0, 6) euler (0, 180, 0)", Shown(output, "House", 2));
        // After N, B and M, R and ] again step by 1 and 0.01, giving 181 degrees and a scale of
        // 1.22.
        Assert.Contains("position (45, 0, 5) euler (0, 181, 0) scale (1.22, 1.22, 1.22)", Shown(output, "House", 3));
    }

    [Fact]
    public void CycleAndGrab()
    {
        // C swaps the House ghost for a Tower ghost that costs $2500; after placing, Mouse2 grabs
        // a copy of the placed Tower.
        string output = Play("game", "mouse 400 300", "click \"House Button\"", "", "C", "", "", "show", "show Cost",
            "R", "RightBracket", "Mouse0", "C", "Mouse1", "", "show", "Mouse2", "", "", "show Tower");
        string[] trees = output.Split("Terrain (active)").Skip(1).ToArray();
        Assert.Contains("\nTower (active)", trees[0]);
        Assert.DoesNotContain("\nHouse (active)", trees[0]);
        Assert.Contains("text: - $2500", Shown(output, "Cost"));
        // C in the frame after placing, with no ghost yet, changes nothing.
        Assert.DoesNotContain("Exception", output);
        // After the right click, exactly one Tower remains at the root.
        Assert.Equal(1, Count(trees[1], @"^Tower \(active\)"));
        // The grabbed copy takes the placed building's prefab, rotation and scale.
        Assert.Contains("euler (0, 90, 0) scale (1.2, 1.2, 1.2)", Shown(output, "Tower", 1));
    }

    [Fact]
    public void DestructModeDestroysTheHoveredBuildingAndNeverTheGround()
    {
        string output = Play("game", "mouse 400 300", "click \"House Button\"", "", "Mouse0", "", "",
            "H", "mouse 600 300", "", "", "show \"Chunk 61\"", "Mouse0", "", "show",
            "mouse 400 300", "", "", "show Model", "Mouse0", "", "show");
        string[] trees = output.Split("Terrain (active)").Skip(1).ToArray();
        // In destruct mode, hovering the ground leaves Chunk 61 at Grass and the click destroys
        // nothing, so all 100 chunks and the House remain.
        Assert.Contains("materials: [Grass]", Shown(output, "Chunk 61"));
        Assert.Equal(100, Count(trees[0], @"^    Chunk \d+ \(active\)$"));
        Assert.Contains("\nHouse (active)", trees[0]);
        // Hovered in destruct mode, the House model shows Error in every slot, and the next click
        // removes it while every chunk stays.
        Assert.Contains("materials: [Error, Error, Error, Error]", Shown(output, "Model"));
        Assert.Equal(100, Count(trees[1], @"^    Chunk \d+ \(active\)$"));
        Assert.DoesNotContain("\nHouse (active)", trees[1]);
    }

    [Fact]
    public void PayoutAddsTheBuildingsValueEveryThirtySeconds()
    {
        // wait 30 spans one payout period, and the single House adds $50 to the $4000 left after
        // building it; three seconds later the payout label is empty again.
        string output = Play("game", "mouse 400 300", "click \"House Button\"", "", "Mouse0", "", "", "Mouse1", "",
            "wait 30", "show Payout", "show Funds", "wait 3", "show Payout");
        Assert.Contains("text: + $50", Shown(output, "Payout"));
        Assert.Contains("text: $4050", Shown(output, "Funds"));
        Assert.Contains("text: \n", Shown(output, "Payout", 1));
    }

    [Fact]
    public void PauseMenuTogglesAndTabEscapeQuits()
    {
        // Tab shows and then hides the Building Picker. Tab Escape ends play before show Player
        // runs, so nothing in the output names Player.
        string output = Play("game", "Tab", "show \"Building Picker\"", "Tab", "show \"Building Picker\"", "Tab Escape", "show Player");
        Assert.StartsWith("Building Picker (active", Shown(output, "Building Picker"));
        Assert.StartsWith("Building Picker (inactive", Shown(output, "Building Picker", 1));
        Assert.DoesNotContain("Player", output);
    }

    [Fact]
    public void FlyingAndHovering()
    {
        // From the start at (45, 30, 5), W, S, D and A each move 10, Space raises the player by
        // 10, and two E with one Q leave a yaw of 1 degree.
        string output = Play("game", "W", "show Player", "S", "D", "show Player", "A", "E", "E", "Q", "show Player",
            "Space", "show Player", "LeftShift", "LeftShift", "LeftShift", "LeftShift", "", "show Player",
            "BackQuote", "W", "U", "show Player");
        Assert.Contains("position (45, 30, 15)", Shown(output, "Player"));
        Assert.Contains("position (55, 30, 5)", Shown(output, "Player", 1));
        Assert.Contains("position (45, 30, 5) euler (0, 1, 0)", Shown(output, "Player", 2));
        Assert.Contains("position (45, 40, 5)", Shown(output, "Player", 3));
        string hovering = Shown(output, "Player", 4);
        // The four LeftShift presses and a blank step bring the player down to hover at height 3.
        Assert.Contains("position (45, 3, 5)", hovering);
        Assert.Contains("hovering: True", hovering);
        string slow = Shown(output, "Player", 5);
        // With quarterSpeed on, W moves 2.5 instead of 10. The yaw of 1 degree turns part of that
        // step into x, about 2.5 × sin 1° ≈ 0.044, so x is matched only to its first digits.
        Assert.Matches(@"position \(45.04\d*, 3, 7.5\)", slow);
        Assert.Contains("quarterSpeed: True", slow);
        Assert.Contains("alwaysHover: True", slow);
    }

    [Fact]
    public void SunTurnsAndLightsFade()
    {
        // Self-rotation reaches 2.55 after one second. After KeypadEnter stops it, two plus
        // presses and one minus press leave 2.65.
        string output = Play("game", "wait 1", "show Sun", "KeypadEnter", "KeypadPlus", "KeypadPlus", "KeypadMinus", "show Sun",
            "set Sun currentXRotation 175", "wait 1", "show Sun", "show Moon", "set Sun currentXRotation 200", "wait 1", "show Moon",
            "set Sun currentXRotation 172", "wait 2", "show Sun", "KeypadEnter", "set Sun currentXRotation 350", "wait 2", "show Sun");
        Assert.Contains("euler (2.55, 315, 0)", Shown(output, "Sun"));
        string byHand = Shown(output, "Sun", 1);
        Assert.Contains("euler (2.65, 315, 0)", byHand);
        Assert.Contains("selfRotating: False", byHand);
        // With self-rotation still off, each set angle stays put through its wait; 175 gives the
        // sun an intensity of 0.49, and the moon sits 180 further on at 355.
        Assert.Contains("intensity: 0.49", Shown(output, "Sun", 2));
        Assert.Contains("euler (355, 315, 0)", Shown(output, "Moon"));
        Assert.Contains("intensity: 0.25", Shown(output, "Moon", 1));
        // Faded out, the sun stops at 0.
        Assert.Contains("intensity: 0\n", Shown(output, "Sun", 3));
        // Turning on its own from 350 to 360, the sun comes back to full light.
        Assert.Contains("intensity: 1\n", Shown(output, "Sun", 4));
    }

    [Fact]
    public void CoreCreatesTheCoreThread()
    {
        string output = Play("game", "show Core");
        // The field prints as its type name, so a CoreThread exists on Core right after load.
        Assert.Contains("mainCoreThread: FendeMex.Controllers.CoreThread", Shown(output, "Core"));
    }

    [Fact]
    public void ShowcaseStepsThroughTheBuildingsAndWraps()
    {
        // N steps forward and M steps back: House, then Tower, then two M go back past House to
        // Temple, and N wraps from Temple to House.
        string output = Play("showcase", "show", "N", "show", "M", "M", "show", "N", "show");
        // Each piece keeps only the Turntable's children, the lines between the Turntable heading
        // and the Camera entry.
        string[] trees = output.Split("Turntable (active)\n").Skip(1).Select(t => t.Split("Camera")[0]).ToArray();
        Assert.Equal("  House(Clone) (active)\n    Model (active)\n", trees[0]);
        Assert.Equal("  Tower(Clone) (active)\n    Model (active)\n", trees[1]);
        Assert.Equal("  Temple(Clone) (active)\n    Model (active)\n", trees[2]);
        Assert.Equal("  House(Clone) (active)\n    Model (active)\n", trees[3]);
    }

    [Fact]
    public void TurntableTurnsOnItsOwnAndByHand()
    {
        string output = Play("showcase", "wait 1", "show Turntable", "KeypadEnter", "KeypadPlus", "KeypadMinus", "show Turntable");
        // The turntable self-rotates 2.55 in one second, the same amount the sun turns.
        Assert.Contains("euler (0, 2.55, 0)", Shown(output, "Turntable"));
        Assert.Contains("currentYRotation: 2.575", Shown(output, "Turntable", 1));
        Assert.Contains("selfRotating: False", Shown(output, "Turntable", 1));
    }

    [Fact]
    public void CameraAimsAtItsTarget()
    {
        string output = Play("showcase", "show Camera");
        // 26.565° is atan(5 / 10), the downward pitch that points from height 5 and 10 back at the
        // origin.
        Assert.Contains("position (0, 5, -10) euler (26.565, 0, 0)", Shown(output, "Camera"));
    }

    [Fact]
    public void WheelMotionIsSetOnTheMotionVectorMaterial()
    {
        string output = Play("showcase", "UpArrow", "", "show \"Wheel Motion\"", "set Wheel acceleration 1000", "UpArrow", "UpArrow", "", "show \"Wheel Motion\"");
        // Raising the wheel's acceleration raises the _MotionAmount written to the motion-vector
        // material.
        Assert.Contains("material: PostFX - Motion Vectors _MotionAmount=0.002", Shown(output, "Wheel Motion"));
        Assert.Contains("material: PostFX - Motion Vectors _MotionAmount=0.25", Shown(output, "Wheel Motion", 1));
    }

    [Fact]
    public void BenchmarkSpawnsItsLabels()
    {
        string output = Play("showcase", "show \"New Game Object\"");
        // Three TextMeshPro labels and two TextMesh labels are expected, each showing @ in yellow
        // at size 96.
        Assert.Equal(3, Count(output, @"^  TextMeshPro\n    text: @\n    fontSize: 96\n    color: RGBA\(255, 255, 0, 255\)"));
        Assert.Equal(2, Count(output, @"^  TextMesh\n    font: Font\n    anchor: MiddleCenter\n    fontSize: 96\n    color: RGBA\(255, 255, 0, 255\)\n    text: @\n  MeshRenderer\n    materials: \[Font Material\]"));
    }
}
