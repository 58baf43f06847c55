/*
 * Declares the plain data types behind the reflection settings: a serializable per-submesh
 * smoothness clamped in the Inspector to 0..1, plus enums for skybox resolution, skybox pass and
 * update mode, smoothness source, ray tracing preset, output mode and scope.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace ShinyScreenSpaceRaytracedReflections {
  [Serializable]
  public struct SubMeshSettingsData {
    [Range(0, 1)]
    public float smoothness;
  }

  public enum SkyboxResolution {
    /// <summary>
    /// Each stored value is an index, while the Inspector label shows a size that doubles per step;
    /// for example, 3 is shown as 128.
    /// </summary>
    [InspectorName("16")]
    _16 = 0,
    [InspectorName("32")]
    _32 = 1,
    [InspectorName("64")]
    _64 = 2,
    [InspectorName("128")]
    _128 = 3,
    [InspectorName("256")]
    _256 = 4,
    [InspectorName("512")]
    _512 = 5,
    [InspectorName("1024")]
    _1024 = 6,
    [InspectorName("2048")]
    _2048 = 7,
    [InspectorName("4096")]
    _4096 = 8,
    [InspectorName("8192")]
    _8192 = 9,
  }

  public enum SkyboxContributionPass {
    Deferred,
    Forward,
    Both
  }

  public enum SmoothnessSource {
    None, Material, Custom
  }

  public enum SkyboxUpdateMode {
    OnStart,
    Interval,
    CustomCubemap
  }

  public enum RaytracingPreset {
    /// <summary>
    /// These values are spaced apart rather than consecutive, so their numbers are not indices.
    /// </summary>
    Fast = 10,
    Medium = 20,
    High = 30,
    Superb = 35,
    Ultra = 40
  }

  public enum OutputMode {
    Final,
    OnlyReflections,
    SideBySideComparison,
  }

  public enum Scope {
    OnlyThisObject = 0,
    IncludeChildren = 10
  }
}
