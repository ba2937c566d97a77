// Stand-in for the Unity engine: 2D bodies and colliders. EngineLoop.Step moves every active
// non-kinematic Rigidbody2D under gravity once a frame; nothing collides.
namespace UnityEngine
{
    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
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
}
