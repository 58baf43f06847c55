/*
 * Directional navigation among the selectables in LughSelectableRegister. Candidates are filtered
 * in several steps. Selection-locked items are dropped, and so are items outside the origin's nav
 * scope, which is the first registered IUiScope that contains the origin. Items that are not "hot"
 * are dropped, meaning inactive or under a closed or non-interactable LughPanel, and so are items
 * in an ActorZone that excludes the actor. Find either returns a neighbour set explicitly on the
 * origin or scores each candidate geometrically from the edge of the origin's rect. GetActorZone
 * and IsHot share one static hierarchy buffer that each call overwrites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static RaltaRix.Lugh.LughSelectableRegister;
using Object = UnityEngine.Object;

namespace RaltaRix.Lugh;
public static class LughNavUtility
{
    private static readonly List<GameObject> hierarchyBuffer = new();
    private static readonly List<IUiScope> navScopes = new();
    /// <summary>
    /// AddUnique prevents duplicates; registration order decides which scope GetNavZone returns
    /// when several contain the same selectable.
    /// </summary>
    public static void RegisterNavScope(IUiScope navScope) { navScopes.AddUnique(navScope); }

    public static void UnregisterNavScope(IUiScope navScope) { navScopes.Remove(navScope); }

    public static IUiScope GetNavZone(RectTransform rectTransform)
    {
        if (rectTransform == null) { return null; }
        var selectable = rectTransform.GetComponentInParent<ILughSelectable>();
        foreach (var navScope in navScopes)
        {
            if (navScope.IsInScope(selectable)) { return navScope; }
        }

        return null;
    }

    /// <summary>
    /// Collects every ancestor, self included, that carries an enabled ActorZone, and returns the
    /// last one. ClimbHierarchy lists from self toward the root, so this is the outermost zone.
    /// </summary>
    public static ActorZone GetActorZone(this GameObject widget)
    {
        if (widget == null) { return null; }
        widget.gameObject.ClimbHierarchy(hierarchyBuffer, static go =>
            {
                var zone = go.GetComponent<ActorZone>();
                return zone != null && zone.enabled;
            }
        );
        if (hierarchyBuffer.Count == 0) { return null; }
        return hierarchyBuffer[^1].GetComponent<ActorZone>();
    }

    public static ILughSelectable FindFirstAvailable(TagAsset actor, IUiScope navScope = null)
    {
        // Returns the first candidate in register order, or null when none qualifies.
        return ValidCandidates(actor, navScope).FirstOrDefault();
    }

    public static ILughSelectable Find(TagAsset actor, RectTransform from, LughNavDirection direction)
    {
        // This overload starts from a bare RectTransform: it has no explicit links and never
        // wraps.
        if (from == null) { return null; }
        var fromTransform = from.gameObject.transform;
        var candidates = ValidCandidates(actor, GetNavZone(from));
        switch (direction)
        {
        case LughNavDirection.LEFT: { return FindByScreenPos(from, fromTransform.rotation * Vector3.left, false, candidates); }
        case LughNavDirection.RIGHT: { return FindByScreenPos(from, fromTransform.rotation * Vector3.right, false, candidates); }
        case LughNavDirection.UP: { return FindByScreenPos(from, fromTransform.rotation * Vector3.up, false, candidates); }
        case LughNavDirection.DOWN: { return FindByScreenPos(from, fromTransform.rotation * Vector3.down, false, candidates); }
        default: return null;
        }
    }

    public static ILughSelectable Find(TagAsset actor, ILughSelectable from, LughNavDirection direction)
    {
        if (from == null) { return null; }
        // Explicit links skip the geometric search and the actor and scope filters; only the
        // target's selection lock is checked.
        if (from.navigation.mode == LughNavMode.EXPLICIT)
        {
            var settings = from.navigation;
            var selectable = direction switch
            {
                LughNavDirection.LEFT => settings.selectOnLeft,
                LughNavDirection.RIGHT => settings.selectOnRight,
                LughNavDirection.UP => settings.selectOnUp,
                LughNavDirection.DOWN => settings.selectOnDown,
                _ => null,
            };
            var selectionLock = selectable?.selectionLock;
            // A missing lock counts as unlocked; a locked target yields null rather than a
            // fallback search.
            return selectionLock != null && selectionLock ? null : selectable;
        }

        var rectTransform = from.rectTransform;
        var fromTransform = from.gameObject.transform;
        // The `is` pattern binds tighter than &&, so wrap needs wrapAround plus a HORIZONTAL,
        // VERTICAL or ALL mode.
        var wrap = from.navigation.wrapAround && from.navigation.mode is LughNavMode.HORIZONTAL or LughNavMode.VERTICAL or LughNavMode.ALL;
        var candidates = ValidCandidates(actor, GetNavZone(rectTransform));
        // A HORIZONTAL origin answers only LEFT and RIGHT; for example, UP falls through both
        // blocks and returns null.
        if (from.navigation.mode is LughNavMode.ALL or LughNavMode.HORIZONTAL)
        {
            switch (direction)
            {
            case LughNavDirection.LEFT: return FindByScreenPos(rectTransform, fromTransform.rotation * Vector3.left, wrap, candidates);
            case LughNavDirection.RIGHT: return FindByScreenPos(rectTransform, fromTransform.rotation * Vector3.right, wrap, candidates);
            }
        }

        if (from.navigation.mode is LughNavMode.ALL or LughNavMode.VERTICAL)
        {
            switch (direction)
            {
            case LughNavDirection.UP: return FindByScreenPos(rectTransform, fromTransform.rotation * Vector3.up, wrap, candidates);
            case LughNavDirection.DOWN: return FindByScreenPos(rectTransform, fromTransform.rotation * Vector3.down, wrap, candidates);
            }
        }

        return null;
    }

    private static IEnumerable<ILughSelectable> ValidCandidates(TagAsset actor, IUiScope navZone)
    {
        // The final ToList runs every filter once here, so later enumerations reuse a fixed list.
        return all
            .Where(c => !c.selectionLock && (navZone?.IsInScope(c) ?? true))
            .Where(c => IsHot(c.gameObject))
            .ToList()
            .Where(c =>
                {
                    var zone = GetActorZone(c.gameObject);
                    return zone == null || zone.actors[actor];
                }
            )
            .ToList();
    }

    public static bool IsHot(this GameObject go)
    {
        // Inactive or destroyed objects are never hot.
        if (go == null || !go.activeInHierarchy) { return false; }

        go.ClimbHierarchy(hierarchyBuffer, static g => g.GetComponent<LughPanel>() != null);
        // With no LughPanel above, the object is hot.
        if (hierarchyBuffer.Count == 0) { return true; }

        var result = true;
        // Walks panels from nearest to outermost, and each one must be OPENING, or OPENED and
        // interactable. The first independent panel is still checked, but the panels above it are
        // ignored.
        foreach (var go1 in hierarchyBuffer)
        {
            var panel = go1.GetComponent<LughPanel>();
            result &= panel.state == LughPanel.State.OPENING || (panel.state == LughPanel.State.OPENED && panel.interactable);
            if (panel.independentPanel) { break; }
        }

        return result;
    }

    private static ILughSelectable FindByScreenPos(
        RectTransform from,
        Vector3 dir,
        bool wrap,
        IEnumerable<ILughSelectable> candidates = null
    )
    {
        var fromTransform = from.gameObject.transform;
        dir = dir.normalized;
        // The search starts where a ray from the origin's rect center in the given direction
        // crosses its border, converted to world space.
        var localDir = Quaternion.Inverse(fromTransform.rotation) * dir;
        var pos = fromTransform.TransformPoint(GetPointOnRectEdge(fromTransform as RectTransform, localDir));
        var maxScore = float.NegativeInfinity;
        var maxScoreWrap = float.NegativeInfinity;
        ILughSelectable bestPick = null;
        ILughSelectable bestPickWrap = null;
        // With no candidate list, every registered selectable is considered.
        candidates ??= all;
        foreach (var c in candidates)
        {
            var cTransform = c.gameObject.transform;
            if (c.gameObject == from.gameObject) { continue; }
            if (c.selectionLock || c.navigation.mode == LughNavMode.NONE) { continue; }
            // A candidate is measured at its rect center, or at its pivot if it has no
            // RectTransform.
            var localEdge = cTransform is RectTransform rect ? (Vector3)rect.rect.center : Vector3.zero;
            var otherEdge = cTransform.TransformPoint(localEdge);
            var delta = otherEdge - pos;
            // The projection onto the direction is positive for candidates ahead and negative for
            // those behind.
            var score = Vector3.Dot(dir, delta);
            if (wrap && score < 0)
            {
                // For wrapping, the candidate farthest behind scores highest, so moving right from
                // the rightmost item lands on the leftmost.
                var wrapScore = -score * delta.sqrMagnitude;
                if (wrapScore > maxScoreWrap)
                {
                    maxScoreWrap = wrapScore;
                    bestPickWrap = c;
                }
            }
            else
            {
                if (score <= 0) { continue; }
                // The projection divided by squared distance favours near, well-aligned targets. A
                // target 10 units straight ahead scores 10/100 = 0.1, while one at (10,10) scores
                // 10/200 = 0.05.
                score /= delta.sqrMagnitude;
                if (!(score > maxScore)) { continue; }
                maxScore = score;
                bestPick = c;
            }
        }

        // The wrap pick is used only when wrapping is on and nothing lies ahead.
        return !wrap || bestPick != null ? bestPick : bestPickWrap;
    }

    private static Vector3 GetPointOnRectEdge(RectTransform rect, Vector2 dir)
    {
        if (rect == null) { return Vector3.zero; }
        // Scales the direction so its larger component is ±1, which puts it on the unit square.
        // For example, (0.6,0.8) becomes (0.75,1), which maps to the top edge. A zero direction
        // stays at the center.
        if (dir != Vector2.zero) { dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y)); }
        dir = rect.rect.center + Vector2.Scale(rect.rect.size, dir * 0.5f);
        return dir;
    }
}
