// Stand-in for the game engine's GeometryUtility (UnityEngine): camera frustum planes and box tests.
namespace UnityEngine
{
    public static partial class GeometryUtility
    {
        // The six planes (left, right, bottom, top, near, far) of a world-to-clip matrix, normals pointing inwards.
        public static Plane[] CalculateFrustumPlanes(Matrix4x4 worldToProjectionMatrix)
        {
            Matrix4x4 m = worldToProjectionMatrix;
            Vector4 row0 = m.GetRow(0), row1 = m.GetRow(1), row2 = m.GetRow(2), row3 = m.GetRow(3);
            return new[]
            {
                MakePlane(row3 + row0),
                MakePlane(row3 - row0),
                MakePlane(row3 + row1),
                MakePlane(row3 - row1),
                MakePlane(row3 + row2),
                MakePlane(row3 - row2)
            };
        }

        private static Plane MakePlane(Vector4 p)
        {
            Vector3 n = new Vector3(p.x, p.y, p.z);
            float length = n.magnitude;
            return new Plane(n, p.w / length);
        }
    }
}
