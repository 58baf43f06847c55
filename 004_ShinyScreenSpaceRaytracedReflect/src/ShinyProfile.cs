/*
 * Holds a saved set of screen-space reflection settings as a ScriptableObject asset, so the same
 * configuration can be pushed onto a ShinySSRR component or captured from one. ApplyTo writes each
 * stored field onto the component and CopyFrom reads the same fields back in the same grouping.
 * ApplyRaytracingPreset rewrites only the profile's own raymarch quality fields; nothing reaches a
 * component until ApplyTo is called afterwards. Field initializers are the values a newly created
 * asset starts with, and fields without one start at 0, false or null.
 */
using UnityEngine;
using System;

namespace ShinyScreenSpaceRaytracedReflections
	{
	/// <summary>
	/// Registers a Create menu entry so profiles can be made as assets in the Project window; order
	/// 1001 only sets where the entry sits in that menu.
	/// </summary>
	[CreateAssetMenu (menuName = "Shiny SSRR Profile", fileName = "Shiny SSR Profile", order = 1001)]
	public class ShinyProfile : ScriptableObject
		{
		[Tooltip("HDR reflections")]
		public bool lowPrecision;
		[Tooltip ("Prevents out of range colors when composing reflections in the destination buffer. This operation performs a ping-pong copy of the frame buffer which can be expensive. Use only if required.")]
		public bool stopNaN;
		[Tooltip ("Enables stencil check during GI composition. This option let you exclude GI over certain objects that also use stencil buffer.")]
		public bool stencilCheck;
		/// <summary>
		/// Hidden from the Inspector but still a public serialized field, so it is saved with the
		/// asset and still carried by ApplyTo and CopyFrom; with no initializer a new asset holds 0
		/// here.
		/// </summary>
		[HideInInspector]
		public float stepSize;
		[Tooltip("Increase accuracy of reflection hit after binary search by discarding points further than a reduced thickness.")]
		public bool refineThickness;
		[Tooltip("Animates jitter every frame")]
		public bool animatedJitter;
		[Tooltip("Performs a depth pre-pass to compute true thickness instead of assuming a fixed thickness for all geometry. This option can be expensive since it requires drawing the back depth of all opaque objects in the view frustum. You may need to increase the sample count as well.")]
		public bool computeBackFaces;
		[Tooltip ("Enables temporal filter which reduces flickering")]
		public bool temporalFilter;

		/// <summary>
		/// Header only groups fields in the Inspector. smoothnessThreshold, reflectionsMinIntensity
		/// and skyboxIntensity below have no initializer, so a new asset starts them at 0.
		/// </summary>
		[Header("Reflection Intensity")]
		[Tooltip("Minimum smoothness to receive reflections")][Range(0f, 1f)]
		public float smoothnessThreshold;
		[Tooltip("Reflection min intensity")][Range(0f,1f)]
		public float reflectionsMinIntensity;
		[Tooltip("Reduces intensity of specular reflections")]
		public bool specularControl;
		[Tooltip("Intensity of the skybox reflection. Use only if you wish to have skybox or camera background reflected on surfaces.")][Range(0f,1f)]
		public float skyboxIntensity;
		[Tooltip("How often the skybox should be baked")]
		public SkyboxUpdateMode skyboxUpdateMode;
		[Tooltip("User defined cubemap for the skybox reflections")]
		public Texture skyboxCustomCubemap;

		[Header("Reflection Sharpness")]
		[Min(0f), Tooltip("Ray dispersion with distance")]
		public float fuzzyness;
		[Tooltip("Makes sharpen reflections near objects")]
		public float contactHardening;
		[Tooltip("Uses any reflection script when rendering in deferred rendering path. Usually, when rendering in deferred, you don't need to add Reflections scripts to gameobjects to get reflections. However, some effects can be achieved on transparent objects like puddles by adding a Reflections script on them.")]
		public bool useReflectionsScripts;
		[Tooltip("In deferred, skips full screen deferred pass. This way you can just compute reflections on surfaces with Reflections scripts.")]
		public bool skipDeferredPass;

		/// <summary>
		/// Paired with stencilCompareFunction. Both are copied to and from the component whether or
		/// not stencilCheck is on, so a disabled stencil check keeps its last value for when it is
		/// re-enabled.
		/// </summary>
		public int stencilValue = 1;
		public UnityEngine.Rendering.CompareFunction stencilCompareFunction = UnityEngine.Rendering.CompareFunction.Equal;
     
		[Header("General Settings")]
		[Tooltip("Reflection multiplier")]
		[Range(0, 2f)]
		public float reflectionsMultiplier = 1;
		/// <summary>
		/// The 4 to 128 range is an Inspector slider limit. The Ultra preset below sets exactly the
		/// upper bound of 128.
		/// </summary>
		[Tooltip ("Max number of samples used during the raymarch loop")][Range(4, 128)]
		public int sampleCount = 16;
		[Tooltip ("Maximum reflection distance")]
		public float maxRayLength = 24;
		[Tooltip ("Assumed thickness of geometry in the depth buffer before binary search")]
		public float thickness = 0.2f;		
		[Tooltip ("Number of refinements steps when a reflection hit is found"), Range(0, 16)]
		public int binarySearchIterations = 6;
		[Tooltip ("Assumed thickness of geometry in the depth buffer after binary search"), Range(0.005f, 1)]
		public float thicknessFine = 0.05f;
		[Tooltip ("Jitter helps smoothing edges"), Range(0, 1f)]
		public float jitter = 0.3f;
		[Tooltip ("Minimum allowed thickness for any geometry."), Range(0.1f,1f)]
		public float thicknessMinimum = 0.16f;
		/// <summary>
		/// Assigning -1 to a LayerMask sets every bit, so by default all layers take part in the
		/// back-face depth pass.
		/// </summary>
		[Tooltip ("Which objects will be included in the back-faces depth pass")]
		public LayerMask computeBackFacesLayerMask = -1;
		/// <summary>
		/// Integer factor between 1 and 8 in the Inspector. The Fast preset uses 3 and the higher
		/// presets use 1 or 2.
		/// </summary>
		[Tooltip ("Downsampling multiplier applied to the final blurred reflections")][Range(1, 8)]
		public int downsampling = 1;
		[Min(0f), Tooltip ("Bias applied to depth checking. Increase if reflections desappear at the distance when downsampling is used")]
		public float depthBias  = 0.03f;
		[Tooltip ("Temporal filter response speed determines how fast the history buffer is discarded")]
		public float temporalFilterResponseSpeed = 1f;
		[Tooltip("Reflection max intensity")][Range(0f,1f)]
		public float reflectionsMaxIntensity = 1f;
		[Range(0f,1f), Tooltip("Reduces reflection based on view angle")]
		public float fresnel = .75f;
		[Tooltip("Reflection decay with distance to reflective point")]
		public float decay = 2f;
		[Min(0f), Tooltip("Power of the specular filter")]
		public float specularSoftenPower = 15f;
		[Tooltip("Resolution of the skybox snapshot cubemap. Usual values are 1024 or 2048.")]
		public SkyboxResolution skyboxResolution = SkyboxResolution._1024;
		[Tooltip("Time in seconds between each skybox snapshot. 0 = continuous.")]
		public float skyboxUpdateInterval = 3f;
		[Tooltip("Specify if skybox contribution should be added to deferred reflections, forward reflections (objects with reflections scripts) or both. Note that in deferred, skybox contribution could be visible through transparent objects so you may also want to uncomment the [ImageEffectOpaque] line in ShinySSRR.cs to ensure reflections are rendered before transparent objects.")]
		public SkyboxContributionPass skyboxContributionPass = SkyboxContributionPass.Forward;
		[Tooltip("Controls the attenuation range of effect on screen borders"), Range(0.5f, 2f)]
		public float vignetteSize = 1.1f;
		[Tooltip("Controls the attenuation gradient of effect on screen borders"), Range(0.1f, 10f)]
		public float vignettePower = 1.5f;
		[Range(0f,4f), Tooltip("Produces sharper reflections based on distance")]
		public float minimumBlur = .25f;
		[Tooltip("Downsampling multiplier applied to the blur"), Range(1, 8)]
		public int blurDownsampling = 1;
		/// <summary>
		/// Defaults to (1, 1), the same strength on both axes.
		/// </summary>
		[Tooltip("Custom directional blur strength")]
		public Vector2 blurStrength = Vector2.one;
		/// <summary>
		/// Like computeBackFacesLayerMask, -1 selects every layer by default.
		/// </summary>
		[Tooltip("Which reflections scripts can be used")]
		public LayerMask reflectionsScriptsLayerMask = -1;

		/// <summary>
		/// Pushes every setting stored in this profile onto the given component, field by field,
		/// and leaves the profile unchanged. The grouping matches CopyFrom, so any new setting has
		/// to be added to both methods or it will not travel in one direction. A null component
		/// throws NullReferenceException at the first assignment, before any field is written.
		/// </summary>
		public void ApplyTo(ShinySSRR ssr) {
			// General Settings:
	
			ssr.reflectionsMultiplier = reflectionsMultiplier;
			ssr.lowPrecision = lowPrecision;
			ssr.stopNaN = stopNaN;
			ssr.stencilCheck = stencilCheck;
			ssr.stencilValue = stencilValue;
			ssr.stencilCompareFunction = stencilCompareFunction;
			ssr.sampleCount = sampleCount;
			ssr.stepSize = stepSize;
			ssr.maxRayLength = maxRayLength;
			ssr.thickness = thickness;
			ssr.binarySearchIterations = binarySearchIterations;
			ssr.refineThickness = refineThickness;
			ssr.thicknessFine = thicknessFine;
			ssr.jitter = jitter;
			ssr.animatedJitter = animatedJitter;
			ssr.computeBackFaces = computeBackFaces;
			ssr.thicknessMinimum = thicknessMinimum;
			ssr.computeBackFacesLayerMask = computeBackFacesLayerMask;
			ssr.downsampling = downsampling;
			ssr.depthBias = depthBias;
			ssr.temporalFilter = temporalFilter;
			ssr.temporalFilterResponseSpeed = temporalFilterResponseSpeed;

			// Reflection Intensity:

			ssr.smoothnessThreshold = smoothnessThreshold;
			ssr.reflectionsMinIntensity = reflectionsMinIntensity;
			ssr.reflectionsMaxIntensity = reflectionsMaxIntensity;
			ssr.fresnel = fresnel;
			ssr.decay = decay;
			ssr.specularControl = specularControl;
			ssr.specularSoftenPower = specularSoftenPower;
			ssr.skyboxIntensity = skyboxIntensity;
			ssr.skyboxResolution = skyboxResolution;
			ssr.skyboxUpdateMode = skyboxUpdateMode;
			ssr.skyboxUpdateInterval = skyboxUpdateInterval;
			ssr.skyboxContributionPass = skyboxContributionPass;
			ssr.skyboxCustomCubemap = skyboxCustomCubemap;
			ssr.vignetteSize = vignetteSize;
			ssr.vignettePower = vignettePower;

			// Sharpness:

			ssr.fuzzyness = fuzzyness;
			ssr.contactHardening = contactHardening;
			ssr.minimumBlur = minimumBlur;
			ssr.blurDownsampling = blurDownsampling;
			ssr.blurStrength = blurStrength;

			// Misc:

			ssr.useReflectionsScripts = useReflectionsScripts;
			ssr.reflectionsScriptsLayerMask = reflectionsScriptsLayerMask;
			ssr.skipDeferredPass = skipDeferredPass;
		}

		/// <summary>
		/// The reverse of ApplyTo: overwrites every field of this profile with the component's
		/// current values, including the Inspector-hidden stepSize. Calling ApplyTo right after
		/// CopyFrom therefore writes back the component's own values field by field. A null
		/// component throws before any field is changed.
		/// </summary>
		public void CopyFrom(ShinySSRR ssr) {
			// General Settings:

			reflectionsMultiplier = ssr.reflectionsMultiplier;
			lowPrecision = ssr.lowPrecision;
			stopNaN = ssr.stopNaN;
			stencilCheck = ssr.stencilCheck;
			stencilValue = ssr.stencilValue;
			stencilCompareFunction = ssr.stencilCompareFunction;
			sampleCount = ssr.sampleCount;
			stepSize = ssr.stepSize;
			maxRayLength = ssr.maxRayLength;
			thickness = ssr.thickness;
			binarySearchIterations = ssr.binarySearchIterations;
			refineThickness = ssr.refineThickness;
			thicknessFine = ssr.thicknessFine;
			jitter = ssr.jitter;
			animatedJitter = ssr.animatedJitter;
			computeBackFaces = ssr.computeBackFaces;
			thicknessMinimum = ssr.thicknessMinimum;
			computeBackFacesLayerMask = ssr.computeBackFacesLayerMask;
			downsampling = ssr.downsampling;
			depthBias = ssr.depthBias;
			temporalFilter = ssr.temporalFilter;
			temporalFilterResponseSpeed = ssr.temporalFilterResponseSpeed;

			// Reflection Intensity:

			smoothnessThreshold = ssr.smoothnessThreshold;
			reflectionsMinIntensity = ssr.reflectionsMinIntensity;
			reflectionsMaxIntensity = ssr.reflectionsMaxIntensity;
			fresnel = ssr.fresnel;
			decay = ssr.decay;
			specularControl = ssr.specularControl;
			specularSoftenPower = ssr.specularSoftenPower;
			skyboxIntensity = ssr.skyboxIntensity;
			skyboxResolution = ssr.skyboxResolution;
			skyboxUpdateMode = ssr.skyboxUpdateMode;
			skyboxUpdateInterval = ssr.skyboxUpdateInterval;
			skyboxContributionPass = ssr.skyboxContributionPass;
			skyboxCustomCubemap = ssr.skyboxCustomCubemap;
			vignetteSize = ssr.vignetteSize;
			vignettePower = ssr.vignettePower;

			// Sharpness:

			fuzzyness = ssr.fuzzyness;
			contactHardening = ssr.contactHardening;
			minimumBlur = ssr.minimumBlur;
			blurDownsampling = ssr.blurDownsampling;
			blurStrength = ssr.blurStrength;

			// Misc:

			useReflectionsScripts = ssr.useReflectionsScripts;
			reflectionsScriptsLayerMask = ssr.reflectionsScriptsLayerMask;
			skipDeferredPass = ssr.skipDeferredPass;
		}

        /// <summary>
        /// Apply a raytracing preset
        /// </summary>
        /// <param name="preset">Preset to apply</param>
        public void ApplyRaytracingPreset(RaytracingPreset preset)
        {
            // There is no default branch, so a preset value not listed here leaves the profile
            // untouched. Each case sets only raymarch quality fields. Intensity, skybox, stencil,
            // blur and vignette settings keep whatever they already hold. Fields a case omits keep
            // their previous values too. For example, Fast then Medium leaves thickness at 0.5 and
            // jitter at 0.3, because Medium does not set them.
            switch (preset)
            {
                // Cheapest setting. It uses 16 samples over a short 6-unit ray, 4 refinement steps
                // and three-times downsampling, with every optional extra pass off.
                case RaytracingPreset.Fast:
                    sampleCount = 16;
                    maxRayLength = 6;
                    binarySearchIterations = 4;
                    downsampling = 3;
                    // Sets a thicker assumed geometry to go with downsampling 3. Later presets do
                    // not reset it, so choosing High after Fast keeps 0.5 instead of the field
                    // default of 0.2.
                    thickness = 0.5f; // avoid harsh contours w/ high downsampling
                    refineThickness = false;
                    jitter = 0.3f;
                    temporalFilter = false;
                    computeBackFaces = false;
                    break;
                // Sits between Fast and High. It sets 24 samples, a 12-unit ray, 5 refinements and
                // half resolution. Thickness, thicknessFine and jitter are left as they were.
                case RaytracingPreset.Medium:
                    sampleCount = 24;
                    maxRayLength = 12;
                    binarySearchIterations = 5;
                    downsampling = 2;
                    refineThickness = false;
                    temporalFilter = false;
                    computeBackFaces = false;
                    break;
                // Full resolution, with 48 samples over 24 units and 6 refinements. The ray length
                // matches the field default maxRayLength.
                case RaytracingPreset.High:
                    sampleCount = 48;
                    maxRayLength = 24;
                    binarySearchIterations = 6;
                    downsampling = 1;
                    refineThickness = false;
                    // Sets thicknessFine to the field default of 0.05, which undoes the 0.02 left
                    // behind by Superb or Ultra. Fast and Medium do not touch it.
                    thicknessFine = 0.05f;
                    temporalFilter = false;
                    computeBackFaces = false;
                    break;
                // First preset that turns on refineThickness and temporalFilter. Its tighter
                // thicknessFine of 0.02 is what refineThickness uses after the binary search.
                case RaytracingPreset.Superb:
                    sampleCount = 88;
                    maxRayLength = 48;
                    binarySearchIterations = 7;
                    downsampling = 1;
                    refineThickness = true;
                    thicknessFine = 0.02f;
                    temporalFilter = true;
                    computeBackFaces = false;
                    break;
                // Same as Superb, but with sampleCount at the slider maximum of 128, a 64-unit ray
                // and 8 refinements. It is the only preset that turns on computeBackFaces, which
                // adds the back-depth pre-pass described in that field's tooltip.
                case RaytracingPreset.Ultra:
                    sampleCount = 128;
                    maxRayLength = 64;
                    binarySearchIterations = 8;
                    downsampling = 1;
                    refineThickness = true;
                    thicknessFine = 0.02f;
                    temporalFilter = true;
                    computeBackFaces = true;
                    break;
            }
        }
	}
	}
