// Stand-in for the game engine's Mathf (UnityEngine): the SmoothDamp forms that step by the frame's Time.deltaTime.
namespace UnityEngine
{
    public static partial class Mathf
    {
        public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed)
        {
            return SmoothDampAngle(current, target, ref currentVelocity, smoothTime, maxSpeed, Time.deltaTime);
        }
    }
}
