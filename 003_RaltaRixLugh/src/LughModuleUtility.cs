/*
 * Finds the UI object under a screen point for a given actor. It runs each active raycaster from
 * RaycasterManager into a shared buffer and sorts the hits front to back. It then returns the
 * first hit that is either outside any ActorZone or inside one that admits the actor. The static
 * buffers and the reused PointerEventData make Raycast non-reentrant, and the result buffer is
 * emptied after every call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Watcher = RaltaRix.Watcher;

namespace RaltaRix.Lugh;

public static class LughModuleUtility
{
    /// <summary>
    /// Reused across calls to avoid allocating a list and event data per raycast.
    /// </summary>
    private static readonly List<RaycastResult> raycastBuffer = new();
    private static readonly PointerEventData dataBuffer = new(null);
    /// <summary>
    /// Cached delegate, so Sort does not allocate a new Comparison each call.
    /// </summary>
    private static readonly Comparison<RaycastResult> s_RaycastComparer = RaycastComparer;
    private static void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
    {
        raycastResults.Clear();
        // The count is read once, and each raycaster is fetched by index from the same collection.
        var moduleCount = RaycasterManager.GetRaycasters().Count;
        for (var moduleIndex = 0; moduleIndex < moduleCount; ++moduleIndex)
        {
            var raycaster = RaycasterManager.GetRaycasters()[moduleIndex];
            if (raycaster == null || !raycaster.IsActive()) { continue; }
            raycaster.Raycast(eventData, raycastResults);
        }
        raycastResults.Sort(s_RaycastComparer);
    }

    /// <summary>
    /// Inline comparison due to delegate allocation.
    /// </summary>
    private static int RaycastComparer(RaycastResult lhs, RaycastResult rhs)
    {
        // Module-level keys apply only when the two hits come from different raycasters.
        if (lhs.module != rhs.module)
        {
            var lhsEventCamera = lhs.module.eventCamera;
            var rhsEventCamera = rhs.module.eventCamera;
            if (
                lhsEventCamera != null
                && rhsEventCamera != null
                && lhsEventCamera.depth != rhsEventCamera.depth)
            {
                // need to reverse the standard compareTo
                return lhsEventCamera.depth < rhsEventCamera.depth ? 1 : lhsEventCamera.depth == rhsEventCamera.depth ? 0 : -1;
            }

            if (lhs.module.sortOrderPriority != rhs.module.sortOrderPriority)
            {
                // A higher sortOrderPriority sorts first; renderOrderPriority below follows the
                // same rule.
                return rhs.module.sortOrderPriority.CompareTo(lhs.module.sortOrderPriority);
            }

            if (lhs.module.renderOrderPriority != rhs.module.renderOrderPriority)
            {
                return rhs.module.renderOrderPriority.CompareTo(lhs.module.renderOrderPriority);
            }
        }

        if (lhs.sortingLayer != rhs.sortingLayer)
        {
            // Uses the layer value to properly compare the relative order of the layers.
            var rid = SortingLayer.GetLayerValueFromID(rhs.sortingLayer);
            var lid = SortingLayer.GetLayerValueFromID(lhs.sortingLayer);
            // A higher layer value comes first, so results in front layers lead.
            return rid.CompareTo(lid);
        }

        if (lhs.sortingOrder != rhs.sortingOrder)
        {
            // Within one layer, a higher sortingOrder comes first.
            return rhs.sortingOrder.CompareTo(lhs.sortingOrder);
        }

        // comparing depth only makes sense if the two raycast results have the same root canvas (case 912396)
        if (lhs.depth != rhs.depth && lhs.module.rootRaycaster == rhs.module.rootRaycaster)
        {
            // A greater hierarchy depth (drawn later) comes first.
            return rhs.depth.CompareTo(lhs.depth);
        }

        if (lhs.distance != rhs.distance)
        {
            // Only here does a smaller value win: the nearer hit comes first.
            return lhs.distance.CompareTo(rhs.distance);
        }

        // The final tie-break on hit index gives a deterministic order.
        return lhs.index.CompareTo(rhs.index);
    }

    private static RaycastResult FindFirstRaycast(List<RaycastResult> candidates, TagAsset actor)
    {
        var raycastCount = candidates.Count;
        for (var i = 0; i < raycastCount; ++i)
        {
            if (candidates[i].gameObject == null) { continue; }
            var zone = LughNavUtility.GetActorZone(candidates[i].gameObject);
            // No zone means any actor may use the hit; otherwise the zone's actor flag decides.
            if (zone == null || zone.actors[actor]) { return candidates[i]; }
        }
        // The default result has a null gameObject, so Raycast returns null when nothing
        // qualifies.
        return default;
    }

    public static GameObject Raycast(Vector2 at, TagAsset actor)
    {
        dataBuffer.position = at;
        RaycastAll(dataBuffer, raycastBuffer);
        var result = FindFirstRaycast(raycastBuffer, actor);
        // Cleared so the static buffer does not keep references to hit objects between calls.
        raycastBuffer.Clear();
        return result.gameObject;
    }
}
