// Stand-in for UnityEngine.EventSystems: UIBehaviour, EventSystem, the pointer input modules and
// pointer event data. Nothing is drawn and there is no UI raycasting, so the pointer is over no UI
// object unless the host says otherwise with PointerInputModule.SetPointerOver.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        /// <summary>The first enabled EventSystem.</summary>
        public static EventSystem current => systems.Count > 0 ? systems[0] : null;

        public GameObject currentSelectedGameObject { get; private set; }
        public BaseInputModule currentInputModule => GetComponent<BaseInputModule>();

        /// <summary>
        /// Only stores the object; Unity's version also sends deselect and select events to the old
        /// and new objects.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        public bool IsPointerOverGameObject() => IsPointerOverGameObject(PointerInputModule.kMouseLeftId);
        public bool IsPointerOverGameObject(int pointerId) => currentInputModule is PointerInputModule m && m.IsPointerOverGameObject(pointerId);

        protected override void OnEnable() { systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem => GetComponent<EventSystem>();
        public virtual bool IsPointerOverGameObject(int pointerId) => false;
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;

        [System.NonSerialized] protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

        /// <summary>Null when that pointer has not been seen yet, as in Unity.</summary>
        protected PointerEventData GetLastPointerEventData(int id)
        {
            m_PointerData.TryGetValue(id, out PointerEventData data);
            return data;
        }

        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            if (m_PointerData.TryGetValue(id, out data) || !create) return false;
            data = new PointerEventData(eventSystem) { pointerId = id };
            m_PointerData.Add(id, data);
            return true;
        }

        public override bool IsPointerOverGameObject(int pointerId)
        {
            PointerEventData data = GetLastPointerEventData(pointerId);
            return data != null && data.pointerEnter != null;
        }

        /// <summary>Host hook (no UI raycasting here): puts that pointer over the given UI object, or over nothing with null.</summary>
        public void SetPointerOver(int pointerId, GameObject target)
        {
            GetPointerData(pointerId, out PointerEventData data, true);
            data.pointerEnter = target;
            data.pointerCurrentRaycast = new RaycastResult { gameObject = target };
        }
    }

    /// <summary>
    /// Reads no mouse, keyboard or touch input here; pointer state changes only through
    /// SetPointerOver.
    /// </summary>
    public class StandaloneInputModule : PointerInputModule { }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; } = PointerInputModule.kMouseLeftId;
        public Vector2 position { get; set; }
        public GameObject pointerEnter { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
}
