// Stand-in for the Unity engine, not the engine itself: meshes, materials, shaders, text, lights,
// cameras and physics. There is no renderer: these hold what the scripts set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] points = new Vector3[0];
        internal Vector3 min, max;
        public int[] triangles = new int[0];
        public Vector3[] normals;
        public Vector2[] uv;

        public Vector3[] vertices
        {
            get => points;
            set
            {
                points = value;
                min = new Vector3(value.Min(v => v.x), value.Min(v => v.y), value.Min(v => v.z));
                max = new Vector3(value.Max(v => v.x), value.Max(v => v.y), value.Max(v => v.z));
            }
        }

        public override string ToString() => $"{name} ({points.Length} vertices, {triangles.Length / 3} triangles, y {min.y} to {max.y})";
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        Material[] slots = new Material[0];

        /// <summary>
        /// These return the assigned Material objects themselves, so material and sharedMaterial
        /// are the same here. In Unity, reading material or materials gives the renderer its own
        /// copies.
        /// </summary>
        public Material[] materials
        {
            get => (Material[])slots.Clone();
            set => slots = (Material[])value.Clone();
        }

        public Material material
        {
            get => slots.FirstOrDefault();
            set
            {
                Material[] changed = slots.Length > 0 ? materials : new Material[1];
                changed[0] = value;
                slots = changed;
            }
        }

        public Material sharedMaterial { get => material; set => material = value; }
    }

    public class MeshRenderer : Renderer { }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly List<string> properties = new List<string>();

        /// <summary>Null for a name that no shader was registered under.</summary>
        public static Shader Find(string name) => shaders.TryGetValue(name, out Shader shader) ? shader : null;

        /// <summary>The stand-in's own call: the host registers the shaders that its scenes use.</summary>
        public static Shader Register(string name) => shaders[name] = new Shader { name = name };

        public static int PropertyToID(string name)
        {
            if (!properties.Contains(name)) properties.Add(name);
            return properties.IndexOf(name);
        }

        internal static string PropertyName(int id) => properties[id];
    }

    public class Material : Object
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        public Shader shader { get; }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader.name;
        }

        public void SetFloat(int nameID, float value) => floats[nameID] = value;

        public override string ToString() => name + string.Concat(floats.Select(f => $" {Shader.PropertyName(f.Key)}={f.Value:0.####}"));
    }

    public class Font : Object
    {
        public Material material;
    }

    public enum TextAnchor { MiddleCenter }

    public class TextMesh : Component
    {
        public Font font;
        public TextAnchor anchor;
        public int fontSize;
        public Color32 color;
        public string text;
    }

    public class Light : Behaviour
    {
        float brightness = 1;

        /// <summary>Kept within 0 to 8, the range the engine's lights take.</summary>
        public float intensity
        {
            get => brightness;
            set => brightness = Math.Clamp(value, 0, 8);
        }
    }

    public class Canvas : Behaviour { }

    public class Camera : Behaviour
    {
        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main => Engine.Scene<Camera>().FirstOrDefault(c => c.tag == "MainCamera");

        /// <summary>A pinhole camera over an 800 by 600 screen with a vertical field of view of 60 degrees.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float focal = 300 / (float)Math.Tan(Math.PI / 6);
            return new Ray(transform.position, transform.rotation * new Vector3(pos.x - 400, pos.y - 300, focal));
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    /// <summary>Collides with the mesh of the MeshFilter on its object.</summary>
    public class MeshCollider : Collider { }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray.origin, ray.direction, out hit);

        /// <summary>The nearest hit on the triangles of the enabled mesh colliders; a miss leaves hit empty.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit)
        {
            hit = default;
            direction = direction.normalized;
            float nearest = float.PositiveInfinity;
            foreach (MeshCollider collider in Engine.Scene<MeshCollider>())
            {
                Mesh mesh = collider.GetComponent<MeshFilter>()?.mesh;
                if (!collider.enabled || mesh == null) continue;
                // In the mesh's own space the ray keeps its parameter, so distances stay in world units.
                Vector3 from = collider.transform.InverseTransformPoint(origin);
                Vector3 along = collider.transform.InverseTransformPoint(origin + direction) - from;
                if (!CrossesBox(from, along, mesh.min, mesh.max)) continue;
                Vector3[] v = mesh.vertices;
                int[] t = mesh.triangles;
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    float distance = Crossing(from, along, v[t[i]], v[t[i + 1]], v[t[i + 2]]);
                    if (distance <= nearest)
                    {
                        nearest = distance;
                        hit = new RaycastHit { collider = collider, point = origin + direction * distance, distance = distance };
                    }
                }
            }
            return hit.collider != null;
        }

        static bool CrossesBox(Vector3 from, Vector3 along, Vector3 min, Vector3 max)
        {
            float[] o = { from.x, from.y, from.z }, d = { along.x, along.y, along.z };
            float[] low = { min.x, min.y, min.z }, high = { max.x, max.y, max.z };
            double enter = 0, leave = double.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                double a = (low[i] - 1e-3 - o[i]) / d[i], b = (high[i] + 1e-3 - o[i]) / d[i];
                if (double.IsNaN(a) || double.IsNaN(b)) continue;
                enter = Math.Max(enter, Math.Min(a, b));
                leave = Math.Min(leave, Math.Max(a, b));
            }
            return enter <= leave;
        }

        /// <summary>Where the ray meets the triangle (either face), or infinity.</summary>
        static float Crossing(Vector3 from, Vector3 along, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 ab = b - a, ac = c - a, p = Vector3.Cross(along, ac);
            float det = Vector3.Dot(ab, p);
            if (Math.Abs(det) < 1e-9f) return float.PositiveInfinity;
            Vector3 s = from - a, q = Vector3.Cross(s, ab);
            float u = Vector3.Dot(s, p) / det, v = Vector3.Dot(along, q) / det, distance = Vector3.Dot(ac, q) / det;
            // Either face counts as a hit here, while Unity's raycasts by default pass through the
            // back faces of a mesh collider.
            return u < 0 || v < 0 || u + v > 1 || distance < 0 ? float.PositiveInfinity : distance;
        }
    }

    public enum ForceMode { Acceleration }

    public class Rigidbody : Component
    {
        public Vector3 angularVelocity;
        public float maxAngularVelocity = 7;
        Vector3 torque;

        /// <summary>As an acceleration, applied at the next physics step.</summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode) => this.torque += transform.rotation * torque;

        /// <summary>
        /// The step only changes angularVelocity. Unlike Unity, the body's rotation never turns,
        /// and there is no gravity or linear motion.
        /// </summary>
        internal void Step(float seconds)
        {
            angularVelocity += torque * seconds;
            torque = Vector3.zero;
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
        }
    }
}
