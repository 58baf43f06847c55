/*
 * Parents a RectTransform under another without keeping its world position, then stretches it to
 * fill the parent exactly.
 */
using UnityEngine;

namespace RaltaRix
{
    public static class RectTransformX
    {
        public static void Fill(this RectTransform rt, RectTransform parent)
        {
            rt.SetParent(parent, false);
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;
            rt.anchoredPosition = Vector2.zero;
        }
    }

}
