// Stand-in for the Unity engine: a plain replacement, not Unity itself, that lets the game's
// scripts run outside the editor. This file holds box colliders, casts and a flat navigation mesh.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
    }

    /// <summary>
    /// A box of this size around its object's position, not turned with it.
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);

        internal float Distance(Vector3 point)
        {
            var d = point - transform.position;
            return new Vector3(Math.Max(Math.Abs(d.x) - size.x / 2, 0), Math.Max(Math.Abs(d.y) - size.y / 2, 0), Math.Max(Math.Abs(d.z) - size.z / 2, 0)).magnitude;
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct RaycastHit
    {
        public Transform transform { get; internal set; }
    }

    public static class Physics
    {
        static IEnumerable<BoxCollider> Boxes(int layerMask) =>
            Engine.Active(typeof(BoxCollider)).Cast<BoxCollider>().Where(b => (layerMask & 1 << b.gameObject.layer) != 0);

        /// <summary>
        /// The nearest box that the ray enters within the distance.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            var nearest = maxDistance;
            foreach (var box in Boxes(layerMask))
            {
                float near = 0, far = maxDistance;
                for (int i = 0; i < 3; i++)
                {
                    var offset = ray.origin[i] - box.transform.position[i];
                    var half = box.size[i] / 2;
                    if (Math.Abs(ray.direction[i]) < 1e-9f)
                    {
                        far = Math.Abs(offset) > half ? -1 : far;
                        continue;
                    }
                    var t1 = (-half - offset) / ray.direction[i];
                    var t2 = (half - offset) / ray.direction[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && near <= nearest)
                {
                    nearest = near;
                    hitInfo.transform = box.transform;
                }
            }
            return hitInfo.transform != null;
        }

        /// <summary>
        /// Every box that the swept sphere touches, those at its start included.
        /// </summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            direction = direction.normalized;
            return Boxes(layerMask).Where(box =>
            {
                // The distance to a box along a line is convex, so a ternary search finds its least.
                float low = 0, high = maxDistance;
                for (int i = 0; i < 60; i++)
                {
                    var a = low + (high - low) / 3;
                    var b = high - (high - low) / 3;
                    if (box.Distance(origin + direction * a) <= box.Distance(origin + direction * b))
                    {
                        high = b;
                    }
                    else
                    {
                        low = a;
                    }
                }
                return box.Distance(origin + direction * low) <= radius;
            }).Select(box => new RaycastHit { transform = box.transform }).ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Boxes(layerMask).Where(box => box.Distance(position) <= radius).ToArray();
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    /// <summary>
    /// The floor is the plane y = 0, walkable everywhere.
    /// </summary>
    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = new Vector3(sourcePosition.x, 0, sourcePosition.z) };
            return Math.Abs(sourcePosition.y) <= maxDistance;
        }
    }

    /// <summary>
    /// Walks its object straight over the floor toward the destination, baseOffset above it.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public float baseOffset;
        Vector3 destination;

        Vector3 floor => new Vector3(transform.position.x, 0, transform.position.z);

        public float remainingDistance => (destination - floor).magnitude;

        public bool SetDestination(Vector3 target)
        {
            destination = new Vector3(target.x, 0, target.z);
            return true;
        }

        void Awake()
        {
            destination = floor;
        }

        void Update()
        {
            var step = Math.Min(speed * Time.deltaTime, remainingDistance - stoppingDistance);
            transform.position = floor + (step > 0 ? (destination - floor).normalized * step : Vector3.zero) + Vector3.up * baseOffset;
        }
    }
}
