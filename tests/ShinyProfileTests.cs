/*
 * Checks that a reflection profile moves settings to and from the reflection component without
 * loss, and that raytracing presets write only their own fields. The round-trip test compares
 * every public field of the profile by reflection, so any new field is checked as well.
 */
using ShinyScreenSpaceRaytracedReflections;
using UnityEngine;
using Xunit;

public class ShinyProfileTests : EngineTest
{
    [Fact]
    public void ApplyToThenCopyFromCarriesEverySetting()
    {
        var camera = new GameObject("Camera").AddComponent<ShinySSRR>();
        var source = ScriptableObject.CreateInstance<ShinyProfile>();
        var texture = new Texture2D(4, 4);
        source.sampleCount = 77;
        source.stepSize = 0.4f;
        source.lowPrecision = true;
        source.stencilCompareFunction = UnityEngine.Rendering.CompareFunction.Greater;
        source.skyboxResolution = SkyboxResolution._256;
        source.skyboxUpdateMode = SkyboxUpdateMode.Interval;
        source.skyboxContributionPass = SkyboxContributionPass.Both;
        source.skyboxCustomCubemap = texture;
        source.blurStrength = new Vector2(2, 3);
        source.reflectionsScriptsLayerMask = 5;
        source.skipDeferredPass = true;

        // Settings go from the profile into the component and back into a fresh profile, so both
        // directions are tested together.
        source.ApplyTo(camera);
        var copy = ScriptableObject.CreateInstance<ShinyProfile>();
        copy.CopyFrom(camera);

        Assert.Equal(77, camera.sampleCount);
        foreach (var field in typeof(ShinyProfile).GetFields())
            Assert.Equal(field.GetValue(source), field.GetValue(copy));
        // The cubemap comes back as the same object, not a new texture.
        Assert.Same(texture, copy.skyboxCustomCubemap);
    }

    [Fact]
    public void PresetsChangeOnlyTheirFields()
    {
        var profile = ScriptableObject.CreateInstance<ShinyProfile>();

        profile.ApplyRaytracingPreset(RaytracingPreset.Fast);
        Assert.Equal((16, 6f, 4, 3, 0.5f, false), (profile.sampleCount, profile.maxRayLength, profile.binarySearchIterations, profile.downsampling, profile.thickness, profile.temporalFilter));

        profile.ApplyRaytracingPreset(RaytracingPreset.Medium);
        Assert.Equal((24, 12f, 5, 2), (profile.sampleCount, profile.maxRayLength, profile.binarySearchIterations, profile.downsampling));
        // Medium changes four values and leaves thickness at the 0.5 set by Fast.
        Assert.Equal(0.5f, profile.thickness);

        profile.ApplyRaytracingPreset(RaytracingPreset.Ultra);
        Assert.Equal((128, 64f, 8, 1, true, 0.02f, true, true), (profile.sampleCount, profile.maxRayLength, profile.binarySearchIterations, profile.downsampling, profile.refineThickness, profile.thicknessFine, profile.temporalFilter, profile.computeBackFaces));

        profile.ApplyRaytracingPreset((RaytracingPreset)99);
        // An unknown preset value changes nothing, so the Ultra sample count of 128 remains.
        Assert.Equal(128, profile.sampleCount);
    }
}
