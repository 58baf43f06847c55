/*
 * Drives the TransformX and RectTransform helpers on live GameObjects. EngineTest provides the
 * engine, and EngineHost.Frame runs the destruction Unity defers to the end of a frame. The first
 * fact builds one hierarchy and keeps reusing it, so later child counts depend on every earlier
 * step. The other facts check how world matrices are written back under each scale policy and how
 * Fill stretches a RectTransform.
 */
using System;
using System.Linq;
using RaltaRix;
using UnityEngine;
using Xunit;

public class HierarchyTests : EngineTest
{
    class Marker : MonoBehaviour
    {
        public int value;
        public Marker other;
    }

    [Fact]
    public void TransformHelpersBuildFindCopyAndDestroy()
    {
        var root = new GameObject("Root").transform;
        var slot = root.InstantiateChild("Slot");
        Assert.Equal(root, slot.transform.parent);
        var leaf = slot.transform.InstantiateChild("Leaf");
        // The second argument is a path below root. The child is created under the Slot found
        // there, and a path that does not resolve throws ArgumentException.
        var deep = root.InstantiateChild("Leaf", "Slot");
        Assert.Equal(slot.transform, deep.transform.parent);
        Assert.Throws<ArgumentException>(() => root.InstantiateChild("X", "Missing"));
        // Both Leaf objects sit under Slot, which shows the name search goes below the first
        // level.
        Assert.Equal(2, root.FindAll("Leaf").Count());
        Assert.Null(root.Find<Marker>("Slot"));
        // Ancestors come back root first and leave out the transform itself.
        Assert.Equal(new[] { root, slot.transform }, leaf.transform.GetHierarchy());
        Assert.Equal(slot.transform, TransformX.FindCommonRoot(leaf.transform, deep.transform));
        Assert.Equal("Root/Slot/Leaf", leaf.FullName());
        // The transform form adds the scene, joins the names with dots and appends the component
        // type.
        Assert.Equal("Scene/Root.Slot.Leaf (UnityEngine.Transform)", leaf.transform.FullName());

        var prefab = new GameObject("Prefab");
        var marker = prefab.AddComponent<Marker>();
        marker.value = 7;
        marker.other = marker;
        // Unity's Instantiate remaps the self-reference, so the copy's other points to the copy.
        // The pivot sets the local position.
        var instance = (Marker)root.InstantiateChild(marker, new Pivot(new Vector3(0, 1, 0)), "Copy");
        Assert.Equal("Copy", instance.name);
        Assert.Equal(7, instance.value);
        Assert.Same(instance, instance.other);
        Assert.Equal(new Vector3(0, 1, 0), instance.transform.localPosition);
        Assert.Same(instance, root.Find<Marker>("Copy"));

        var loose = new GameObject("Loose").transform;
        loose.position = new Vector3(5, 5, 5);
        root.Attach(loose.gameObject, "Slot");
        Assert.Equal(slot.transform, loose.parent);
        // Loose started at world (5, 5, 5) and ends at the slot's origin, so Attach resets the
        // local position.
        Assert.Equal(Vector3.zero, loose.localPosition);

        var target = new GameObject("Target").transform;
        target.SetParent(slot.transform);
        target.position = new Vector3(1, 2, 3);
        var replacement = new GameObject("Replacement").transform;
        target.ReplaceWith(replacement);
        Assert.Equal(slot.transform, replacement.parent);
        Assert.Equal(new Vector3(1, 2, 3), replacement.position);
        // Destruction waits for the next frame, and until then the Unity null check still sees the
        // target.
        Assert.True(target != null);
        EngineHost.Frame();
        Assert.True(target == null);

        slot.transform.DestroyChildren();
        // Slot holds Leaf, the second Leaf, Loose and Replacement, and all four remain until the
        // frame runs.
        Assert.Equal(4, slot.transform.childCount);
        EngineHost.Frame();
        Assert.Equal(0, slot.transform.childCount);
    }

    [Fact]
    public void ToAndFromTrsKeepPoseAndScalePolicies()
    {
        var parent = new GameObject("Parent").transform;
        parent.localScale = new Vector3(2, 2, 2);
        var t = new GameObject("T").transform;
        t.SetParent(parent, false);
        var world = Matrix4x4.TRS(new Vector3(1, 2, 3), Quaternion.Euler(0, 90, 0), new Vector3(4, 4, 4));

        t.FromTRS(world);
        Assert.True((t.position - new Vector3(1, 2, 3)).magnitude < 1e-4f);
        // The default policy leaves local scale at one, even though the matrix carries scale 4.
        Assert.Equal(Vector3.one, t.localScale);

        t.FromTRS(world, TransformX.ScalePolicy.LOSSY);
        // Under LOSSY the parent's scale of 2 is divided out, so the world scale comes to 4.
        Assert.True((t.lossyScale - new Vector3(4, 4, 4)).magnitude < 1e-4f);
        Assert.True((t.ToWorldTRS().MultiplyPoint3x4(Vector3.forward) - world.MultiplyPoint3x4(Vector3.forward)).magnitude < 1e-3f);
        Assert.Equal(Matrix4x4.TRS(t.localPosition, t.localRotation, t.localScale), t.ToLocalTRS());
    }

    [Fact]
    public void RectTransformFillStretchesOverTheParent()
    {
        var parent = new GameObject("Frame", typeof(RectTransform)).GetComponent<RectTransform>();
        parent.sizeDelta = new Vector2(200, 100);
        var child = new GameObject("Fill", typeof(RectTransform)).GetComponent<RectTransform>();
        child.anchoredPosition = new Vector2(30, 30);

        child.Fill(parent);

        Assert.Equal(parent, child.parent);
        // The child now spans the 200 by 100 parent, centred on its pivot, and the earlier (30,
        // 30) offset is cleared.
        Assert.Equal(new Rect(-100, -50, 200, 100), child.rect);
        Assert.Equal(Vector3.zero, child.localPosition);
        Assert.Same(child, child.rectTransform());
    }
}
