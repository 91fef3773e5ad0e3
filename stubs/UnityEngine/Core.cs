// Stand-in for the game engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour (with coroutines) and Transform. The Engine class beside it runs the loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name = string.Empty;
        internal bool destroyed;

        public virtual string name { get { return _name; } set { _name = value; } }

        /// <summary>False for null and for an object that has been destroyed.</summary>
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aMissing = !a, bMissing = !b;
            if (aMissing || bMissing)
                return aMissing && bMissing;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        /// <summary>
        /// Unity's Equals compares the way == does, so a destroyed object equals null there; here
        /// Equals is plain reference equality.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        /// <summary>The first component of the type on an active GameObject, else null.</summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject g in Engine.objects)
            {
                if (g.destroyed || !g.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(g))
                    return g;
                foreach (Component c in g.components)
                    if (type.IsInstanceOfType(c))
                        return c;
            }
            return null;
        }

        /// <summary>Every component or GameObject of the type on an active GameObject.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy)
                .SelectMany(g => new Object[] { g }.Concat(g.components)).OfType<T>().ToArray();
        }

        /// <summary>
        /// The copy keeps the original's name, while Unity appends (Clone). A ScriptableObject
        /// reaches the Component cast as null and fails on c.gameObject, while Unity copies it.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject g)
                return (T)(Object)Engine.Clone(g);
            Component c = original as Component;
            GameObject clone = Engine.Clone(c.gameObject);
            return (T)(Object)clone.components[c.gameObject.components.IndexOf(c)];
        }

        /// <summary>Destroys the object at the end of the frame, as the engine does.</summary>
        public static void Destroy(Object obj)
        {
            if (obj)
                Engine.pendingDestroy.Add(obj);
        }

        public override string ToString() { return name; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool _activeSelf = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
                return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (wasActive != activeInHierarchy)
                Engine.ActiveChanged(this, !wasActive);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c));
        }

        /// <summary>This object first, then its children depth first (inactive ones only on request).</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            // This object's own component is returned even when the object is inactive; without
            // includeInactive, Unity searches only active objects, this one included.
            T own = GetComponent<T>();
            if (own != null)
                return own;
            foreach (Transform child in transform)
            {
                if (!includeInactive && !child.gameObject.activeInHierarchy)
                    continue;
                T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                    return found;
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (this is MonoBehaviour m)
                    Engine.EnabledChanged(m);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;
        internal int lastFrame = -1;
        internal float resumeTime;
        internal Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enableSent, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Runs the routine up to its first yield now; the engine loop resumes it later.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            coroutines.Add(c);
            Engine.coroutines.Add(c);
            Engine.Advance(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.finished = true;
        }

        /// <summary>
        /// Stops only coroutines started by method name; this project starts every coroutine from an
        /// IEnumerator, which the engine never stops by name.
        /// </summary>
        public void StopCoroutine(string methodName) { }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines)
                c.finished = true;
            coroutines.Clear();
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform _parent;
        readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return _parent; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
        internal void DetachChild(Transform child) { children.Remove(child); }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (_parent != null)
                _parent.children.Remove(this);
            _parent = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            if (wasActive != gameObject.activeInHierarchy)
                Engine.ActiveChanged(gameObject, !wasActive);
        }

        public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 point) { return position + rotation * Vector3.Scale(lossyScale, point); }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 s = lossyScale;
            return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
        }

        /// <summary>Turns about the object's own axes.</summary>
        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }

        /// <summary>Moves along the object's own axes.</summary>
        public void Translate(Vector3 translation) { position += rotation * translation; }

        public void LookAt(Vector3 worldPosition)
        {
            if (worldPosition != position)
                rotation = Quaternion.LookRotation(worldPosition - position);
        }

        public void LookAt(Transform target) { LookAt(target.position); }

        /// <summary>A child by name, or by a path of names separated by '/'.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.name == part);
                if (current == null)
                    return null;
            }
            return current;
        }
    }
}
