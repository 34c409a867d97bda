// Stand-in for the Unity engine, not the engine itself: box colliders, ray casts and an
// orthographic camera. Colliders ignore rotation: a box is position + center ± size/2.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        internal abstract Vector3 min { get; }
        internal abstract Vector3 max { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = new Vector3(1, 1, 1);
        internal override Vector3 min => transform.position + center - size / 2;
        internal override Vector3 max => transform.position + center + size / 2;
    }

    public static class Physics
    {
        /// <summary>The nearest enabled collider on an active object whose layer is in the mask; a box that
        /// holds the ray's origin is passed over.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & 1 << c.gameObject.layer) == 0) continue;
                float near = 0, far = maxDistance;
                Vector3 lo = c.min, hi = c.max;
                bool hit = true;
                for (int axis = 0; axis < 3 && hit; axis++)
                {
                    float o = Axis(ray.origin, axis), d = Axis(ray.direction, axis), a = Axis(lo, axis), b = Axis(hi, axis);
                    if (MathF.Abs(d) < 1e-8f) { hit = o >= a && o <= b; continue; }
                    float t1 = (a - o) / d, t2 = (b - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                    hit = near <= far;
                }
                bool inside = Enumerable.Range(0, 3).All(i => Axis(ray.origin, i) > Axis(lo, i) && Axis(ray.origin, i) < Axis(hi, i));
                if (hit && !inside && (hitInfo.collider is null || near < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = c, distance = near, point = ray.origin + ray.direction * near };
            }
            return !(hitInfo.collider is null);
        }

        static float Axis(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
    }

    /// <summary>An orthographic camera: screen points map to the camera's plane, rays run along forward.</summary>
    public class Camera : Behaviour
    {
        /// <summary>
        /// Screen points map orthographically whatever this flag holds, and it starts true; a Unity
        /// camera starts in perspective and projects that way when the flag is false. Camera.main
        /// here also ignores tags, where Unity looks for the MainCamera tag.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5;
        public int pixelWidth = 800, pixelHeight = 600;
        internal readonly RenderTexture source = new RenderTexture(), target = new RenderTexture();

        /// <summary>The first enabled camera on an active object.</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);

        float UnitsPerPixel => orthographicSize / (pixelHeight / 2f);

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float u = UnitsPerPixel;
            Vector3 origin = transform.position + transform.right * ((pos.x - pixelWidth / 2f) * u) + transform.up * ((pos.y - pixelHeight / 2f) * u);
            return new Ray(origin, transform.forward);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            float u = UnitsPerPixel;
            return new Vector3(Vector3.Dot(d, transform.right) / u + pixelWidth / 2f,
                Vector3.Dot(d, transform.up) / u + pixelHeight / 2f, Vector3.Dot(d, transform.forward));
        }
    }
}
