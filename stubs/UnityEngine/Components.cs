// Stand-in for the game engine's built-in components (Animator, renderers, colliders, Camera,
// Physics, ParticleSystem, AudioSource), ScriptableObject, the inspector attributes and
// JsonUtility. Nothing is drawn or heard; each keeps the state its callers read back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    /// <summary>Holds the named parameters an animation controller reads; triggers read as bools.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public bool GetBool(string name) { return bools.TryGetValue(name, out bool value) && value; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        /// <summary>
        /// A trigger here is only a bool set to true, and it stays set; Unity resets a trigger when
        /// a transition consumes it.
        /// </summary>
        public void SetTrigger(string name) { bools[name] = true; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public float GetFloat(string name) { return floats.TryGetValue(name, out float value) ? value : 0; }
        public void SetFloat(string name, float value) { floats[name] = value; }
    }

    public class Renderer : Component
    {
        /// <summary>
        /// The material made on first use starts with no properties and is named after the object;
        /// Unity copies the shared material and names the copy after that material.
        /// </summary>
        Material _material;

        /// <summary>This renderer's own material, made on first use.</summary>
        public Material material { get { return _material ?? (_material = new Material { name = name + " (Instance)" }); } set { _material = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    /// <summary>A box of size around center, in the object's own space.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        /// <summary>The nearest enabled box collider on an active object that the ray meets.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity)
        {
            hit = default(RaycastHit);
            float best = maxDistance;
            foreach (GameObject g in Engine.objects.ToList())
            {
                if (g.destroyed || !g.activeInHierarchy)
                    continue;
                foreach (BoxCollider box in g.components.OfType<BoxCollider>())
                {
                    if (!box.enabled)
                        continue;
                    float? d = Distance(ray, box);
                    if (d.HasValue && d.Value <= best)
                    {
                        best = d.Value;
                        hit = new RaycastHit { collider = box, distance = d.Value, point = ray.GetPoint(d.Value) };
                    }
                }
            }
            return hit.collider != null;
        }

        static float? Distance(Ray ray, BoxCollider box)
        {
            Transform t = box.transform;
            Vector3 s = t.lossyScale;
            // The ray in the box's own space, where the box is axis aligned.
            Vector3 o = t.InverseTransformPoint(ray.origin) - box.center;
            Vector3 d = Quaternion.Inverse(t.rotation) * ray.direction;
            d = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
            float[] origin = { o.x, o.y, o.z }, dir = { d.x, d.y, d.z }, half = { box.size.x / 2, box.size.y / 2, box.size.z / 2 };
            // Because near starts at 0, a ray that starts inside a box hits it at distance 0;
            // Unity reports no hit on a collider that contains the origin, and it tests all
            // collider types, not just boxes.
            float near = 0, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-9f)
                {
                    if (Math.Abs(origin[i]) > half[i])
                        return null;
                    continue;
                }
                float a = (-half[i] - origin[i]) / dir[i], b = (half[i] - origin[i]) / dir[i];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
                if (near > far)
                    return null;
            }
            // Parameter along the scaled direction equals world distance, as the direction was unit length.
            return near;
        }
    }

    /// <summary>A perspective camera looking along its forward axis.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main
        {
            // Unity returns only an enabled camera tagged MainCamera; this takes the first enabled
            // camera on any active object.
            get { return Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<Camera>()).FirstOrDefault(c => c.enabled); }
        }

        float Focal { get { return 1 / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }
        float Aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>Screen pixels from the bottom left; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float x = local.x / local.z * Focal / Aspect, y = local.y / local.z * Focal;
            return new Vector3((x + 1) / 2 * Screen.width, (y + 1) / 2 * Screen.height, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = position.x / Screen.width * 2 - 1, y = position.y / Screen.height * 2 - 1;
            Vector3 local = new Vector3(x * Aspect / Focal, y / Focal, 1);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    /// <summary>Plays for duration seconds of game time unless it loops.</summary>
    public class ParticleSystem : Component
    {
        bool playing;
        float startTime;

        public float duration { get; set; } = 5;
        public bool loop { get; set; }
        public bool isPlaying { get { return playing && (loop || Time.time - startTime < duration); } }

        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        public void Stop() { playing = false; }
    }

    /// <summary>Plays its clip for clipLength seconds of real time unless it loops.</summary>
    public class AudioSource : Behaviour
    {
        bool playing;
        float startTime;

        public float clipLength { get; set; } = 1;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1;
        public bool isPlaying { get { return playing && (loop || Time.unscaledTime - startTime < clipLength); } }

        public void Play()
        {
            playing = true;
            startTime = Time.unscaledTime;
        }

        public void Stop() { playing = false; }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Unity's CreateInstance also sends Awake and OnEnable; here only the constructor runs.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    /// <summary>JSON of an object's public fields, as the engine writes it.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// Enums are written as names here, but Unity writes them as numbers. IncludeFields covers
        /// public fields only, so private fields marked SerializeField are left out, though Unity
        /// writes them.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            Converters = { new JsonStringEnumConverter() },
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } },
        };

        static readonly JsonSerializerOptions pretty = new JsonSerializerOptions(options) { WriteIndented = true };

        static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object)
                return;
            foreach (JsonPropertyInfo p in info.Properties.Where(p => !(p.AttributeProvider is FieldInfo)).ToList())
                info.Properties.Remove(p);
        }

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : options);
        }

        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }

        /// <summary>Sets the fields that the JSON names on an existing object.</summary>
        public static void FromJsonOverwrite(string json, object target)
        {
            object read = JsonSerializer.Deserialize(json, target.GetType(), options);
            using (JsonDocument doc = JsonDocument.Parse(json))
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    FieldInfo f = target.GetType().GetField(p.Name);
                    if (f != null)
                        f.SetValue(target, f.GetValue(read));
                }
        }
    }
}
