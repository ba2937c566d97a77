// Stand-in for the Unity engine: 2D bodies and colliders. EngineLoop.Step moves every active
// non-kinematic Rigidbody2D under gravity once a frame; nothing collides. Circle casts test the
// enabled CircleCollider2Ds of active objects, ignoring scale.
namespace UnityEngine
{
    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        /// <summary>
        /// Sweeps a circle from origin along direction for distance and fills results with the
        /// colliders it touches, nearest first, up to the buffer's length; returns how many.
        /// </summary>
        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance)
        {
            var dir = direction.normalized;
            var hits = new System.Collections.Generic.List<RaycastHit2D>();
            foreach (var circle in Object.FindObjectsOfType<CircleCollider2D>())
            {
                if (!circle.isActiveAndEnabled)
                    continue;
                var centre = (Vector2)circle.transform.position;
                float along = Mathf.Clamp(Vector2.Dot(centre - origin, dir), 0f, distance);
                var closest = origin + dir * along;
                if (Vector2.Distance(closest, centre) <= radius + circle.radius + 1e-4f)
                    hits.Add(new RaycastHit2D { collider = circle, point = closest, distance = along });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            int count = System.Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, count);
            return count;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
    }

    public class Rigidbody2D : Component
    {
        /// <summary>AddForce and AddTorque act for one physics step of this length.</summary>
        private const float ForceStep = 0.02f;

        public bool isKinematic;
        public float gravityScale = 1f;
        public float mass = 1f;
        public Vector2 velocity;
        public float angularVelocity;

        public void AddForce(Vector2 force)
        {
            velocity += force * (ForceStep / mass);
        }

        public void AddTorque(float torque)
        {
            angularVelocity += torque * ForceStep / mass * Mathf.Rad2Deg;
        }

        internal void Simulate(float deltaTime)
        {
            if (isKinematic)
                return;
            velocity += Physics2D.gravity * (gravityScale * deltaTime);
            transform.position += (Vector3)(velocity * deltaTime);
            transform.Rotate(new Vector3(0f, 0f, angularVelocity * deltaTime));
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }
}
