// Stand-in for the engine's physics: nothing is simulated (the host delivers touches with
// SendMessage). Colliders are axis-aligned boxes at their transform's position sized by its
// localScale, and Raycast finds the nearest one that a ray crosses.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
    }

    public class Rigidbody : Component
    {
    }

    // What the host hands to OnCollisionEnter.
    public class Collision
    {
        public readonly GameObject gameObject;
        public Collision(GameObject other) { gameObject = other; }
        public Transform transform { get { return gameObject.transform; } }
        public Collider collider { get { return gameObject.collider; } }
    }

    public static class Physics
    {
        public static void IgnoreCollision(Collider a, Collider b) { }

        public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray.origin, ray.direction, out hit, distance); }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance)
        {
            hit = default(RaycastHit);
            Vector3 d = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (GameObject g in Engine.SceneObjects())
                foreach (Component c in g.components)
                {
                    if (!(c is Collider col) || !col.enabled) continue;
                    float t = Enter(origin, d, g.transform.position, g.transform.localScale * 0.5f);
                    if (t >= 0 && t <= distance && t < best)
                    {
                        best = t;
                        hit = new RaycastHit { point = origin + d * t, distance = t, collider = col };
                    }
                }
            return best <= distance;
        }

        // Slab test: the distance along the ray where it enters the box, or -1.
        static float Enter(Vector3 o, Vector3 d, Vector3 center, Vector3 half)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, lo = { center.x - Math.Abs(half.x), center.y - Math.Abs(half.y), center.z - Math.Abs(half.z) },
                hi = { center.x + Math.Abs(half.x), center.y + Math.Abs(half.y), center.z + Math.Abs(half.z) };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dd[i]) < 1E-9f)
                {
                    if (oo[i] < lo[i] || oo[i] > hi[i]) return -1;
                    continue;
                }
                float t1 = (lo[i] - oo[i]) / dd[i], t2 = (hi[i] - oo[i]) / dd[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            // A ray that starts inside a box does not hit it.
            if (near > far || near < 0) return -1;
            return near;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        // The enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject g in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    var c = g.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        // Casts from the camera through the screen point (pixels, y up).
        public Ray ScreenPointToRay(Vector3 p)
        {
            float tan = (float)Math.Tan(fieldOfView * Math.PI / 360);
            float aspect = (float)Screen.width / Screen.height;
            var local = new Vector3((2 * p.x / Screen.width - 1) * tan * aspect, (2 * p.y / Screen.height - 1) * tan, 1);
            return new Ray(transform.position, transform.rotation * local);
        }
    }
}
