// Stand-in for Unity's rigid bodies (Rigidbody, Rigidbody2D, RigidbodyConstraints, ForceMode): no physics is
// simulated; forces and torques change the held velocities as one physics step would, honouring constraints.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        /// <summary>The stand-in's bodies all weigh 1 (Unity's default mass).</summary>
        const float mass = 1f;
        public RigidbodyConstraints constraints { get; set; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            velocity = Free(velocity + Change(force, mode), (int)RigidbodyConstraints.FreezePositionX);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            angularVelocity = Free(angularVelocity + Change(torque, mode), (int)RigidbodyConstraints.FreezeRotationX);
        }

        Vector3 Change(Vector3 f, ForceMode mode) => mode switch
        {
            ForceMode.Impulse => f / mass,
            ForceMode.VelocityChange => f,
            ForceMode.Acceleration => f * Host.FrameStep,
            _ => f / mass * Host.FrameStep,
        };

        /// <summary>Zeroes the axes frozen by constraints (first flag bit: 2 for position, 16 for rotation).</summary>
        Vector3 Free(Vector3 v, int bit)
        {
            var c = (int)constraints;
            return new Vector3((c & bit) != 0 ? 0 : v.x, (c & bit * 2) != 0 ? 0 : v.y, (c & bit * 4) != 0 ? 0 : v.z);
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        /// <summary>Degrees per second.</summary>
        public float angularVelocity { get; set; }
    }
}
