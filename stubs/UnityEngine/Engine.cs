// Stand-in for the Unity engine's player loop, and the host's handle on it (the player and the tests
// drive frames through Engine). Messages are found by name as Unity does: Awake and OnEnable when a
// component comes alive, Start before its first Update, then Update, coroutines, LateUpdate, OnGUI,
// end-of-frame coroutines and end-of-frame destroys; on quit OnApplicationQuit, then OnDisable/OnDestroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly HashSet<Component> s_Awoken = new HashSet<Component>();
        private static readonly HashSet<Component> s_Started = new HashSet<Component>();
        private static readonly HashSet<Component> s_Enabled = new HashSet<Component>();
        private static readonly Dictionary<(System.Type, string), MethodInfo> s_Methods = new Dictionary<(System.Type, string), MethodInfo>();
        private static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        /// <summary>Set by Application.Quit(): the host ends the run.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>The objects of the scene, in the order they were made.</summary>
        public static IEnumerable<GameObject> AllGameObjects() { return s_Objects.ToArray(); }

        public static IEnumerable<GameObject> RootGameObjects()
        {
            return s_Objects.Where(g => g.m_Transform.m_Parent == null).ToArray();
        }

        /// <summary>Destroys everything and starts the clock again: a new scene.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (go.m_Transform.m_Parent == null) DestroyNow(go);
            s_Objects.Clear();
            s_PendingDestroy.Clear();
            s_Coroutines.Clear();
            s_Awoken.Clear();
            s_Started.Clear();
            s_Enabled.Clear();
            s_Assets.Clear();
            AssetBundle.UnloadAll();
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Application.isMobilePlatform = false;
            SystemInfo.supportsGyroscope = SystemInfo.supportsAccelerometer = false;
            GUI.Reset();
        }

        /// <summary>The host's script: the next IMGUI button (or toggle) with this caption reports a click.</summary>
        public static void Press(string caption) { GUI.Press(caption); }

        /// <summary>The host's script: the next IMGUI text field reports this text.</summary>
        public static void Type(string text) { GUI.Type(text); }

        /// <summary>The host's script: the next IMGUI slider reports this value.</summary>
        public static void Slide(float value) { GUI.Slide(value); }

        /// <summary>A scripted press or text that no IMGUI control has taken yet, or null.</summary>
        public static string PendingInput { get { return GUI.HasPendingInput ? GUI.PendingDescription : null; } }

        /// <summary>Prints the scene: each active object, indented by depth, with its position and the
        /// state of its parts.</summary>
        public static void Dump(System.IO.TextWriter writer)
        {
            GameObject[] roots = RootGameObjects().ToArray();
            foreach (GameObject root in roots) Dump(writer, root, 0, roots);
        }

        /// <summary>One line per active object: its name (with #k when siblings share it), position and parts.</summary>
        private static void Dump(System.IO.TextWriter writer, GameObject go, int depth, GameObject[] siblings)
        {
            if (!go.m_ActiveSelf) return;
            var line = new System.Text.StringBuilder(new string(' ', depth * 2));
            GameObject[] same = siblings.Where(g => g.m_ActiveSelf && g.name == go.name).ToArray();
            line.Append(go.name);
            if (same.Length > 1) line.Append('#').Append(Array.IndexOf(same, go) + 1);
            line.Append(' ').Append(go.m_Transform.position);
            foreach (Component c in go.m_Components)
            {
                string state = c.Describe();
                if (state != null) line.Append(" | ").Append(state);
            }
            writer.WriteLine(line);
            GameObject[] children = go.m_Transform.m_Children.Select(t => t.m_GameObject).ToArray();
            foreach (GameObject child in children) Dump(writer, child, depth + 1, children);
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void RunFrame()
        {
            Time.BeginFrame();
            foreach (Component c in LiveBehaviours())
            {
                if (s_Started.Contains(c) || !IsRunning(c)) continue;
                s_Started.Add(c);
                object result = CallMessage(c, "Start");
                if (result is IEnumerator routine) ((MonoBehaviour)c).StartCoroutine(routine);
            }
            // No FixedUpdate message is sent and no physics step runs in this loop; Unity calls
            // FixedUpdate zero or more times per frame before Update.
            CallOnRunning("Update");
            StepCoroutines(false);
            CallOnRunning("LateUpdate");
            GUI.BeginFrame();
            // OnGUI runs exactly once per frame here; Unity calls it at least twice per frame, for
            // the layout and repaint passes, and again for input events, so code that counts OnGUI
            // calls sees fewer of them here.
            CallOnRunning("OnGUI");
            GUI.EndFrame();
            StepCoroutines(true);
            // Destroys fall due only after OnGUI and the end-of-frame coroutines, so an object
            // destroyed with no delay during Update still gets its LateUpdate, OnGUI and
            // end-of-frame steps this frame; Unity destroys it before rendering. With a delay,
            // Destroy(obj, 2) at Time.time 5 is carried out at the end of the first frame whose
            // time is at least 7.
            foreach (var pending in s_PendingDestroy.ToArray())
            {
                if (pending.Value > Time.time) continue;
                s_PendingDestroy.Remove(pending);
                if (Object.IsAlive(pending.Key)) DestroyNow(pending.Key);
            }
            Input.EndFrame();
        }

        /// <summary>Ends the application: OnApplicationQuit on every behaviour, then the scene is torn down.</summary>
        public static void Quit()
        {
            foreach (Component c in LiveBehaviours())
                if (s_Awoken.Contains(c)) CallMessage(c, "OnApplicationQuit");
            foreach (GameObject go in RootGameObjects()) DestroyNow(go);
        }

        private static IEnumerable<Component> LiveBehaviours()
        {
            var list = new List<Component>();
            // Messages go out in the order the objects were made, then in each object's component
            // order; Unity sets no order across scripts unless a script execution order is given.
            foreach (GameObject go in s_Objects.ToArray())
                foreach (Component c in go.m_Components.ToArray())
                    if (c is Behaviour) list.Add(c);
            return list;
        }

        private static bool IsRunning(Component c)
        {
            return Object.IsAlive(c) && s_Awoken.Contains(c) && ((Behaviour)c).m_Enabled && c.m_GameObject.activeInHierarchy;
        }

        private static void CallOnRunning(string message)
        {
            foreach (Component c in LiveBehaviours())
                if (s_Started.Contains(c) && IsRunning(c)) CallMessage(c, message);
        }

        /// <summary>Calls the message method of that name, if the object's class has one.</summary>
        public static object CallMessage(object target, string message)
        {
            System.Type type = target.GetType();
            var key = (type, message);
            if (!s_Methods.TryGetValue(key, out MethodInfo method))
            {
                for (System.Type t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                s_Methods[key] = method;
            }
            if (method == null) return null;
            try
            {
                return method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>Registers an asset the host built, as the editor saved it, under its asset name.
        /// A GameObject leaves the scene: it is a prefab, which gets no messages.</summary>
        public static void RegisterAsset(string name, Object asset)
        {
            asset.name = name;
            s_Assets[name] = asset;
            if (asset is GameObject go)
            {
                var list = new List<GameObject>();
                Subtree(go, list, false);
                foreach (GameObject g in list)
                {
                    s_Objects.Remove(g);
                    g.m_InScene = false;
                    foreach (Component c in g.m_Components)
                    {
                        // Components that were awoken while the object was built in the scene are
                        // dropped from the message sets without OnDisable or OnDestroy; prefab
                        // assets in Unity never receive Awake at all.
                        s_Awoken.Remove(c);
                        s_Started.Remove(c);
                        s_Enabled.Remove(c);
                        StopAllCoroutines(c);
                    }
                }
            }
        }

        internal static Object FindAsset(string name)
        {
            return s_Assets.TryGetValue(name, out Object asset) && Object.IsAlive(asset) ? asset : null;
        }

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
            go.m_InScene = true;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.m_GameObject.m_InScene && c.m_GameObject.activeInHierarchy) Wake(c);
        }

        private static void Wake(Component c)
        {
            if (!Object.IsAlive(c)) return;
            if (!s_Awoken.Contains(c))
            {
                s_Awoken.Add(c);
                CallMessage(c, "Awake");
            }
            if (Object.IsAlive(c) && c is Behaviour b && b.m_Enabled && !s_Enabled.Contains(c) && c.m_GameObject.activeInHierarchy)
            {
                s_Enabled.Add(c);
                CallMessage(c, "OnEnable");
            }
        }

        private static void Sleep(Component c)
        {
            if (s_Enabled.Remove(c)) CallMessage(c, "OnDisable");
        }

        /// <summary>Brings to life the objects of a hierarchy that the cloner has just made.</summary>
        internal static void Instantiated(GameObject root)
        {
            var all = new List<GameObject>();
            Subtree(root, all, false);
            foreach (GameObject go in all) Register(go);
            if (root.activeInHierarchy) ActiveChanged(root, true);
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (!go.m_InScene) return;
            var list = new List<GameObject>();
            Subtree(go, list, true);
            foreach (GameObject g in list)
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (active) Wake(c);
                    else Sleep(c);
                    if (!active) StopAllCoroutines(c);
                }
        }

        /// <summary>The object and its descendants; with onlyActiveSelf, inactive branches are left out.</summary>
        private static void Subtree(GameObject go, List<GameObject> list, bool onlyActiveSelf)
        {
            if (onlyActiveSelf && !go.m_ActiveSelf && list.Count > 0) return;
            list.Add(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                Subtree(child.m_GameObject, list, onlyActiveSelf);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.m_GameObject.activeInHierarchy || !s_Awoken.Contains(b)) return;
            if (b.m_Enabled) Wake(b);
            else Sleep(b);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                var list = new List<GameObject>();
                Subtree(go, list, false);
                foreach (GameObject g in list)
                    foreach (Component c in g.m_Components.ToArray()) DestroyComponent(c, false);
                if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
                foreach (GameObject g in list)
                {
                    g.m_Destroyed = true;
                    g.m_Transform.m_Destroyed = true;
                    s_Objects.Remove(g);
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c, true);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void DestroyComponent(Component c, bool detach)
        {
            if (c is Transform || !Object.IsAlive(c)) return;
            Sleep(c);
            StopAllCoroutines(c);
            if (s_Awoken.Remove(c)) CallMessage(c, "OnDestroy");
            s_Started.Remove(c);
            c.m_Destroyed = true;
            if (detach) c.m_GameObject.m_Components.Remove(c);
        }

        internal static IEnumerable<Object> FindObjects(System.Type type)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_Components.ToArray())
                    if (Object.IsAlive(c) && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, object routine)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
                if (co.m_Owner == owner && (co == routine || co.m_Routine == routine)) Finish(co);
        }

        internal static void StopAllCoroutines(Component owner)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
                if (co.m_Owner == owner) Finish(co);
        }

        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Coroutines.Remove(co);
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (!Object.IsAlive(co.m_Owner)) { Finish(co); continue; }
                bool eof = co.m_Wait is WaitForEndOfFrame;
                if (eof != endOfFrame || !eof && co.m_SteppedFrame == Time.frameCount) continue;
                if (IsWaiting(co.m_Wait)) continue;
                Step(co);
            }
        }

        private static bool IsWaiting(object wait)
        {
            switch (wait)
            {
                case WaitForSeconds w: return Time.time < w.m_Until;
                case Coroutine c: return !c.m_Done;
                case CustomYieldInstruction y: return y.keepWaiting;
                case AsyncOperation op: return !op.isDone;
                default: return false;
            }
        }

        private static void Step(Coroutine co)
        {
            co.m_Wait = null;
            co.m_SteppedFrame = Time.frameCount;
            while (co.m_Stack.Count > 0)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds w) w.m_Until = Time.time + w.m_Seconds;
                co.m_Wait = current;
                return;
            }
            Finish(co);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal bool m_Done;
        internal int m_SteppedFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_Stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        internal float m_Until;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
    }
}
