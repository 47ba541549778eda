// Stand-in for the Unity engine, not the engine: input, 2D physics, camera, screen, animator and audio.
// No device, renderer or sound here; the host's part sets the input.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        Space,
        Escape,
        A,
        D,
        R,
        S,
        W
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static readonly bool[] buttons = new bool[3], buttonsBefore = new bool[3], buttonsDown = new bool[3];
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>Screen pixels; the host's part sets it.</summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => buttons[button];
        public static bool GetMouseButtonDown(int button) => buttonsDown[button];
        /// <summary>
        /// An axis never set gives 0 here; Unity throws for an axis not set up in its input
        /// manager.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;

        public static void SetKey(KeyCode key, bool isHeld)
        {
            if (isHeld) held.Add(key);
            else held.Remove(key);
        }

        public static void SetMouseButton(int button, bool isHeld) => buttons[button] = isHeld;
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(held.Except(heldBefore));
            for (int i = 0; i < 3; i++) buttonsDown[i] = buttons[i] && !buttonsBefore[i];
        }

        internal static void EndFrame()
        {
            heldBefore.Clear();
            heldBefore.UnionWith(held);
            Array.Copy(buttons, buttonsBefore, 3);
        }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            Array.Clear(buttons);
            Array.Clear(buttonsBefore);
            axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 here; in Unity these give the current window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>
        /// The camera's enabled flag is not checked here; Unity returns the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

        float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        /// <summary>
        /// Only position and orthographicSize count here; Unity's projection also applies rotation
        /// and perspective.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position + new Vector3((p.x - Screen.width / 2f) * UnitsPerPixel, (p.y - Screen.height / 2f) * UnitsPerPixel, p.z);

        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3((p.x - transform.position.x) / UnitsPerPixel + Screen.width / 2f, (p.y - transform.position.y) / UnitsPerPixel + Screen.height / 2f, p.z - transform.position.z);
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();

        public void SetInteger(string name, int value) => integers[name] = value;
        public int GetInteger(string name) => integers.TryGetValue(name, out int value) ? value : 0;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>No sound device here: a play is only recorded.</summary>
        public bool isPlaying;

        /// <summary>
        /// isPlaying stays true once set; in Unity it turns false when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public class Rigidbody2D : Component
    {
        float angle;

        /// <summary>Degrees about z; turns the transform.</summary>
        public float rotation
        {
            get => angle;
            set
            {
                // The transform turns at once here; in Unity it follows after the next physics
                // step.
                angle = value;
                transform.rotation = Quaternion.Euler(0, 0, value);
            }
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            // A miss keeps distance float.MaxValue here, where Unity's has 0; only box colliders
            // are tested, by their world bounding boxes.
            var hit = new RaycastHit2D { distance = float.MaxValue };
            Vector2 d = direction.normalized;
            foreach (BoxCollider2D c in Live().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                (Vector2 min, Vector2 max) = Box(c);
                float near = 0, far = distance;
                if (!Slab(origin.x, d.x, min.x, max.x, ref near, ref far) || !Slab(origin.y, d.y, min.y, max.y, ref near, ref far) || near >= hit.distance) continue;
                hit.collider = c;
                hit.distance = near;
            }
            return hit;
        }

        static bool Slab(float origin, float d, float min, float max, ref float near, ref float far)
        {
            if (Math.Abs(d) < 1e-6f) return origin > min && origin < max;
            float t1 = (min - origin) / d, t2 = (max - origin) / d;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }

        static List<BoxCollider2D> Live() => Host.objects.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<BoxCollider2D>()).Where(c => c.enabled).ToList();

        static (Vector2, Vector2) Box(BoxCollider2D c)
        {
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = -min;
            foreach (var corner in new[] { (-1, -1), (-1, 1), (1, -1), (1, 1) })
            {
                Vector3 p = c.transform.TransformPoint(new Vector3(c.offset.x + corner.Item1 * c.size.x / 2, c.offset.y + corner.Item2 * c.size.y / 2));
                min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
                max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
            }
            return (min, max);
        }

        static bool Contains((Vector2 min, Vector2 max) box, Vector2 p) => p.x > box.min.x && p.x < box.max.x && p.y > box.min.y && p.y < box.max.y;

        /// <summary>Trigger messages for pairs that start or stop overlapping, then OnMouseDown under a left click.</summary>
        internal static void Step()
        {
            List<BoxCollider2D> live = Live();
            var boxes = live.Select(Box).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    (Vector2 aMin, Vector2 aMax) = boxes[i];
                    (Vector2 bMin, Vector2 bMax) = boxes[j];
                    const float e = 1e-4f;
                    // No Rigidbody2D is needed here; Unity sends trigger messages only when one of
                    // the pair has one.
                    if ((live[i].isTrigger || live[j].isTrigger) && aMin.x < bMax.x - e && bMin.x < aMax.x - e && aMin.y < bMax.y - e && bMin.y < aMax.y - e)
                        now.Add(live[i].id < live[j].id ? (live[i], live[j]) : (live[j], live[i]));
                }
            }
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToList()) Message("OnTriggerEnter2D", a, b);
            foreach (var (a, b) in touching.Where(p => !now.Contains(p) && !p.Item1.destroyed && !p.Item2.destroyed).ToList()) Message("OnTriggerExit2D", a, b);
            touching = now;

            Camera camera = Camera.main;
            if (!Input.GetMouseButtonDown(0) || camera == null) return;
            Vector2 point = camera.ScreenToWorldPoint(Input.mousePosition);
            // Every box under the click gets OnMouseDown here; Unity sends it to the frontmost
            // collider only.
            foreach (BoxCollider2D c in live.Where((c, i) => Contains(boxes[i], point))) Host.SendAll(c.gameObject, "OnMouseDown");
        }

        static void Message(string message, Collider2D a, Collider2D b)
        {
            Host.SendAll(a.gameObject, message, b);
            Host.SendAll(b.gameObject, message, a);
        }

        internal static void Reset() => touching.Clear();
    }
}
