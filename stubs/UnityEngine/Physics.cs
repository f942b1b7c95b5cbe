// Stand-in for the game engine's physics (UnityEngine): Rigidbody and Collider/BoxCollider as state holders,
// and Physics.Raycast against the enabled box colliders of active objects.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        public virtual Bounds bounds => new Bounds(transform.position, new Vector3(0f, 0f, 0f));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = new Vector3(0f, 0f, 0f);

        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        // The world box around the collider's box (its eight corners through the transform).
        public override Bounds bounds
        {
            get
            {
                Vector3 e = size * 0.5f;
                var b = new Bounds(transform.TransformPoint(center), new Vector3(0f, 0f, 0f));
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    b.Encapsulate(transform.TransformPoint(center + corner));
                }
                return b;
            }
        }

        // Ray against the box in the collider's own space; distance measured in world units.
        internal bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            Vector3 e = size * 0.5f;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z;
                float di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float ei = i == 0 ? e.x : i == 1 ? e.y : e.z;
                if (di == 0f)
                {
                    if (oi < -ei || oi > ei) return false;
                    continue;
                }
                float t1 = (-ei - oi) / di, t2 = (ei - oi) / di;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tMin) { tMin = t1; axis = i; }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            if (tMax < 0f) return false;
            // A ray that starts inside the box hits it here at distance zero, with the ray's
            // origin as the hit point. Unity's Physics.Raycast does not report a collider that
            // contains the ray's origin.
            float t = tMin < 0f ? 0f : tMin;
            if (t > maxDistance) return false;
            hit.point = ray.origin + ray.direction * t;
            hit.distance = t;
            hit._collider = this;
            Vector3 local = axis == 0 ? new Vector3(o.x < 0 ? -1f : 1f, 0f, 0f) : axis == 1 ? new Vector3(0f, o.y < 0 ? -1f : 1f, 0f) : new Vector3(0f, 0f, o.z < 0 ? -1f : 1f);
            hit.normal = transform.TransformDirection(local);
            return true;
        }
    }

#pragma warning disable CS0282 // the field order of this struct does not matter: it is never laid out for outside code
    public partial struct RaycastHit
    {
        internal Collider _collider;

        public Collider collider => _collider;
    }
#pragma warning restore CS0282

    public class Rigidbody : Component
    {
        /// <summary>
        /// This is only a flag, and nothing in this stub moves a body. Unity's physics moves a
        /// non-kinematic Rigidbody at each physics step.
        /// </summary>
        public bool isKinematic { get; set; }
    }

    public static class Physics
    {
        // The nearest enabled box collider on an active object of the layers in the mask.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            // Only BoxColliders are tested here, while Unity's Physics.Raycast tests every kind of
            // collider.
            foreach (Object o in Object.FindObjectsOfType(typeof(BoxCollider)))
            {
                var box = (BoxCollider)o;
                if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
                if (box.Raycast(ray, found ? hitInfo.distance : maxDistance, out RaycastHit hit))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }
    }

    public static partial class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera) => CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix);
    }
}
