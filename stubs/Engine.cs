// Stand-in for the Unity engine's host loop: the frame step in Unity's order, and the contacts that
// its physics would send. The host (example/ or a test) builds the scene in code and sets Input.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<IEnumerator> coroutines = new List<IEnumerator>();
        internal static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static GameObject pressed;

        // A fresh scene: no objects, and the mouse up at the origin.
        public static void Reset()
        {
            objects.Clear(); coroutines.Clear(); ignored.Clear(); started.Clear();
            Input.mouseHeld = Input.wasHeld = false;
            Input.mousePosition = Vector3.zero;
            Application.loadedLevelName = null;
        }

        public static void Step()
        {
            var fresh = Behaviours().Where(started.Add).ToList();
            fresh.ForEach(b => Send(b, "Awake"));
            fresh.ForEach(b => Send(b, "Start"));
            if (Input.GetMouseButtonDown(0))
            {
                pressed = Camera.main && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, float.MaxValue) ? hit.collider.gameObject : null;
                if (pressed) Send(pressed, "OnMouseDown");
            }
            else if (!Input.mouseHeld && Input.wasHeld && pressed)
                Send(pressed, "OnMouseUp");
            var running = coroutines.ToList();
            Behaviours().ForEach(b => Send(b, "Update"));
            foreach (IEnumerator routine in running)
                if (!routine.MoveNext()) coroutines.Remove(routine);
            // A non-kinematic body joined by a FixedJoint moves to the joint's position plus its
            // anchor, on its unfrozen axes only.
            foreach (FixedJoint j in objects.Select(o => o.Get<FixedJoint>()).Where(j => j && j.connectedBody && !j.connectedBody.isKinematic))
            {
                Vector3 p = j.connectedBody.transform.position, to = j.transform.position + j.anchor;
                RigidbodyConstraints c = j.connectedBody.constraints;
                j.connectedBody.transform.position = new Vector3(
                    c.HasFlag(RigidbodyConstraints.FreezePositionX) ? p.x : to.x,
                    c.HasFlag(RigidbodyConstraints.FreezePositionY) ? p.y : to.y,
                    c.HasFlag(RigidbodyConstraints.FreezePositionZ) ? p.z : to.z);
            }
            Input.wasHeld = Input.mouseHeld;
            Input.keysPressed.Clear();
            Input.scroll = 0;
        }

        // Sends OnCollisionEnter/Stay/Exit or OnTriggerEnter to both objects, as Unity's physics
        // would when their boxes meet, unless Physics.IgnoreCollision was called for the pair.
        public static void Contact(string message, GameObject a, GameObject b)
        {
            if (ignored.Contains((a.collider, b.collider)) || ignored.Contains((b.collider, a.collider))) return;
            object Other(GameObject o) => message == "OnTriggerEnter" ? o.collider : new Collision { gameObject = o };
            Send(a, message, Other(b));
            Send(b, message, Other(a));
        }

        static List<MonoBehaviour> Behaviours() => objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        static void Send(GameObject o, string message, params object[] args) => o.components.OfType<MonoBehaviour>().ToList().ForEach(b => Send(b, message, args));

        static void Send(MonoBehaviour b, string message, params object[] args) => b.GetType().GetMethod(message)?.Invoke(b, args);
    }
}
