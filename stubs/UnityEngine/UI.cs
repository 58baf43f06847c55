// Stand-in for Unity's UI (UGUI, TextMesh Pro) and its event-system raycasting: canvases, canvas groups,
// graphics that hold their values, and a GraphicRaycaster that hit-tests the graphics' screen rects under a point.
// A screen-space overlay canvas is assumed: world space is screen pixels. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Width and height can be set here and start at 1920 by 1080, whereas Unity's Screen.width
        /// and Screen.height are read-only and report the real display.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public class Camera : Behaviour
    {
        public float depth { get; set; }
    }

    public class Sprite : Object { }

    public static class SortingLayer
    {
        /// <summary>
        /// Returns the ID itself, whereas Unity returns the layer's place in the sorting-layer
        /// order, which need not equal its ID.
        /// </summary>
        public static int GetLayerValueFromID(int id) => id;
    }

    /// A root canvas covers the screen.
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;

        void Awake()
        {
            if (!isRootCanvas) return;
            var rt = (RectTransform)transform;
            rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            rt.anchoredPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
        }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        private void Set<T>(ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            EngineHost.Broadcast(gameObject, "OnCanvasGroupChanged");
        }

        public float alpha { get => m_Alpha; set => Set(ref m_Alpha, value); }
        public bool interactable { get => m_Interactable; set => Set(ref m_Interactable, value); }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => Set(ref m_BlocksRaycasts, value); }
        public bool ignoreParentGroups { get => m_IgnoreParentGroups; set => Set(ref m_IgnoreParentGroups, value); }
        void OnEnable() => EngineHost.Broadcast(gameObject, "OnCanvasGroupChanged");
        void OnDisable() => EngineHost.Broadcast(gameObject, "OnCanvasGroupChanged");
    }

    public static class RectTransformUtility
    {
        /// Overlay canvas: the screen point is a world point.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Ignores the camera and always returns true, treating every canvas as overlay,
            // whereas Unity uses the camera for camera-space and world-space canvases and can
            // return false.
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, null, out var local);
            var r = rect.rect;
            return local.x >= r.xMin && local.x <= r.xMax && local.y >= r.yMin && local.y <= r.yMax;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        public Color color { get => m_Color; set => m_Color = value; }
        public bool raycastTarget = true;
        public RectTransform rectTransform => (RectTransform)transform;
        public Canvas canvas => GetComponentInParent<Canvas>();

        /// Hit when the point is inside its rect and no canvas group above blocks raycasts.
        public virtual bool Raycast(Vector2 screenPoint)
        {
            if (!RectTransformUtility.RectangleContainsScreenPoint(rectTransform, screenPoint)) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var stop = false;
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled) continue;
                    if (!group.blocksRaycasts) return false;
                    stop |= group.ignoreParentGroups;
                }
                if (stop) break;
            }
            return true;
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    /// Hit-tests the graphics under its canvas; later graphics in the hierarchy are drawn on top (greater depth).
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        /// <summary>
        /// Depth here is the graphic's place in the hierarchy and the priorities stay at the base
        /// int.MinValue, whereas Unity's GraphicRaycaster takes depth from each graphic's canvas
        /// renderer and, for overlay canvases, takes sortOrderPriority and renderOrderPriority from
        /// its canvas.
        /// </summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = GetComponent<Canvas>();
            var graphics = GetComponentsInChildren<Graphic>();
            for (var depth = 0; depth < graphics.Length; depth++)
            {
                var graphic = graphics[depth];
                if (!graphic.isActiveAndEnabled || !graphic.raycastTarget || !graphic.Raycast(eventData.position)) continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = graphic.gameObject,
                    module = this,
                    depth = depth,
                    index = resultAppendList.Count,
                    sortingLayer = canvas.sortingLayerID,
                    sortingOrder = canvas.sortingOrder,
                });
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
    }

    public abstract class BaseRaycaster : MonoBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public virtual Camera eventCamera => null;
        public virtual int sortOrderPriority => int.MinValue;
        public virtual int renderOrderPriority => int.MinValue;
        public BaseRaycaster rootRaycaster => GetComponentsInParent<BaseRaycaster>().LastOrDefault() ?? this;
        public virtual bool IsActive() => isActiveAndEnabled;
        protected virtual void OnEnable() => RaycasterManager.AddRaycaster(this);
        protected virtual void OnDisable() => RaycasterManager.RemoveRaycasters(this);
    }

    /// The enabled raycasters, in the order they were enabled.
    public static class RaycasterManager
    {
        private static readonly List<BaseRaycaster> raycasters = new();
        public static List<BaseRaycaster> GetRaycasters() => raycasters;
        internal static void AddRaycaster(BaseRaycaster baseRaycaster)
        {
            if (!raycasters.Contains(baseRaycaster)) raycasters.Add(baseRaycaster);
        }
        internal static void RemoveRaycasters(BaseRaycaster baseRaycaster) => raycasters.Remove(baseRaycaster);
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text { }
}
