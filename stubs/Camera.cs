// Stand-in for Unity's Camera: Camera.main, vertical field of view, pixel rect of its target texture or the screen, perspective projection; renders nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public RenderTexture targetTexture { get; set; }

        public Rect pixelRect => targetTexture != null ? new Rect(0, 0, targetTexture.width, targetTexture.height) : new Rect(0, 0, Screen.width, Screen.height);

        public static Camera main
        {
            get
            {
                foreach (Camera c in Engine.AllLive<Camera>())
                    if (c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        float TanHalfFov => System.MathF.Tan(fieldOfView * System.MathF.PI / 360f);

        // z is the depth in front of the camera (negative behind it).
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            Vector3 l = transform.InverseTransformDirection(position - transform.position);
            float y = l.y / (l.z * TanHalfFov), x = l.x / (l.z * TanHalfFov) * r.height / r.width;
            return new Vector3(r.x + (x + 1) * r.width / 2, r.y + (y + 1) * r.height / 2, l.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Rect r = pixelRect;
            Vector3 d = new Vector3(((position.x - r.x) / r.width * 2 - 1) * TanHalfFov * r.width / r.height, ((position.y - r.y) / r.height * 2 - 1) * TanHalfFov, 1);
            return new Ray(transform.position + transform.TransformDirection(d * nearClipPlane), transform.TransformDirection(d));
        }
    }
}
