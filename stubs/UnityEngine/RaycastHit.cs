// Stand-in for the game engine's RaycastHit (UnityEngine): what a physics ray cast found.
namespace UnityEngine
{
    public partial struct RaycastHit
    {
        private Vector3 _point;
        private Vector3 _normal;
        private float _distance;

        public Vector3 point { get { return _point; } set { _point = value; } }
        public Vector3 normal { get { return _normal; } set { _normal = value; } }
        public float distance { get { return _distance; } set { _distance = value; } }
    }
}
