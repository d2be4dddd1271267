/*
 * Stand-in for the Unity engine: plain physics. Rigidbodies fall, take impulses and land on the
 * top faces of solid boxes; boxes are axis-aligned around their transform's position, with no
 * sideways collision, friction or rotation. Trigger boxes send OnTriggerEnter and OnTriggerExit,
 * and Raycast meets solid boxes.
 */
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal Vector3 Min => transform.position + center - 0.5f * size;

        internal Vector3 Max => transform.position + center + 0.5f * size;

        internal bool Overlaps(BoxCollider other)
        {
            Vector3 min = Min, max = Max, otherMin = other.Min, otherMax = other.Max;
            return Enumerable.Range(0, 3).All(i => min[i] < otherMax[i] && max[i] > otherMin[i]);
        }
    }

    public enum ForceMode
    {
        Impulse
    }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity;
        public float mass = 1;
        public bool useGravity = true;
        internal Vector3 _impulse;

        /// <summary>
        /// Applied in the next physics step, after FixedUpdate.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode) => _impulse += force;

        /// <summary>
        /// Sets the rotation at once, where Unity applies it in the next physics step.
        /// </summary>
        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;
    }

    public static class Physics
    {
        internal static HashSet<(BoxCollider body, BoxCollider trigger)> _contacts = new HashSet<(BoxCollider, BoxCollider)>();

        /// <summary>
        /// True when the ray meets a solid box within maxDistance; a ray that starts inside a box,
        /// or on a face pointing out of it, does not meet that box.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            // Trigger boxes are never hit here, where Unity's Raycast by default also hits
            // triggers.
            foreach (var box in Object.FindObjectsByType<BoxCollider>(FindObjectsSortMode.None).Where(b => !b.isTrigger))
            {
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                Vector3 min = box.Min, max = box.Max;
                for (int i = 0; i < 3; i++)
                {
                    if (direction[i] == 0)
                    {
                        if (origin[i] < min[i] || origin[i] > max[i]) exit = float.NegativeInfinity;
                        continue;
                    }
                    float toMin = (min[i] - origin[i]) / direction[i], toMax = (max[i] - origin[i]) / direction[i];
                    enter = System.MathF.Max(enter, System.MathF.Min(toMin, toMax));
                    exit = System.MathF.Min(exit, System.MathF.Max(toMin, toMax));
                }
                if (enter >= 0 && enter <= exit && enter <= maxDistance) return true;
            }
            return false;
        }

        internal static void Simulate(float deltaTime)
        {
            var boxes = Object.FindObjectsByType<BoxCollider>(FindObjectsSortMode.None);
            var touching = new HashSet<(BoxCollider, BoxCollider)>();
            foreach (var body in Object.FindObjectsByType<Rigidbody>(FindObjectsSortMode.None))
            {
                if (body.useGravity) body.linearVelocity += new Vector3(0, -9.81f * deltaTime, 0);
                body.linearVelocity += body._impulse * (1 / body.mass);
                body._impulse = Vector3.zero;
                var own = body.GetComponent<BoxCollider>();
                float lastBottom = own == null ? 0 : own.Min.y;
                body.transform.position += deltaTime * body.linearVelocity;
                if (own == null) continue;
                foreach (var box in boxes.Where(b => b != own && !b.isTrigger))
                {
                    Vector3 min = own.Min, max = own.Max, top = box.Max;
                    if (lastBottom >= top.y - 0.01f && min.y < top.y && min.x < top.x && max.x > box.Min.x && min.z < top.z && max.z > box.Min.z)
                    {
                        body.transform.position += new Vector3(0, top.y - min.y, 0);
                        body.linearVelocity = new Vector3(body.linearVelocity.x, 0, body.linearVelocity.z);
                    }
                }
                foreach (var trigger in boxes.Where(b => b.isTrigger && b != own && own.Overlaps(b))) touching.Add((own, trigger));
            }
            foreach (var pair in touching.Where(p => !_contacts.Contains(p)).ToArray()) Notify("OnTriggerEnter", pair);
            foreach (var pair in _contacts.Where(p => !touching.Contains(p) && Present(p.body) && Present(p.trigger)).ToArray()) Notify("OnTriggerExit", pair);
            _contacts = touching;
        }

        private static bool Present(Collider collider) => collider != null && collider.gameObject.activeInHierarchy;

        private static void Notify(string message, (BoxCollider body, BoxCollider trigger) pair)
        {
            foreach (var component in pair.trigger.gameObject._components.ToArray()) Engine.Call(component, message, pair.body);
            foreach (var component in pair.body.gameObject._components.ToArray()) Engine.Call(component, message, pair.trigger);
        }
    }
}
