// Stand-in for Unity's 2D physics (Physics2D, RaycastHit2D, Collider2D, BoxCollider2D, Collision2D,
// Rigidbody2D, ForceMode2D): there is no physics world, so a raycast hits nothing and no collision is reported.
// A box collider answers OverlapPoint from its transform; a body keeps the impulses it is given.
namespace UnityEngine
{
    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => default;
    }

    public struct RaycastHit2D
    {
        // The collider hit; null when the ray hit nothing.
        public Collider2D collider { get; }
    }

    public abstract class Collider2D : Behaviour
    {
        public abstract bool OverlapPoint(Vector2 point);
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        // Whether the world point lies inside the box (in the collider's local space), while the collider is
        // enabled on an active object.
        public override bool OverlapPoint(Vector2 point)
        {
            if (!isActiveAndEnabled) return false;
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Mathf.Abs(local.x) <= size.x / 2f && Mathf.Abs(local.y) <= size.y / 2f;
        }
    }

    public class Collision2D
    {
        // The other object in the collision.
        public GameObject gameObject { get; set; }
    }

    public enum ForceMode2D
    {
        Impulse = 1,
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }

        // There is no simulation step: an impulse changes the velocity at once (unit mass); a continuous force
        // has nothing to act over.
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (mode == ForceMode2D.Impulse) velocity += force;
        }

        public void AddTorque(float torque, ForceMode2D mode)
        {
            if (mode == ForceMode2D.Impulse) angularVelocity += torque * Mathf.Rad2Deg;
        }
    }
}
