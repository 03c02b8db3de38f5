// Stand-in for the UnitySteer2D library's base parts (DetectableObject2D, Vehicle2D, TickedVehicle2D,
// Steering2D, Speedometer2D): a vehicle sums the forces of its steering behaviours on its own ticked
// queue, turns them into a velocity limited by MaxSpeed and moves its transform.
using TickedPriorityQueue;
using UnityEngine;

namespace UnitySteer2D.Behaviors
{
    /// <summary>An object other vehicles can detect.</summary>
    public class DetectableObject2D : MonoBehaviour
    {
        public Vector2 Position { get { return transform.position; } }
    }

    /// <summary>Measures how fast its object moved over the last tick.</summary>
    public class Speedometer2D : MonoBehaviour
    {
        Vector3 m_LastPosition;
        public float Speed { get; private set; }

        void OnEnable()
        {
            m_LastPosition = transform.position;
        }

        void Update()
        {
            if (Time.deltaTime > 0f)
            {
                Speed = (transform.position - m_LastPosition).magnitude / Time.deltaTime;
            }
            m_LastPosition = transform.position;
        }
    }

    /// <summary>A steering behaviour: the force it wants on its vehicle, weighted by Weight.</summary>
    public abstract class Steering2D : MonoBehaviour
    {
        public float Weight = 1f;
        public Vehicle2D Vehicle { get; private set; }

        protected virtual void Awake()
        {
            Vehicle = GetComponent<Vehicle2D>();
        }

        public Vector2 WeighedForce { get { return CalculateForce() * Weight; } }

        protected abstract Vector2 CalculateForce();
    }

    public abstract class Vehicle2D : DetectableObject2D
    {
        public float MaxSpeed = 1f;
        public float MaxForce = 10f;
        public float TargetSpeed;
        /// <summary>Unit direction of travel, zero when stopped.</summary>
        public Vector2 OrientationVelocity { get; protected set; }

        Speedometer2D m_Speedometer;
        public Speedometer2D Speedometer2D { get { return m_Speedometer; } }

        public abstract float Speed { get; }
        public abstract Vector2 Velocity { get; protected set; }

        protected virtual void Awake()
        {
            m_Speedometer = GetComponent<Speedometer2D>();
        }
    }

    /// <summary>A vehicle updated on the ticked queue QueueName every TickLength seconds.</summary>
    public abstract class TickedVehicle2D : Vehicle2D
    {
        public string QueueName = "Steer2D";
        public float TickLength = 0.1f;
        TickedObject m_Ticked;
        UnityTickedQueue m_Queue;
        float m_LastTick;

        protected virtual void OnEnable()
        {
            m_LastTick = Time.time;
            m_Ticked = new TickedObject(OnUpdateSteering, TickLength);
            m_Queue = UnityTickedQueue.GetInstance(QueueName);
            m_Queue.Add(m_Ticked);
        }

        protected virtual void OnDisable()
        {
            if (m_Queue != null)
            {
                m_Queue.Remove(m_Ticked);
            }
        }

        void OnUpdateSteering(object obj)
        {
            float elapsed = Time.time - m_LastTick;
            m_LastTick = Time.time;
            Vector2 force = Vector2.zero;
            foreach (Steering2D steering in GetComponents<Steering2D>())
            {
                if (steering.enabled)
                {
                    force += steering.WeighedForce;
                }
            }
            if (force == Vector2.zero)
            {
                ZeroVelocity();
                return;
            }
            SetCalculatedVelocity(Velocity + Vector2.ClampMagnitude(force, MaxForce) * elapsed);
        }

        protected virtual void Update()
        {
            Vector2 delta = CalculatePositionDelta(Time.deltaTime);
            transform.position += new Vector3(delta.x, delta.y, 0f);
        }

        protected abstract void SetCalculatedVelocity(Vector2 velocity);

        protected abstract Vector2 CalculatePositionDelta(float deltaTime);

        protected abstract void ZeroVelocity();
    }
}
