// Stand-in for UnityEngine.UI (uGUI): Graphic, Image, RawImage, Text, InputField, Selectable,
// Button, Toggle, Slider, ScrollRect, layout groups and VertexHelper, as state only: nothing is
// drawn, laid out or scrolled. A graphic dirtied (on enable) builds its mesh after LateUpdate, as
// Unity's canvas update does: OnPopulateMesh into a VertexHelper, then into its CanvasRenderer.
// Button.onClick, Toggle.isOn and Slider.value notify their listeners as in Unity. Also RectOffset
// and TextAnchor (UnityEngine).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static readonly List<Graphic> dirty = new List<Graphic>();
        [SerializeField] protected Color m_Color = Color.white;
        public Material material;
        public bool raycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public Rect GetPixelAdjustedRect() => rectTransform.rect;
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();

        protected override void OnEnable() => SetVerticesDirty();
        public virtual void SetVerticesDirty() { if (IsActive() && !dirty.Contains(this)) dirty.Add(this); }

        /// <summary>The canvas update before drawing: each dirtied graphic still active builds its mesh.</summary>
        internal static void RebuildDirty()
        {
            foreach (Graphic g in dirty.ToArray()) if (g != null && g.IsActive()) g.UpdateGeometry();
            dirty.Clear();
        }

        protected virtual void UpdateGeometry()
        {
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            var mesh = new Mesh();
            vh.FillMesh(mesh);
            canvasRenderer.SetMesh(mesh);
        }

        /// <summary>Unity's default: one quad over the rect in this graphic's colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = GetPixelAdjustedRect();
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite;
        public Type type;
        public bool preserveAspect;
        public bool fillCenter = true;

        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool hasBorder => sprite != null && sprite.border.sqrMagnitude > 0f;
        /// <summary>Sprite pixels per canvas unit: the sprite's pixels per unit over the canvas's reference (both 100 by default).</summary>
        public float pixelsPerUnit => (sprite != null ? sprite.pixelsPerUnit : 100f) / (canvas != null ? canvas.referencePixelsPerUnit : 100f);

        protected override void OnPopulateMesh(VertexHelper vh) => base.OnPopulateMesh(vh);
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite, pressedSprite, selectedSprite, disabledSprite;
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public SpriteState spriteState;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Animator animator => GetComponent<Animator>();

        /// <summary>Interactable, and no enabled CanvasGroup on it or above it turns interaction off.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.gameObject.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable) return false;
            return true;
        }

        public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        /// <summary>A tap (the host may pass null): invokes onClick when the button is active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
        /// <summary>Clamped to minValue..maxValue (0..1 unless the scene sets them), as in Unity.</summary>
        public float value { get => m_Value; set => Set(value); }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_Value == v) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        /// <summary>Kept as set: nothing scrolls here, so it does not move normalizedPosition.</summary>
        public Vector2 velocity;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        [SerializeField] Vector2 m_NormalizedPosition;

        public Vector2 normalizedPosition
        {
            get => m_NormalizedPosition;
            set { if (m_NormalizedPosition == value) return; m_NormalizedPosition = value; onValueChanged.Invoke(value); }
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment;
        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        public TextAnchor childAlignment { get => m_ChildAlignment; set => m_ChildAlignment = value; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    /// <summary>Layout is not computed here, so a forced rebuild has nothing to do.</summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    public class InputField : Selectable
    {
        [SerializeField] protected string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
    }

    /// <summary>Collects the vertices and triangles that a graphic's OnPopulateMesh adds.</summary>
    public class VertexHelper
    {
        readonly List<UIVertex> vertices = new List<UIVertex>();
        readonly List<int> indices = new List<int>();

        public int currentVertCount => vertices.Count;
        public void Clear() { vertices.Clear(); indices.Clear(); }
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) => vertices.Add(new UIVertex { position = position, color = color, uv0 = uv0 });
        public void AddTriangle(int idx0, int idx1, int idx2) { indices.Add(idx0); indices.Add(idx1); indices.Add(idx2); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = vertices[i];
        public void FillMesh(Mesh mesh) => mesh.vertices = vertices.ConvertAll(v => v.position).ToArray();
    }
}
