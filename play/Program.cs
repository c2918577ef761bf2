/*
 * Builds the scene named on the command line, then drives it from standard input, one command a
 * line. Main sends each line through Words and Run. Run finds objects by name with Find, which
 * searches All, a depth-first walk over the scene roots. Each command that changes something ends
 * with Engine.Frame, so scripts react before the next line is read. Set and Parse turn text into
 * field values, while Tree, Show and Format print state. A bad command prints an error and the
 * loop reads on, so a script of commands carries on past a mistake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host: does the engine's and the editor's part. It loads a scene, runs its first frame, then
/// reads one command a line from standard input and runs frames, until Application.Quit or the end
/// of input.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // The invariant culture makes float.Parse and Format's numbers use a dot, so "0.5" reads
        // and prints the same on any system locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // A wrong argument count or scene name exits with code 2 before any scene is built.
        if (args.Length != 1 || (args[0] != "game" && args[0] != "showcase"))
        {
            Console.WriteLine("usage: play game|showcase   (commands on standard input; see the README)");
            return 2;
        }
        if (args[0] == "game") Scenes.Game();
        else Scenes.Showcase();
        Engine.Play();
        // This first frame runs Awake and Start of every behaviour, so the scene is set up before
        // the first command is read.
        Engine.Frame();
        string line;
        // The loop ends when a script's Application.Quit clears isPlaying, or when ReadLine
        // returns null at the end of input; Main then returns 0.
        while (Application.isPlaying && (line = Console.ReadLine()) != null)
        {
            try
            {
                Run(Words(line));
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is InvalidCastException)
            {
                // These are the errors of bad input: an unparsable number, a missing object, field
                // or method, too few coordinates, an index past an array, or a wrong cast.
                // Exceptions of other types are not caught and end the program.
                Console.WriteLine("error: " + e.Message);
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps what a called method or a shown property getter throws, so the
                // inner exception is the one printed.
                Console.WriteLine($"error: {e.InnerException.GetType().Name}: {e.InnerException.Message}");
            }
        }
        return 0;
    }

    /// <summary>Splits a line into words; a quoted name may hold spaces.</summary>
    static List<string> Words(string line) =>
        Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToList();

    static void Run(List<string> words)
    {
        // An empty line has no first word. Null matches no command, so the line falls to the key
        // branch, where no words make one frame with no keys down.
        string command = words.FirstOrDefault();
        if (command == "mouse" && words.Count == 3)
        {
            Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
        }
        else if (command == "click" && words.Count == 2)
        {
            // Find also returns hidden objects, which is why the hidden check is needed. The
            // listeners then run directly, with no pointer position involved, and one frame
            // follows.
            Button button = Find(words[1]).GetComponent<Button>() ?? throw new ArgumentException(words[1] + " has no Button");
            if (!button.gameObject.activeInHierarchy) throw new ArgumentException(words[1] + " is hidden");
            button.onClick.Invoke();
            Engine.Frame();
        }
        else if (command == "wait" && words.Count == 2)
        {
            // Stopping half a frame early keeps float rounding in time from adding a frame. From
            // time 0, wait 0.1 runs five frames and ends at 0.1, and wait 0.03 runs one. A wait of
            // 0.01 or less runs none, and a Quit during the wait stops it.
            float until = Engine.time + float.Parse(words[1]);
            while (Engine.time < until - Engine.FrameSeconds / 2 && Application.isPlaying) Engine.Frame();
        }
        else if (command == "set" && words.Count == 4)
        {
            Set(Find(words[1]), words[2], words[3]);
            Engine.Frame();
        }
        else if (command == "call" && words.Count == 3)
        {
            // GetMethod with a type array searches public methods only, static or instance, that
            // take no arguments. The first component that has such a method is used, and the
            // method's return value is dropped.
            Component component = Find(words[1]).GetComponents<Component>().FirstOrDefault(c => c.GetType().GetMethod(words[2], Type.EmptyTypes) != null)
                ?? throw new ArgumentException($"{words[1]} has no method {words[2]}");
            component.GetType().GetMethod(words[2], Type.EmptyTypes).Invoke(component, null);
            Engine.Frame();
        }
        else if (command == "show" && words.Count == 1)
        {
            // Without a name, the whole scene prints as an indented tree of roots and their
            // children.
            foreach (GameObject root in Engine.Roots()) Tree(root, "");
        }
        else if (command == "show" && words.Count == 2)
        {
            // Every object of that name, as the labels that Benchmark03 spawns share one.
            List<GameObject> named = All().Where(o => o.name == words[1]).ToList();
            if (named.Count == 0) throw new ArgumentException("no object " + words[1]);
            named.ForEach(Show);
        }
        else
        {
            // A line of key names is one frame in which these keys go down.
            Engine.Frame(words.Select(word => Enum.TryParse(word, out KeyCode key) && !char.IsDigit(word[0]) ? key
                : throw new ArgumentException("unknown command or key: " + word)).ToArray());
        }
    }

    /// <summary>
    /// Each root is given in Engine's order and followed depth first by its subtree, parent before
    /// children; inactive objects are included.
    /// </summary>
    static IEnumerable<GameObject> All() => Engine.Roots().SelectMany(Descendants);

    static IEnumerable<GameObject> Descendants(GameObject gameObject) =>
        new[] { gameObject }.Concat(gameObject.transform.Cast<Transform>().SelectMany(child => Descendants(child.gameObject)));

    /// <summary>
    /// With duplicate names, the first match in All's order wins; show NAME prints every match
    /// instead.
    /// </summary>
    static GameObject Find(string name) => All().FirstOrDefault(o => o.name == name) ?? throw new ArgumentException("no object " + name);

    static void Tree(GameObject gameObject, string indent)
    {
        // The line gives activeSelf, not activeInHierarchy, so a child under an inactive parent
        // still reads active.
        Console.WriteLine($"{indent}{gameObject.name} ({(gameObject.activeSelf ? "active" : "inactive")})");
        foreach (Transform child in gameObject.transform) Tree(child.gameObject, indent + "  ");
    }

    /// <summary>The object's place, then each component with its public fields and properties.</summary>
    static void Show(GameObject gameObject)
    {
        Transform t = gameObject.transform;
        Console.WriteLine($"{gameObject.name} ({(gameObject.activeSelf ? "active" : "inactive")}, tag {gameObject.tag}) position {t.position} euler {t.localEulerAngles} scale {t.localScale}");
        // Transform is skipped because the header line already gives its position, rotation and
        // scale.
        foreach (Component component in gameObject.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            Console.WriteLine("  " + component.GetType().Name);
            Type type = component.GetType();
            // GetFields and GetProperties list public members, inherited ones included. Each value
            // is wrapped in a delegate, so a getter runs only when its line is printed.
            var members = type.GetFields().Where(f => !f.IsStatic).Select(f => (f.Name, f.DeclaringType, Value: (Func<object>)(() => f.GetValue(component))))
                .Concat(type.GetProperties().Where(p => p.GetIndexParameters().Length == 0 && p.GetMethod.IsPublic && !p.GetMethod.IsStatic)
                    .Select(p => (p.Name, p.DeclaringType, Value: (Func<object>)(() => p.GetValue(component)))));
            // Members declared on Component and Object, such as name, tag and transform, are left
            // out because the header covers them.
            foreach (var member in members.Where(m => m.DeclaringType != typeof(Component) && m.DeclaringType != typeof(UnityEngine.Object)))
                Console.WriteLine($"    {member.Name}: {Format(member.Value())}");
        }
    }

    /// <summary>
    /// The order of cases matters. A destroyed Unity object equals null through its overloaded ==
    /// and prints as null. String comes before IEnumerable, so text is not printed as a list of
    /// characters. Collections print their items recursively, as [House, Tower, Temple], and a
    /// float keeps at most four decimals, so 1.23456 gives 1.2346.
    /// </summary>
    static string Format(object value) => value switch
    {
        null => "null",
        UnityEngine.Object o when o == null => "null",
        string s => s,
        IEnumerable items => "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]",
        float f => f.ToString("0.####"),
        _ => value.ToString()
    };

    /// <summary>An inspector edit: FIELD or FIELD[i], from a number, true or false, x,y,z, or a material's or object's name.</summary>
    static void Set(GameObject gameObject, string field, string text)
    {
        // The pattern takes FIELD or FIELD[i]; a name that does not match it finds no field.
        Match m = Regex.Match(field, @"^(\w+)(?:\[(\d+)\])?$");
        FieldInfo info = null;
        // GetField with a name alone finds public fields only. The predicate assigns info, so
        // after FirstOrDefault it holds the field of the component that matched; a component whose
        // field of that name is static is passed over.
        Component component = gameObject.GetComponents<Component>().FirstOrDefault(c => (info = c.GetType().GetField(m.Groups[1].Value)) != null && !info.IsStatic)
            ?? throw new ArgumentException($"{gameObject.name} has no field {field}");
        if (m.Groups[2].Success)
        {
            // The element is written into the array the field already holds, so the field itself
            // is not reassigned. An index past the end throws IndexOutOfRangeException, and a
            // field that holds a list rather than an array fails the cast.
            var array = (Array)info.GetValue(component);
            array.SetValue(Parse(array.GetType().GetElementType(), text), int.Parse(m.Groups[2].Value));
        }
        else info.SetValue(component, Parse(info.FieldType, text));
    }

    static object Parse(Type type, string text)
    {
        if (type == typeof(Vector3))
        {
            // The text must be x,y,z as one word, such as 0,1.5,-2. Fewer than three parts throw
            // IndexOutOfRangeException, and extra parts are ignored.
            float[] xyz = text.Split(',').Select(float.Parse).ToArray();
            return new Vector3(xyz[0], xyz[1], xyz[2]);
        }
        if (type == typeof(Material))
            return Scenes.Materials.TryGetValue(text, out Material material) ? material : throw new ArgumentException("no material " + text);
        if (type == typeof(GameObject)) return Find(text);
        if (typeof(Component).IsAssignableFrom(type))
            return Find(text).GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType) ?? throw new ArgumentException($"{text} has no {type.Name}");
        // Anything else goes through Convert.ChangeType: numbers in the invariant culture, true or
        // false for a bool, and the text itself for a string.
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }
}
