// Stand-in for the game engine's Camera (UnityEngine): its settings and the real projection math between
// world, viewport and screen (perspective or orthographic, looking along the transform's forward).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        float? _aspect;

        public float aspect
        {
            get => _aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f);
            set => _aspect = value;
        }

        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);

        public int pixelWidth => (int)(rect.width * Screen.width);

        public int pixelHeight => (int)(rect.height * Screen.height);

        // The enabled camera tagged MainCamera on an active object.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Host.SceneObjects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    var cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        #region Projection

        // Half extents of the view at distance 1 (perspective) or absolute (orthographic).
        float HalfHeight => orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0);

        Vector3 ViewportToLocal(Vector3 v)
        {
            float nx = v.x * 2f - 1f, ny = v.y * 2f - 1f;
            float h = HalfHeight, w = h * aspect;
            return orthographic ? new Vector3(nx * w, ny * h, v.z) : new Vector3(nx * w * v.z, ny * h * v.z, v.z);
        }

        Vector3 LocalToViewport(Vector3 l)
        {
            float h = HalfHeight, w = h * aspect;
            float d = orthographic || l.z == 0f ? 1f : l.z;
            return new Vector3((l.x / (w * d) + 1f) * 0.5f, (l.y / (h * d) + 1f) * 0.5f, l.z);
        }

        Vector3 ToWorld(Vector3 local) => transform.position + transform.rotation * local;

        Vector3 ToLocal(Vector3 world)
        {
            Quaternion r = transform.rotation;
            return new Quaternion(-r.x, -r.y, -r.z, r.w) * (world - transform.position);
        }

        Vector3 ScreenToViewport(Vector3 p)
        {
            Rect px = pixelRect;
            return new Vector3((p.x - px.x) / px.width, (p.y - px.y) / px.height, p.z);
        }

        Vector3 ViewportToScreen(Vector3 v)
        {
            Rect px = pixelRect;
            return new Vector3(px.x + v.x * px.width, px.y + v.y * px.height, v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position) => LocalToViewport(ToLocal(position));

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreen(WorldToViewportPoint(position));

        public Vector3 ViewportToWorldPoint(Vector3 position) => ToWorld(ViewportToLocal(position));

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewport(position));

        // The ray starts on the near plane and goes through the point.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 near = ViewportToLocal(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 far = ViewportToLocal(new Vector3(position.x, position.y, nearClipPlane + 1f));
            Vector3 origin = ToWorld(near);
            Vector3 dir = ToWorld(far) - origin;
            return new Ray(origin, dir.normalized);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewport(position));

        // The camera looks down -z in its own space (the engine's convention for these matrices).
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Matrix4x4 flip = Matrix4x4.identity;
                flip.m22 = -1f;
                return flip * Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1f, 1f, 1f)).inverse;
            }
        }

        /// <summary>
        /// Computed from the settings on each read and cannot be set, unlike Unity, where
        /// projectionMatrix and worldToCameraMatrix take a custom value until reset.
        /// </summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                float n = nearClipPlane, f = farClipPlane, h = HalfHeight, w = h * aspect;
                var m = new Matrix4x4();
                if (orthographic)
                {
                    m.m00 = 1f / w;
                    m.m11 = 1f / h;
                    m.m22 = -2f / (f - n);
                    m.m23 = -(f + n) / (f - n);
                    m.m33 = 1f;
                }
                else
                {
                    m.m00 = 1f / w;
                    m.m11 = 1f / h;
                    m.m22 = -(f + n) / (f - n);
                    m.m23 = -2f * f * n / (f - n);
                    m.m32 = -1f;
                }
                return m;
            }
        }

        #endregion
    }
}
