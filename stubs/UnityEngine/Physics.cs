// Stand-in for Unity's engine: rigid bodies, box colliders, ray casts, trigger and collision messages and the camera's
// screen rays, as plainly as the game's scripts rely on them (axis-aligned boxes, no spin, no friction).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32
    }

    public class PhysicMaterial : Object { }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public float mass = 1f;
        public RigidbodyConstraints constraints;
        public bool freezeRotation;

        // Pushes the body away from the point, less the further it is, for one physics step
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            float distance = Vector3.Distance(transform.position, explosionPosition);
            if (distance <= explosionRadius)
            {
                Vector3 away = (transform.position - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
                velocity += away * (explosionForce * (1f - distance / explosionRadius) * Time.fixedDeltaTime / mass);
            }
        }

        /// <summary>
        /// This only zeroes the velocity for this moment: the next step adds gravity again. Unity
        /// keeps a body that is put to sleep at rest for at least one frame.
        /// </summary>
        public void Sleep() => velocity = Vector3.zero;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // The body this collider moves with: the nearest rigidbody on its object or above it
        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        internal GameObject owner => attachedRigidbody?.gameObject ?? gameObject;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);

        public override Bounds bounds
        {
            get
            {
                Quaternion r = transform.rotation;
                Vector3 a = r * new Vector3(size.x / 2f, 0f, 0f), b = r * new Vector3(0f, size.y / 2f, 0f), c = r * new Vector3(0f, 0f, size.z / 2f);
                var extents = new Vector3(Math.Abs(a.x) + Math.Abs(b.x) + Math.Abs(c.x), Math.Abs(a.y) + Math.Abs(b.y) + Math.Abs(c.y), Math.Abs(a.z) + Math.Abs(b.z) + Math.Abs(c.z));
                // Neither size nor center is multiplied by the object's scale here, unlike Unity,
                // where the box grows and moves with the transform's scale.
                return new Bounds(transform.position + r * center, extents * 2f);
            }
        }
    }

    public class HingeJoint : Component
    {
        public Rigidbody connectedBody;
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;

        public Transform transform => collider == null ? null : collider.owner.transform;
    }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

        // A screen point maps to a ray along the camera's forward, from its position moved a hundredth of a unit
        // along its right and up for each pixel from the middle of the screen
        public Ray ScreenPointToRay(Vector3 pos)
        {
            // Rays from every pixel run parallel here, unlike a perspective camera in Unity, whose
            // rays spread out from the camera through the point on the near plane.
            Vector3 origin = transform.position + transform.right * ((pos.x - Screen.width / 2f) / 100f) + transform.up * ((pos.y - Screen.height / 2f) / 100f);
            return new Ray(origin, transform.forward);
        }
    }

    public static class Physics
    {
        const float Gravity = 9.81f, Rest = 0.005f, Touch = 0.01f;
        // Rays pass through layer 2, "Ignore Raycast", unless a mask names it
        const int DefaultRaycastLayers = ~(1 << 2);
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> triggers = new HashSet<(Collider, Collider)>();
        static HashSet<(Collider, Collider)> touches = new HashSet<(Collider, Collider)>();

        public static void IgnoreCollision(Collider a, Collider b, bool ignore)
        {
            if (ignore)
            {
                ignored.Add((a, b));
                ignored.Add((b, a));
            }
            else
            {
                ignored.Remove((a, b));
                ignored.Remove((b, a));
            }
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            direction = direction.normalized;
            float nearest = maxDistance;
            foreach (Collider c in Colliders())
            {
                // Each collider is tested only by its axis-aligned bounds, so a rotated box is hit
                // anywhere inside its enclosing box. Unity tests the rotated shape itself.
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && Enters(c.bounds, origin, direction, out float distance) && distance <= nearest)
                {
                    nearest = distance;
                    hitInfo.collider = c;
                    hitInfo.point = origin + direction * distance;
                }
            }
            return hitInfo.collider != null;
        }

        // The distance at which the ray enters the box; false for a box the ray starts inside or misses
        static bool Enters(Bounds b, Vector3 o, Vector3 d, out float distance)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] origin = { o.x, o.y, o.z }, dir = { d.x, d.y, d.z }, min = { b.min.x, b.min.y, b.min.z }, max = { b.max.x, b.max.y, b.max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-8f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near > 0f && near <= far;
        }

        static List<Collider> Colliders()
        {
            var list = new List<Collider>();
            foreach (GameObject go in Engine.Active())
            {
                foreach (Component c in go.components)
                {
                    if (c is Collider col && col.enabled)
                    {
                        list.Add(col);
                    }
                }
            }
            return list;
        }

        static bool Overlap(Collider a, Collider b, float margin)
        {
            Bounds p = a.bounds, q = b.bounds;
            return p.min.x < q.max.x + margin && q.min.x < p.max.x + margin && p.min.y < q.max.y + margin && q.min.y < p.max.y + margin && p.min.z < q.max.z + margin && q.min.z < p.max.z + margin;
        }

        internal static void Clear()
        {
            ignored.Clear();
            triggers.Clear();
            touches.Clear();
        }

        // The left press goes to the object under the mouse
        internal static void MouseDown()
        {
            Camera cam = Camera.main;
            if (cam != null && Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, float.PositiveInfinity))
            {
                hit.transform.gameObject.SendMessage("OnMouseDown");
            }
        }

        // One fixed step: bodies move and rest on what is under them, then the trigger and collision messages
        internal static void Step(float dt)
        {
            List<Collider> colliders = Colliders();
            foreach (GameObject go in Engine.Active())
            {
                Rigidbody body = go.GetComponent<Rigidbody>();
                if (body != null)
                {
                    Move(body, colliders, dt);
                }
            }
            colliders = Colliders();
            var nowTriggers = new HashSet<(Collider, Collider)>();
            var nowTouches = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || ra == rb || ignored.Contains((a, b)))
                    {
                        continue;
                    }
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (Overlap(a, b, 0f))
                        {
                            nowTriggers.Add((a, b));
                        }
                    }
                    else if (Overlap(a, b, Touch))
                    {
                        nowTouches.Add((a, b));
                    }
                }
            }
            foreach ((Collider a, Collider b) in nowTriggers)
            {
                Pair(a, b, triggers.Contains((a, b)) || triggers.Contains((b, a)) ? "OnTriggerStay" : "OnTriggerEnter");
            }
            foreach ((Collider a, Collider b) in triggers)
            {
                if (!nowTriggers.Contains((a, b)) && !nowTriggers.Contains((b, a)) && a && b && a.enabled && b.enabled && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy)
                {
                    Pair(a, b, "OnTriggerExit");
                }
            }
            // Only OnCollisionEnter is sent here. Unity also sends OnCollisionStay while two
            // bodies keep touching and OnCollisionExit when they part.
            foreach ((Collider a, Collider b) in nowTouches)
            {
                if (!touches.Contains((a, b)) && !touches.Contains((b, a)) && a && b)
                {
                    a.owner.SendMessage("OnCollisionEnter", new Collision { gameObject = b.owner });
                    if (b)
                    {
                        b.owner.SendMessage("OnCollisionEnter", new Collision { gameObject = a.owner });
                    }
                }
            }
            triggers = nowTriggers;
            touches = nowTouches;
        }

        static void Pair(Collider a, Collider b, string message)
        {
            if (a && b)
            {
                a.owner.SendMessage(message, b);
            }
            if (a && b)
            {
                b.owner.SendMessage(message, a);
            }
        }

        static void Move(Rigidbody body, List<Collider> colliders, float dt)
        {
            if (body.useGravity)
            {
                body.velocity.y -= Gravity * dt;
            }
            if ((body.constraints & RigidbodyConstraints.FreezePositionZ) != 0)
            {
                body.velocity.z = 0f;
            }
            List<Collider> own = colliders.FindAll(c => !c.isTrigger && c.attachedRigidbody == body);
            List<Collider> others = colliders.FindAll(c => !c.isTrigger && c.attachedRigidbody != body);
            // Pairs that already overlap before the move never block it, so a body can move on
            // through something it starts inside. Unity's solver pushes such bodies apart instead.
            var before = new HashSet<(Collider, Collider)>();
            foreach (Collider c in own)
            {
                foreach (Collider o in others)
                {
                    if (Overlap(c, o, 0f))
                    {
                        before.Add((c, o));
                    }
                }
            }
            Vector3 d = body.velocity * dt;
            for (int axis = 0; axis < 3; axis++)
            {
                float step = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
                if (step == 0f)
                {
                    continue;
                }
                Vector3 shift = axis == 0 ? new Vector3(step, 0f, 0f) : axis == 1 ? new Vector3(0f, step, 0f) : new Vector3(0f, 0f, step);
                body.transform.position += shift;
                float top = float.NegativeInfinity, bottom = float.PositiveInfinity;
                foreach (Collider c in own)
                {
                    foreach (Collider o in others)
                    {
                        if (!before.Contains((c, o)) && !ignored.Contains((c, o)) && Overlap(c, o, 0f))
                        {
                            top = Math.Max(top, o.bounds.max.y);
                            bottom = Math.Min(bottom, c.bounds.min.y);
                        }
                    }
                }
                if (top == float.NegativeInfinity)
                {
                    continue;
                }
                // Blocked: a fall comes to rest just above what is under it, never higher than it was; any other move is undone
                body.transform.position += axis == 1 && step < 0f ? new Vector3(0f, Math.Min(top + Rest - bottom, -step), 0f) : -shift;
                // Nothing passes to what was hit: the other body keeps its place and velocity, and
                // only this body stops on this axis. In Unity, colliding bodies push each other
                // according to their masses.
                if (axis == 0) body.velocity.x = 0f;
                if (axis == 1) body.velocity.y = 0f;
                if (axis == 2) body.velocity.z = 0f;
            }
        }
    }
}
