// Stand-in for Unity's cameras, physics raycasts, rigidbodies and canvas helpers, with a plain projection.
using System;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        /// <summary>
        /// Only the hit transform is filled in. Unity's RaycastHit also reports the point, normal,
        /// distance and collider of the hit.
        /// </summary>
        public Transform transform { get; internal set; }
    }

    public struct RaycastHit2D
    {
    }

    public abstract class Collider : Component
    {
        // t along the ray in the collider's local space, where the ray is origin + t * direction.
        internal abstract bool Hit(Vector3 origin, Vector3 direction, out float t);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool Hit(Vector3 o, Vector3 d, out float t)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float c = i == 0 ? center.x : i == 1 ? center.y : center.z, h = Math.Abs(i == 0 ? size.x : i == 1 ? size.y : size.z) / 2f;
                if (Math.Abs(di) < 1e-9f)
                {
                    if (oi < c - h || oi > c + h)
                        far = float.NegativeInfinity;
                    continue;
                }
                float a = (c - h - oi) / di, b = (c + h - oi) / di;
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            t = Math.Max(near, 0f);
            return far >= t;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override bool Hit(Vector3 o, Vector3 d, out float t)
        {
            Vector3 m = o - center;
            float a = Vector3.Dot(d, d), b = Vector3.Dot(m, d), c = Vector3.Dot(m, m) - radius * radius, disc = b * b - a * c;
            t = disc < 0f ? -1f : (-b - (float)Math.Sqrt(disc)) / a;
            if (t < 0f && disc >= 0f)
                t = c <= 0f ? 0f : -1f;
            return t >= 0f;
        }
    }

    public static class Physics
    {
        // The nearest collider on an active object that the ray passes.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float best = float.PositiveInfinity;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                Transform tr = c.transform;
                Vector3 o = tr.InverseTransformPoint(ray.origin), d = tr.InverseTransformPoint(ray.origin + ray.direction) - o;
                float t;
                if (c.Hit(o, d, out t) && t < best)
                {
                    best = t;
                    hitInfo.transform = tr;
                }
            }
            return hitInfo.transform != null;
        }
    }

    // Moves its object by velocity each frame, as a physics step would; no gravity or collisions.
    public class Rigidbody : Behaviour
    {
        public Vector3 velocity { get; set; }
        public float drag { get; set; }

        internal override void EngineUpdate()
        {
            velocity = velocity * Mathf.Clamp01(1f - drag * Time.deltaTime);
            transform.position = transform.position + velocity * Time.deltaTime;
        }
    }

    // Projection from the camera transform: perspective (fieldOfView) or orthographic (orthographicSize), over Screen.width x Screen.height.
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;

        public static Camera main => Array.Find(Object.FindObjectsOfType<Camera>(), c => c.isActiveAndEnabled && c.gameObject.CompareTag("MainCamera"));

        private float HalfHeight => orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
        private static float Aspect => (float)Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float h = HalfHeight;
            Vector3 p = new Vector3((pos.x / Screen.width * 2f - 1f) * h * Aspect, (pos.y / Screen.height * 2f - 1f) * h, 1f);
            Quaternion r = transform.rotation;
            // Both rays start at the camera position, with the orthographic one offset within the
            // plane through it. Unity starts the ray on the camera's near clipping plane.
            return orthographic ? new Ray(transform.position + r * new Vector3(p.x, p.y, 0f), r * Vector3.forward) : new Ray(transform.position, r * p);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight, k = orthographic ? 1f : l.z;
            return new Vector3((l.x / (k * h * Aspect) + 1f) / 2f, (l.y / (k * h) + 1f) / 2f, l.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public static class RectTransformUtility
    {
        // UI positions are screen pixels here (as the UI stand-in's raycaster takes them), so the camera is not needed.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            // This returns true for every point. Unity returns false when the screen point cannot
            // be projected onto the rectangle's plane.
            return true;
        }
    }
}
