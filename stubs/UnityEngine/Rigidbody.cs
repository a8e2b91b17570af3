// Stand-in for the Unity engine: Rigidbody as a data holder, and Collision / ContactPoint, the
// record handed to OnCollisionEnter/Stay/Exit. There is no simulation: nothing moves by velocity,
// gravity or forces. AddForce/AddTorque (and their Relative forms) change velocity/angularVelocity
// once, by what Unity's next physics step would add for the ForceMode (Force: F/m*dt,
// Acceleration: F*dt, Impulse: F/m, VelocityChange: F, with dt = Time.fixedDeltaTime; torque uses a
// unit inertia per unit of mass), and do nothing to a kinematic body. A Rigidbody matters to the
// physics step (see Contacts): trigger messages need one on either side, collision messages a
// non-kinematic one.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    [DisallowMultipleComponent]
    public class Rigidbody : Component
    {
        [SerializeField]
        private float m_Mass = 1f;
        [SerializeField]
        private bool m_UseGravity = true;
        [SerializeField]
        private bool m_IsKinematic;
        [SerializeField]
        private float m_MaxAngularVelocity = 7f;
        private Vector3 m_Velocity;
        private Vector3 m_AngularVelocity;

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        /// <summary>Radians per second, capped at maxAngularVelocity.</summary>
        public Vector3 angularVelocity
        {
            get { return m_AngularVelocity; }
            set { m_AngularVelocity = Vector3.ClampMagnitude(value, m_MaxAngularVelocity); }
        }

        public bool useGravity
        {
            get { return m_UseGravity; }
            set { m_UseGravity = value; }
        }

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; }
        }

        public float maxAngularVelocity
        {
            get { return m_MaxAngularVelocity; }
            set { m_MaxAngularVelocity = Math.Max(0f, value); }
        }

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (m_IsKinematic) return;
            m_Velocity += VelocityChange(force, mode);
        }

        public void AddForce(float x, float y, float z)
        {
            AddForce(new Vector3(x, y, z), ForceMode.Force);
        }

        public void AddForce(float x, float y, float z, ForceMode mode)
        {
            AddForce(new Vector3(x, y, z), mode);
        }

        public void AddRelativeForce(Vector3 force)
        {
            AddRelativeForce(force, ForceMode.Force);
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode)
        {
            AddForce(transform.TransformDirection(force), mode);
        }

        public void AddTorque(Vector3 torque)
        {
            AddTorque(torque, ForceMode.Force);
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            if (m_IsKinematic) return;
            angularVelocity = m_AngularVelocity + VelocityChange(torque, mode);
        }

        public void AddRelativeTorque(Vector3 torque)
        {
            AddRelativeTorque(torque, ForceMode.Force);
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            AddTorque(transform.TransformDirection(torque), mode);
        }

        private Vector3 VelocityChange(Vector3 amount, ForceMode mode)
        {
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Impulse: return amount / m_Mass;
                case ForceMode.VelocityChange: return amount;
                case ForceMode.Acceleration: return amount * dt;
                default: return amount / m_Mass * dt;
            }
        }
    }

    public struct ContactPoint
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;

        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
    }

    /// <summary>What a collision message tells a script about the other side: its collider, body,
    /// object, the relative velocity of the two bodies and one contact in the middle of the overlap
    /// of the two boxes.</summary>
    public class Collision
    {
        internal Collider m_Collider;
        internal Rigidbody m_Rigidbody;
        internal ContactPoint[] m_Contacts = new ContactPoint[0];

        public Collider collider { get { return m_Collider; } }

        /// <summary>The other body's GameObject, or the other collider's when it has no body.</summary>
        public GameObject gameObject
        {
            get { return m_Rigidbody != null ? m_Rigidbody.gameObject : (m_Collider != null ? m_Collider.gameObject : null); }
        }

        public Transform transform
        {
            get { return m_Rigidbody != null ? m_Rigidbody.transform : (m_Collider != null ? m_Collider.transform : null); }
        }

        public ContactPoint[] contacts { get { return (ContactPoint[])m_Contacts.Clone(); } }
    }
}
