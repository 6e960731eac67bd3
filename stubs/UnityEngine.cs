// Stand-in for the Unity engine, which no registry serves: only the members that src/ calls, under
// Unity's names. No physics, rendering or sound. Engine.cs holds the host's frame step.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityScript.Lang { }

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // Tests as false when missing.
        public static implicit operator bool(Object exists) => (object)exists != null;
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public readonly Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            transform = (Transform)AddComponent("Transform");
        }

        public Collider collider => Get<Collider>();
        internal T Get<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);

        public Component AddComponent(string type)
        {
            Type t = Type.GetType("UnityEngine." + type) ?? Type.GetType(type);
            var c = (Component)Activator.CreateInstance(t);
            c.gameObject = this;
            // Unity's serializer gives every public array field an empty array.
            foreach (var f in t.GetFields().Where(f => f.FieldType.IsArray && f.GetValue(c) == null))
                f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            components.Add(c);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public Rigidbody rigidbody => gameObject.Get<Rigidbody>();
        public Collider collider => gameObject.collider;
        public Camera camera => gameObject.Get<Camera>();
        public AudioSource audio => gameObject.Get<AudioSource>();
        public Component GetComponent(string type) => gameObject.GetComponent(type);

        // The first of this object and the objects under its transform, in creation order.
        public Component GetComponentInChildren(Type type) =>
            Engine.objects.Where(o => o.transform.IsUnder(transform)).SelectMany(o => o.components).FirstOrDefault(type.IsInstanceOfType);
    }

    public class MonoBehaviour : Component
    {
        public static void print(object message) => Console.WriteLine(message);

        // Runs the routine to its first yield now; Engine.Step resumes it once a frame.
        public void StartCoroutine(string methodName, object value)
        {
            var routine = (System.Collections.IEnumerator)GetType().GetMethod(methodName).Invoke(this, new[] { value });
            if (routine.MoveNext()) Engine.coroutines.Add(routine);
        }
    }

    // No rotation or scale: local and world space differ by the position only.
    public class Transform : Component
    {
        public Vector3 position;
        public Transform parent;

        internal bool IsUnder(Transform t) => this == t || (parent && parent.IsUnder(t));
        public Vector3 TransformDirection(Vector3 direction) => direction;
        public Vector3 InverseTransformPoint(Vector3 point) => point - position;
        public void Translate(float x, float y, float z) => position = position + new Vector3(x, y, z);
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public float drag, angularDrag;
        public RigidbodyConstraints constraints;
        public Vector3 centerOfMass;

        // Without physics a body never falls asleep.
        public bool IsSleeping() => false;
        /// <summary>
        /// WakeUp does nothing in this stub, unlike Unity, where it forces a sleeping body awake.
        /// </summary>
        public void WakeUp() { }
    }

    public class FixedJoint : Component
    {
        public Vector3 anchor;
        public Rigidbody connectedBody;
    }

    public class Collider : Component { }

    public class Collision
    {
        public GameObject gameObject;
    }

    public class AudioSource : Component
    {
        public bool isPlaying;
        /// <summary>
        /// isPlaying is set by Play and never cleared in this stub, unlike Unity, where it goes
        /// false when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class ParticleAnimator : Component
    {
        public Color[] colorAnimation = new Color[5];
    }

    // Looks along +Z; a screen point is an offset in world units from the camera's position.
    public class Camera : Component
    {
        /// <summary>
        /// Any camera counts as main in this stub, unlike Unity, which takes only an enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.objects.Select(o => o.Get<Camera>()).FirstOrDefault(c => c);
        public Ray ScreenPointToRay(Vector3 position) => new Ray(transform.position + new Vector3(position.x, position.y, 0), new Vector3(0, 0, 1));
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Rigidbody rigidbody => collider.rigidbody;
    }

    public static class Physics
    {
        // Tests the ray against each collider as a unit box around its transform and returns the
        // nearest hit; a ray that starts inside a box does not hit it.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            foreach (Collider c in Engine.objects.Select(o => o.collider).Where(c => c))
            {
                float near = float.MinValue, far = maxDistance;
                for (int i = 0; i < 3; i++)
                {
                    float o = Axis(ray.origin, i), d = Axis(ray.direction, i), p = Axis(c.transform.position, i);
                    if (d == 0) { if (Math.Abs(p - o) > .5f) far = -1; continue; }
                    near = Math.Max(near, Math.Min((p - .5f - o) / d, (p + .5f - o) / d));
                    far = Math.Min(far, Math.Max((p - .5f - o) / d, (p + .5f - o) / d));
                }
                if (near >= 0 && near <= far && (!hitInfo.collider || near < hitInfo.distance))
                    hitInfo = new RaycastHit { point = ray.GetPoint(near), distance = near, collider = c };
            }
            return hitInfo.collider;
        }

        static float Axis(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        public static void IgnoreCollision(Collider collider1, Collider collider2) => Engine.ignored.Add((collider1, collider2));
    }

    public class Input
    {
        // Set by the host for each frame.
        public static Vector3 mousePosition;
        public static bool mouseHeld;
        public static HashSet<string> keysPressed = new HashSet<string>();
        public static float scroll;
        internal static bool wasHeld;

        /// <summary>
        /// Only button 0 can read as held in this stub; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => GetMouseButton(button) && !wasHeld;
        public static bool GetKeyDown(string name) => keysPressed.Contains(name);
        /// <summary>
        /// Every axis but the scroll wheel reads 0 in this stub, unlike Unity, which reports each
        /// configured axis.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scroll : 0;
    }

    public class Application
    {
        // There are no scene files: the host reads the name and builds that scene.
        public static string loadedLevelName;
        public static void LoadLevel(string name) => loadedLevelName = name;
    }

    public class Screen
    {
        public static bool lockCursor;
    }

    public class Time
    {
        /// <summary>
        /// A fixed 0.1 seconds in this stub, unlike Unity, where deltaTime is measured each frame.
        /// </summary>
        public static float deltaTime = .1f;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1, 0, 0, 1);
        public static Color yellow => new Color(1, .92f, .016f, 1);
        public static Color blue => new Color(0, 0, 1, 1);
        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static float Distance(Vector3 a, Vector3 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
        public static Vector3 Normalize(Vector3 value) => Distance(value, zero) > 1e-5f ? value * (1 / Distance(value, zero)) : zero;
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }
}
