// Stand-in for the CurvedUI asset (namespace CurvedUI): a canvas bent into a cylinder arc, its ray mapping, input statics and helpers.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CurvedUI
{
    public class CurvedUISettings : MonoBehaviour
    {
        public int Angle = 90;
        float ringFill = 1;

        public float RingFill
        {
            get { return ringFill; }
            set { ringFill = Mathf.Clamp01(value); }
        }

        Rect CanvasRect { get { return ((RectTransform)transform).rect; } }

        float Radius { get { return CanvasRect.width / (Angle * Mathf.Deg2Rad); } }

        // Local point on the cylinder for flat canvas point p; the cylinder's axis runs along local up through (center.x, *, -Radius).
        Vector3 CurveLocal(Vector3 p, out Vector3 normal)
        {
            if (Angle == 0)
            {
                normal = Vector3.forward;
                return new Vector3(p.x, p.y, 0);
            }
            float r = Radius, cx = CanvasRect.center.x, th = (p.x - cx) / r;
            normal = new Vector3(Mathf.Sin(th), 0, Mathf.Cos(th));
            return new Vector3(cx + r * normal.x, p.y, r * normal.z - r);
        }

        public Vector3 CanvasToCurvedCanvas(Vector3 pos)
        {
            Vector3 n;
            return transform.TransformPoint(CurveLocal(pos, out n));
        }

        public Vector3 CanvasToCurvedCanvasNormal(Vector3 pos)
        {
            Vector3 n;
            CurveLocal(pos, out n);
            return transform.TransformDirection(n).normalized;
        }

        public bool RaycastToCanvasSpace(Ray ray, out Vector2 o2CanvasPos)
        {
            o2CanvasPos = Vector2.zero;
            Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformVector(ray.direction);
            Rect rect = CanvasRect;
            if (Angle == 0)
            {
                if (Mathf.Abs(d.z) < 1e-6f) return false;
                float t = -o.z / d.z;
                if (t < 0) return false;
                Vector3 p = o + t * d;
                o2CanvasPos = new Vector2(p.x, p.y);
                return rect.Contains(o2CanvasPos);
            }
            float r = Radius, cx = rect.center.x, ox = o.x - cx, oz = o.z + r;
            float a = d.x * d.x + d.z * d.z, b = 2 * (ox * d.x + oz * d.z), c = ox * ox + oz * oz - r * r;
            float disc = b * b - 4 * a * c;
            if (a < 1e-12f || disc < 0) return false;
            float sq = Mathf.Sqrt(disc);
            foreach (float t in new[] { (-b - sq) / (2 * a), (-b + sq) / (2 * a) })
            {
                if (t < 0) continue;
                Vector3 p = o + t * d;
                float th = Mathf.Atan2((p.x - cx) / r, (p.z + r) / r);
                Vector2 flat = new Vector2(cx + th * r, p.y);
                if (Mathf.Abs(th) <= Mathf.Abs(Angle) * Mathf.Deg2Rad / 2 && flat.y >= rect.yMin && flat.y <= rect.yMax)
                {
                    o2CanvasPos = flat;
                    return true;
                }
            }
            return false;
        }
    }

    public class CurvedUIInputModule : MonoBehaviour
    {
        public enum CUIControlMethod { MOUSE, GAZE, CUSTOM_RAY }

        public static CUIControlMethod ControlMethod { get; set; }
        public static Ray CustomControllerRay { get; set; }
        public static bool CustomControllerButtonDown { get; set; }
    }

    public class CurvedUIRaycaster : MonoBehaviour
    {
        /// <summary>
        /// This reads only CurvedUIInputModule.CustomControllerRay, whatever ControlMethod is set.
        /// The CurvedUI asset's raycaster uses the ray of the current control method, such as the
        /// mouse or gaze.
        /// </summary>
        public List<GameObject> GetObjectsUnderPointer()
        {
            List<GameObject> result = new List<GameObject>();
            CurvedUISettings settings = GetComponent<CurvedUISettings>();
            Vector2 p;
            if (!settings.RaycastToCanvasSpace(CurvedUIInputModule.CustomControllerRay, out p)) return result;
            foreach (Graphic g in GetComponentsInChildren<Graphic>())
            {
                RectTransform rt = g.transform as RectTransform;
                if (g.isActiveAndEnabled && rt != null && rt.rect.Contains(rt.InverseTransformPoint(settings.transform.TransformPoint(p))))
                    result.Add(g.gameObject);
            }
            return result;
        }
    }

    /// <summary>
    /// The body is empty here, so no beam is drawn or aimed. The CurvedUI asset's laser beam
    /// component shows a visible beam along the controller's pointing ray.
    /// </summary>
    public class CurvedUILaserBeam : MonoBehaviour
    {
    }

    public class CurvedUIVertexEffect : MonoBehaviour
    {
        CurvedUISettings mySettings;

        public CurvedUISettings FindParentSettings(bool forceNew = false)
        {
            if (forceNew || mySettings == null) mySettings = GetComponentInParent<CurvedUISettings>();
            return mySettings;
        }
    }

    public static class CurvedUIExtensionMethods
    {
        public static Vector3 ModifyX(this Vector3 v, float x) { v.x = x; return v; }
        public static Vector3 ModifyY(this Vector3 v, float y) { v.y = y; return v; }
        public static Vector3 ModifyZ(this Vector3 v, float z) { v.z = z; return v; }

        public static float Remap(this float value, float from1, float to1, float from2, float to2)
        {
            return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
        }

        public static void ResetTransform(this Transform t)
        {
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
        }
    }
}
