// Stand-in for the game engine's Rect (UnityEngine): an axis-aligned 2D rectangle (x, y, width, height).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Rect : IEquatable<Rect>
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public float x { get { return _x; } set { _x = value; } }
        public float y { get { return _y; } set { _y = value; } }
        public float width { get { return _width; } set { _width = value; } }
        public float height { get { return _height; } set { _height = value; } }

        public float xMin { get { return _x; } set { float oldXMax = xMax; _x = value; _width = oldXMax - _x; } }
        public float yMin { get { return _y; } set { float oldYMax = yMax; _y = value; _height = oldYMax - _y; } }
        public float xMax { get { return _width + _x; } set { _width = value - _x; } }
        public float yMax { get { return _height + _y; } set { _height = value - _y; } }

        public bool Contains(Vector3 point)
        {
            return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        }

        // allowInverse: a rectangle with negative width or height counts as its flipped self.
        public bool Contains(Vector3 point, bool allowInverse)
        {
            if (!allowInverse) return Contains(point);
            bool xAxis = (_width < 0f && point.x <= xMin && point.x > xMax) || (_width >= 0f && point.x >= xMin && point.x < xMax);
            bool yAxis = (_height < 0f && point.y <= yMin && point.y > yMax) || (_height >= 0f && point.y >= yMin && point.y < yMax);
            return xAxis && yAxis;
        }

        public bool Equals(Rect other) { return _x.Equals(other._x) && _y.Equals(other._y) && _width.Equals(other._width) && _height.Equals(other._height); }
        public override bool Equals(object other) { return other is Rect r && Equals(r); }
        public override int GetHashCode() { return _x.GetHashCode() ^ (_width.GetHashCode() << 2) ^ (_y.GetHashCode() >> 2) ^ (_height.GetHashCode() >> 1); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", _x, _y, _width, _height);
        }
    }
}
