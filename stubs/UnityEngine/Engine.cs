// Stand-in for the game engine's player loop. The real engine loads a scene and runs the loop;
// here the host builds the scene and calls Engine.StartScene, Step or Run. Messages (Awake,
// OnEnable, OnDisable, Start, Update, LateUpdate, OnApplicationPause, OnApplicationFocus) are
// found by name, private methods included.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static bool sceneStarted;

        /// <summary>Every exception a message or coroutine threw; the engine logs them and goes on.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Set by Application.Quit; Run stops at the end of that frame.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Wakes every component of the built scene: Awake and OnEnable, object by object.</summary>
        public static void StartScene()
        {
            sceneStarted = true;
            foreach (GameObject g in objects.ToList())
                if (g.activeInHierarchy)
                    Wake(g, false);
        }

        /// <summary>One frame of dt seconds (scaled by Time.timeScale).</summary>
        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            // Unlike in Unity, the scaled step is not capped by a maximum delta time, so a long dt
            // passes through whole.
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += dt;

            // This loop has no FixedUpdate or physics step; Unity runs them before Update.
            foreach (MonoBehaviour b in Live())
            {
                if (b.started || !Runs(b))
                    continue;
                b.started = true;
                if (Send(b, "Start") is IEnumerator routine)
                    b.StartCoroutine(routine);
            }
            foreach (MonoBehaviour b in Live())
                if (b.started && Runs(b))
                    Send(b, "Update");
            foreach (Coroutine c in coroutines.ToList())
                if (!c.finished && c.lastFrame != Time.frameCount && Ready(c))
                    Advance(c);
            coroutines.RemoveAll(c => c.finished);
            foreach (MonoBehaviour b in Live())
                if (b.started && Runs(b))
                    Send(b, "LateUpdate");

            Input.EndFrame();
            foreach (Object o in pendingDestroy.ToList())
                DestroyNow(o);
            pendingDestroy.Clear();
        }

        /// <summary>Runs frames at fps for the given seconds of game time, in real time when asked.</summary>
        public static void Run(float seconds, int fps = 30, bool realTime = false)
        {
            float dt = 1f / fps;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int frame = 0; frame < seconds * fps && !QuitRequested; frame++)
            {
                Step(dt);
                if (realTime)
                {
                    int ahead = (int)((frame + 1) * dt * 1000 - clock.ElapsedMilliseconds);
                    if (ahead > 0)
                        System.Threading.Thread.Sleep(ahead);
                }
            }
        }

        /// <summary>What the device sends when the app goes to the background (true) or comes back.</summary>
        public static void SendApplicationPause(bool pause) { Broadcast("OnApplicationPause", pause); }

        public static void SendApplicationFocus(bool focus) { Broadcast("OnApplicationFocus", focus); }

        /// <summary>Destroys every object and clears the loop, time, input and the game's static events.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.ToList())
                DestroyNow(g);
            objects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            Exceptions.Clear();
            sceneStarted = false;
            QuitRequested = false;
            Time.Reset();
            Input.EndFrame();
            Input.Release();
            Application.targetFrameRate = -1;
            // A new process starts at the display's own size.
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
            // The game's static fields start again as in a new process; its static events would
            // otherwise still call into the destroyed scene.
            Assembly stubs = typeof(Engine).Assembly;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a == stubs || !a.GetReferencedAssemblies().Any(r => r.Name == stubs.GetName().Name))
                    continue;
                foreach (Type t in a.GetTypes().Where(t => !t.IsGenericTypeDefinition))
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                        if (!f.IsLiteral && !f.IsInitOnly)
                            f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            }
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            return objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList());
        }

        static bool Runs(MonoBehaviour b)
        {
            return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;
        }

        static bool Ready(Coroutine c)
        {
            if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                return false;
            if (c.waitFor != null)
                return c.waitFor.finished;
            return Time.time >= c.resumeTime;
        }

        /// <summary>Runs a coroutine to its next yield and records what it waits for.</summary>
        internal static void Advance(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            c.waitFor = null;
            c.resumeTime = 0;
            while (!c.finished)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    c.finished = true;
                    break;
                }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                        c.finished = true;
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                if (yielded is WaitForSeconds wait)
                    c.resumeTime = Time.time + wait.seconds;
                else if (yielded is Coroutine other)
                    c.waitFor = other;
                break;
            }
            if (c.finished)
                c.owner.coroutines.Remove(c);
        }

        internal static void ComponentAdded(Component c)
        {
            if (sceneStarted && c is MonoBehaviour b && c.gameObject.activeInHierarchy)
                WakeOne(b);
        }

        internal static void ActiveChanged(GameObject g, bool nowActive)
        {
            if (!sceneStarted)
                return;
            if (nowActive)
            {
                Wake(g, true);
                return;
            }
            foreach (MonoBehaviour b in Tree(g).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
            {
                b.StopAllCoroutines();
                if (b.enableSent)
                {
                    b.enableSent = false;
                    Send(b, "OnDisable");
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (!b.awoken || !b.gameObject.activeInHierarchy)
                return;
            b.enableSent = b.enabled;
            Send(b, b.enabled ? "OnEnable" : "OnDisable");
        }

        static void Wake(GameObject g, bool activeOnly)
        {
            foreach (GameObject o in Tree(g).ToList())
                if (!activeOnly || o.activeInHierarchy)
                    foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToList())
                        WakeOne(b);
        }

        static void WakeOne(MonoBehaviour b)
        {
            if (!b.gameObject.activeInHierarchy || b.destroyed)
                return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b.enableSent && b.gameObject.activeInHierarchy)
            {
                b.enableSent = true;
                Send(b, "OnEnable");
            }
        }

        static IEnumerable<GameObject> Tree(GameObject g)
        {
            yield return g;
            foreach (Transform child in g.transform)
                foreach (GameObject o in Tree(child.gameObject))
                    yield return o;
        }

        static void Broadcast(string message, bool value)
        {
            foreach (MonoBehaviour b in Live())
                if (!b.destroyed && b.gameObject.activeInHierarchy)
                    Send(b, message, value);
        }

        static object Send(MonoBehaviour b, string message, params object[] args)
        {
            Type type = b.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, args.Select(a => a.GetType()).ToArray(), null);
                messages[(type, message)] = method;
            }
            if (method == null)
                return null;
            try
            {
                return method.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        /// <summary>
        /// No OnDisable or OnDestroy is sent to destroyed behaviours, while Unity sends both.
        /// </summary>
        static void DestroyNow(Object o)
        {
            if (o.destroyed)
                return;
            if (o is GameObject g)
            {
                foreach (GameObject child in Tree(g).Reverse().ToList())
                {
                    foreach (Component c in child.components)
                    {
                        if (c is MonoBehaviour b)
                            b.StopAllCoroutines();
                        c.destroyed = true;
                    }
                    child.destroyed = true;
                    objects.Remove(child);
                }
                g.transform.parent?.DetachChild(g.transform);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour b)
                    b.StopAllCoroutines();
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else
                o.destroyed = true;
        }

        /// <summary>Copies a GameObject with its children and components; references inside the copy point into it.</summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(original, null, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
                if (pair.Key is Component source && !(source is Transform))
                    CopyFields(source, (Component)pair.Value, map);
            if (sceneStarted && copy.activeInHierarchy)
                Wake(copy, true);
            return copy;
        }

        static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            bool started = sceneStarted;
            sceneStarted = false;
            GameObject copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            if (parent != null)
                copy.transform.SetParent(parent, false);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
                map[c] = copy.AddComponent(c.GetType());
            sceneStarted = started;
            foreach (Transform child in original.transform)
                CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        /// <summary>
        /// Every writable instance field is copied, private ones included; Unity's Instantiate
        /// copies only serialized fields, so in a Unity copy a private field without SerializeField
        /// starts at its default.
        /// </summary>
        static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour))
                    continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly)
                        continue;
                    object value = f.GetValue(source);
                    if (value is Object o && map.TryGetValue(o, out Object mapped))
                        value = mapped;
                    else if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
                    {
                        Array copy = (Array)array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object m))
                                copy.SetValue(m, i);
                        value = copy;
                    }
                    f.SetValue(target, value);
                }
            }
        }
    }
}
