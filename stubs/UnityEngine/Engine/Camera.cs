// Stand-in for the Unity engine (UnityEngine): plain replacement, renders nothing; Camera projections (perspective/orthographic) between world, viewport and screen space.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// The field of view stays at 60 degrees here, while Unity's can be set.
        /// </summary>
        public float fieldOfView { get; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        /// <summary>
        /// The near clip plane stays at 0.3 here, while Unity's can be set.
        /// </summary>
        public float nearClipPlane { get; } = 0.3f;
        /// <summary>
        /// The viewport rect stays the full screen here, while Unity's can be set.
        /// </summary>
        public Rect rect { get; } = new Rect(0, 0, 1, 1);

        public float aspect => (float)pixelWidth / Math.Max(1, pixelHeight);
        public int pixelWidth => (int)(Screen.width * rect.width);
        public int pixelHeight => (int)(Screen.height * rect.height);

        public static Camera main
        {
            get
            {
                foreach (var g in GameObject.SceneActive())
                    if (g.tag == "MainCamera")
                        foreach (var c in g.comps) if (c is Camera cam && cam.enabled) return cam;
                return null;
            }
        }

        // Half extents of the view at distance z along the camera's forward.
        Vector2 Half(float z)
        {
            float hh = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(hh * aspect, hh);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            Vector2 h = Half(l.z);
            return new Vector3(0.5f + l.x / (2f * h.x), 0.5f + l.y / (2f * h.y), l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector2 h = Half(v.z);
            var l = new Vector3((v.x - 0.5f) * 2f * h.x, (v.y - 0.5f) * 2f * h.y, v.z);
            return transform.position + transform.rotation * l;
        }
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Vector3 ViewportToScreenPoint(Vector3 v) =>
            new Vector3(v.x * pixelWidth + rect.x * Screen.width, v.y * pixelHeight + rect.y * Screen.height, v.z);
        public Vector3 ScreenToViewportPoint(Vector3 s) =>
            new Vector3((s.x - rect.x * Screen.width) / pixelWidth, (s.y - rect.y * Screen.height) / pixelHeight, s.z);

        public Ray ViewportPointToRay(Vector3 v)
        {
            Vector3 o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            return new Ray(o, orthographic ? transform.forward : o - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));

        internal override string DumpDetail() =>
            "Camera enabled=" + (enabled ? "true" : "false") + (orthographic ? " orthographic size=" + Engine.F(orthographicSize) : " perspective fov=" + Engine.F(fieldOfView));
    }
}
