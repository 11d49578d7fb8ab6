// Stand-in for UnityEngine's Rigidbody (headless: no collisions; each fixed step it falls by gravity and moves by its velocity; see README).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        const float MaxAngularVelocity = 7f;   // Unity's default cap, radians a second

        Vector3 m_Velocity, m_AngularVelocity;
        Vector3 m_Force, m_Torque;             // accumulated until the next fixed step, as Unity
        float m_Mass = 1f;
        float m_Drag;
        float m_AngularDrag = 0.05f;
        bool m_UseGravity = true;
        bool m_IsKinematic;

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
        public float mass { get { return m_Mass; } set { m_Mass = Mathf.Max(value, 1e-7f); } }
        public float drag { get { return m_Drag; } set { m_Drag = value; } }
        public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        // Force and Acceleration act over the next step; Impulse and VelocityChange change the velocity at once.
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (m_IsKinematic)
                return;
            switch (mode) {
            case ForceMode.Force: m_Force += force / m_Mass; break;
            case ForceMode.Acceleration: m_Force += force; break;
            case ForceMode.Impulse: m_Velocity += force / m_Mass; break;
            case ForceMode.VelocityChange: m_Velocity += force; break;
            }
        }

        public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }

        // Headless: a unit inertia for every axis, scaled by the mass.
        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (m_IsKinematic)
                return;
            switch (mode) {
            case ForceMode.Force: m_Torque += torque / m_Mass; break;
            case ForceMode.Acceleration: m_Torque += torque; break;
            case ForceMode.Impulse: m_AngularVelocity += torque / m_Mass; break;
            case ForceMode.VelocityChange: m_AngularVelocity += torque; break;
            }
            m_AngularVelocity = Vector3.ClampMagnitude(m_AngularVelocity, MaxAngularVelocity);
        }

        /// <summary>
        /// A body never sleeps here, where Unity stops simulating a body whose motion stays below
        /// its sleep threshold.
        /// </summary>
        internal override void EngineFixedUpdate(float dt)
        {
            Vector3 force = m_Force, torque = m_Torque;
            m_Force = m_Torque = Vector3.zero;
            if (m_IsKinematic)
                return;
            m_Velocity += force * dt;
            if (m_UseGravity)
                m_Velocity += Physics.gravity * dt;
            m_Velocity *= Mathf.Clamp01(1f - m_Drag * dt);
            m_AngularVelocity += torque * dt;
            m_AngularVelocity *= Mathf.Clamp01(1f - m_AngularDrag * dt);
            m_AngularVelocity = Vector3.ClampMagnitude(m_AngularVelocity, MaxAngularVelocity);

            Transform t = transform;
            t.position += m_Velocity * dt;
            float speed = m_AngularVelocity.magnitude;
            if (speed > 0f)
                t.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, m_AngularVelocity / speed) * t.rotation;
        }
    }
}
