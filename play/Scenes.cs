/*
 * Builds the two scenes in code, as a host would load them from files. Prefabs runs first in each
 * scene and makes the three building assets and the materials they share. Game then adds terrain,
 * the builder, input, menus, the player with a camera, two lights, a core and a starter. Showcase
 * adds a turntable of the buildings, a camera, a wheel and two benchmarks. Every material is made
 * through NewMaterial, which files it in Materials under its name so a set command can assign it.
 * No script runs while the scene is built; Awake and Start come with the host's first frame.
 */
using System.Collections.Generic;
using System.Reflection;
using FendeMex.CoreProtected;
using TMPro;
using TMPro.Examples;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// The scenes as a saved scene would hold them, built from the game's own components. Art is a
/// plain box or plane.
/// </summary>
static class Scenes
{
    /// <summary>
    /// Only NewMaterial fills this table, and a second material with the same name would replace
    /// the first.
    /// </summary>
    public static readonly Dictionary<string, Material> Materials = new Dictionary<string, Material>();
    static readonly Shader standard = Shader.Register("Standard");

    /// <summary>
    /// The assignment both files the material and returns it.
    /// </summary>
    static Material NewMaterial(string name) => Materials[name] = new Material(standard) { name = name };

    /// <summary>Sets a serialized field, public or private, as the scene file does.</summary>
    public static void Serialize(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// Makes a new object under parent, or at the root when parent is null, gives it one component
    /// of type T and returns that component.
    /// </summary>
    static T Make<T>(string name, Transform parent = null) where T : Component
    {
        var gameObject = new GameObject(name);
        gameObject.transform.parent = parent;
        return gameObject.AddComponent<T>();
    }

    /// <summary>
    /// A bare object placed in the parent's local space, so it moves and turns with the parent.
    /// </summary>
    static GameObject Marker(string name, Transform parent, Vector3 localPosition)
    {
        var marker = new GameObject(name);
        marker.transform.parent = parent;
        marker.transform.localPosition = localPosition;
        return marker;
    }

    /// <summary>House, Tower and Temple: a Building on the root and a 2 by 2 by 2 box "Model" tagged Building.</summary>
    static List<GameObject> Prefabs()
    {
        // One mesh is shared by all three models. Its corners run from -1 to 1 in x and z and from
        // 0 to 2 in y, so each model stands on its origin.
        var box = new Mesh
        {
            name = "Box",
            vertices = new[] { new Vector3(-1, 0, -1), new Vector3(1, 0, -1), new Vector3(1, 0, 1), new Vector3(-1, 0, 1),
                new Vector3(-1, 2, -1), new Vector3(1, 2, -1), new Vector3(1, 2, 1), new Vector3(-1, 2, 1) },
            triangles = new[] { 0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4, 1, 2, 6, 1, 6, 5, 2, 3, 7, 2, 7, 6, 3, 0, 4, 3, 4, 7 }
        };
        // Each renderer gets Wall, Roof, Door and Window in that slot order.
        Material[] look = { NewMaterial("Wall"), NewMaterial("Roof"), NewMaterial("Door"), NewMaterial("Window") };
        var prefabs = new List<GameObject>();
        // A null resource adds nothing, so only Tower and Temple start with an entry in resources.
        foreach (var (name, cost, value, resource) in new[] { ("House", 1000, 50, null), ("Tower", 2500, 150, "Sandstone"), ("Temple", 4000, 300, "Marble") })
        {
            // Engine.Prefab makes asset objects, so these stay out of the scene and its frames
            // until they are copied.
            GameObject root = Engine.Prefab(name);
            Building building = root.AddComponent<Building>();
            building.cost = cost;
            building.value = value;
            building.buildingPrefab = root;
            if (resource != null) building.resources.Add(new Resource(resource, 1, Vector3.zero));
            // The Building tag goes on the Model child, not on the root that carries the Building
            // component.
            var model = new GameObject("Model") { tag = "Building" };
            model.transform.parent = root.transform;
            model.AddComponent<MeshFilter>().mesh = box;
            model.AddComponent<MeshRenderer>().materials = look;
            model.AddComponent<MeshCollider>();
            prefabs.Add(root);
        }
        // House and Tower point at each other; Temple's buildingCyle is left unset.
        prefabs[0].GetComponent<Building>().buildingCyle = prefabs[1];
        prefabs[1].GetComponent<Building>().buildingCyle = prefabs[0];
        return prefabs;
    }

    public static void Game()
    {
        List<GameObject> prefabs = Prefabs();
        var terrain = Make<TerrainFeature>("Terrain");
        terrain.groundMaterial = NewMaterial("Grass");
        // Sand is only filed in Materials here, ready for a set command to assign by name.
        NewMaterial("Sand");
        // Generate ran once from its editor button before the scene was saved.
        terrain.Generate();

        var builder = Make<Builder>("Builder");
        builder.selectionMaterial = NewMaterial("Selection");
        builder.errorMaterial = NewMaterial("Error");
        // Serialize reaches these fields whatever their access. The three texts are children of
        // the builder named Funds, Cost and Payout.
        foreach (var (field, name) in new[] { ("currentFunds", "Funds"), ("currentCost", "Cost"), ("currentPayout", "Payout") })
            Serialize(builder, field, Make<TextMeshProUGUI>(name, builder.transform));

        Make<InputManager>("Input").gameObject.AddComponent<EasyQuit>();

        var menu = Make<CanvasButtonController>("Build Menu");
        // One button is made per prefab, in prefab order, with names such as House Button; the
        // click command finds them by these names.
        menu.buttons = new List<GameObject>();
        foreach (GameObject prefab in prefabs)
        {
            var button = Make<Button>(prefab.name + " Button", menu.transform).gameObject;
            button.AddComponent<BuildingButton>().building = prefab;
            menu.buttons.Add(button);
        }

        var pause = Make<PauseMenu>("Pause Menu");
        pause.buildingPicker = Make<Canvas>("Building Picker", pause.transform);
        // The picker starts inactive, so a click on anything under it is refused until something
        // activates it.
        pause.buildingPicker.gameObject.SetActive(false);

        var player = Make<Movement>("Player");
        player.transform.position = new Vector3(45, 30, 5);
        // The markers sit 20 units ahead of, beside and below the player, in the player's own
        // space.
        player.target = Marker("Target", player.transform, new Vector3(0, 0, 20));
        player.sideTarget = Marker("Side Target", player.transform, new Vector3(20, 0, 0));
        player.downTarget = Marker("Down Target", player.transform, new Vector3(0, -20, 0));
        var camera = Make<Camera>("Main Camera", player.transform);
        camera.gameObject.tag = "MainCamera";
        camera.transform.localPosition = Vector3.zero;
        // Pitched 90 degrees about x, the camera looks straight down from the player's position.
        camera.transform.localEulerAngles = new Vector3(90, 0, 0);

        var sun = Make<Light>("Sun");
        var moon = Make<Light>("Moon");
        // The moon starts dark, and the XRotator on the sun holds a reference to it.
        moon.intensity = 0;
        sun.gameObject.AddComponent<XRotator>().moon = moon;

        Make<Core>("Core");
        Make<BasicStarter>("Starter");
    }

    public static void Showcase()
    {
        List<GameObject> prefabs = Prefabs();
        var turntable = Make<Showcase>("Turntable");
        // The turntable holds the prefab assets themselves, not copies.
        turntable.buildings = prefabs;
        turntable.gameObject.AddComponent<YRotator>();

        var camera = Make<Camera>("Camera");
        camera.gameObject.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 5, -10);
        // CameraLookAt gets the turntable as its target.
        camera.gameObject.AddComponent<CameraLookAt>().target = turntable.gameObject;

        // The Rigidbody and the ExampleWheelController share the Wheel object, and the motion
        // vector renderer sits on a child.
        var wheel = Make<Rigidbody>("Wheel").gameObject.AddComponent<ExampleWheelController>();
        wheel.acceleration = 10;
        wheel.motionVectorRenderer = Make<MeshRenderer>("Wheel Motion", wheel.transform);
        // The shader is registered under the name that MaterialFactory.Get is then given.
        Shader.Register("Hidden/Post FX/Motion Vectors");
        wheel.motionVectorRenderer.material = new MaterialFactory().Get("Hidden/Post FX/Motion Vectors");

        var benchmark = Make<Benchmark03>("Benchmark");
        // Both benchmarks are Benchmark03 and differ in SpawnType and NPC count. Only the legacy
        // one gets a Font, whose material is filed as Font Material.
        benchmark.SpawnType = 0;
        benchmark.NumberOfNPC = 3;
        var legacy = Make<Benchmark03>("Benchmark Legacy");
        legacy.SpawnType = 1;
        legacy.NumberOfNPC = 2;
        legacy.TheFont = new Font { name = "Font", material = NewMaterial("Font Material") };
    }
}
