// Stand-in for Unity's rendering (Material, Shader, textures, Graphics, renderers, Mesh, MeshFilter, LineRenderer, ReflectionProbe, Light): state is kept and read back, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// An unknown name still gives a new shader here; Unity returns null when no shader has
        /// that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        internal Renderer owner;
        Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<string, object>(source.props); }

        T Get<T>(string n) { return props.TryGetValue(n, out object v) && v is T t ? t : default(T); }
        public bool HasProperty(string n) { return props.ContainsKey(n); }
        public void SetColor(string n, Color c) { props[n] = (Vector4)c; }
        public Color GetColor(string n) { return Get<Vector4>(n); }
        public void SetVector(string n, Vector4 v) { props[n] = v; }
        public Vector4 GetVector(string n) { return Get<Vector4>(n); }
        public void SetFloat(string n, float v) { props[n] = v; }
        public float GetFloat(string n) { return Get<float>(n); }
        public void SetTexture(string n, Texture t) { props[n] = t; }
        public Texture GetTexture(string n) { return Get<Texture>(n); }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        Vector4 st { get { return props.TryGetValue("_MainTex_ST", out object v) ? (Vector4)v : new Vector4(1, 1, 0, 0); } }
        public Vector2 mainTextureOffset { get { return new Vector2(st.z, st.w); } set { props["_MainTex_ST"] = new Vector4(st.x, st.y, value.x, value.y); } }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The rect and pivot are dropped, and only the texture is kept, unlike Unity's sprite,
        /// which keeps both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
    }

    public enum RenderTextureFormat { ARGB32 = 0, RGB565 = 4 }

    public class RenderTexture : Texture
    {
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; this.format = format; }
        public void Release() { }
    }

    public static class Graphics
    {
        /// <summary>
        /// Nothing is drawn, so dest keeps its old contents; Unity renders source into dest through
        /// the material.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        Material[] mats = new Material[0];

        // The first read of material/materials gives this renderer its own copy of each material it doesn't own yet.
        Material Own(int i)
        {
            Material m = mats[i];
            if (m != null && !ReferenceEquals(m.owner, this))
            {
                mats[i] = m = new Material(m) { owner = this };
                m.name += " (Instance)";
            }
            return m;
        }
        public Material sharedMaterial { get { return mats.Length > 0 ? mats[0] : null; } set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; } }
        public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); } }
        public Material material { get { return mats.Length > 0 ? Own(0) : null; } set { sharedMaterial = value; } }
        public Material[] materials
        {
            get { for (int i = 0; i < mats.Length; i++) Own(i); return (Material[])mats.Clone(); }
            set { mats = (Material[])value.Clone(); }
        }
        public void UpdateGIMaterials() { }

        internal virtual Mesh shape { get { return null; } }
        public Bounds bounds
        {
            get
            {
                Bounds r = new Bounds(transform.position, Vector3.zero);
                if (shape == null) return r;
                Bounds b = shape.bounds;
                r = new Bounds(transform.TransformPoint(b.min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    r.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? b.min.x : b.max.x, (i & 2) == 0 ? b.min.y : b.max.y, (i & 4) == 0 ? b.min.z : b.max.z)));
                return r;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Mesh shape { get { MeshFilter f = GetComponent<MeshFilter>(); return f ? f.mesh : null; } }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        float[] weights = new float[0];
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        internal override Mesh shape { get { return sharedMesh; } }
        public void SetBlendShapeWeight(int index, float weight)
        {
            if (weights.Length <= index) System.Array.Resize(ref weights, index + 1);
            weights[index] = weight;
        }
    }

    public class Mesh : Object
    {
        List<string> shapes = new List<string>();
        int[] tris = new int[0];
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get { return tris; } set { tris = value; RecalculateBounds(); } }
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            Bounds b = new Bounds(vertices.Length > 0 ? vertices[0] : Vector3.zero, Vector3.zero);
            foreach (Vector3 v in vertices) b.Encapsulate(v);
            bounds = b;
        }
        public void RecalculateNormals() { }
        public void RecalculateTangents() { }
        public void UploadMeshData(bool markNoLongerReadable) { }
        public int GetBlendShapeIndex(string shapeName) { return shapes.IndexOf(shapeName); }
        /// <summary>
        /// Only the shape's name is recorded; the frame weight and deltas are discarded, unlike
        /// Unity, which stores each frame.
        /// </summary>
        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            if (!shapes.Contains(shapeName)) shapes.Add(shapeName);
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    [System.Serializable]
    public class Gradient { }

    public class LineRenderer : Renderer
    {
        Vector3[] points = { Vector3.zero, Vector3.forward };
        public int positionCount { get { return points.Length; } set { System.Array.Resize(ref points, value); } }
        public void SetPosition(int index, Vector3 position) { points[index] = position; }
        public Vector3 GetPosition(int index) { return points[index]; }
        public Gradient colorGradient { get; set; } = new Gradient();
    }

    public class ReflectionProbe : Behaviour
    {
        internal static int lastId;
        int renderId = -1, renderFrame;

        // A render started now is finished from the next frame on; an id that isn't this probe's latest render is not in progress.
        public int RenderProbe() { renderFrame = Time.frameCount; return renderId = ++lastId; }
        public bool IsFinishedRendering(int id) { return id != renderId || Time.frameCount > renderFrame; }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1;
    }
}
