// Stand-in for UnityEngine.Camera: screen, viewport and world conversion (orthographic and perspective) from its transform and the screen size.
namespace UnityEngine
{
    /// <summary>A camera; nothing is drawn, but its projection converts between screen and world points.</summary>
    public class Camera : Behaviour
    {
        float aspectValue = -1f;

        /// <summary>The first enabled camera tagged MainCamera on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindObjects(typeof(Camera), false))
                {
                    var c = (Camera)o;
                    if (c.enabledField && c.gameObjectField.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public float fieldOfView { get; set; } = 60f;

        public float nearClipPlane { get; set; } = 0.3f;

        /// <summary>Width over height of the screen, unless set.</summary>
        public float aspect
        {
            get => aspectValue > 0f ? aspectValue : (float)pixelWidth / pixelHeight;
            set => aspectValue = value;
        }

        public int pixelWidth => Screen.width;

        public int pixelHeight => Screen.height;

        /// <summary>Half the view's height at the given distance in front of the camera.</summary>
        float HalfHeight(float distance) => orthographic ? orthographicSize : distance * (float)System.Math.Tan(fieldOfView * 0.5 * System.Math.PI / 180.0);

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Transform t = transform;
            float halfH = HalfHeight(v.z);
            float halfW = halfH * aspect;
            return t.position + t.right * ((v.x * 2f - 1f) * halfW) + t.up * ((v.y * 2f - 1f) * halfH) + t.forward * v.z;
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Transform t = transform;
            Vector3 d = p - t.position;
            float z = Vector3.Dot(d, t.forward);
            float halfH = HalfHeight(z);
            float halfW = halfH * aspect;
            float x = halfW == 0f ? 0f : Vector3.Dot(d, t.right) / halfW;
            float y = halfH == 0f ? 0f : Vector3.Dot(d, t.up) / halfH;
            return new Vector3((x + 1f) * 0.5f, (y + 1f) * 0.5f, z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);

        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);

        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));

        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));

        /// <summary>The ray from the camera through a screen point (parallel to the view for an orthographic camera).</summary>
        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
            return orthographic ? new Ray(near, transform.forward) : new Ray(transform.position, near - transform.position);
        }
    }
}
