// Stand-in for the Unity engine, not the engine itself: the frame loop, life cycle, coroutines,
// invokes, Instantiate/Destroy, scene loading, time, random numbers, input and the log. Engine is
// the stand-in's own class through which a host registers its scenes and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<Component> components = new List<Component>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly List<(Object obj, double due)> doomed = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int hold, pendingScene = -1;
        internal static int frameCount;
        internal static double time;
        const double Epsilon = 1e-6;

        public static void AddScene(int index, Action build) => scenes[index] = build;

        /// <summary>Destroys every object, kept ones included, and sets time and input back to zero.</summary>
        public static void Reset()
        {
            foreach (var t in Roots()) DestroyNow(t.gameObject);
            doomed.Clear();
            pendingScene = -1;
            frameCount = 0;
            time = 0;
            Time.deltaTime = 0;
            Input.Clear();
            NavMesh.Bake(new Collider[0]);
        }

        /// <summary>Destroys what DontDestroyOnLoad does not keep, then builds the scene and wakes it.</summary>
        public static void LoadScene(int index)
        {
            foreach (var t in Roots()) if (!t.gameObject.keep) DestroyNow(t.gameObject);
            hold++;
            try { scenes[index](); } finally { hold--; }
            Wake();
        }

        internal static void RequestLoad(int index) => pendingScene = index;

        public static void RunFrame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            time += deltaTime;
            foreach (var b in Behaviours())
                if (!b.started && b.awoken && b.isActiveAndEnabled) { b.started = true; Call(b, "Start"); }
            // Each frame this stub calls Start, Update and, on camera objects, OnRenderImage;
            // unlike Unity it has no FixedUpdate or LateUpdate pass.
            foreach (var b in Behaviours())
                if (b.started && b.isActiveAndEnabled) Call(b, "Update");
            foreach (var agent in Object.FindObjectsOfType<NavMeshAgent>()) agent.Step(deltaTime);
            foreach (var b in Behaviours())
                foreach (var inv in b.invokes.ToArray())
                    while (!b.destroyed && inv.due <= time + Epsilon)
                    {
                        Call(b, inv.method);
                        if (inv.rate <= 0) { b.invokes.Remove(inv); break; }
                        inv.due += inv.rate;
                    }
            foreach (var b in Behaviours())
                foreach (var c in b.routines.ToArray())
                    if (!c.stopped && frameCount >= c.frame && time + Epsilon >= c.until) Step(c);
            foreach (var cam in Object.FindObjectsOfType<Camera>())
                if (cam.enabled)
                    foreach (var b in cam.gameObject.components.OfType<MonoBehaviour>().ToArray())
                        if (b.isActiveAndEnabled) Call(b, "OnRenderImage", cam.source, cam.target);
            foreach (var d in doomed.ToArray())
                if (d.due <= time + Epsilon) { doomed.Remove(d); DestroyNow(d.obj); }
            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                LoadScene(index);
            }
        }

        static IEnumerable<Transform> Roots() => components.OfType<Transform>().Where(t => t.parent is null).ToArray();
        static MonoBehaviour[] Behaviours() => components.OfType<MonoBehaviour>().ToArray();
        internal static IEnumerable<Component> Live() => components.Where(c => !c.destroyed && c.gameObject.activeInHierarchy);

        /// <summary>Awake for every component whose object is active and that has not woken yet, in creation order.</summary>
        internal static void Wake()
        {
            if (hold > 0) return;
            for (int i = 0; i < components.Count; i++)
            {
                var c = components[i];
                // Only Awake is sent here, without the OnEnable that Unity sends to enabled
                // scripts right after it.
                if (!c.awoken && !c.destroyed && c.gameObject.activeInHierarchy) { c.awoken = true; Call(c, "Awake"); }
            }
        }

        /// <summary>The method of that name on the most derived script type that declares it, private ones included.</summary>
        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name);
            return methods[(type, name)] = m;
        }

        static void Call(Component c, string name, params object[] args)
        {
            var m = c is MonoBehaviour ? Method(c.GetType(), name) : null;
            if (m == null) return;
            try { m.Invoke(c, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>Runs a coroutine up to its next yield: null waits a frame, WaitForSeconds that much time,
        /// a yielded IEnumerator runs nested and the outer one goes on when it ends.</summary>
        internal static void Step(Coroutine c)
        {
            while (!c.stopped && c.stack.Count > 0)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.stack.Clear(); break; }
                if (c.stopped) return;
                if (!more) { c.stack.Pop(); continue; }
                if (top.Current is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.until = top.Current is WaitForSeconds w ? time + w.seconds : 0;
                c.frame = frameCount + 1;
                return;
            }
            c.owner.routines.Remove(c);
        }

        /// <summary>Copies the whole hierarchy of the original: every field of every component is copied, and
        /// those that point inside the original hierarchy point at the copies.</summary>
        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation, Transform parent) where T : Object
        {
            var source = (original as Component)?.gameObject ?? (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            hold++;
            try
            {
                var copy = CloneTree(source, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map)
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
                copy.transform.SetParent(parent, false);
                if (position.HasValue) { copy.transform.position = position.Value; copy.transform.rotation = rotation.Value; }
            }
            finally { hold--; }
            Wake();
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer, active = source.active };
            map[source] = go;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            foreach (var c in source.components)
                map[c] = c is Transform ? go.transform : go.AddComponent(c.GetType());
            foreach (var child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Private fields without SerializeField are copied too in this stub, unlike
                    // Unity's Instantiate, which copies only serialized fields.
                    if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    var value = f.GetValue(from);
                    if (value is Object o && map.TryGetValue(o, out var inner)) value = inner;
                    f.SetValue(to, value);
                }
        }

        internal static void Destroy(Object obj, float delay) => doomed.Add((obj, time + delay));

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                foreach (var t in go.transform.Walk())
                {
                    t.gameObject.destroyed = true;
                    // No OnDisable or OnDestroy is sent to destroyed scripts in this stub, unlike
                    // Unity, which sends OnDestroy to scripts that had woken.
                    foreach (var c in t.gameObject.components) Kill(c);
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                Kill(c);
                c.gameObject.components.Remove(c);
            }
            components.RemoveAll(x => x.destroyed);
        }

        static void Kill(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour m) { m.StopAllCoroutines(); m.invokes.Clear(); }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time => (float)Engine.time;
    }

    public static class Random
    {
        /// <summary>
        /// The same seed gives a different sequence here than in Unity, since the numbers come from
        /// System.Random.
        /// </summary>
        static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);
        static float Unit => random.Next(int.MaxValue) / (float)(int.MaxValue - 1);
        /// <summary>Both ends included.</summary>
        public static float Range(float min, float max) => min + (max - min) * Unit;
        /// <summary>The maximum is excluded.</summary>
        public static int Range(int min, int max) => max > min ? random.Next(min, max) : min;

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1);
                return v;
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                Vector3 v;
                do v = insideUnitSphere; while (v.sqrMagnitude < 1e-4f);
                return v.normalized;
            }
        }
    }

    /// <summary>Buttons, axes and the pointer; SetButton, SetAxis and the mousePosition setter are the
    /// stand-in's own, for the host to feed them.</summary>
    public static class Input
    {
        static readonly Dictionary<string, int> held = new Dictionary<string, int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// A button name that was never set reads as not held here, where Unity throws an
        /// ArgumentException for a name missing from the Input Manager.
        /// </summary>
        public static bool GetButton(string buttonName) => held.ContainsKey(buttonName);
        /// <summary>True only in the first frame that the button is held.</summary>
        public static bool GetButtonDown(string buttonName) => held.TryGetValue(buttonName, out int f) && f == Engine.frameCount;
        /// <summary>
        /// An axis that was never set reads 0 here, where Unity throws an ArgumentException for a
        /// name missing from the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        public static void SetButton(string buttonName, bool down)
        {
            if (!down) held.Remove(buttonName);
            else if (!held.ContainsKey(buttonName)) held[buttonName] = Engine.frameCount + 1;
        }

        internal static void Clear()
        {
            held.Clear();
            axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    /// <summary>The log is standard error.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
        /// <summary>
        /// Draws nothing in this stub; Unity draws the ray in the Scene view for the given
        /// duration.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex);
    }
}
