// Stand-in for Unity's RectTransform: anchors, pivot, size and position relative to the parent's rect; the
// local position follows from them, as in Unity.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchorMin = new(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchoredPosition;
        [SerializeField] private Vector2 m_SizeDelta = new(100, 100);
        [SerializeField] private Vector2 m_Pivot = new(0.5f, 0.5f);
        [SerializeField] private float m_LocalZ;

        public enum Axis { Horizontal, Vertical }

        public Vector2 anchorMin { get => m_AnchorMin; set => Resize(() => m_AnchorMin = value); }
        public Vector2 anchorMax { get => m_AnchorMax; set => Resize(() => m_AnchorMax = value); }
        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => Resize(() => m_SizeDelta = value); }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var i = (int)axis;
            var delta = m_SizeDelta;
            delta[i] = size - parentRect.size[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            sizeDelta = delta;
        }

        /// Applies a change; when the size changed, OnRectTransformDimensionsChange goes to this object and to the
        /// children whose size follows it.
        private void Resize(System.Action change)
        {
            var before = rect.size;
            change();
            if (rect.size != before) DimensionsChanged();
        }

        private void DimensionsChanged()
        {
            foreach (var b in gameObject.GetComponents<Behaviour>())
                if (b.live) EngineHost.Send(b, "OnRectTransformDimensionsChange");
            foreach (Transform child in this)
                if (child is RectTransform rt && rt.m_AnchorMin != rt.m_AnchorMax) rt.DimensionsChanged();
        }

        private Rect parentRect => parent is RectTransform p ? p.rect : Rect.zero;

        /// The pivot's position in the parent's space, before anchoredPosition is added.
        private Vector2 anchorReference
        {
            get
            {
                var pr = parentRect;
                return pr.position + Vector2.Scale(pr.size, m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot));
            }
        }

        internal override Vector3 GetLocalPosition()
        {
            var p = anchorReference + m_AnchoredPosition;
            return new Vector3(p.x, p.y, m_LocalZ);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            m_AnchoredPosition = (Vector2)value - anchorReference;
            m_LocalZ = value.z;
        }

        /// The rect in local space, around the pivot.
        public Rect rect
        {
            get
            {
                var size = Vector2.Scale(parentRect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }
    }
}
