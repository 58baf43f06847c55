/*
 * Checks MagicaClothCompanion, which fills the MagicaCloth collider list with the
 * ClothSphereCollider objects found under its own transform, or under colliderRoots when any are
 * given. The tests also check MagicaClothEvents, which makes the list rescan when its object is
 * enabled or disabled. The constructor adds both components to one object and sends Reset before
 * any test body runs.
 */
using System.Linq;
using MagicaCloth2;
using RaltaRix.External.MagicaCloth2;
using UnityEngine;
using Xunit;

public class ClothTests : EngineTest
{
    readonly GameObject clothObject;
    readonly MagicaCloth cloth;
    readonly MagicaClothCompanion companion;

    public ClothTests()
    {
        clothObject = new GameObject("Cloth");
        cloth = clothObject.AddComponent<MagicaCloth>();
        companion = clothObject.AddComponent<MagicaClothCompanion>();
        EngineHost.Send(companion, "Reset");
    }

    GameObject Collider(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.AddComponent<ClothSphereCollider>();
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Names of the cloth's serialized collider list, in list order.
    /// </summary>
    string[] Colliders => cloth.SerializeData.colliderCollisionConstraint.colliderList.Select(c => c.name).ToArray();

    [Fact]
    public void ScanFillsTheClothsListFromItsOwnHierarchy()
    {
        Collider("A", clothObject.transform);
        // B starts inactive, so the default scan leaves it out and only includeInactive brings it
        // in.
        Collider("B", clothObject.transform, false);

        Assert.True(EngineHost.ContextMenu(clothObject, "Scan For Colliders"));

        Assert.Same(cloth, companion.cloth);
        Assert.Equal(new[] { "A" }, Colliders);
        // The single scan is expected to mark the cloth's data as updated exactly once.
        Assert.Equal(1, cloth.Process.dataUpdateCount);

        companion.includeInactive = true;
        companion.RebuildCollidersList();
        Assert.Equal(new[] { "A", "B" }, Colliders);
    }

    [Fact]
    public void ScanUsesTheRootsInsteadOfItsOwnTransformWhenGiven()
    {
        Collider("Own", clothObject.transform);
        var rootA = new GameObject("RootA").transform;
        var rootB = new GameObject("RootB").transform;
        Collider("A1", rootA);
        Collider("B1", rootB);
        // Once roots are given, "Own" under the cloth's own transform is no longer part of the
        // scan.
        companion.colliderRoots.Add(rootA);
        companion.colliderRoots.Add(rootB);

        companion.RebuildCollidersList();

        Assert.Equal(new[] { "A1", "B1" }, Colliders);
    }

    [Fact]
    public void ScanWithoutAClothDoesNothing()
    {
        companion.cloth = null;

        companion.RebuildCollidersList();

        // With no cloth the rebuild must return quietly, leaving nothing in the log.
        Assert.Empty(log);
    }

    [Fact]
    public void EventsRescanTheCompanionsAboveWhenEnabledAndDisabled()
    {
        Collider("A", clothObject.transform);
        var evented = Collider("E", clothObject.transform);
        // Adding MagicaClothEvents to an active collider already triggers a rescan that lists E.
        evented.AddComponent<MagicaClothEvents>();
        Assert.Equal(new[] { "A", "E" }, Colliders);

        evented.SetActive(false);
        Assert.Equal(new[] { "A" }, Colliders);

        evented.SetActive(true);
        Assert.Equal(new[] { "A", "E" }, Colliders);
        // Three updates: one when the events component is added, one on disable and one on
        // re-enable.
        Assert.Equal(3, cloth.Process.dataUpdateCount);
    }
}
