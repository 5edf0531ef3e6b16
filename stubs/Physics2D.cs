// A plain stand-in for the Unity engine's 2D physics, not the engine: box colliders, circle and ray
// queries, and bodies that fall, move by their velocity, stop at solid colliders and report
// triggers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal abstract void GetBounds(out Vector2 min, out Vector2 max);
    }

    /// <summary>
    /// An axis-aligned box of size, centred on its object.
    /// </summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override void GetBounds(out Vector2 min, out Vector2 max)
        {
            // The box ignores the transform's scale and rotation and has no offset, unlike Unity,
            // where a BoxCollider2D is scaled and turned with its object.
            Vector2 center = transform.position;
            min = center - size * 0.5f;
            max = center + size * 0.5f;
        }
    }

    public enum ForceMode2D
    {
        Impulse
    }

    /// <summary>
    /// A body of mass 1; a force is an impulse, the only mode the scripts use.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        internal List<Collider2D> triggers = new List<Collider2D>();

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            velocity += force;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
    }

    public static class Physics2D
    {
        static readonly Vector2 Gravity = new Vector2(0, -9.81f);
        // Boxes that share less than this are touching, not overlapping.
        const float Skin = 0.001f;

        /// <summary>
        /// The enabled colliders of active objects on the layers in layerMask.
        /// </summary>
        static List<Collider2D> Colliders(int layerMask)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (GameObject gameObject in Engine.objects)
            {
                if (gameObject.activeInHierarchy && (layerMask & (1 << gameObject.layer)) != 0)
                {
                    foreach (Component component in gameObject.components)
                    {
                        if (component is Collider2D collider && collider.enabled)
                        {
                            found.Add(collider);
                        }
                    }
                }
            }
            return found;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            Collider2D[] hits = OverlapCircleAll(point, radius, layerMask);
            return hits.Length > 0 ? hits[0] : null;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            List<Collider2D> hits = new List<Collider2D>();
            foreach (Collider2D collider in Colliders(layerMask))
            {
                collider.GetBounds(out Vector2 min, out Vector2 max);
                float dx = point.x - Math.Clamp(point.x, min.x, max.x);
                float dy = point.y - Math.Clamp(point.y, min.y, max.y);
                if (dx * dx + dy * dy <= radius * radius)
                {
                    hits.Add(collider);
                }
            }
            return hits.ToArray();
        }

        /// <summary>
        /// The first collider the ray meets within distance; a ray that starts inside one meets it
        /// at its origin.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            float length = Vector2.Distance(direction, new Vector2(0, 0));
            Vector2 unit = direction * (1 / length);
            RaycastHit2D nearest = new RaycastHit2D();
            foreach (Collider2D collider in Colliders(layerMask))
            {
                collider.GetBounds(out Vector2 min, out Vector2 max);
                float enter = 0;
                float exit = distance;
                if (Slab(origin.x, unit.x, min.x, max.x, ref enter, ref exit)
                    && Slab(origin.y, unit.y, min.y, max.y, ref enter, ref exit)
                    && (nearest.collider == null || enter < nearest.distance))
                {
                    nearest = new RaycastHit2D { collider = collider, point = origin + unit * enter, distance = enter };
                }
            }
            return nearest;
        }

        static bool Slab(float start, float direction, float min, float max, ref float enter, ref float exit)
        {
            if (direction == 0)
            {
                return start >= min && start <= max;
            }
            float near = (min - start) / direction;
            float far = (max - start) / direction;
            enter = Math.Max(enter, Math.Min(near, far));
            exit = Math.Min(exit, Math.Max(near, far));
            return enter <= exit;
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            a.GetBounds(out Vector2 minA, out Vector2 maxA);
            b.GetBounds(out Vector2 minB, out Vector2 maxB);
            return Math.Min(maxA.x, maxB.x) - Math.Max(minA.x, minB.x) > Skin
                && Math.Min(maxA.y, maxB.y) - Math.Max(minA.y, minB.y) > Skin;
        }

        /// <summary>
        /// Moves each body of an active object by gravity and its velocity, one axis at a time, and
        /// sends OnTriggerEnter2D and OnTriggerExit2D to the body's object.
        /// </summary>
        internal static void Simulate(float deltaTime)
        {
            foreach (GameObject gameObject in Engine.objects.ToArray())
            {
                Rigidbody2D body = gameObject.GetComponent<Rigidbody2D>();
                if (body == null || !gameObject.activeInHierarchy)
                {
                    continue;
                }
                body.velocity += Gravity * (body.gravityScale * deltaTime);
                // Only the first Collider2D on the body moves and collides; Unity uses every
                // collider attached to the body.
                Collider2D own = gameObject.GetComponent<Collider2D>();
                Move(body, own, new Vector2(body.velocity.x * deltaTime, 0));
                Move(body, own, new Vector2(0, body.velocity.y * deltaTime));
                if (own != null && own.enabled)
                {
                    UpdateTriggers(body, own);
                }
            }
        }

        static void Move(Rigidbody2D body, Collider2D own, Vector2 step)
        {
            if (step.x == 0 && step.y == 0)
            {
                return;
            }
            Transform transform = body.transform;
            transform.position += (Vector3)step;
            if (own == null || !own.enabled || own.isTrigger)
            {
                return;
            }
            foreach (Collider2D other in Colliders(~0))
            {
                if (other.isTrigger || other.gameObject == body.gameObject || !Overlap(own, other))
                {
                    continue;
                }
                // Back out along the axis moved, to touch the other box, and stop on that axis.
                own.GetBounds(out Vector2 min, out Vector2 max);
                other.GetBounds(out Vector2 otherMin, out Vector2 otherMax);
                Vector3 position = transform.position;
                if (step.x != 0)
                {
                    position.x += step.x > 0 ? otherMin.x - max.x : otherMax.x - min.x;
                    body.velocity.x = 0;
                }
                else
                {
                    position.y += step.y > 0 ? otherMin.y - max.y : otherMax.y - min.y;
                    body.velocity.y = 0;
                }
                transform.position = position;
            }
        }

        static void UpdateTriggers(Rigidbody2D body, Collider2D own)
        {
            List<Collider2D> now = new List<Collider2D>();
            foreach (Collider2D other in Colliders(~0))
            {
                if (other.isTrigger && other.gameObject != body.gameObject && Overlap(own, other))
                {
                    now.Add(other);
                }
            }
            foreach (Collider2D other in body.triggers)
            {
                if (!now.Contains(other))
                {
                    Send(body.gameObject, "OnTriggerExit2D", other);
                }
            }
            foreach (Collider2D other in now)
            {
                if (!body.triggers.Contains(other))
                {
                    Send(body.gameObject, "OnTriggerEnter2D", other);
                }
            }
            body.triggers = now;
        }

        /// <summary>
        /// Trigger messages go only to the body's own object. Unity also sends OnTriggerEnter2D and
        /// OnTriggerExit2D to the trigger's object, and sends OnCollisionEnter2D for solid
        /// contacts, which this stub never sends.
        /// </summary>
        static void Send(GameObject gameObject, string message, Collider2D other)
        {
            foreach (Component component in gameObject.components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    behaviour.Call(message, other);
                }
            }
        }
    }
}
