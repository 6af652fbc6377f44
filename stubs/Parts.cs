// Stand-in for the Unity engine's 2D physics (overlap tests and trigger messages, no collision
// response), camera and render parts (data only: there is no renderer), written from this
// project's calls. Not Unity's code: see README.md.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }

        public void MovePosition(Vector2 target) => position = target;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal bool Overlaps(Vector2 centre, Vector2 half)
        {
            Vector2 d = (Vector2)transform.position + offset - centre;
            return Mathf.Abs(d.x) < size.x / 2 + half.x && Mathf.Abs(d.y) < size.y / 2 + half.y;
        }

        internal bool Overlaps(BoxCollider2D other) => Overlaps((Vector2)other.transform.position + other.offset, other.size / 2);
    }

    public static class Physics2D
    {
        static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        static List<BoxCollider2D> Colliders() =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<BoxCollider2D>()).Where(c => c.enabled).ToList();

        /// <summary>The first active collider on a layer in the mask whose box overlaps; touching edges do not.</summary>
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask) =>
            Colliders().FirstOrDefault(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.Overlaps(point, size / 2));

        // After FixedUpdate: a trigger overlapping a collider under a Rigidbody2D sends
        // OnTriggerEnter2D to both objects when they start to overlap, OnTriggerExit2D when they stop.
        internal static void CheckTriggers()
        {
            var all = Colliders();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    var a = all[i];
                    var b = all[j];
                    if (((a.isTrigger && HasBody(b)) || (b.isTrigger && HasBody(a))) && a.Overlaps(b))
                        now.Add((a, b));
                }
            foreach (var (a, b) in now.Except(touching).ToList())
                Tell(a, b, "OnTriggerEnter2D");
            foreach (var (a, b) in touching.Except(now).ToList())
                if (a && b) Tell(a, b, "OnTriggerExit2D");
            touching = now;
        }

        static bool HasBody(Collider2D c) => c.GetComponentInParent<Rigidbody2D>() != null;

        static void Tell(Collider2D a, Collider2D b, string message)
        {
            foreach (var behaviour in a.gameObject.GetComponents<MonoBehaviour>())
                Engine.Send(behaviour, message, b);
            foreach (var behaviour in b.gameObject.GetComponents<MonoBehaviour>())
                Engine.Send(behaviour, message, a);
        }

        internal static void Clear() => touching.Clear();
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => Engine.objects
            .Where(o => o.activeInHierarchy && o.tag == "MainCamera")
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        /// <summary>Orthographic: the screen centre is the camera's position, orthographicSize is half the screen height.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2 * orthographicSize / Screen.height;
            var p = transform.position;
            return new Vector3(p.x + (position.x - Screen.width / 2f) * unitsPerPixel, p.y + (position.y - Screen.height / 2f) * unitsPerPixel, p.z + position.z);
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly HashSet<string> triggers = new HashSet<string>();

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Component
    {
        public bool blocksRaycasts = true;
    }

    public static class RectTransformUtility
    {
        /// <summary>The screen point less the rect's position: canvases here are screen-space.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}
