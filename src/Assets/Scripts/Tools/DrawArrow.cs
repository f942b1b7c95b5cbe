using UnityEngine;

namespace Assets.Scripts.Tools
{
    /// <summary>
    /// Draws an arrow with gizmos (editor debugging): a line along the direction and a head of two
    /// strokes at its end.
    /// </summary>
    public static class DrawArrow
    {
        public static void ForGizmo(Vector3 position, Vector3 direction, Color color, float arrowHeadLength, float arrowHeadAngle)
        {
            Gizmos.color = color;
            var end = position + direction;
            Gizmos.DrawLine(position, end);
            if (direction == Vector3.zero)
            {
                return;
            }
            var right = Quaternion.LookRotation(direction) * Quaternion.Euler(0f, 180f + arrowHeadAngle, 0f) * Vector3.forward;
            var left = Quaternion.LookRotation(direction) * Quaternion.Euler(0f, 180f - arrowHeadAngle, 0f) * Vector3.forward;
            Gizmos.DrawLine(end, end + right * arrowHeadLength);
            Gizmos.DrawLine(end, end + left * arrowHeadLength);
        }
    }
}
