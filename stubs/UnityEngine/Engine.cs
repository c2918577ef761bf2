// Stand-in for the Unity engine, not the engine itself: the frame loop that calls the scripts,
// input, logging, the application and coroutines. Engine is the stand-in's own call for the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameSeconds = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> destroyAtEndOfFrame = new List<Object>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, int dueFrame)> coroutines = new List<(MonoBehaviour, IEnumerator, int)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int frame;

        public static float time => frame * FrameSeconds;

        /// <summary>A GameObject made as an asset, outside the scene, as a prefab is.</summary>
        public static GameObject Prefab(string name) => new GameObject(name) { asset = true };

        /// <summary>The scene's objects that have no parent.</summary>
        public static List<GameObject> Roots() => objects.Where(o => o.inScene && o.transform.parent == null).ToList();

        public static void Play() => Application.isPlaying = true;

        /// <summary>
        /// One frame: the keys that go down in it, Start for new behaviours, one physics step, Update,
        /// the coroutines that are due and the deferred destroys; game time then moves on.
        /// </summary>
        public static void Frame(params KeyCode[] keys)
        {
            Input.down = new HashSet<KeyCode>(keys);
            foreach (MonoBehaviour behaviour in Scene<MonoBehaviour>().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Awake");
                Send(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in Scene<MonoBehaviour>().Where(b => b.started)) Send(behaviour, "FixedUpdate");
            foreach (Rigidbody body in Scene<Rigidbody>()) body.Step(FrameSeconds);
            foreach (MonoBehaviour behaviour in Scene<MonoBehaviour>().Where(b => b.started)) Send(behaviour, "Update");
            foreach (var due in coroutines.Where(c => c.dueFrame <= frame).ToList())
            {
                coroutines.Remove(due);
                if (due.owner != null) Resume(due.owner, due.routine);
            }
            while (destroyAtEndOfFrame.Count > 0)
            {
                Object next = destroyAtEndOfFrame[0];
                destroyAtEndOfFrame.RemoveAt(0);
                Destroy(next, true);
            }
            frame++;
        }

        /// <summary>The enabled components of type T on the active scene objects.</summary>
        internal static List<T> Scene<T>() => objects.Where(o => o.inScene && o.activeInHierarchy)
            .SelectMany(o => o.components).OfType<T>().Where(c => !(c is Behaviour b) || b.enabled).ToList();

        static void Send(MonoBehaviour behaviour, string message)
        {
            if (behaviour.destroyed) return;
            Type type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, message)] = method;
            }
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                // As Unity's console does, the exception is logged and the frame goes on.
                Debug.Log(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (!routine.MoveNext()) return;
            int frames = routine.Current is WaitForSeconds wait ? (int)Math.Ceiling(wait.seconds / FrameSeconds - 1e-4) : 1;
            coroutines.Add((owner, routine, frame + frames));
        }

        internal static void Destroy(Object obj, bool now)
        {
            if (obj is null || obj.destroyed) return;
            if (!now)
            {
                destroyAtEndOfFrame.Add(obj);
                return;
            }
            if (obj is GameObject gameObject)
            {
                gameObject.destroyed = true;
                foreach (Transform child in gameObject.transform) Destroy(child.gameObject, true);
                foreach (Component component in gameObject.components.ToList()) Destroy(component, true);
                gameObject.transform.Detach();
                objects.Remove(gameObject);
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                if (component is MonoBehaviour behaviour) Send(behaviour, "OnDestroy");
            }
            obj.destroyed = true;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public enum KeyCode
    {
        A, B, C, D, E, H, M, N, Q, R, S, U, W, Y, Z, Space, Tab, Escape, LeftShift, BackQuote, LeftBracket, RightBracket,
        UpArrow, DownArrow, KeypadPlus, KeypadMinus, KeypadEnter, Mouse0, Mouse1, Mouse2
    }

    /// <summary>The keys that the host pressed for this frame; each is down and held in that frame.</summary>
    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        /// <summary>The pointer on the 800 by 600 screen, origin bottom left.</summary>
        public static Vector3 mousePosition { get; set; }
        public static bool GetKey(KeyCode key) => down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>There is no renderer: nothing is drawn.</summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    public static class Application
    {
        public static bool isPlaying { get; internal set; }
        public static void Quit() => isPlaying = false;
    }
}
