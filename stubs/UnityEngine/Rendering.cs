// Stand-in for Unity's rendering types, as state only (nothing is drawn): Renderer and its kinds,
// Material, Shader, Texture, Sprite, Mesh, MeshFilter, CanvasRenderer, Camera (a plain perspective
// projection on Screen.width x Screen.height), Light, Canvas, CanvasGroup, TextMesh, RenderSettings,
// StaticBatchingUtility and Gizmos (no-ops), and UnityEngine.Sprites.DataUtility.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [NonSerialized] bool instanced;

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { m_Materials = new[] { value }; instanced = false; }
        }

        /// <summary>As in Unity, the first read copies the shared materials into this renderer's own instances.</summary>
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    m_Materials = m_Materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    instanced = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = (Material[])value.Clone(); instanced = false; }
        }
        public Material material { get => materials.FirstOrDefault(); set => sharedMaterial = value; }

        /// <summary>World bounds of the MeshFilter's mesh, else a point at the transform.</summary>
        public Bounds bounds
        {
            get
            {
                Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
                return mesh == null ? new Bounds(transform.position, Vector3.zero) : transform.TransformBounds(mesh.bounds);
            }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Color color = Color.white; }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[0];
        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, Math.Max(0, value)); }
        public void SetPositions(Vector3[] positions) => Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));
        public Vector3 GetPosition(int index) => m_Positions[index];
    }

    /// <summary>Named properties keep the values set (an unset one reads as zero); the shader is kept as given.</summary>
    public class Material : Object
    {
        [Serializable] struct Property { public string name; public object value; }
        [SerializeField] List<Property> properties = new List<Property>();
        public Shader shader;
        public int renderQueue = -1;

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; renderQueue = source.renderQueue; name = source.name;
            properties = new List<Property>(source.properties);
        }

        public void SetColor(string name, Color value) => Set(name, value);
        public Color GetColor(string name) => Get(name, Color.clear);
        public void SetFloat(string name, float value) => Set(name, value);
        public float GetFloat(string name) => Get(name, 0f);

        void Set(string name, object value)
        {
            properties.RemoveAll(p => p.name == name);
            properties.Add(new Property { name = name, value = value });
        }
        T Get<T>(string name, T fallback)
        {
            foreach (Property p in properties) if (p.name == name && p.value is T t) return t;
            return fallback;
        }
    }

    public class Shader : Object
    {
        /// <summary>Global shader properties only matter for drawing: nothing keeps them.</summary>
        public static void SetGlobalColor(string name, Color value) { }
        public static void SetGlobalVector(string name, Vector4 value) { }
        public static void SetGlobalFloat(string name, float value) { }
    }

    public class Texture : Object { }

    public class Sprite : Object
    {
        public Rect rect;
        public float pixelsPerUnit = 100f;
        /// <summary>Left, bottom, right, top, in pixels.</summary>
        public Vector4 border;
    }

    public class Mesh : Object
    {
        public Bounds bounds;
        public Vector3[] vertices = new Vector3[0];
    }

    /// <summary>Holds the mesh a UI graphic built (nothing draws it).</summary>
    public class CanvasRenderer : Component
    {
        Mesh mesh;
        public void SetMesh(Mesh mesh) => this.mesh = mesh;
        public Mesh GetMesh() => mesh;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();

        public float fieldOfView = 60f;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        /// <summary>Viewport rectangle in normalized screen coordinates.</summary>
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        [NonSerialized] Matrix4x4? customCulling;

        internal override void Attach(GameObject go) { base.Attach(go); cameras.Add(this); }

        /// <summary>The first enabled camera on an active object tagged "MainCamera", in creation order.</summary>
        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => c.destroyed);
                return cameras.FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
            }
        }

        /// <summary>The camera rendering at the moment: set only during the frame's render pass.</summary>
        public static Camera current { get; private set; }

        /// <summary>The frame's render pass, after LateUpdate: nothing is drawn, but while each active camera is
        /// current, the behaviours on objects with an enabled renderer in its culling mask's layers get
        /// OnWillRenderObject (no frustum culling).</summary>
        internal static void Render()
        {
            cameras.RemoveAll(c => c.destroyed);
            var listeners = Engine.behaviours.Where(b => b is MonoBehaviour && Engine.Method(b.GetType(), "OnWillRenderObject") != null).ToArray();
            foreach (Camera camera in cameras.Where(c => c.isActiveAndEnabled).ToArray())
            {
                current = camera;
                foreach (Behaviour b in listeners)
                    if (!b.destroyed && b.isActiveAndEnabled && (camera.cullingMask & (1 << b.gameObject.layer)) != 0 && b.GetComponent<Renderer>() is Renderer r && r.enabled)
                        Engine.Call(b, "OnWillRenderObject", null);
            }
            current = null;
        }

        public Rect pixelRect
        {
            get => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
            set => rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height);
        }
        public float aspect { get { Rect p = pixelRect; return p.height == 0f ? 1f : p.width / p.height; } }

        /// <summary>World to camera space, where the camera looks down -z (as in Unity).</summary>
        public Matrix4x4 worldToCameraMatrix
            => Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
        public Matrix4x4 cullingMatrix { get => customCulling ?? Matrix4x4.identity; set => customCulling = value; }
        public void ResetCullingMatrix() => customCulling = null;

        /// <summary>x and y from 0 to 1 across the view, z the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = v.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (h == 0f) return new Vector3(0.5f, 0.5f, v.z);
            return new Vector3(0.5f + v.x / (2f * h * aspect), 0.5f + v.y / (2f * h), v.z);
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
        public float scaleFactor = 1f;
        public float referencePixelsPerUnit = 100f;
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public static class RenderSettings
    {
        public static Color fogColor = Color.gray;
        public static Color ambientLight = Color.gray;
    }

    /// <summary>Combines static meshes for drawing: nothing to do here.</summary>
    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot) { }
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot) { }
    }

    /// <summary>Editor drawing: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.Sprites
{
    /// <summary>Sprites here have no texture, so each fills the whole UV square.</summary>
    public static class DataUtility
    {
        public static Vector4 GetOuterUV(Sprite sprite) => new Vector4(0f, 0f, 1f, 1f);

        /// <summary>The UV square inset by the sprite's borders.</summary>
        public static Vector4 GetInnerUV(Sprite sprite)
        {
            Rect r = sprite.rect;
            if (r.width == 0f || r.height == 0f) return GetOuterUV(sprite);
            Vector4 b = sprite.border;
            return new Vector4(b.x / r.width, b.y / r.height, 1f - b.z / r.width, 1f - b.w / r.height);
        }

        public static Vector4 GetPadding(Sprite sprite) => Vector4.zero;
    }
}
