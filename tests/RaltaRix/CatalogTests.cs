/*
 * Checks tag selections over a TagCatalog. MultiTag holds any number of tags and SingleTag at most
 * one, and each can be read by asset, by name or as a bitmask whose bits follow catalog order. The
 * fixture adds Fire, Ice and Wind in that order, so they map to bits 1, 2 and 4.
 */
using System.Linq;
using RaltaRix;
using UnityEngine;
using Xunit;

public class CatalogTests : EngineTest
{
    TagCatalog catalog;
    TagAsset fire, ice, wind;

    public CatalogTests()
    {
        catalog = ScriptableObject.CreateInstance<TagCatalog>();
        fire = Tag("Fire");
        ice = Tag("Ice");
        wind = Tag("Wind");
    }

    /// <summary>
    /// Appending the tag to the catalog gives it the next bit.
    /// </summary>
    TagAsset Tag(string name)
    {
        var tag = ScriptableObject.CreateInstance<TagAsset>();
        tag.name = name;
        catalog.assets.Add(tag);
        return tag;
    }

    [Fact]
    public void MultiTagsSelectByAssetNameAndMask()
    {
        // The catalog is registered as the resource Tags so LoadCatalog can find it by that path.
        EngineHost.AddResource("Tags", catalog);
        var tags = new MultiTag();
        tags.LoadCatalog("Tags");
        Assert.Same(catalog, tags.catalog);
        Assert.Equal(ice, tags.catalog.Get("Ice"));

        tags[fire] = true;
        tags["Wind"] = true;
        // A tag outside the catalog is ignored and appears neither in the text nor in the mask.
        tags[ScriptableObject.CreateInstance<TagAsset>()] = true;
        Assert.Equal("[Fire Wind]", tags.ToString());
        // Fire and Wind give 1 + 4 = 5.
        Assert.Equal(5ul, tags.ToBitmask());
        Assert.True(tags[(Object)fire]);
        tags[(Object)fire] = false;
        Assert.False(tags["Fire"]);

        var other = new MultiTag();
        other.CopyFrom(tags);
        // Mask 3 = 1 + 2 selects Fire and Ice, replacing what CopyFrom brought over.
        other.FromBitmask(3);
        Assert.Equal(new Object[] { fire, ice }, other.ToArray());
        Assert.True(tags.Intersects(other) == false);
        other["Wind"] = true;
        Assert.True(tags.Intersects(other));
        Assert.True(other.Contains(tags));
        Assert.False(tags.Contains(other));

        var single = new SingleTag();
        single.CopyFrom(new SingleTag());
        Assert.Null(single.catalog);
        single.LoadCatalog("Tags");
        single["Ice"] = true;
        Assert.Same(ice, (TagAsset)single);
        // Ice alone gives mask 2.
        Assert.Equal(2ul, single.ToBitmask());
        Assert.True(single.Intersects(other));
        Assert.True(single.Contains(other));
        // Mask 4 selects Wind, and clearing it leaves nothing selected.
        single.FromBitmask(4);
        Assert.Equal("[Wind]", single.ToString());
        single[(Object)wind] = false;
        Assert.Null(single.selected);
        var unloaded = new MultiTag();
        // A missing resource leaves the catalog null, so names select nothing and the mask stays
        // 0.
        unloaded.LoadCatalog("Missing");
        Assert.Null(unloaded.catalog);
        unloaded["Fire"] = true;
        Assert.Equal(0ul, unloaded.ToBitmask());
    }

    [Fact]
    public void ChangingTheCatalogClearsTheSelection()
    {
        var tags = new MultiTag { catalog = catalog };
        tags[fire] = true;
        // Assigning the same catalog keeps the selection, while a different catalog clears it.
        tags.catalog = catalog;
        Assert.True(tags[fire]);
        tags.catalog = ScriptableObject.CreateInstance<TagCatalog>();
        Assert.False(tags[fire]);

        var emptied = new MultiTag { catalog = catalog };
        var copy = new MultiTag();
        // Copying an empty selection gives an empty one, printed as [].
        copy.CopyFrom(emptied);
        Assert.Equal("[]", emptied.ToString());
        Assert.Empty(emptied);
        Assert.Empty(copy);
    }

    [Fact]
    public void SingleTagWithNothingSelectedPrintsEmptyBrackets()
    {
        var single = new SingleTag { catalog = catalog };

        Assert.Equal("[]", single.ToString());
    }
}
