// Stand-in for the Unity engine's physics, kept plain: rigidbodies move by their velocity under
// drag, sphere and box colliders meet, solid contacts push the bodies apart and send
// OnCollisionEnter, triggers send OnTriggerEnter, and OverlapSphere answers queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Impulse
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;

        public Vector3 angularVelocity;

        public float drag;

        /// <summary>
        /// Pushes a body of mass 1.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            velocity += mode == ForceMode.Impulse ? force : force * Time.deltaTime;
        }

        /// <summary>
        /// Pushes the body as AddForce does; the spin that the offset would give is left out.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        public bool isTrigger;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal float worldRadius
        {
            get
            {
                var scale = transform.lossyScale;
                return radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
            }
        }
    }

    /// <summary>
    /// An axis-aligned box: its rotation is not taken into account.
    /// </summary>
    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal Vector3 ClosestPoint(Vector3 point)
        {
            var half = Vector3.Scale(size, transform.lossyScale) / 2;
            var middle = transform.position;
            return new Vector3(
                Mathf.Clamp(point.x, middle.x - Math.Abs(half.x), middle.x + Math.Abs(half.x)),
                Mathf.Clamp(point.y, middle.y - Math.Abs(half.y), middle.y + Math.Abs(half.y)),
                Mathf.Clamp(point.z, middle.z - Math.Abs(half.z), middle.z + Math.Abs(half.z)));
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public GameObject gameObject;

        public ContactPoint[] contacts;
    }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// The enabled colliders of active objects on the mask's layers that touch the sphere.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Engine.colliders.Where(collider => collider.enabled && collider.gameObject.activeInHierarchy &&
                                                      (layerMask & (1 << collider.gameObject.layer)) != 0 &&
                                                      Distance(collider, position) < radius).ToArray();
        }

        /// <summary>
        /// The distance from the point to the collider's surface, negative inside a sphere.
        /// </summary>
        private static float Distance(Collider collider, Vector3 point)
        {
            if (collider is SphereCollider sphere)
                return Vector3.Distance(point, sphere.transform.position) - sphere.worldRadius;
            return Vector3.Distance(point, ((BoxCollider) collider).ClosestPoint(point));
        }

        internal static void Simulate(float deltaTime)
        {
            foreach (var body in Engine.bodies.Where(body => body.gameObject.activeInHierarchy))
            {
                // Gravity is not applied and angularVelocity never turns the body here, unlike
                // Unity, which pulls down bodies that use gravity and rotates them by their
                // angular velocity.
                body.velocity *= Math.Max(0, 1 - body.drag * deltaTime);
                body.transform.position += body.velocity * deltaTime;
            }

            var active = Engine.colliders.Where(IsLive).ToArray();
            var activeBodies = active.Select(collider => collider.GetComponent<Rigidbody>()).ToArray();
            var touching = new HashSet<(Collider, Collider)>();

            for (var i = 0; i < active.Length; i++)
            {
                var body = activeBodies[i];
                if (body == null)
                    continue;

                for (var j = 0; j < active.Length; j++)
                {
                    var other = active[j];
                    var otherBody = activeBodies[j];
                    // Only a sphere collider on an object with a Rigidbody starts a test, so two
                    // box colliders never meet in this stub, while Unity also finds box contacts.
                    if (other.gameObject == active[i].gameObject || (otherBody != null && j < i) || !IsLive(active[i]) ||
                        !IsLive(other) || !(active[i] is SphereCollider sphere) ||
                        !Touch(sphere, other, out var normal, out var depth, out var point))
                        continue;

                    var pair = (active[i], other);
                    touching.Add(pair);

                    var trigger = sphere.isTrigger || other.isTrigger;
                    if (!trigger)
                        Separate(body, otherBody, normal, depth);

                    // Only the Enter messages are sent, so OnCollisionStay, OnCollisionExit,
                    // OnTriggerStay and OnTriggerExit never arrive from this stub, as they do in
                    // Unity.
                    if (contacts.Contains(pair))
                        continue;

                    if (trigger)
                    {
                        SendToAll(sphere.gameObject, "OnTriggerEnter", other);
                        SendToAll(other.gameObject, "OnTriggerEnter", sphere);
                    }
                    else
                    {
                        var contact = new[] { new ContactPoint { point = point } };
                        SendToAll(sphere.gameObject, "OnCollisionEnter",
                            new Collision { gameObject = other.gameObject, contacts = contact });
                        SendToAll(other.gameObject, "OnCollisionEnter",
                            new Collision { gameObject = sphere.gameObject, contacts = contact });
                    }
                }
            }

            contacts.Clear();
            contacts.UnionWith(touching);
        }

        private static bool IsLive(Collider collider) => collider.enabled && collider.gameObject.activeInHierarchy;

        private static void SendToAll(GameObject target, string message, object argument)
        {
            foreach (var behaviour in target.components.OfType<MonoBehaviour>().ToArray())
                Send(behaviour, message, argument);
        }

        private static void Send(MonoBehaviour behaviour, string message, object argument)
        {
            if (behaviour.gameObject.activeInHierarchy)
                Engine.Send(behaviour, message, argument);
        }

        /// <summary>
        /// Whether a sphere touches the other collider; the normal points from the other to the
        /// sphere, and the point lies on the other's surface.
        /// </summary>
        private static bool Touch(SphereCollider sphere, Collider other, out Vector3 normal, out float depth,
            out Vector3 point)
        {
            var middle = sphere.transform.position;
            var radius = sphere.worldRadius;

            if (other is SphereCollider otherSphere)
            {
                var otherMiddle = otherSphere.transform.position;
                var offset = middle - otherMiddle;
                normal = offset.sqrMagnitude > 0 ? offset.normalized : Vector3.forward;
                depth = radius + otherSphere.worldRadius - offset.magnitude;
                point = otherMiddle + normal * otherSphere.worldRadius;
            }
            else
            {
                point = ((BoxCollider) other).ClosestPoint(middle);
                var offset = middle - point;
                normal = offset.sqrMagnitude > 0 ? offset.normalized : (middle - other.transform.position).normalized;
                depth = radius - offset.magnitude;
            }

            return depth > 0;
        }

        /// <summary>
        /// Moves the bodies out of each other and takes away the speed with which they meet.
        /// </summary>
        private static void Separate(Rigidbody body, Rigidbody other, Vector3 normal, float depth)
        {
            // The overlap is split evenly, and the bodies' speeds along the normal are averaged
            // whatever their masses, whereas Unity weights both by each body's mass.
            var share = other == null ? 1f : 0.5f;
            body.transform.position += normal * depth * share;

            var speed = Vector3.Dot(body.velocity, normal);
            if (other == null)
            {
                if (speed < 0)
                    body.velocity -= normal * speed;
                return;
            }

            other.transform.position -= normal * depth * share;
            var otherSpeed = Vector3.Dot(other.velocity, normal);
            if (speed - otherSpeed >= 0)
                return;
            var common = (speed + otherSpeed) / 2;
            body.velocity += normal * (common - speed);
            other.velocity += normal * (common - otherSpeed);
        }
    }
}
