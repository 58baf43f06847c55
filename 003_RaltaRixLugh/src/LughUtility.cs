/*
 * Extension helpers for walking the transform hierarchy upward. ClimbHierarchy fills a
 * caller-owned list from the object itself to the root and keeps only objects that pass the
 * optional filter. The CanvasGroup checks walk upward the same way and stop at the first group
 * that sets ignoreParentGroups. They share one static component buffer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaltaRix.Lugh;

public static class LughUtility
{
    private static readonly List<CanvasGroup> canvasGroupBuffer = new();

    public static void ClimbHierarchy(this GameObject from, IList<GameObject> hierarchy, System.Func<GameObject, bool> filter = null)
    {
        hierarchy.Clear();
        var current = from;
        while (current != null)
        {
            // Items are appended self first, so the last entry is the highest matching ancestor.
            if (filter == null || filter(current)) { hierarchy.Add(current); }
            current = current.transform.parent == null ? null : current.transform.parent.gameObject;
        }
    }

    public static bool IsChildOf(this GameObject subject, GameObject parent)
    {
        var current = subject;
        while (current != null)
        {
            // An object counts as a child of itself.
            if (current == parent) { return true; }
            current = current.transform.parent == null ? null : current.transform.parent.gameObject;
        }
        return false;
    }

    public static bool ParentGroupAllowsInteraction(Transform transform)
    {
        while (transform != null)
        {
            transform.GetComponents(canvasGroupBuffer);
            foreach (var canvasGroup in canvasGroupBuffer)
            {
                // An enabled non-interactable group denies interaction before ignoreParentGroups
                // on that group is considered.
                if (canvasGroup.enabled && !canvasGroup.interactable) { return false; }
                if (canvasGroup.ignoreParentGroups) { return true; }
            }

            transform = transform.parent;
        }

        // Reaching the root without a denying group allows interaction.
        return true;
    }

    public static bool ParentGroupBlocksRaycast(Transform transform)
    {
        while (transform != null)
        {
            transform.GetComponents(canvasGroupBuffer);
            foreach (var canvasGroup in canvasGroupBuffer)
            {
                // Same walk as above, testing blocksRaycasts instead of interactable.
                if (canvasGroup.enabled && !canvasGroup.blocksRaycasts) { return false; }
                if (canvasGroup.ignoreParentGroups) { return true; }
            }

            transform = transform.parent;
        }

        return true;
    }
}
