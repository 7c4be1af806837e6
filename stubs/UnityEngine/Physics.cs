// Stand-in for the Unity engine (not Unity itself): box colliders, rigidbodies and raycasts. Trigger
// overlaps test the boxes as they lie; raycasts test the axis-aligned bounds of their transformed
// corners. See README.md.
using System;
using System.Collections.Generic;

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

        // The eight corners in the world; bit n of the index is set on the + side of the box's axis n.
        internal Vector3[] Corners()
        {
            Vector3[] corners = new Vector3[8];
            for (int corner = 0; corner < 8; corner++)
            {
                Vector3 local = center;
                for (int axis = 0; axis < 3; axis++)
                    local[axis] += ((corner >> axis & 1) == 0 ? -0.5f : 0.5f) * size[axis];
                corners[corner] = transform.TransformPoint(local);
            }
            return corners;
        }

        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = -min;
            foreach (Vector3 world in Corners())
                for (int axis = 0; axis < 3; axis++)
                {
                    min[axis] = Math.Min(min[axis], world[axis]);
                    max[axis] = Math.Max(max[axis], world[axis]);
                }
        }

        // A separating-axis test on the two boxes as they lie: each box's own axes and the cross
        // products of one box's axes with the other's. Boxes that only touch do not overlap.
        internal bool Overlaps(BoxCollider other)
        {
            Vector3[] mine = Corners(), theirs = other.Corners();
            List<Vector3> axes = new List<Vector3>();
            for (int axis = 0; axis < 3; axis++)
            {
                axes.Add(Unit(mine[1 << axis] - mine[0]));
                axes.Add(Unit(theirs[1 << axis] - theirs[0]));
            }
            for (int i = 0; i < 6; i += 2)
                for (int j = 1; j < 6; j += 2)
                    axes.Add(Cross(axes[i], axes[j]));
            foreach (Vector3 axis in axes)
            {
                // Parallel axes give no cross product to test on.
                if (axis.magnitude < 1e-3f) continue;
                Vector3 unit = Unit(axis);
                Project(mine, unit, out float min, out float max);
                Project(theirs, unit, out float otherMin, out float otherMax);
                if (min >= otherMax || otherMin >= max) return false;
            }
            return true;
        }

        static Vector3 Unit(Vector3 v) { return v.magnitude == 0f ? v : v / v.magnitude; }

        static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }

        static void Project(Vector3[] corners, Vector3 axis, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;
            foreach (Vector3 corner in corners)
            {
                float along = corner.x * axis.x + corner.y * axis.y + corner.z * axis.z;
                min = Math.Min(min, along);
                max = Math.Max(max, along);
            }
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
