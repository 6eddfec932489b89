// The host's part: plays a scene, as Unity's player would. The scene is a GameObject with the
// component the first argument names; options set its inspector values and script one input per frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using EventSystem = UnityEngine.EventSystems.EventSystem;

public static class Player
{
    /// <summary>
    /// Entry point for the player program: it always plays paced, so frames follow the wall clock,
    /// and Run's exit code becomes the process's exit code.
    /// </summary>
    public static int Main(string[] args)
    {
        return Run(args, true);
    }

    /// <summary>Plays the scene the arguments describe; paced runs keep frames to real time.</summary>
    public static int Run(string[] args, bool paced)
    {
        // Every usage error returns 2: a missing script, an unknown option, or a bad --set or
        // --curve. A finished run returns 0. An argument starting with "--" where the script name
        // belongs counts as a missing script.
        if (args.Length == 0 || args[0].StartsWith("--"))
        {
            Console.Error.WriteLine("usage: player <Script> [--frames N] [--press CAPTION] [--type TEXT] [--slide V] [--curve NAME] [--set FIELD=VALUE] [--click NAME] [--down|--drag|--up NAME@x,y] [--net-path URL] [--update-path URL] [--mouse-down|--mouse-move|--mouse-up x,y] [--wheel D] [--key KEY] [--axis NAME=V] [--mobile] [--touch-begin|--touch-move|--touch-end ID@x,y] [--gyro P,Y,R] [--wait N] [--seed N] [--timescale K] [--dump]");
            return 2;
        }
        // The first argument picks the component by full or short type name, such as "FSMDemo" or
        // "Summoner.ValueModifierTest".
        Type script = FindScript(args[0]);
        if (script == null)
        {
            Console.Error.WriteLine("no MonoBehaviour named " + args[0]);
            return 2;
        }

        // Thirty frames unless --frames says otherwise. Timescale and mobile only take effect
        // after every option has been read.
        int frames = 30;
        float timescale = 1f;
        bool mobile = false;
        string curve = null;
        // No run calls the addresses the code names: both servers default to this machine.
        Summoner.AssetPath.NetPath = "http://127.0.0.1:8080";
        Summoner.AssetPath.UpdatePath = "http://127.0.0.1:8080";
        bool dump = false;
        var sets = new List<KeyValuePair<string, string>>();
        // Each scripted input is a function tried once per frame. True means it was delivered and
        // it leaves the queue. False means its target object was not found, so the same input is
        // tried again next frame and everything behind it waits.
        var inputs = new Queue<Func<bool>>();
        for (int i = 1; i < args.Length; i++)
        {
            string option = args[i];
            // value is declared inside the loop body, so every lambda below keeps the argument of
            // its own option, not the last one. Options that take a value skip past it with i++.
            string value = i + 1 < args.Length ? args[i + 1] : null;
            switch (option)
            {
                case "--frames": frames = int.Parse(value, CultureInfo.InvariantCulture); i++; break;
                case "--press": inputs.Enqueue(() => { Engine.Press(value); return true; }); i++; break;
                case "--type": inputs.Enqueue(() => { Engine.Type(value); return true; }); i++; break;
                case "--slide": inputs.Enqueue(() => { Engine.Slide(float.Parse(value, CultureInfo.InvariantCulture)); return true; }); i++; break;
                case "--curve": curve = value; i++; break;
                case "--set":
                    // The split is at the first '=', so a value may itself contain '=':
                    // "label=a=b" sets label to "a=b".
                    int eq = value.IndexOf('=');
                    sets.Add(new KeyValuePair<string, string>(value.Substring(0, eq), value.Substring(eq + 1)));
                    i++;
                    break;
                case "--dump": dump = true; break;
                case "--mouse-down": inputs.Enqueue(() => { UnityEngine.Input.PressMouse(Point(value)); return true; }); i++; break;
                case "--mouse-move": inputs.Enqueue(() => { UnityEngine.Input.MoveMouse(Point(value)); return true; }); i++; break;
                case "--mouse-up": inputs.Enqueue(() => { UnityEngine.Input.ReleaseMouse(Point(value)); return true; }); i++; break;
                case "--wheel": inputs.Enqueue(() => { UnityEngine.Input.Scroll(float.Parse(value, CultureInfo.InvariantCulture)); return true; }); i++; break;
                case "--key": inputs.Enqueue(() => { UnityEngine.Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), value)); return true; }); i++; break;
                case "--axis":
                    // Like --set, NAME=V splits at the first '='. Unlike the other inputs, whose
                    // text is parsed when their frame plays, the axis name and number are parsed
                    // while options are read.
                    string axis = value.Substring(0, value.IndexOf('='));
                    float axisValue = float.Parse(value.Substring(value.IndexOf('=') + 1), CultureInfo.InvariantCulture);
                    inputs.Enqueue(() => { UnityEngine.Input.SetAxis(axis, axisValue); return true; });
                    i++;
                    break;
                case "--touch-begin": inputs.Enqueue(() => Touch(value, TouchPhase.Began)); i++; break;
                case "--touch-move": inputs.Enqueue(() => Touch(value, TouchPhase.Moved)); i++; break;
                case "--touch-end": inputs.Enqueue(() => Touch(value, TouchPhase.Ended)); i++; break;
                case "--gyro": inputs.Enqueue(() => { UnityEngine.Input.SetGyro(Point(value)); return true; }); i++; break;
                case "--mobile": mobile = true; break;
                case "--wait":
                    int waitFrames = int.Parse(value, CultureInfo.InvariantCulture);
                    // This input never delivers anything. It returns false for N frames, counting
                    // down, and true on the next. So --wait 2 holds the queue for three frames (2,
                    // 1, then 0 <= 0) before the following input can play.
                    inputs.Enqueue(() => waitFrames-- <= 0);
                    i++;
                    break;
                // The random generator is seeded at once, while the remaining options are still
                // being read.
                case "--seed": UnityEngine.Random.InitState(int.Parse(value, CultureInfo.InvariantCulture)); i++; break;
                case "--timescale": timescale = float.Parse(value, CultureInfo.InvariantCulture); i++; break;
                case "--click": inputs.Enqueue(() => Click(value)); i++; break;
                case "--down": inputs.Enqueue(() => Pointer(value, EventSystem.PointerDown)); i++; break;
                case "--drag": inputs.Enqueue(() => Pointer(value, EventSystem.PointerDrag)); i++; break;
                case "--up": inputs.Enqueue(() => Pointer(value, EventSystem.PointerUp)); i++; break;
                case "--net-path": Summoner.AssetPath.NetPath = value; i++; break;
                case "--update-path": Summoner.AssetPath.UpdatePath = value; i++; break;
                default:
                    Console.Error.WriteLine("unknown option " + option);
                    return 2;
            }
        }

        Engine.Reset();
        // The data folder is created up front, so the script can use paths under
        // Application.dataPath from its first frame.
        System.IO.Directory.CreateDirectory(Application.dataPath);
        Prefabs.RegisterAll();
        UnityEngine.Time.timeScale = timescale;
        // A mobile device has touches, a gyroscope and an accelerometer.
        Application.isMobilePlatform = mobile;
        SystemInfo.supportsGyroscope = SystemInfo.supportsAccelerometer = mobile;
        // The scene object takes the script's short type name. It stays inactive while its
        // component is added and configured, so the component starts only after its inspector
        // values are in place, as Unity defers Awake on an inactive object.
        var scene = new GameObject(script.Name);
        scene.SetActive(false);
        Component component = scene.AddComponent(script);
        // SceneObjects runs before the --set values, so a --set on parent or netPath overrides
        // what it filled in.
        SceneObjects(component);
        try
        {
            // Sets are applied in command-line order, so a later --set of the same field wins.
            foreach (var set in sets) SetField(component, set.Key, set.Value);
            if (curve != null) HandCurve(component, curve);
        }
        catch (ArgumentException e)
        {
            Console.Error.WriteLine(e.Message);
            return 2;
        }
        // Activation starts the component with all its fields already set.
        scene.SetActive(true);

        var clock = System.Diagnostics.Stopwatch.StartNew();
        // Frames count from 1, so the pacing target below is the end time of the current frame.
        // The loop stops early once the scene asks to quit.
        for (int frame = 1; frame <= frames && !Engine.QuitRequested; frame++)
        {
            // One input a frame; one whose object is not there yet waits for it.
            if (Engine.PendingInput == null && inputs.Count > 0 && inputs.Peek()()) inputs.Dequeue();
            Engine.RunFrame();
            // Unpaced runs still give background work (downloads, file reads) a moment each frame.
            int wait = paced ? (int)(frame * 1000 * UnityEngine.Time.FrameLength - clock.ElapsedMilliseconds) : 1;
            if (wait > 0) Thread.Sleep(wait);
        }
        // Both reports go to standard output after the last frame; neither changes the exit code.
        if (Engine.PendingInput != null) Console.WriteLine("[Player] input not taken: " + Engine.PendingInput);
        if (inputs.Count > 0) Console.WriteLine("[Player] " + inputs.Count + " input(s) left unplayed: the first waits for its object");
        if (dump) Engine.Dump(Console.Out);
        Engine.Quit();
        return 0;
    }

    /// <summary>The objects and values the scene would hold for its component's inspector: a canvas
    /// for a `parent`, the asset server for a `netPath`.</summary>
    private static void SceneObjects(Component component)
    {
        // Only a public field named exactly "parent", of type Transform, gets the canvas. The
        // canvas carries a RectTransform, a Canvas and a CanvasScaler, and its transform becomes
        // the field's value.
        FieldInfo parent = component.GetType().GetField("parent");
        if (parent != null && parent.FieldType == typeof(Transform))
        {
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(UnityEngine.UI.CanvasScaler));
            parent.SetValue(component, canvas.transform);
        }
        // A camera script's scene holds the main camera and the target it looks at.
        if (component.GetType().GetFields().Any(f => f.FieldType == typeof(Camera)))
        {
            var camera = new GameObject("Main Camera", typeof(Camera));
            // The MainCamera tag is what Camera.main looks up in Unity.
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 1f, -10f);
            // _Target is private, so it is looked up with NonPublic. A camera script without that
            // field gets the camera only; one with it gets a Target object holding a MeshRenderer.
            FieldInfo target = component.GetType().GetField("_Target", BindingFlags.Instance | BindingFlags.NonPublic);
            if (target != null) target.SetValue(component, new GameObject("Target", typeof(MeshRenderer)).transform);
        }
        // A character's scene holds its base, body and clothes; its head is a resource.
        if (component is CharacterAssembler) Prefabs.Character(component.transform);
        // An address the scene names for its asset server is this machine's server (--net-path).
        FieldInfo netPath = component.GetType().GetField("netPath");
        // This runs after option parsing, so it holds the --net-path value if one was given,
        // otherwise the default set at the start of Run.
        if (netPath != null && netPath.FieldType == typeof(string)) netPath.SetValue(component, Summoner.AssetPath.NetPath);
    }

    /// <summary>
    /// The active object a name stands for: names joined by '/' go down from an object of the
    /// first name; "name#k" is the k-th (from 1) of that name, as the dump prints it.
    /// </summary>
    public static GameObject Find(string path)
    {
        // found is null only for the first segment, which searches every active object. Each later
        // segment searches just the direct children of the previous match.
        IEnumerable<GameObject> found = null;
        foreach (string part in path.Split('/'))
        {
            string name = part;
            int k = 1;
            int hash = part.LastIndexOf('#');
            // Because hash must be above 0, a name starting with '#' stays whole, and LastIndexOf
            // keeps any earlier '#' in the name. So "Item#3" is the third active Item, and "A#b#2"
            // is the second object named "A#b".
            if (hash > 0) { name = part.Substring(0, hash); k = int.Parse(part.Substring(hash + 1), CultureInfo.InvariantCulture); }
            IEnumerable<GameObject> candidates = found == null
                ? Engine.AllGameObjects().Where(g => g.activeInHierarchy)
                : found.SelectMany(g => g.transform.Cast<Transform>().Select(t => t.gameObject)).Where(g => g.activeInHierarchy);
            // Skip(k - 1) picks the k-th match in engine order. Any segment without a match ends
            // the search with null, which the input helpers read as "not there yet".
            GameObject match = candidates.Where(g => g.name == name).Skip(k - 1).FirstOrDefault();
            if (match == null) return null;
            found = new[] { match };
        }
        return found.First();
    }

    private static Vector2 Center(GameObject go)
    {
        // The implicit Vector3-to-Vector2 conversion drops z, so the pointer lands at the object's
        // world x and y.
        return go.transform.position;
    }

    private static bool Click(string name)
    {
        // A missing target returns false, so the click is retried on a later frame. A found target
        // gets both its down and its up in the same frame.
        GameObject target = Find(name);
        if (target == null) return false;
        EventSystem.PointerDown(target, Center(target));
        EventSystem.PointerUp(target, Center(target));
        return true;
    }

    /// <summary>One pointer event, from "NAME@x,y".</summary>
    private static bool Pointer(string value, Action<GameObject, Vector2> send)
    {
        // The split is at the last '@', so an object name may contain '@'. The coordinates are two
        // comma-separated invariant-culture numbers, as in "Knob@300,500".
        int at = value.LastIndexOf('@');
        string[] xy = value.Substring(at + 1).Split(',');
        GameObject target = Find(value.Substring(0, at));
        if (target == null) return false;
        send(target, new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture)));
        return true;
    }

    /// <summary>Hands the scene the entry of that name in a curve library, as its editor would.</summary>
    private static void HandCurve(Component component, string name)
    {
        // A new library is filled by Reset and searched by exact, case-sensitive Name. The first
        // entry with that name goes to the scene's OnSetCurve.
        var library = ScriptableObject.CreateInstance<Summoner.CurveLib>();
        library.Reset();
        Summoner.CurveData item = library.CurveList.FirstOrDefault(c => c.Name == name);
        // This is an ArgumentException, so Run prints it and returns 2, just as for a bad --set.
        if (item == null) throw new ArgumentException("no curve named " + name);
        ((Summoner.CurveDemo)component).OnSetCurve(item);
    }

    /// <summary>A point from "x,y" (or "x,y,z").</summary>
    private static Vector3 Point(string text)
    {
        // Numbers are parsed with the invariant culture, so "1.5,2" means 1.5 and 2 on any
        // machine. A third number becomes z, otherwise z is 0, which lets gyro pitch, yaw and roll
        // use the same parser.
        float[] v = text.Split(',').Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray();
        return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0f);
    }

    /// <summary>A finger, from "ID@x,y".</summary>
    private static bool Touch(string value, TouchPhase phase)
    {
        // Everything before the first '@' is the finger id. A touch needs no object, so it always
        // reports delivered.
        int at = value.IndexOf('@');
        UnityEngine.Input.SetTouch(int.Parse(value.Substring(0, at), CultureInfo.InvariantCulture), phase, Point(value.Substring(at + 1)));
        return true;
    }

    private static Type FindScript(string name)
    {
        // Scripts are looked up in the assembly that holds Summoner.ULogger. The first
        // MonoBehaviour whose full or short name matches is used, so a short name shared by two
        // types resolves to whichever GetTypes lists first.
        Assembly game = typeof(Summoner.ULogger).Assembly;
        return game.GetTypes().FirstOrDefault(t => typeof(MonoBehaviour).IsAssignableFrom(t) && (t.FullName == name || t.Name == name));
    }

    /// <summary>Sets an inspector value of the scene's component, converted to the field's type.</summary>
    private static void SetField(Component component, string name, string text)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        FieldInfo field = null;
        // The walk goes from the component's own type up through its bases, using DeclaredOnly on
        // each. Reflection does not return a base class's private fields through the derived type.
        // When names repeat, the nearest declaration wins.
        for (Type t = component.GetType(); t != null && field == null; t = t.BaseType)
            field = t.GetField(name, flags | BindingFlags.DeclaredOnly);
        if (field == null) throw new ArgumentException("no field " + name + " on " + component.GetType().Name);
        Type type = field.FieldType;
        object value;
        try
        {
            // Enum fields take a member name or number through Enum.Parse. Every other type goes
            // through Convert.ChangeType with the invariant culture, so speed=2.5 gives the float
            // 2.5 on any machine. A type it cannot convert, such as Vector3, raises one of the
            // exceptions caught below.
            value = type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
        catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException || e is ArgumentException)
        {
            // Every conversion failure becomes one ArgumentException naming the field, the text
            // and the field's type. Run prints it and returns 2.
            throw new ArgumentException("--set " + name + ": \"" + text + "\" is not a " + type.Name);
        }
        field.SetValue(component, value);
    }
}
