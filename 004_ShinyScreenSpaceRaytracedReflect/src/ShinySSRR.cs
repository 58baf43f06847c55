/*
 * Holds the effect's settings as public fields and nothing else, so a new component's values are
 * exactly the initializers below. The example host's WatchSettings reads every public field by
 * reflection and prints those that changed, so a field added here also joins that printout.
 */
using UnityEngine;

namespace ShinyScreenSpaceRaytracedReflections
	{
	/// <summary>
	/// The reflections image effect on a camera. It holds the settings that ShinyProfile applies and
	/// copies back, with the profile's defaults; the rendering itself is the renderer's.
	/// </summary>
	public class ShinySSRR : MonoBehaviour
		{
		/// <summary>
		/// This field and the others through skipDeferredPass have no initializer, so a new
		/// component starts them at false, 0, null or the enum's zero value; stepSize and
		/// smoothnessThreshold, for instance, begin at 0.
		/// </summary>
		public bool lowPrecision;
		public bool stopNaN;
		public bool stencilCheck;
		public float stepSize;
		public bool refineThickness;
		public bool animatedJitter;
		public bool computeBackFaces;
		public bool temporalFilter;
		public float smoothnessThreshold;
		public float reflectionsMinIntensity;
		public bool specularControl;
		public float skyboxIntensity;
		public SkyboxUpdateMode skyboxUpdateMode;
		public Texture skyboxCustomCubemap;
		public float fuzzyness;
		public float contactHardening;
		public bool useReflectionsScripts;
		public bool skipDeferredPass;
		public int stencilValue = 1;
		public UnityEngine.Rendering.CompareFunction stencilCompareFunction = UnityEngine.Rendering.CompareFunction.Equal;
		public float reflectionsMultiplier = 1;
		public int sampleCount = 16;
		public float maxRayLength = 24;
		public float thickness = 0.2f;
		public int binarySearchIterations = 6;
		public float thicknessFine = 0.05f;
		public float jitter = 0.3f;
		public float thicknessMinimum = 0.16f;
		/// <summary>
		/// -1 sets every bit, so the mask starts with all layers selected, as
		/// reflectionsScriptsLayerMask below does too.
		/// </summary>
		public LayerMask computeBackFacesLayerMask = -1;
		public int downsampling = 1;
		public float depthBias = 0.03f;
		public float temporalFilterResponseSpeed = 1f;
		public float reflectionsMaxIntensity = 1f;
		public float fresnel = .75f;
		public float decay = 2f;
		public float specularSoftenPower = 15f;
		public SkyboxResolution skyboxResolution = SkyboxResolution._1024;
		public float skyboxUpdateInterval = 3f;
		public SkyboxContributionPass skyboxContributionPass = SkyboxContributionPass.Forward;
		public float vignetteSize = 1.1f;
		public float vignettePower = 1.5f;
		public float minimumBlur = .25f;
		public int blurDownsampling = 1;
		public Vector2 blurStrength = Vector2.one;
		public LayerMask reflectionsScriptsLayerMask = -1;
		}
	}
