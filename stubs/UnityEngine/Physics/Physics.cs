// Stand-in for the Unity engine (UnityEngine): plain physics: colliders, rigidbodies, raycasts, trigger events, layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        internal static readonly List<Collider> s_All = new List<Collider>();

        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        protected Collider() { s_All.Add(this); }

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        // World-space axis-aligned bounds.
        public abstract Bounds bounds { get; }

        internal bool Active { get { return enabled && gameObject.activeInHierarchy; } }

        // Distance along the ray to the first surface point, or -1 when missed (rays starting inside miss, as in Unity).
        internal virtual float RayDistance(Ray ray)
        {
            // Every collider except a sphere is hit-tested against its world axis-aligned bounds,
            // so a rotated box reaches further than in Unity, which tests the oriented box.
            Bounds b = bounds;
            Vector3 lo = b.min, hi = b.max, o = ray.origin, d = ray.direction;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z;
                float di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float li = i == 0 ? lo.x : i == 1 ? lo.y : lo.z;
                float hi_ = i == 0 ? hi.x : i == 1 ? hi.y : hi.z;
                if (Math.Abs(di) < 1E-12f)
                {
                    if (oi < li || oi > hi_) return -1f;
                    continue;
                }
                float t1 = (li - oi) / di, t2 = (hi_ - oi) / di;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                tmin = Math.Max(tmin, t1);
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return -1f;
            }
            return tmin >= 0f ? tmin : -1f;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 scale = t.lossyScale;
                Quaternion rot = t.rotation;
                Vector3 pos = t.position;
                Vector3 half = size * 0.5f;
                Vector3 lo = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
                Vector3 hi = -lo;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                    Vector3 w = pos + rot * Vector3.Scale(corner, scale);
                    lo = new Vector3(Math.Min(lo.x, w.x), Math.Min(lo.y, w.y), Math.Min(lo.z, w.z));
                    hi = new Vector3(Math.Max(hi.x, w.x), Math.Max(hi.y, w.y), Math.Max(hi.z, w.z));
                }
                Bounds b = new Bounds();
                b.SetMinMax(lo, hi);
                return b;
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal Vector3 WorldCenter
        {
            get { Transform t = transform; return t.position + t.rotation * Vector3.Scale(center, t.lossyScale); }
        }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        public override Bounds bounds
        {
            get { float r = WorldRadius; return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f); }
        }

        internal override float RayDistance(Ray ray)
        {
            Vector3 oc = ray.origin - WorldCenter;
            float r = WorldRadius;
            float bq = Vector3.Dot(oc, ray.direction);
            float c = oc.sqrMagnitude - r * r;
            if (c <= 0f) return -1f;
            float disc = bq * bq - c;
            if (disc < 0f) return -1f;
            float t = -bq - (float)Math.Sqrt(disc);
            return t >= 0f ? t : -1f;
        }
    }

    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> s_All = new List<Rigidbody>();

        public Vector3 velocity;
        /// <summary>
        /// The angular velocity is only stored: Simulate never rotates a body by it, unlike Unity.
        /// </summary>
        public Vector3 angularVelocity;
        public float mass = 1f;
        public bool isKinematic;

        public Rigidbody() { s_All.Add(this); }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // The velocity changes at once during this call, while Unity applies added forces
            // during the next physics step.
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        // Pairs of colliders overlapping after the last step (at least one of them on a moving body).
        static HashSet<(Collider, Collider)> s_Pairs = new HashSet<(Collider, Collider)>();

        // Drops destroyed components and prefab assets from a registry.
        static void Prune<T>(List<T> list) where T : Component
        {
            list.RemoveAll(c => c == null || (c.gameObject != null && !c.gameObject.scene.IsValid()));
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            Prune(Collider.s_All);
            hitInfo = new RaycastHit();
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in Collider.s_All)
            {
                if (!c.Active || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float d = c.RayDistance(ray);
                if (d < 0f || d > best) continue;
                best = d;
                found = true;
                // Only the collider is recorded here, while Unity's hit also gives point, normal
                // and distance.
                hitInfo.collider = c;
            }
            return found;
        }

        // One fixed step: moves the non-kinematic bodies, then raises OnTriggerEnter for newly overlapping pairs.
        public static void Simulate(float step)
        {
            Prune(Rigidbody.s_All);
            Prune(Collider.s_All);
            HashSet<Rigidbody> moving = new HashSet<Rigidbody>();
            foreach (Rigidbody body in Rigidbody.s_All)
            {
                // Gravity applies to every non-kinematic body, and bodies pass through solid
                // colliders, since there is no collision response and no useGravity switch, unlike
                // Unity.
                if (body.isKinematic || !body.gameObject.activeInHierarchy) continue;
                body.velocity += gravity * step;
                body.transform.position += body.velocity * step;
                moving.Add(body);
            }

            List<Collider> live = Collider.s_All.FindAll(c => c.Active);
            Rigidbody[] owner = new Rigidbody[live.Count];
            Bounds[] box = new Bounds[live.Count];
            for (int i = 0; i < live.Count; i++)
            {
                owner[i] = live[i].attachedRigidbody;
                box[i] = live[i].bounds;
            }
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                // Only non-kinematic bodies start pairs, so a kinematic trigger meeting a static
                // collider raises nothing, though in Unity it does.
                if (owner[i] == null || !moving.Contains(owner[i])) continue;
                for (int j = 0; j < live.Count; j++)
                {
                    // isTrigger is never checked, so every overlapping pair gets OnTriggerEnter,
                    // while Unity sends it only when one collider is a trigger and sends
                    // OnCollisionEnter otherwise; OnTriggerStay and OnTriggerExit are never sent
                    // here.
                    if (j == i || owner[j] == owner[i] || !box[i].Intersects(box[j]) || !Overlaps(live[i], box[i], live[j], box[j])) continue;
                    Collider c = live[i], other = live[j];
                    if (now.Contains((other, c)) || !now.Add((c, other))) continue;
                    if (!s_Pairs.Contains((c, other)) && !s_Pairs.Contains((other, c))) entered.Add((c, other));
                }
            }
            s_Pairs = now;

            foreach ((Collider a, Collider b) in entered)
            {
                SendTrigger(a, b);
                SendTrigger(b, a);
            }
        }

        // As in Unity: to the collider's object and to its rigidbody's object when that is another one.
        static void SendTrigger(Collider self, Collider other)
        {
            self.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject)
                body.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
        }

        static bool Overlaps(Collider a, Bounds ba, Collider b, Bounds bb)
        {
            SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
            if (sa != null && sb != null)
            {
                float r = sa.WorldRadius + sb.WorldRadius;
                return (sa.WorldCenter - sb.WorldCenter).sqrMagnitude <= r * r;
            }
            if (sa != null || sb != null)
            {
                SphereCollider s = sa != null ? sa : sb;
                Bounds box = sa != null ? bb : ba;
                Vector3 p = s.WorldCenter, lo = box.min, hi = box.max;
                Vector3 q = new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
                float r = s.WorldRadius;
                return (p - q).sqrMagnitude <= r * r;
            }
            return true;
        }
    }

    public struct LayerMask
    {
        // Unity's built-in layers, then the layers named by GameSettings.LAYER_* (UI is built in).
        static readonly string[] s_Names = new string[32];

        static LayerMask()
        {
            s_Names[0] = "Default";
            s_Names[1] = "TransparentFX";
            s_Names[2] = "Ignore Raycast";
            s_Names[4] = "Water";
            s_Names[5] = "UI";
            s_Names[8] = "UFO";
            s_Names[9] = "Cube";
            s_Names[10] = "Enemy";
            s_Names[11] = "Floor";
            s_Names[12] = "Bullet";
            s_Names[13] = "Gold";
        }

        int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static int NameToLayer(string layerName) { return Array.IndexOf(s_Names, layerName); }
    }
}
