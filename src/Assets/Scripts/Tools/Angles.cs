using UnityEngine;

namespace Assets.Scripts.Tools
{
    /// <summary>
    /// Converts a yaw about Y to the horizontal look direction and back, as players' facing is
    /// sent to and read from the game server.
    /// </summary>
    public static class Angles
    {
        /// <summary>
        /// Look direction for a yaw in degrees (0 looks along +Z, 90 along +X).
        /// </summary>
        public static Vector3 GetAt(float yawDegrees)
        {
            float radians = yawDegrees * Mathf.Deg2Rad;
            return new Vector3(Mathf.Sin(radians), 0f, Mathf.Cos(radians));
        }

        /// <summary>
        /// Yaw in radians of a look direction given by its X and Z.
        /// </summary>
        public static float GetAngle(float x, float z)
        {
            return Mathf.Atan2(x, z);
        }
    }
}
