// Stand-in for the Unity engine (not Unity itself): box colliders, rigidbodies and raycasts, with
// boxes tested as the axis-aligned bounds of their transformed corners. See README.md.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = -min;
            for (int corner = 0; corner < 8; corner++)
            {
                Vector3 local = center;
                for (int axis = 0; axis < 3; axis++)
                    local[axis] += ((corner >> axis & 1) == 0 ? -0.5f : 0.5f) * size[axis];
                Vector3 world = transform.TransformPoint(local);
                for (int axis = 0; axis < 3; axis++)
                {
                    min[axis] = Math.Min(min[axis], world[axis]);
                    max[axis] = Math.Max(max[axis], world[axis]);
                }
            }
        }

        internal bool Overlaps(BoxCollider other)
        {
            Bounds(out Vector3 min, out Vector3 max);
            other.Bounds(out Vector3 otherMin, out Vector3 otherMax);
            for (int axis = 0; axis < 3; axis++)
                if (min[axis] >= otherMax[axis] || otherMin[axis] >= max[axis]) return false;
            return true;
        }
    }

    // Records what it is told; nothing moves a body but the scripts.
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
        public Vector3 angularVelocity;

        public void AddTorque(Vector3 torque) { angularVelocity += torque; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        // The nearest enabled box on a layer in the mask; a ray that starts inside a box does not hit it.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            direction = direction / direction.magnitude;
            bool found = false;
            foreach (BoxCollider box in Engine.Colliders())
            {
                if ((layerMask & 1 << box.gameObject.layer) == 0) continue;
                box.Bounds(out Vector3 min, out Vector3 max);
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                bool inside = true;
                for (int axis = 0; axis < 3; axis++)
                {
                    bool outside = origin[axis] < min[axis] || origin[axis] > max[axis];
                    inside &= !outside;
                    if (direction[axis] == 0f)
                    {
                        if (outside) near = float.PositiveInfinity;
                        continue;
                    }
                    float t1 = (min[axis] - origin[axis]) / direction[axis], t2 = (max[axis] - origin[axis]) / direction[axis];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (inside || near > far || near < 0f || near > maxDistance || found && near >= hitInfo.distance) continue;
                found = true;
                hitInfo = new RaycastHit { collider = box, distance = near };
            }
            return found;
        }
    }
}
