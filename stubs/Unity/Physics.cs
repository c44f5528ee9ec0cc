// Stand-in for Unity's physics and navigation, kept plain: colliders are spheres, the scene declares one flat floor
// (which is also the navmesh), gravity acts off it, and agents walk straight to their destination.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        /// <summary>
        /// A fixed downward pull, while Unity's Physics.gravity is a settable vector, (0, -9.81, 0)
        /// by default.
        /// </summary>
        const float Gravity = 9.81f;
        static bool s_hasFloor;
        static Vector3 s_floorCenter;
        static float s_floorHalfX;
        static float s_floorHalfZ;
        static HashSet<(Collider, Collider)> s_contacts = new HashSet<(Collider, Collider)>();

        /// <summary>The host declares the scene's floor: a flat rectangle around center.</summary>
        public static void SetFloor(Vector3 center, float sizeX, float sizeZ)
        {
            s_hasFloor = true;
            s_floorCenter = center;
            s_floorHalfX = sizeX / 2;
            s_floorHalfZ = sizeZ / 2;
        }

        internal static void Reset()
        {
            s_hasFloor = false;
            s_contacts.Clear();
        }

        internal static float FloorY { get { return s_floorCenter.y; } }

        internal static bool OverFloor(Vector3 p)
        {
            return s_hasFloor && Mathf.Abs(p.x - s_floorCenter.x) <= s_floorHalfX && Mathf.Abs(p.z - s_floorCenter.z) <= s_floorHalfZ;
        }

        internal static Vector3 NearestOnFloor(Vector3 p)
        {
            return new Vector3(Mathf.Clamp(p.x, s_floorCenter.x - s_floorHalfX, s_floorCenter.x + s_floorHalfX), FloorY,
                Mathf.Clamp(p.z, s_floorCenter.z - s_floorHalfZ, s_floorCenter.z + s_floorHalfZ));
        }

        internal static List<Collider> Colliders()
        {
            return Engine.Live().Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<Collider>()).ToList();
        }

        /// <summary>Moves non-kinematic bodies, then sends OnTriggerEnter to both sides of each new contact with a trigger.</summary>
        internal static void Step(float deltaTime)
        {
            foreach (Rigidbody body in Engine.Live().SelectMany(go => go.GetComponents<Rigidbody>()).Where(b => !b.isKinematic).ToList())
            {
                Vector3 p = body.position;
                if (body.useGravity && !(OverFloor(p) && p.y <= FloorY + 0.01f))
                {
                    body.velocity.y -= Gravity * deltaTime;
                }
                p = p + body.velocity * deltaTime;
                if (body.useGravity && OverFloor(p) && p.y < FloorY && body.position.y >= FloorY - 0.5f)
                {
                    p.y = FloorY;
                    body.velocity.y = 0;
                }
                body.position = p;
            }
            List<Collider> colliders = Colliders();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i];
                    Collider b = colliders[j];
                    bool moving = a.GetComponent<Rigidbody>() != null || a is CharacterController || b.GetComponent<Rigidbody>() != null || b is CharacterController;
                    // Only pairs with a trigger are handled, unlike Unity. Two rigidbodies are
                    // never separated or sent OnCollisionEnter, detectCollisions is ignored, and
                    // OnTriggerStay and OnTriggerExit are never sent.
                    if (!(a.isTrigger || b.isTrigger) || !moving || a.gameObject == b.gameObject)
                    {
                        continue;
                    }
                    if (!a.Touches(b))
                    {
                        s_contacts.Remove((a, b));
                    }
                    else if (s_contacts.Add((a, b)))
                    {
                        a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
                        b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
    }

    /// <summary>A sphere of radius around the object's position plus center.</summary>
    public class Collider : Component
    {
        public bool isTrigger;
        public float radius = 0.5f;
        public Vector3 center = Vector3.zero;

        internal Vector3 Center { get { return transform.position + center; } }

        internal bool Touches(Collider other)
        {
            return Vector3.Distance(Center, other.Center) < radius + other.radius;
        }
    }

    public class CharacterController : Collider
    {
        public float height = 2f;
        float m_fallSpeed;

        public Vector3 velocity { get; private set; }
        public bool isGrounded { get; private set; }

        public bool SimpleMove(Vector3 speed)
        {
            m_fallSpeed = isGrounded ? 0f : m_fallSpeed - 9.81f * Time.deltaTime;
            Move(new Vector3(speed.x, m_fallSpeed, speed.z) * Time.deltaTime);
            return isGrounded;
        }

        /// <summary>Moves, lands on the floor, is pushed out of solid colliders and tells the mover what it hit.</summary>
        public void Move(Vector3 motion)
        {
            Vector3 start = transform.position;
            Vector3 target = start + motion;
            isGrounded = Physics.OverFloor(target) && target.y <= Physics.FloorY + 0.01f && start.y >= Physics.FloorY - 0.5f;
            if (isGrounded)
            {
                target.y = Physics.FloorY;
            }
            List<Collider> hits = new List<Collider>();
            foreach (Collider c in Physics.Colliders().Where(c => !c.isTrigger && c.gameObject != gameObject))
            {
                Vector3 apart = target + center - c.Center;
                apart.y = 0;
                float overlap = radius + c.radius - apart.magnitude;
                if (overlap > 0)
                {
                    target = target + apart.normalized * overlap;
                    hits.Add(c);
                }
            }
            transform.position = target;
            velocity = (target - start) * (1f / Time.deltaTime);
            foreach (Collider c in hits)
            {
                gameObject.SendMessage("OnControllerColliderHit", new ControllerColliderHit(c.gameObject, motion.normalized), SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public class ControllerColliderHit
    {
        public ControllerColliderHit(GameObject gameObject, Vector3 moveDirection)
        {
            this.gameObject = gameObject;
            this.moveDirection = moveDirection;
        }

        public GameObject gameObject { get; private set; }
        public Vector3 moveDirection { get; private set; }
    }

    public enum ForceMode
    {
        Force,
        Impulse
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public bool detectCollisions = true;
        public float mass = 1f;
        public Vector3 velocity;
        /// <summary>
        /// Stored but never applied to the rotation in this stub, unlike Unity, which turns the
        /// body by it.
        /// </summary>
        public Vector3 angularVelocity;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        /// <summary>A force acts over one physics step; an impulse at once.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!isKinematic)
            {
                velocity = velocity + force * ((mode == ForceMode.Force ? Time.fixedDeltaTime : 1f) / mass);
            }
        }
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
        public bool hit;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>The nearest point of the floor, when it lies within maxDistance.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // areaMask is ignored here, while Unity samples only the areas in the mask.
            hit.position = Physics.NearestOnFloor(sourcePosition);
            hit.hit = Physics.OverFloor(hit.position) && Vector3.Distance(hit.position, sourcePosition) <= maxDistance;
            return hit.hit;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float radius = 0.5f;
        public float stoppingDistance;
        Vector3 m_destination;

        /// <summary>
        /// Always false here because a destination is taken at once, while Unity may spend several
        /// frames computing a path.
        /// </summary>
        public bool pathPending { get { return false; } }
        public bool hasPath { get; private set; }
        public Vector3 velocity { get; private set; }

        public float remainingDistance
        {
            get
            {
                Vector3 left = m_destination - transform.position;
                left.y = 0;
                return hasPath ? left.magnitude : 0f;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            // Always accepted here, even for a point off the floor. Unity returns false when the
            // request fails.
            m_destination = target;
            hasPath = true;
            return true;
        }

        /// <summary>Walks straight toward the destination, facing where it goes.</summary>
        internal override void Tick(float deltaTime)
        {
            float left = remainingDistance;
            if (!hasPath || left <= Mathf.Clamp(stoppingDistance, 0.01f, float.MaxValue))
            {
                hasPath = false;
                velocity = Vector3.zero;
                return;
            }
            Vector3 direction = m_destination - transform.position;
            direction.y = 0;
            direction = direction.normalized;
            // Moves at full speed and turns instantly, without the acceleration and turning speed
            // that Unity's agent applies.
            float step = System.Math.Min(speed * deltaTime, left);
            transform.position = transform.position + direction * step;
            transform.rotation = Quaternion.LookRotation(direction);
            velocity = direction * (step / deltaTime);
        }
    }
}
