// Stand-in for the game engine's Plane (UnityEngine): points p with Dot(normal, p) + distance == 0.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Plane
    {
        private Vector3 _normal;
        private float _distance;

        public Plane(Vector3 inNormal, float d)
        {
            _normal = inNormal.normalized;
            _distance = d;
        }

        public float GetDistanceToPoint(Vector3 point) { return Vector3.Dot(_normal, point) + _distance; }

        // True when the point is on the side the normal points to.
        public bool GetSide(Vector3 point) { return GetDistanceToPoint(point) > 0f; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(normal:({0:F1}, {1:F1}, {2:F1}), distance:{3:F1})", _normal.x, _normal.y, _normal.z, _distance);
        }
    }
}
