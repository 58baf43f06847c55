/*
 * Runs a GPU shallow-water simulation over a square domain centred on this component's transform
 * and feeds the result into the water system's LODs as shape (animated waves or water level), flow
 * and foam. A nested Input adapter is attached to the LOD input lists on enable. When the waves or
 * level LOD draws it, the simulation first advances by whole fixed time steps through ping-pong
 * render textures and then injects; the flow and foam draws read those textures as they stand.
 * Ground height and a blend mask are computed on the first update after allocation or release, and
 * again every update when the seabed is dynamic. In baked mode, stored textures are injected
 * through shared compute shaders instead, and a distance-based weight updated each late update
 * fades real-time injection out when the viewpoint is far away.
 */
namespace ValbeBex.Crest.ShallowWater
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Rendering;
    using ValbeBex.Crest.Internal;
    using ValbeBex.Crest.Utility;

    using Extensions = ValbeBex.Crest.Internal.Extensions;

    /// <summary>
    /// Adds shallow water simulation inside the water shape area.
    /// </summary>
    [AddComponentMenu("Crest/Inputs/Crest 5 Shallow Water")]
    public sealed class ShallowWaterSimulation : ManagedBehaviour<WaterRenderer>
    {
        /// <summary>
        /// Property IDs are resolved once and reused by every dispatch and material bind. The
        /// strings must match the names the compute shader and materials declare, or the bindings
        /// silently miss.
        /// </summary>
        private static class ShaderIDs
        {
            public static readonly int s_DomainWidth = Shader.PropertyToID("_Crest_DomainWidth");
            public static readonly int s_DomainOrigin = Shader.PropertyToID("_Crest_DomainOrigin");

            public static readonly int s_TexelSize = Shader.PropertyToID("_Crest_TexelSize");
            public static readonly int s_SimulationDeltaTime = Shader.PropertyToID("_Crest_SimulationDeltaTime");
            public static readonly int s_AddAdditionalWater = Shader.PropertyToID("_Crest_AddAdditionalWater");

            public static readonly int s_DrainWaterAtBoundaries = Shader.PropertyToID("_Crest_DrainWaterAtBoundaries");
            public static readonly int s_Friction = Shader.PropertyToID("_Crest_Friction");
            public static readonly int s_MaximumVelocity = Shader.PropertyToID("_Crest_MaximumVelocity");

            public static readonly int s_ShallowMinimumDepth = Shader.PropertyToID("_Crest_ShallowMinimumDepth");
            public static readonly int s_ShallowMaximumDepth = Shader.PropertyToID("_Crest_ShallowMaximumDepth");
            public static readonly int s_BlendPushUpStrength = Shader.PropertyToID("_Crest_BlendPushUpStrength");

            public static readonly int s_MacCormackAdvection = Shader.PropertyToID("_Crest_MacCormackAdvection");
            public static readonly int s_MacCormackAdvectionForHeight = Shader.PropertyToID("_Crest_MacCormackAdvectionForHeight");
            public static readonly int s_UpwindHeight = Shader.PropertyToID("_Crest_UpwindHeight");
            public static readonly int s_DepthLimiter = Shader.PropertyToID("_Crest_DepthLimiter");
            public static readonly int s_OvershootReductionStrength = Shader.PropertyToID("_Crest_OvershootReductionStrength");

            public static readonly int s_InjectLevel = Shader.PropertyToID("_Crest_InjectLevel");
            public static readonly int s_MarginWidth = Shader.PropertyToID("_Crest_MarginWidth");

            public static readonly int s_InjectionStrength = Shader.PropertyToID("_Crest_InjectionStrength");
            public static readonly int s_InjectionMaximum = Shader.PropertyToID("_Crest_InjectionMaximum");

            public static readonly int s_SampleFromDepthProbe = Shader.PropertyToID("_Crest_SampleFromDepthProbe");

            public static readonly int s_FoamBakeTarget = Shader.PropertyToID("_Crest_FoamBakeTarget");
            public static readonly int s_FlowBakeTarget = Shader.PropertyToID("_Crest_FlowBakeTarget");
            public static readonly int s_LevelBakeTarget = Shader.PropertyToID("_Crest_LevelBakeTarget");
            public static readonly int s_GroundHeightSource = Shader.PropertyToID("_Crest_GroundHeightSource");
            public static readonly int s_GroundHeightTarget = Shader.PropertyToID("_Crest_GroundHeightTarget");
            public static readonly int s_HeightSource = Shader.PropertyToID("_Crest_HeightSource");
            public static readonly int s_HeightTarget = Shader.PropertyToID("_Crest_HeightTarget");
            public static readonly int s_VelocityXSource = Shader.PropertyToID("_Crest_VelocityXSource");
            public static readonly int s_VelocityXTarget = Shader.PropertyToID("_Crest_VelocityXTarget");
            public static readonly int s_VelocityYSource = Shader.PropertyToID("_Crest_VelocityYSource");
            public static readonly int s_VelocityYTarget = Shader.PropertyToID("_Crest_VelocityYTarget");
            public static readonly int s_MaskSource = Shader.PropertyToID("_Crest_MaskSource");
            public static readonly int s_MaskTarget = Shader.PropertyToID("_Crest_MaskTarget");
            public static readonly int s_Height = Shader.PropertyToID("_Crest_Height");
            public static readonly int s_GroundHeight = Shader.PropertyToID("_Crest_GroundHeight");
            public static readonly int s_VelocityX = Shader.PropertyToID("_Crest_VelocityX");
            public static readonly int s_VelocityY = Shader.PropertyToID("_Crest_VelocityY");

            public static readonly int s_ShapeTarget = Shader.PropertyToID("_Crest_ShapeTarget");
            public static readonly int s_LevelTarget = Shader.PropertyToID("_Crest_LevelTarget");
            public static readonly int s_FlowTarget = Shader.PropertyToID("_Crest_FlowTarget");
            public static readonly int s_FoamTarget = Shader.PropertyToID("_Crest_FoamTarget");

            /// <summary>
            /// Named temporaries are shared by Execute, ExpandEdge and PopulateGroundHeight. The
            /// same ID serves both as the name passed to GetTemporaryRT and, through implicit
            /// conversion, as a RenderTargetIdentifier for binding and copying.
            /// </summary>
            public static readonly int s_Temporary0 = Shader.PropertyToID("_Crest_Temporary0");
            public static readonly int s_Temporary1 = Shader.PropertyToID("_Crest_Temporary1");
        }

        [SerializeField, HideInInspector]
        int _Version;

        /// <summary>
        /// Preconfigures the simulation for a specific use case. Requires resetting the simulation.
        /// </summary>
        [Tooltip("Preconfigures the simulation for a specific use case. Requires resetting the simulation.")]
        [SerializeField]
        ShallowWaterSimulationPreset _Preset;

        /// <summary>
        /// Recompute ground heights every frame. Only enable this if terrain used by water system changes at runtime.
        /// </summary>
        [Tooltip("Recompute ground heights every frame. Only enable this if terrain used by water system changes at runtime.")]
        [SerializeField]
        bool _DynamicSeabed;

        /// <summary>
        /// Adds meters of additional water into the simulation domain on initialization. Requires resetting the simulation.
        /// </summary>
        [Tooltip("Adds meters of additional water into the simulation domain on initialization. Requires resetting the simulation.")]
        [SerializeField]
        float _AdditionalWater;

        /// <summary>
        /// Whether to use the baked textures. Only supported by water level.
        /// </summary>
        [Tooltip("Whether to use the baked textures. Only supported by water level.")]
        [SerializeField]
        internal ShallowWaterSimulationMode _Mode;

        /// <summary>
        /// The baked texture for water level.
        /// </summary>
        [Tooltip("The baked texture for water level.")]
        [SerializeField]
        Texture2D _LevelTexture;

        /// <summary>
        /// Inform water how much this input will displace the water surface vertically. This is used for culling water tiles.
        /// </summary>
        [Tooltip("Inform water how much this input will displace the water surface vertically. This is used for culling water tiles.")]
        [SerializeField]
        float _MaximumDisplacementVertical;

        /// <summary>
        /// The baked texture for flow.
        /// </summary>
        [Tooltip("The baked texture for flow.")]
        [SerializeField]
        Texture2D _FlowTexture;

        /// <summary>
        /// The baked texture for foam.
        /// </summary>
        [Tooltip("The baked texture for foam.")]
        [SerializeField]
        Texture2D _FoamTexture;

        /// <summary>
        /// The width of the simulation area (m). Enable gizmos to see a wireframe outline of the domain. Requires resetting the simulation.
        /// </summary>
        /// <remarks>
        /// Retrieve gizmo rectangle with <see cref="Rect"/>.
        /// </remarks>
        [Tooltip("The width of the simulation area (m). Enable gizmos to see a wireframe outline of the domain. Requires resetting the simulation.")]
        [SerializeField]
        internal float _Width = 64f;
        /// <summary>
        /// The depth of the water in the shallow water simulation (m). Any underwater surfaces deeper than this depth will not influence the sim. Large values can
        /// lead to instabilities / jitter in the result. Requires resetting the simulation.
        /// </summary>
        [Tooltip("The depth of the water in the shallow water simulation (m). Any underwater surfaces deeper than this depth will not influence the sim. Large values can lead to instabilities / jitter in the result. Requires resetting the simulation.")]
        [SerializeField]
        float _Depth = 2f;
        /// <summary>
        /// Places the simulation at sea level. Requires resetting the simulation.
        /// </summary>
        [Tooltip("Places the simulation at sea level. Requires resetting the simulation.")]
        [SerializeField]
        bool _PlaceAtSeaLevel = true;

        /// <summary>
        /// Friction applied to water to prevent dampen velocities.
        /// </summary>
        [Tooltip("Friction applied to water to prevent dampen velocities.")]
        [SerializeField]
        float _Friction = 0.02f;

        /// <summary>
        /// If disabled then data will come from the LODs which will have precision losses depending on camera position. Only disable if necessary.
        /// Requires resetting the simulation.
        /// </summary>
        [Tooltip("If disabled then data will come from the LODs which will have precision losses depending on camera position. Only disable if necessary. Requires resetting the simulation.")]
        [SerializeField]
        internal bool _SampleDepthProbeDirectly = true;

        /// <summary>
        /// Rate at which to remove water at the boundaries of the domain, useful for preventing buildup of water when simulating shoreline waves.
        /// </summary>
        [Tooltip("Rate at which to remove water at the boundaries of the domain, useful for preventing buildup of water when simulating shoreline waves.")]
        [SerializeField]
        float _DrainWaterAtBoundaries = -0.01f;

        /// <summary>
        /// The minimum and maximum depth for blending (m). When the
        /// water depth is outside than this value, animated waves will not contribute at all, water shape will come purely from this simulation. Negative depths
        /// are valid and occur when surfaces are above sea level.
        /// </summary>
        [Tooltip("The minimum and maximum depth for blending (m). When the water depth is outside than this value, animated waves will not contribute at all, water shape will come purely from this simulation. Negative depths are valid and occur when surfaces are above sea level.")]
        [SerializeField]
        Vector2 _BlendDepthRange = new(0f, 4f);
        /// <summary>
        /// The intensity at which waves inject water into the simulation.
        /// </summary>
        [Tooltip("The intensity at which waves inject water into the simulation.")]
        [SerializeField]
        float _BlendPushUpStrength = 0.1f;

        /// <summary>
        /// Disable simulation when viewpoint far from domain.
        /// </summary>
        [Tooltip("Disable simulation when viewpoint far from domain.")]
        [SerializeField]
        bool _EnableDistanceCulling = true;
        /// <summary>
        /// Disable simulation if viewpoint (main camera or Viewpoint transform set on OceanRenderer component) is more than this distance outside simulation domain.
        /// </summary>
        [Tooltip("Disable simulation if viewpoint (main camera or Viewpoint transform set on OceanRenderer component) is more than this distance outside simulation domain.")]
        [SerializeField]
        float _CullDistance = 75f;
        /// <summary>
        /// The speed of the transition to its culled state.
        /// </summary>
        [Tooltip("The speed of the transition to its culled state.")]
        [SerializeField]
        float _CullTransitionSpeed = 0.5f;

        /// <summary>
        /// Time step used for simulation (s). Smaller values can make simulation more stable but requires more runtime computation.
        /// </summary>
        [Tooltip("Time step used for simulation (s). Smaller values can make simulation more stable but requires more runtime computation.")]
        [SerializeField]
        float _TimeStep = 0.01f;
        /// <summary>
        /// Stability measure - limits velocities. Default 0.5.
        /// </summary>
        [Tooltip("Stability measure - limits velocities. Default 0.5.")]
        [SerializeField]
        float _CourantNumber = 0.5f;
        /// <summary>
        /// Overshoot is artifacts where the water will spike sharply.
        /// </summary>
        [Tooltip("Overshoot is artifacts where the water will spike sharply.")]
        [SerializeField]
        float _OvershootReductionStrength = 0.25f;
        /// <summary>
        /// Simulation resolution; width of simulation grid cell (m). Smaller values will increase resolution but take more computation time and memory, and may
        /// lead to instabilities for small values. Requires resetting the simulation.
        /// </summary>
        [Tooltip("Simulation resolution; width of simulation grid cell (m). Smaller values will increase resolution but take more computation time and memory, and may lead to instabilities for small values. Requires resetting the simulation.")]
        [SerializeField]
        float _TexelSize = 0.0625f;
        /// <summary>
        /// Maximum resolution of simulation grid. Safety limit to avoid simulation using large amount of video memory. Requires resetting the simulation.
        /// </summary>
        [Tooltip("Maximum resolution of simulation grid. Safety limit to avoid simulation using large amount of video memory. Requires resetting the simulation.")]
        [SerializeField]
        int _MaximumResolution = 1024;

        /// <summary>
        /// Filters the shape prior to rendering to smooth out sharp features. Always enabled when baking.
        /// </summary>
        [Tooltip("Filters the shape prior to rendering to smooth out sharp features. Always enabled when baking.")]
        [SerializeField]
        bool _BlurShapeForRender = true;

        /// <summary>
        /// Filters the mask.
        /// </summary>
        [SerializeField, Tooltip("Filters the mask.")]
        int _BlurMaskIterations = 10;

        /// <summary>
        /// Adds a margin around the water level to prevent water from degenerating at a distance and prevents water wall creep (px).
        /// </summary>
        [Tooltip("Adds a margin around the water level to prevent water from degenerating at a distance and prevents water wall creep (px).")]
        [SerializeField]
        bool _WaterEdgeMargin = true;
        /// <summary>
        /// Width of the margin. The default is the optimal width.
        /// </summary>
        [SerializeField, Tooltip("Width of the margin. The default is the optimal width.")]
        int _WaterEdgeMarginWidth = 4;
        /// <summary>
        /// Adds a margin around the water level to prevent water from degenerating at a distance and prevents water wall creep (px). Will use the larger value
        /// of the two.
        /// </summary>
        [Tooltip("Adds a margin around the water level to prevent water from degenerating at a distance and prevents water wall creep (px). Will use the larger value of the two.")]
        [SerializeField]
        int _WaterEdgeMarginBakedWidth = 32;

        /// <summary>
        /// Add the resulting shape to the water system. If blending data from waves or height then use Waves or Level respectively. Requires resetting the simulation.
        /// </summary>
        [Tooltip("Add the resulting shape to the water system. If blending data from waves or height then use Waves or Level respectively. Requires resetting the simulation.")]
        [SerializeField]
        internal ShallowWaterSimulationInjection _InjectShape = ShallowWaterSimulationInjection.Waves;

        /// <summary>
        /// Adds padding so that simulation edge can overlap with height inputs without causing a seam (m).
        /// </summary>
        [Tooltip("Adds padding so that simulation edge can overlap with height inputs without causing a seam (m).")]
        [SerializeField]
        float _PaddingWidth = 2f;

        /// <summary>
        /// Add the resulting flow velocities to the water system.
        /// </summary>
        [Tooltip("Add the resulting flow velocities to the water system.")]
        [SerializeField]
        internal bool _InjectFlow = true;
        /// <summary>
        /// The flow multiplier is sent only by the real-time flow injection; the baked flow path
        /// ignores it.
        /// </summary>
        [Tooltip("Multiplies flow output to scale when injecting.")]
        [SerializeField]
        float _FlowStrength = 1f;

        /// <summary>
        /// Add the resulting foam to the water system.
        /// </summary>
        [Tooltip("Add the resulting foam to the water system.")]
        [SerializeField]
        internal bool _InjectFoam = true;
        /// <summary>
        /// The foam multiplier is sent only by the real-time foam injection; the baked foam path
        /// ignores it.
        /// </summary>
        [Tooltip("Multiplies foam output to scale when injecting.")]
        [SerializeField]
        float _FoamStrength = 1f;

        /// <summary>
        /// Debug switches are read by Execute and the Draw helpers to skip or force individual
        /// stages of the simulation and injection.
        /// </summary>
        [System.Serializable]
        internal sealed class DebugFields
        {
            [SerializeField]
            public bool _SkipUpdate;
            [SerializeField]
            public bool _SkipUpdateHeight;
            [SerializeField]
            public bool _SkipUpdateVelocities;
            [SerializeField]
            public bool _SkipAdvect;
            [SerializeField]
            public bool _SkipAdvectHeights;
            /// <summary>
            /// This master switch turns off the MacCormack, MacCormack-for-height, upwind height
            /// and depth limiter flags sent to the shader. It does not affect overshoot reduction,
            /// which has its own switch.
            /// </summary>
            [SerializeField]
            public bool _DisableStabilityImprovements;
            [SerializeField]
            public bool _DisableMacCormackScheme;
            [SerializeField]
            public bool _DisableMacCormackSchemeForHeight;
            [SerializeField]
            public bool _DisableUpwindHeight;
            [SerializeField]
            public bool _DisableDepthLimiter;
            [SerializeField, Tooltip("Overshoot is artifacts where the water will spike sharply.")]
            public bool _DisableOvershootReduction;
            /// <summary>
            /// Forces allocation in Initialize and makes DrawWaves and DrawLevel run Execute even
            /// in baked mode.
            /// </summary>
            [SerializeField, Tooltip("Useful for rebaking.")]
            public bool _AlwaysExecuteSimulation;
            /// <summary>
            /// DrawWaves and DrawLevel still run Execute before checking this switch, so the
            /// simulation keeps advancing while nothing is written to the shape or level target.
            /// </summary>
            [SerializeField]
            public bool _SkipInjectShape;
            [SerializeField]
            public bool _ShowSimulationData;
        }
        [SerializeField]
        internal DebugFields _Debug = new DebugFields();

        /// <summary>
        /// Height ping-pong pair. After Execute, _Height1 holds the latest simulated state carried
        /// into the next frame. _Height0 holds the blurred and edge-processed height that DrawWaves
        /// and DrawLevel inject.
        /// </summary>
        internal RenderTexture _Height0;
        internal RenderTexture _Height1;
        /// <summary>
        /// Velocity components live in persistent textures that carry state between frames. They
        /// are created with mips, which Execute regenerates after the step loop.
        /// </summary>
        internal RenderTexture _VelocityX;
        internal RenderTexture _VelocityY;
        /// <summary>
        /// The mask and ground height are written only by PopulateGroundHeight and are read by the
        /// height update, finalize, edge and injection passes.
        /// </summary>
        internal RenderTexture _Mask;
        internal RenderTexture _GroundHeight;

        /// <summary>
        /// The compute shader and all kernel indices are looked up once in Allocate. A null shader
        /// therefore means Allocate has not yet run, which Enabled treats as disabled in real-time
        /// mode.
        /// </summary>
        ComputeShader _ComputeShader;
        int _KernelInitialize;
        int _KernelInitializeGroundHeight;
        int _KernelAdvect;
        int _KernelUpdateHeight;
        int _KernelHeightOvershootReduction;
        int _KernelUpdateVelocity;
        int _KernelBlurHeight;
        int _KernelBlur;
        int _KernelMaskEdge;
        int _KernelExpandEdge;
        int _KernelFinalizeHeight;
        int _KernelInjectShape;
        int _KernelInjectLevel;
        int _KernelInjectFoam;
        int _KernelInjectFlow;
        int _KernelBakeFoam;
        int _KernelBakeFlow;
        int _KernelBakeLevel;

        /// <summary>
        /// Accumulates frame time not yet simulated. Because Execute rounds the step count up, this
        /// can go negative and carry the overshoot forward. With 0.016 s frames and a 0.01 s step,
        /// it goes 0.016, then 2 steps leave -0.004, then 0.012 gives 2 steps leaving -0.008, then
        /// 0.008 gives 1 step leaving -0.002.
        /// </summary>
        float _TimeToSimulate;
        /// <summary>
        /// When set, the next Execute repopulates ground height and mask; PopulateGroundHeight
        /// clears it.
        /// </summary>
        bool _UpdateGroundHeight;
        /// <summary>
        /// Found on the same GameObject by Allocate, and only when direct depth probe sampling is
        /// on.
        /// </summary>
        internal DepthProbe _DepthProbe;

        /// <summary>
        /// Registry of initialized instances in registration order, used by Get. Initialize removes
        /// before adding so re-enabling never duplicates an entry.
        /// </summary>
        static readonly List<ShallowWaterSimulation> s_Instances = new();
        bool _Allocated;
        /// <summary>
        /// Starts true and is set again by Release. While it is true, the next Execute computes
        /// ground height and the initial height and velocity state before stepping.
        /// </summary>
        bool _FirstUpdate = true;
        Input _Input;

        /// <summary>
        /// Stays -1 until UpdateResolution runs. The textures are square with this side length.
        /// </summary>
        internal int Resolution { get; private set; } = -1;
        /// <summary>
        /// Culling fade factor in 0..1. Enabled treats zero as off, and real-time injection
        /// multiplies by it.
        /// </summary>
        float _Weight = 1f;

        /// <summary>
        /// Read only in Execute's first-update block and clamped to zero or more. A change takes
        /// effect after ResetSimulation, whose Release call sets the first-update flag again.
        /// </summary>
        public float AdditionalWater
        {
            set => _AdditionalWater = value;
            get => _AdditionalWater;
        }

        /// <summary>
        /// x and y are sent as the minimum and maximum blend depth to the ground height kernel.
        /// They therefore apply only when ground heights are repopulated: on the first update,
        /// every update with a dynamic seabed, or when the update flag is set.
        /// </summary>
        public Vector2 BlendDepthRange
        {
            set => _BlendDepthRange = value;
            get => _BlendDepthRange;
        }

        /// <summary>
        /// Sent to the compute shader on every Execute, so changes apply on the next simulated
        /// frame.
        /// </summary>
        public float BlendPushUpStrength
        {
            set => _BlendPushUpStrength = value;
            get => _BlendPushUpStrength;
        }

        /// <summary>
        /// Number of mask blur passes in PopulateGroundHeight. Zero or a negative count skips the
        /// blur and its temporary texture entirely.
        /// </summary>
        public int BlurMaskIterations
        {
            set => _BlurMaskIterations = value;
            get => _BlurMaskIterations;
        }

        /// <summary>
        /// Decides whether Execute blurs _Height1 into _Height0 and which texture the edge or
        /// finalize pass reads from.
        /// </summary>
        public bool BlurShapeForRender
        {
            set => _BlurShapeForRender = value;
            get => _BlurShapeForRender;
        }

        /// <summary>
        /// Scales the velocity cap computed in Execute as Courant number times cell width divided
        /// by time step.
        /// </summary>
        public float CourantNumber
        {
            set => _CourantNumber = value;
            get => _CourantNumber;
        }

        /// <summary>
        /// Added to half the domain width to form the culling radius around the transform.
        /// </summary>
        public float CullDistance
        {
            set => _CullDistance = value;
            get => _CullDistance;
        }

        /// <summary>
        /// Weight change per second in Culling. At 0.5, a full fade from 1 to 0 takes two seconds.
        /// </summary>
        public float CullTransitionSpeed
        {
            set => _CullTransitionSpeed = value;
            get => _CullTransitionSpeed;
        }

        /// <summary>
        /// Subtracted from the origin height each time Origin is read, and Execute sends Origin
        /// every frame.
        /// </summary>
        public float Depth
        {
            set => _Depth = value;
            get => _Depth;
        }

        /// <summary>
        /// Sent to the compute shader on every Execute.
        /// </summary>
        public float DrainWaterAtBoundaries
        {
            set => _DrainWaterAtBoundaries = value;
            get => _DrainWaterAtBoundaries;
        }

        /// <summary>
        /// When true, Execute repopulates ground height and mask, including the mask blur, every
        /// simulated frame.
        /// </summary>
        public bool DynamicSeabed
        {
            set => _DynamicSeabed = value;
            get => _DynamicSeabed;
        }

        /// <summary>
        /// Ignored in baked mode, where Culling always sets the weight to 1.
        /// </summary>
        public bool EnableDistanceCulling
        {
            set => _EnableDistanceCulling = value;
            get => _EnableDistanceCulling;
        }

        /// <summary>
        /// Used only by real-time flow injection.
        /// </summary>
        public float FlowStrength
        {
            set => _FlowStrength = value;
            get => _FlowStrength;
        }

        /// <summary>
        /// Used only in baked mode. When null, DrawFlow returns false and no flow is injected.
        /// </summary>
        public Texture2D FlowTexture
        {
            set => _FlowTexture = value;
            get => _FlowTexture;
        }

        public float FoamStrength
        {
            set => _FoamStrength = value;
            get => _FoamStrength;
        }

        /// <summary>
        /// Used only in baked mode. When null, DrawFoam returns false and no foam is injected.
        /// </summary>
        public Texture2D FoamTexture
        {
            set => _FoamTexture = value;
            get => _FoamTexture;
        }

        /// <summary>
        /// Sent to the compute shader on every Execute.
        /// </summary>
        public float Friction
        {
            set => _Friction = value;
            get => _Friction;
        }

        /// <summary>
        /// Checked by DrawFlow, and in baked mode also by Enabled, which then requires the shared
        /// flow resource to exist.
        /// </summary>
        public bool InjectFlow
        {
            set => _InjectFlow = value;
            get => _InjectFlow;
        }

        /// <summary>
        /// Checked by DrawFoam, and in baked mode also by Enabled, which then requires the shared
        /// foam resource to exist.
        /// </summary>
        public bool InjectFoam
        {
            set => _InjectFoam = value;
            get => _InjectFoam;
        }

        /// <summary>
        /// The Draw helpers read this immediately. Membership of the waves or level input list only
        /// changes in Initialize and ResetSimulation.
        /// </summary>
        public ShallowWaterSimulationInjection InjectShape
        {
            set => _InjectShape = value;
            get => _InjectShape;
        }

        /// <summary>
        /// Used only by baked level injection. When null, DrawLevel returns false.
        /// </summary>
        public Texture2D LevelTexture
        {
            set => _LevelTexture = value;
            get => _LevelTexture;
        }

        /// <summary>
        /// Reported to the water renderer from UpdateShape only when greater than zero.
        /// </summary>
        public float MaximumDisplacementVertical
        {
            set => _MaximumDisplacementVertical = value;
            get => _MaximumDisplacementVertical;
        }

        /// <summary>
        /// Caps Resolution in UpdateResolution, so it takes effect on the next ResetSimulation or
        /// Initialize.
        /// </summary>
        public int MaximumResolution
        {
            set => _MaximumResolution = value;
            get => _MaximumResolution;
        }

        /// <summary>
        /// Initialize decides from the mode whether to allocate. Switching to real-time after a
        /// baked start without allocation leaves the compute shader null, so Enabled stays false
        /// until Allocate runs.
        /// </summary>
        public ShallowWaterSimulationMode Mode
        {
            set => _Mode = value;
            get => _Mode;
        }

        /// <summary>
        /// Sent every Execute and used by the overshoot reduction kernel unless that stage is
        /// switched off in the debug fields.
        /// </summary>
        public float OvershootReductionStrength
        {
            set => _OvershootReductionStrength = value;
            get => _OvershootReductionStrength;
        }

        /// <summary>
        /// Sent as the margin width only for real-time injection into water level.
        /// </summary>
        public float PaddingWidth
        {
            set => _PaddingWidth = value;
            get => _PaddingWidth;
        }

        /// <summary>
        /// Read by Origin to choose whether the domain's height follows the water renderer or the
        /// transform.
        /// </summary>
        public bool PlaceAtSeaLevel
        {
            set => _PlaceAtSeaLevel = value;
            get => _PlaceAtSeaLevel;
        }

        public ShallowWaterSimulationPreset Preset
        {
            // The assignment inside the argument list runs after the old value is read as the
            // first argument. SetPreset therefore receives the previous and new presets, and the
            // field already holds the new one.
            set => SetPreset(_Preset, _Preset = value);
            get => _Preset;
        }

        /// <summary>
        /// The depth probe component is looked up only in Allocate, so turning this on later needs
        /// ResetSimulation to find it.
        /// </summary>
        public bool SampleDepthProbeDirectly
        {
            set => _SampleDepthProbeDirectly = value;
            get => _SampleDepthProbeDirectly;
        }

        /// <summary>
        /// Used only to compute Resolution. The shader receives the width divided by the actual
        /// resolution instead, which differs when the maximum resolution caps it.
        /// </summary>
        public float TexelSize
        {
            set => _TexelSize = value;
            get => _TexelSize;
        }

        /// <summary>
        /// Execute raises values below 0.001 to 0.001 and writes the clamped value back to the
        /// field.
        /// </summary>
        public float TimeStep
        {
            set => _TimeStep = value;
            get => _TimeStep;
        }

        public bool WaterEdgeMargin
        {
            set => _WaterEdgeMargin = value;
            get => _WaterEdgeMargin;
        }

        public int WaterEdgeMarginBakedWidth
        {
            set => _WaterEdgeMarginBakedWidth = value;
            get => _WaterEdgeMarginBakedWidth;
        }

        /// <summary>
        /// Number of edge expansion passes in ExpandEdge when the water edge margin is on.
        /// </summary>
        public int WaterEdgeMarginWidth
        {
            set => _WaterEdgeMarginWidth = value;
            get => _WaterEdgeMarginWidth;
        }

        /// <summary>
        /// Rect, Origin users and Culling use a new width at once, but the textures keep their
        /// resolution until ResetSimulation recomputes it.
        /// </summary>
        public float Width
        {
            set => _Width = value;
            get => _Width;
        }

        /// <summary>
        /// Returns the first registered instance whose domain overlaps the given rectangle, in
        /// registration order, or null when none does.
        /// </summary>
        internal static ShallowWaterSimulation Get(Rect rect)
        {
            foreach (var instance in s_Instances)
            {
                if (instance.Rect.Overlaps(rect))
                {
                    return instance;
                }
            }
            return null;
        }

        /// <summary>
        /// Clears the static registry at subsystem registration, so instances from an earlier play
        /// session are not kept in the list.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnDomainReload()
        {
            s_Instances.Clear();
        }

        internal ShallowWaterSimulationInjection DisplacementTarget => _InjectShape;

        /// <summary>
        /// X and z come from the transform. Y is the water renderer's height when level LOD is off
        /// or sea-level placement is on, otherwise the transform's height, and the depth is then
        /// subtracted. With water at y 0 and depth 2, origin y is -2. Without a water renderer, the
        /// raw position is returned with no depth offset.
        /// </summary>
        internal Vector3 Origin
        {
            get
            {
                var position = transform.position;

                var water = WaterRenderer.Instance;

                if (water == null)
                {
                    return position;
                }

                // Levels are positionally independent so ignore if level is enabled.
                if (!water.LevelLod.Enabled || _PlaceAtSeaLevel)
                {
                    position.y = water.transform.position.y;
                }

                position.y -= _Depth;
                return position;
            }
        }

        /// <summary>
        /// The number of cells is the width divided by the cell size, rounded up and capped. The
        /// default 64 / 0.0625 gives 1024. A width of 100 gives 1600, which is capped to 1024, so
        /// the cell size Execute uses becomes 100 / 1024, about 0.098 m.
        /// </summary>
        void UpdateResolution()
        {
            Resolution = Mathf.CeilToInt(_Width / _TexelSize);
            Resolution = Mathf.Min(Resolution, _MaximumResolution);
        }

        /// <summary>
        /// Allocates render textures and the like. Is possibly expensive.
        /// </summary>
        void Allocate()
        {
            // Kernel indices are resolved only on the first allocation, since the shader reference
            // does not change afterwards.
            if (_ComputeShader == null)
            {
                _ComputeShader = WaterResources.Instance.Compute._UpdateSWS;
                _KernelInitialize = _ComputeShader.FindKernel("CrestInitialize");
                _KernelInitializeGroundHeight = _ComputeShader.FindKernel("CrestInitializeGroundHeight");
                _KernelAdvect = _ComputeShader.FindKernel("CrestAdvect");
                _KernelUpdateHeight = _ComputeShader.FindKernel("CrestUpdateHeight");
                _KernelHeightOvershootReduction = _ComputeShader.FindKernel("CrestHeightOvershootReduction");
                _KernelUpdateVelocity = _ComputeShader.FindKernel("CrestUpdateVelocity");
                _KernelBlurHeight = _ComputeShader.FindKernel("CrestBlurHeight");
                _KernelBlur = _ComputeShader.FindKernel("CrestBlur");
                _KernelMaskEdge = _ComputeShader.FindKernel("CrestMaskEdge");
                _KernelExpandEdge = _ComputeShader.FindKernel("CrestExpandEdge");
                _KernelFinalizeHeight = _ComputeShader.FindKernel("CrestFinalizeHeight");
                _KernelInjectShape = _ComputeShader.FindKernel("CrestInjectShape");
                _KernelInjectLevel = _ComputeShader.FindKernel("CrestInjectLevel");
                _KernelInjectFlow = _ComputeShader.FindKernel("CrestInjectFlow");
                _KernelInjectFoam = _ComputeShader.FindKernel("CrestInjectFoam");
                _KernelBakeFoam = _ComputeShader.FindKernel("CrestBakeFoam");
                _KernelBakeFlow = _ComputeShader.FindKernel("CrestBakeFlow");
                _KernelBakeLevel = _ComputeShader.FindKernel("CrestBakeLevel");
            }

            // Only using DepthProbe directly if it is on the simulation.
            if (_SampleDepthProbeDirectly)
            {
                TryGetComponent(out _DepthProbe);
            }

            // Single-channel float textures with random write so compute kernels can write them.
            // This descriptor leaves mips off, so its mip count only matters for the copy below.
            var rtd = new RenderTextureDescriptor
            {
                height = Resolution,
                width = Resolution,
                dimension = TextureDimension.Tex2D,
                volumeDepth = 1,
                colorFormat = RenderTextureFormat.RFloat,
                enableRandomWrite = true,
                msaaSamples = 1,
                mipCount = 2,
            };

            // A struct copy, so enabling mips here does not change rtd. Only the velocity textures
            // get mips, and they are generated manually at the end of Execute.
            var data = rtd;
            data.useMipMap = true;
            data.autoGenerateMips = false;

            // All six textures share the same square resolution, which the dispatch group counts
            // and texel size calculations depend on.
            Helpers.SafeCreateRenderTexture("_CrestGroundHeight", ref _GroundHeight, rtd);
            Helpers.SafeCreateRenderTexture("_CrestHeight0", ref _Height0, rtd);
            Helpers.SafeCreateRenderTexture("_CrestHeight1", ref _Height1, rtd);
            Helpers.SafeCreateRenderTexture("_CrestVelocityX", ref _VelocityX, data);
            Helpers.SafeCreateRenderTexture("_CrestVelocityY", ref _VelocityY, data);
            Helpers.SafeCreateRenderTexture("_CrestMask", ref _Mask, rtd);

            _Allocated = true;
        }

        /// <summary>
        /// Deallocate. Call on script destroy to free up GPU resources.
        /// </summary>
        void Release()
        {
            // Frees GPU memory but keeps the texture objects. Resetting the first-update flag
            // makes the next Execute rebuild ground height and initial state.
            if (_Height0 != null)
            {
                _Height0.Release();
            }
            if (_Height1 != null)
            {
                _Height1.Release();
            }
            if (_VelocityX != null)
            {
                _VelocityX.Release();
            }
            if (_VelocityY != null)
            {
                _VelocityY.Release();
            }
            if (_GroundHeight != null)
            {
                _GroundHeight.Release();
            }
            if (_Mask != null)
            {
                _Mask.Release();
            }

            _FirstUpdate = true;
        }

        /// <summary>
        /// Destroys the texture objects themselves; OnDestroy calls it after Release.
        /// </summary>
        void Destroy()
        {
            Helpers.Destroy(_Height0);
            Helpers.Destroy(_Height1);
            Helpers.Destroy(_VelocityX);
            Helpers.Destroy(_VelocityY);
            Helpers.Destroy(_GroundHeight);
            Helpers.Destroy(_Mask);
        }

        public void ResetSimulation()
        {
            // Release frees the GPU memory and Allocate recreates it at the current resolution. The
            // flag set by Release reinitializes the state on the next update.
            Release();
            UpdateResolution();
            Allocate();

            // A changed injection moves the input to the matching LOD.
            if (isActiveAndEnabled)
            {
                // Detaching from both lists handles whichever list held the input before, so the
                // input ends up in exactly the one that matches the current injection. When
                // inactive, Initialize does the attaching on the next enable.
                ILodInput.Detach(_Input, AnimatedWavesLod.s_Inputs);
                ILodInput.Detach(_Input, LevelLod.s_Inputs);
                ILodInput.Attach(_Input, _InjectShape == ShallowWaterSimulationInjection.Waves ? AnimatedWavesLod.s_Inputs : LevelLod.s_Inputs);
            }
        }

        /// <summary>
        /// Writes the starting height into _Height1 and the starting velocities, reading the ground
        /// height. PopulateGroundHeight must run first in the same buffer. Groups of 8 by 8 are
        /// rounded up: 1024 gives 128 groups, and 1001 gives 126 groups, covering 1008 cells.
        /// </summary>
        void InitializeSimulation(CommandBuffer buffer)
        {
            var wrapper = new PropertyWrapperCompute(buffer, _ComputeShader, _KernelInitialize);
            wrapper.SetTexture(ShaderIDs.s_GroundHeightSource, _GroundHeight);
            wrapper.SetTexture(ShaderIDs.s_HeightTarget, _Height1);
            wrapper.SetTexture(ShaderIDs.s_VelocityXTarget, _VelocityX);
            wrapper.SetTexture(ShaderIDs.s_VelocityYTarget, _VelocityY);
            wrapper.Dispatch((_Height1.width + 7) / 8, (_Height1.height + 7) / 8, 1);
        }

        /// <summary>
        /// Advances the simulation for the frame's elapsed time and prepares the height to inject.
        /// It initializes on first use, sets per-frame uniforms, optionally repopulates ground
        /// height, runs a whole number of fixed steps of advect, height update, overshoot reduction
        /// and velocity update, then blurs and edge-processes into _Height0. It is called from
        /// DrawWaves or DrawLevel, and the debug skip switch turns it into a no-op.
        /// </summary>
        void Execute(WaterRenderer water, CommandBuffer buffer)
        {
            if (_Debug._SkipUpdate)
            {
                return;
            }

            buffer.BeginSample("SWS");

            // Init data on first update
            if (_FirstUpdate)
            {
                // These uniforms are set before the ground height and initialize dispatches queued
                // just below. The cell size is the width divided by the actual texture width, so a
                // capped resolution yields the real cell size.
                var wrapper = new PropertyWrapperCompute(buffer, _ComputeShader, 0);
                wrapper.SetInteger(Crest.ShaderIDs.s_Resolution, _GroundHeight.width);
                wrapper.SetVector(ShaderIDs.s_DomainOrigin, Origin);
                wrapper.SetFloat(ShaderIDs.s_DomainWidth, _Width);
                wrapper.SetFloat(ShaderIDs.s_TexelSize, _Width / _GroundHeight.width);
                wrapper.SetFloat(ShaderIDs.s_AddAdditionalWater, Mathf.Max(0, _AdditionalWater));

                // Populate initial ground height and wavefront mask
                PopulateGroundHeight(buffer);

                // Copies into current height texture
                InitializeSimulation(buffer);

                _FirstUpdate = false;
            }

            var properties = new PropertyWrapperCompute(buffer, _ComputeShader, 0);

            // The cell size is derived from the texture rather than the configured texel size, for
            // the same capped-resolution reason as above.
            var resolution = _GroundHeight.width;
            var texelSize = _Width / resolution;

            // Clamped before the uniforms and the division that use it, so a zero or negative time
            // step cannot produce an unbounded step count or velocity cap. The clamp is written
            // back to the field, so the clamped value also persists.
            _TimeStep = Mathf.Max(_TimeStep, 0.001f);

            properties.SetInteger(Crest.ShaderIDs.s_Resolution, resolution);
            properties.SetFloat(ShaderIDs.s_SimulationDeltaTime, _TimeStep);
            properties.SetFloat(ShaderIDs.s_DomainWidth, _Width);
            properties.SetFloat(ShaderIDs.s_DrainWaterAtBoundaries, _DrainWaterAtBoundaries);
            properties.SetFloat(ShaderIDs.s_Friction, _Friction);
            // The velocity cap keeps one step's travel within a fraction of a cell. With the
            // defaults, 0.5 × 0.0625 / 0.01 gives 3.125 m/s.
            properties.SetFloat(ShaderIDs.s_MaximumVelocity, _CourantNumber * texelSize / _TimeStep);
            properties.SetFloat(ShaderIDs.s_TexelSize, texelSize);
            properties.SetFloat(ShaderIDs.s_BlendPushUpStrength, _BlendPushUpStrength);
            properties.SetVector(ShaderIDs.s_DomainOrigin, Origin);
            properties.SetBoolean(ShaderIDs.s_InjectLevel, _InjectShape == ShallowWaterSimulationInjection.Level);
            // Each stability feature is on unless the master debug switch or its own switch turns
            // it off.
            properties.SetBoolean(ShaderIDs.s_MacCormackAdvection, !_Debug._DisableStabilityImprovements && !_Debug._DisableMacCormackScheme);
            properties.SetBoolean(ShaderIDs.s_MacCormackAdvectionForHeight, !_Debug._DisableStabilityImprovements && !_Debug._DisableMacCormackSchemeForHeight);
            properties.SetBoolean(ShaderIDs.s_UpwindHeight, !_Debug._DisableStabilityImprovements && !_Debug._DisableUpwindHeight);
            properties.SetBoolean(ShaderIDs.s_DepthLimiter, !_Debug._DisableStabilityImprovements && !_Debug._DisableDepthLimiter);
            properties.SetFloat(ShaderIDs.s_OvershootReductionStrength, _OvershootReductionStrength);

            if (_DynamicSeabed || _UpdateGroundHeight)
            {
                PopulateGroundHeight(buffer);
            }

            _TimeToSimulate += water.DeltaTime;
            // Steps are the accumulated time divided by the step length, rounded up. Zero or
            // negative accumulated time gives no steps, so the frame ends here without allocating
            // temporaries or touching _Height0, which keeps last frame's output.
            var steps = _TimeToSimulate > 0f ? Mathf.CeilToInt(_TimeToSimulate / _TimeStep) : 0;

            if (steps <= 0)
            {
                buffer.EndSample("SWS");
                return;
            }

            _TimeToSimulate -= steps * _TimeStep;

            // Allocate temporary rts
            RenderTargetIdentifier temporary0 = ShaderIDs.s_Temporary0;
            // The temporaries use the ground height's descriptor, so they match the simulation
            // size and format without mips. They act as ping-pong partners for the two velocity
            // textures.
            buffer.GetTemporaryRT(ShaderIDs.s_Temporary0, _GroundHeight.descriptor);
            buffer.GetTemporaryRT(ShaderIDs.s_Temporary1, _GroundHeight.descriptor);

            // Sources start as the temporaries and targets as the persistent textures. The first
            // swap in the loop therefore makes last frame's persistent velocities the source and
            // the temporaries the target.
            var velocityXSource = temporary0;
            var velocityXTarget = new RenderTargetIdentifier(_VelocityX);
            RenderTargetIdentifier velocityYSource = ShaderIDs.s_Temporary1;
            var velocityYTarget = new RenderTargetIdentifier(_VelocityY);

            // Each step swaps buffers so every kernel reads the previous stage's output: advect,
            // then height update, then overshoot reduction, then velocity update.
            for (var step = 0; step < steps; step++)
            {
                if (!_Debug._SkipAdvect)
                {
                    // Velocity source and target swap every step. After an odd number of steps,
                    // the latest velocities sit in the temporaries and are copied back after the
                    // loop.
                    var previousXSource = velocityXSource;
                    velocityXSource = velocityXTarget;
                    velocityXTarget = previousXSource;
                    var previousYSource = velocityYSource;
                    velocityYSource = velocityYTarget;
                    velocityYTarget = previousYSource;

                    // We can swap height targets and sources because height targets are ALWAYS overwritten
                    if (!_Debug._SkipAdvectHeights)
                    {
                        (_Height0, _Height1) = (_Height1, _Height0);
                    }

                    var wrapper = new PropertyWrapperCompute(buffer, _ComputeShader, _KernelAdvect);
                    wrapper.SetTexture(ShaderIDs.s_HeightSource, _Height0);
                    wrapper.SetTexture(ShaderIDs.s_HeightTarget, _Height1);
                    wrapper.SetTexture(ShaderIDs.s_VelocityXSource, velocityXSource);
                    wrapper.SetTexture(ShaderIDs.s_VelocityXTarget, velocityXTarget);
                    wrapper.SetTexture(ShaderIDs.s_VelocityYSource, velocityYSource);
                    wrapper.SetTexture(ShaderIDs.s_VelocityYTarget, velocityYTarget);
                    // Heights and both velocity components are advected. The third group layer is
                    // dropped when height advection is skipped.
                    wrapper.Dispatch((_Height1.width + 7) / 8, (_Height1.height + 7) / 8, _Debug._SkipAdvectHeights ? 2 : 3);
                }

                // Height update: d eta / dt + d u_j d_j eta = 0
                if (!_Debug._SkipUpdateHeight)
                {
                    (_Height1, _Height0) = (_Height0, _Height1);

                    // Reads the just-advected velocities from the current targets and the advected
                    // height that the swap above moved into _Height0, then writes the new height
                    // to _Height1.
                    var wrapper = new PropertyWrapperCompute(buffer, _ComputeShader, _KernelUpdateHeight);
                    wrapper.SetTexture(ShaderIDs.s_VelocityXSource, velocityXTarget);
                    wrapper.SetTexture(ShaderIDs.s_VelocityYSource, velocityYTarget);
                    wrapper.SetTexture(ShaderIDs.s_MaskSource, _Mask);
                    wrapper.SetTexture(ShaderIDs.s_GroundHeightSource, _GroundHeight);
                    wrapper.SetTexture(ShaderIDs.s_HeightSource, _Height0);
                    wrapper.SetTexture(ShaderIDs.s_HeightTarget, _Height1);
                    wrapper.Dispatch((_Height1.width + 7) / 8, (_Height1.height + 7) / 8, 1);
                }

                if (!_Debug._DisableOvershootReduction)
                {
                    (_Height0, _Height1) = (_Height1, _Height0);

                    var wrapper = new PropertyWrapperCompute(buffer, _ComputeShader, _KernelHeightOvershootReduction);
                    wrapper.SetTexture(ShaderIDs.s_GroundHeightSource, _GroundHeight);
                    wrapper.SetTexture(ShaderIDs.s_HeightSource, _Height0);
                    wrapper.SetTexture(ShaderIDs.s_HeightTarget, _Height1);
                    wrapper.Dispatch((_Height1.width + 7) / 8, (_Height1.height + 7) / 8, 1);
                }

                // Update velocity
                if (!_Debug._SkipUpdateVelocities)
                {
                    // Uses the latest height in _Height1 and writes the velocity targets in place.
                    var wrapper = new PropertyWrapperCompute(buffer, _ComputeShader, _KernelUpdateVelocity);
                    wrapper.SetTexture(ShaderIDs.s_HeightSource, _Height1);
                    wrapper.SetTexture(ShaderIDs.s_GroundHeightSource, _GroundHeight);
                    wrapper.SetTexture(ShaderIDs.s_VelocityXTarget, velocityXTarget);
                    wrapper.SetTexture(ShaderIDs.s_VelocityYTarget, velocityYTarget);
                    wrapper.Dispatch((_Height1.width + 7) / 8, (_Height1.height + 7) / 8, 1);
                }
            }

            if (!_Debug._SkipUpdateVelocities)
            {
                // Copies back when an odd step count left the results in the temporaries. Two
                // steps swap twice and end on the persistent textures, while three steps end on
                // the temporaries. With advection skipped, no swaps occur and no copy is needed.
                if (velocityXTarget != _VelocityX)
                {
                    buffer.CopyTexture(velocityXTarget, 0, 0, _VelocityX, 0, 0);
                    buffer.CopyTexture(velocityYTarget, 0, 0, _VelocityY, 0, 0);
                }
                // Velocity mips are rebuilt after the final values are in place, since injection
                // and materials read these textures.
                buffer.GenerateMips(_VelocityX);
                buffer.GenerateMips(_VelocityY);
            }

            // Smooth out harsh frequencies from numerical instabilities
            if (_BlurShapeForRender) BlurHeight(buffer);

            // Create a margin around the simulation. Must do this otherwise flickering happens for large camera movements,
            // since simulation can intersect with animated waves/shape.
            // Fade out at edge, as result of sim can have large values there where it meets its constrained boundary.
            if (_WaterEdgeMargin)
            {
                ExpandEdge(buffer, _WaterEdgeMarginWidth, _BlurShapeForRender);
            }
            else
            {
                // Without blur, the finalize pass reads the raw _Height1 and writes _Height0
                // directly. With blur, _Height0 is both input and desired output, so the pass
                // writes a temporary and copies it back. Either way the height to inject ends in
                // _Height0 and _Height1 keeps the unfiltered state.
                RenderTargetIdentifier heightSource = _Height1;
                RenderTargetIdentifier heightTarget = _Height0;
                if (_BlurShapeForRender)
                {
                    heightSource = _Height0;
                    heightTarget = temporary0;
                }
                // Mask edge using ground height.
                var wrapper = new PropertyWrapperCompute(buffer, _ComputeShader, _KernelFinalizeHeight);
                wrapper.SetTexture(ShaderIDs.s_GroundHeightSource, _GroundHeight);
                wrapper.SetTexture(ShaderIDs.s_HeightSource, heightSource);
                wrapper.SetTexture(ShaderIDs.s_HeightTarget, heightTarget);
                wrapper.Dispatch((_Height0.width + 7) / 8, (_Height0.height + 7) / 8, 1);
                if (_BlurShapeForRender)
                {
                    buffer.CopyTexture(heightTarget, _Height0);
                }
            }

            // Must be called after use to ensure a balance between pushes and pops.
            buffer.ReleaseTemporaryRT(ShaderIDs.s_Temporary0);
            buffer.ReleaseTemporaryRT(ShaderIDs.s_Temporary1);

            buffer.EndSample("SWS");
        }

        /// <summary>
        /// Reads the simulation state in _Height1 and writes the filtered result to _Height0,
        /// leaving _Height1 untouched for the next frame's steps.
        /// </summary>
        void BlurHeight(CommandBuffer buffer)
        {
            var wrapper = new PropertyWrapperCompute(buffer, _ComputeShader, _KernelBlurHeight);
            wrapper.SetTexture(ShaderIDs.s_HeightSource, _Height1);
            wrapper.SetTexture(ShaderIDs.s_HeightTarget, _Height0);
            wrapper.SetTexture(ShaderIDs.s_GroundHeightSource, _GroundHeight);
            wrapper.Dispatch((_Height0.width + 7) / 8, (_Height0.height + 7) / 8, 1);
        }

        /// <summary>
        /// Masks the height edge using the ground height into a temporary, then alternates that
        /// temporary with _Height0 for the given number of expansion passes, ending with the result
        /// in _Height0. The source is _Height0 when blurred and _Height1 otherwise, so the raw
        /// state is never overwritten.
        /// </summary>
        void ExpandEdge(CommandBuffer buffer, int iterations, bool blurred)
        {
            var temporary0 = ShaderIDs.s_Temporary0;
            buffer.GetTemporaryRT(temporary0, _Height0.descriptor);

            RenderTargetIdentifier sourceRT = blurred ? _Height0 : _Height1;
            RenderTargetIdentifier targetRT = temporary0;

            // Mask edge using ground height.
            var wrapper = new PropertyWrapperCompute(buffer, _ComputeShader, _KernelMaskEdge);
            wrapper.SetTexture(ShaderIDs.s_GroundHeightSource, _GroundHeight);
            wrapper.SetTexture(ShaderIDs.s_HeightSource, sourceRT);
            wrapper.SetTexture(ShaderIDs.s_HeightTarget, targetRT);
            wrapper.Dispatch((_Height0.width + 7) / 8, (_Height0.height + 7) / 8, 1);

            // Setting the source to _Height0 before the loop makes the first swap read the masked
            // temporary and write _Height0.
            sourceRT = _Height0;
            wrapper = new PropertyWrapperCompute(buffer, _ComputeShader, _KernelExpandEdge);
            wrapper.SetTexture(ShaderIDs.s_GroundHeightSource, _GroundHeight);

            for (var i = 0; i < iterations; i++)
            {
                (sourceRT, targetRT) = (targetRT, sourceRT);
                wrapper.SetTexture(ShaderIDs.s_HeightSource, sourceRT);
                wrapper.SetTexture(ShaderIDs.s_HeightTarget, targetRT);
                wrapper.Dispatch((_Height0.width + 7) / 8, (_Height0.height + 7) / 8, 1);
            }

            // With the default four passes, the last write goes to the temporary and is copied
            // back. An odd count ends on _Height0. Zero passes leave the masked result in the
            // temporary, which is also copied.
            if (targetRT == temporary0)
            {
                buffer.CopyTexture(temporary0, _Height0);
            }
        }

        /// <summary>
        /// Writes ground height and the blend mask from the depth probe, or from a black texture
        /// when no probe is used. It then optionally blurs the mask through a temporary and clears
        /// the ground height update flag.
        /// </summary>
        void PopulateGroundHeight(CommandBuffer buffer)
        {
            var wrapper = new PropertyWrapperCompute(buffer, _ComputeShader, _KernelInitializeGroundHeight);
            wrapper.SetTexture(ShaderIDs.s_GroundHeightTarget, _GroundHeight);
            wrapper.SetTexture(ShaderIDs.s_MaskTarget, _Mask);
            wrapper.SetFloat(ShaderIDs.s_ShallowMinimumDepth, _BlendDepthRange.x);
            wrapper.SetFloat(ShaderIDs.s_ShallowMaximumDepth, _BlendDepthRange.y);
            wrapper.SetBoolean(ShaderIDs.s_SampleFromDepthProbe, _SampleDepthProbeDirectly);
            // When direct sampling is requested but no probe was found, the black texture is bound
            // while the shader's flag still says to sample the probe.
            if (_SampleDepthProbeDirectly && _DepthProbe != null)
            {
                _DepthProbe.Bind(wrapper);
            }
            else
            {
                wrapper.SetTexture(DepthProbe.ShaderIDs.s_DepthProbe, Texture2D.blackTexture);
            }
            wrapper.Dispatch((_GroundHeight.width + 7) / 8, (_GroundHeight.height + 7) / 8, 1);

            if (_BlurMaskIterations > 0)
            {
                var temporary0 = ShaderIDs.s_Temporary0;
                buffer.GetTemporaryRT(temporary0, _Mask.descriptor);

                RenderTargetIdentifier source = _Mask;
                RenderTargetIdentifier target = temporary0;

                wrapper = new PropertyWrapperCompute(buffer, _ComputeShader, _KernelBlur);

                // Textures are bound before the local swap, so each dispatch reads the previous
                // pass's output. After the loop, source names the texture written last. The
                // default ten passes end in the mask itself.
                for (var i = 0; i < _BlurMaskIterations; i++)
                {
                    wrapper.SetTexture(ShaderIDs.s_MaskSource, source);
                    wrapper.SetTexture(ShaderIDs.s_MaskTarget, target);

                    (source, target) = (target, source);

                    wrapper.Dispatch((_Mask.width + 7) / 8, (_Mask.height + 7) / 8, 1);
                }

                // An odd iteration count leaves the result in the temporary, so it is copied back.
                if (source == temporary0)
                {
                    buffer.CopyTexture(temporary0, _Mask);
                }

                buffer.ReleaseTemporaryRT(temporary0);
            }

            _UpdateGroundHeight = false;
        }

        /// <summary>
        /// Applies everything needed to shade using this simulation, to the target material, e.g. binds the dynamic wave simulation texture. Since
        /// this dynamic wave simulation is consistently spatially located, we choose to bind the simulation data and LOD blending parameters
        /// using global shader params. This allows shaders to declare the textures themselves, which allows better compatibility with systems
        /// like SRPBatcher. Happily all shaders need this information and so no flexibility is lost by this system.
        /// </summary>
        internal void SetUniforms(Material material)
        {
            // Bind current simulation state textures
            material.SetTexture(ShaderIDs.s_GroundHeight, _GroundHeight);
            material.SetTexture(ShaderIDs.s_MaskSource, _Mask);
            // Binds _Height1, the unfiltered latest state, rather than the blurred and
            // edge-processed _Height0 used for injection.
            material.SetTexture(ShaderIDs.s_Height, _Height1);
            material.SetTexture(ShaderIDs.s_VelocityX, _VelocityX);
            material.SetTexture(ShaderIDs.s_VelocityY, _VelocityY);
            material.SetVector(ShaderIDs.s_DomainOrigin, Origin);
            material.SetFloat(ShaderIDs.s_DomainWidth, Width);
        }

        /// <summary>
        /// In baked mode, this requires the shared compute resources for level, plus flow and foam
        /// when those are injected; the component's own baked textures are checked later in the
        /// Draw helpers. In real-time mode, it requires Allocate to have run, a culling weight
        /// above zero, and a depth probe when direct sampling is on.
        /// </summary>
        bool Enabled
        {
            get
            {
                var resources = WaterResources.Instance.Compute;
                return _Mode == ShallowWaterSimulationMode.Baked
                    ? !(resources._LevelTexture == null || (_InjectFlow && resources._FlowTexture == null) || (_InjectFoam && resources._FoamTexture == null))
                    : !(_ComputeShader == null || _Weight <= 0 || (_SampleDepthProbeDirectly && _DepthProbe == null));
            }
        }

        /// <summary>
        /// A square of side Width centred on the transform's XZ position. A width of 64 at (10, 20)
        /// spans x from -22 to 42 and z from -12 to 52.
        /// </summary>
        internal Rect Rect => new(transform.position.XZ() - new Vector2(_Width, _Width) * 0.5f, new Vector2(_Width, _Width));

        /// <summary>
        /// Adapter registered in the LOD input lists and as a shape updatable. It forwards
        /// enablement, area, shape updates and drawing to the owning simulation. It reports a fixed
        /// queue and pass, and full filter weight for every slice.
        /// </summary>
        sealed class Input : ILodInput, AnimatedWavesLod.IShapeUpdatable
        {
            readonly ShallowWaterSimulation _Simulation;

            public Input(ShallowWaterSimulation simulation)
            {
                _Simulation = simulation;
            }

            public bool Enabled => _Simulation.Enabled;
            public bool IsCompute => true;
            public int Queue => 1000;
            public int Pass => 1;
            public float Filter(WaterRenderer water, int slice) => 1f;

            public Rect Rect => _Simulation.Rect;
            public MonoBehaviour Component => _Simulation;

            public void UpdateShape(WaterRenderer water, CommandBuffer buffer)
            {
                _Simulation.UpdateShape(water, buffer);
            }

            public void Draw(Lod lod, CommandBuffer buffer, RenderTexture target, int pass = -1, float weight = 1f, int slice = -1)
            {
                _Simulation.Draw(lod, buffer, target, pass, weight, slice);
            }
        }

        /// <summary>
        /// Creates the input once and reuses it, so the detach calls in OnDisable find the same
        /// object. Allocation happens only for real-time mode or when forced. The input joins the
        /// waves or level list according to the injection, and the flow and foam lists always.
        /// Culling then runs so the weight is current before the first frame.
        /// </summary>
        private protected override void Initialize()
        {
            base.Initialize();

            UpdateResolution();

            _Input ??= new Input(this);

            AnimatedWavesLod.Attach(_Input);

            if (_Mode != ShallowWaterSimulationMode.Baked || _Debug._AlwaysExecuteSimulation)
            {
                Allocate();
            }

            if (_InjectShape == ShallowWaterSimulationInjection.Waves)
            {
                ILodInput.Attach(_Input, AnimatedWavesLod.s_Inputs);
            }
            else
            {
                ILodInput.Attach(_Input, LevelLod.s_Inputs);
            }
            ILodInput.Attach(_Input, FlowLod.s_Inputs);
            ILodInput.Attach(_Input, FoamLod.s_Inputs);

            s_Instances.Remove(this);
            s_Instances.Add(this);

            // Force update culling before first frame.
            if (WaterRenderer.Instance != null)
            {
                Culling(WaterRenderer.Instance);
            }
        }

        private protected override void OnDisable()
        {
            base.OnDisable();

            // In the editor outside play mode, GPU memory is freed on disable. In play mode,
            // textures and the first-update flag are left as they are.
            if (!Application.isPlaying) Release();

            AnimatedWavesLod.Detach(_Input);
            ILodInput.Detach(_Input, AnimatedWavesLod.s_Inputs);
            ILodInput.Detach(_Input, LevelLod.s_Inputs);
            ILodInput.Detach(_Input, FlowLod.s_Inputs);
            ILodInput.Detach(_Input, FoamLod.s_Inputs);

            s_Instances.Remove(this);
        }

        private void OnDestroy()
        {
            Release();
            Destroy();
        }

        /// <summary>
        /// Hooks into the base class's late update callback so culling runs once per frame.
        /// </summary>
        private protected override Action<WaterRenderer> OnLateUpdateMethod => OnLateUpdate;

        void OnLateUpdate(WaterRenderer water)
        {
            Culling(water);
        }

        /// <summary>
        /// Culling uses a circle of radius half-width plus cull distance around the transform. With
        /// width 64 and distance 75, the radius is 107 m. The weight moves toward 0 outside and
        /// toward 1 inside at the transition speed per second, clamped to 0..1.
        /// </summary>
        void Culling(WaterRenderer water)
        {
            if (_EnableDistanceCulling && _Mode != ShallowWaterSimulationMode.Baked)
            {
                var distance = _Width * 0.5f + _CullDistance;
                var offset = water.Viewpoint.position - transform.position;
                var isOutside = offset.sqrMagnitude >= distance * distance;
                _Weight += Time.deltaTime * _CullTransitionSpeed * (isOutside ? -1f : 1f);
                _Weight = Mathf.Clamp01(_Weight);
            }
            else
            {
                _Weight = 1f;
            }
        }

        /// <summary>
        /// Reports only a vertical displacement, and only when it is positive, so other inputs'
        /// bounds are not altered otherwise.
        /// </summary>
        void UpdateShape(WaterRenderer water, CommandBuffer buffer)
        {
            if (_MaximumDisplacementVertical > 0)
            {
                water.ReportMaximumDisplacement(0, _MaximumDisplacementVertical, 0);
            }
        }

        /// <summary>
        /// Picks the helper by LOD type, treating any LOD that is not waves, level or flow as foam.
        /// The helper may run the simulation, chooses the kernel, and may rename the target
        /// property. This method then adds either baked placement uniforms or the mask and culling
        /// weight, and dispatches one group per 8 by 8 cells of the LOD, for example 32 by 32
        /// groups at resolution 256.
        /// </summary>
        void Draw(Lod lod, CommandBuffer buffer, RenderTexture target, int pass = -1, float weight = 1f, int slices = -1)
        {
            var targetId = Crest.ShaderIDs.s_Target;

            PropertyWrapperCompute properties;
            var valid =
                lod is AnimatedWavesLod ? DrawWaves(lod, buffer, ref targetId, out properties) :
                lod is LevelLod ? DrawLevel(lod, buffer, ref targetId, out properties) :
                lod is FlowLod ? DrawFlow(lod, buffer, ref targetId, out properties) :
                DrawFoam(lod, buffer, ref targetId, out properties);

            if (!valid)
            {
                return;
            }

            if (_Mode == ShallowWaterSimulationMode.Baked)
            {
                // Baked textures are placed as a square of the domain width centred on the
                // transform, with a fixed rotation vector and feather. The weight is forced to 1,
                // so culling does not fade baked data.
                properties.SetVector(Crest.ShaderIDs.s_TextureSize, Vector2.one * Width);
                properties.SetVector(Crest.ShaderIDs.s_TexturePosition, transform.position.XZ());
                properties.SetVector(Crest.ShaderIDs.s_TextureRotation, new Vector4(0f, 1f));
                properties.SetFloat(Crest.ShaderIDs.s_FeatherWidth, 0.1f);
                properties.SetFloat(LodInput.ShaderIDs.s_Weight, 1f);
            }
            else
            {
                properties.SetTexture(ShaderIDs.s_MaskSource, _Mask);
                properties.SetFloat(LodInput.ShaderIDs.s_Weight, _Weight);
                if (_InjectShape == ShallowWaterSimulationInjection.Level)
                {
                    properties.SetFloat(ShaderIDs.s_MarginWidth, _PaddingWidth);
                }
            }

            // Binds the LOD target under whatever property name the helper chose: the kernel's own
            // target name for real-time kernels, or the default target name for the shared baked
            // shaders.
            properties.SetTexture(targetId, target);
            var threads = lod.Resolution / 8;
            properties.Dispatch(threads, threads, slices);
        }

        /// <summary>
        /// Returns false when shape is injected as level, or in baked mode unless forced. Otherwise
        /// the simulation advances here, so waves injection drives the simulation, and the
        /// injection kernel then reads ground height and the processed height in _Height0.
        /// </summary>
        bool DrawWaves(Lod lod, CommandBuffer buffer, ref int target, out PropertyWrapperCompute properties)
        {
            properties = default;

            if (_InjectShape != ShallowWaterSimulationInjection.Waves)
            {
                return false;
            }

            // Baked textures exist for water level only, so baked waves have nothing to inject
            // unless the simulation is forced to run.
            if (_Mode == ShallowWaterSimulationMode.Baked && !_Debug._AlwaysExecuteSimulation)
            {
                return false;
            }

            Execute(lod.Water, buffer);

            if (_Debug._SkipInjectShape)
            {
                return false;
            }

            properties = new PropertyWrapperCompute(buffer, _ComputeShader, _KernelInjectShape);
            target = ShaderIDs.s_ShapeTarget;
            properties.SetTexture(ShaderIDs.s_GroundHeightSource, _GroundHeight);
            // The edge or finalize pass leaves the height to render in _Height0, blurred or not.
            properties.SetTexture(ShaderIDs.s_HeightSource, _Height0);
            return true;
        }

        /// <summary>
        /// Runs the simulation for real-time mode or when forced. Forced execution in baked mode
        /// still injects the baked texture below. Returns false when shape is injected as waves,
        /// when injection is skipped, or when the baked texture is missing.
        /// </summary>
        bool DrawLevel(Lod lod, CommandBuffer buffer, ref int target, out PropertyWrapperCompute properties)
        {
            properties = default;

            if (_InjectShape != ShallowWaterSimulationInjection.Level)
            {
                return false;
            }

            if (_Mode == ShallowWaterSimulationMode.RealTime || _Debug._AlwaysExecuteSimulation)
            {
                Execute(lod.Water, buffer);
            }

            if (_Debug._SkipInjectShape)
            {
                return false;
            }

            if (_Mode == ShallowWaterSimulationMode.Baked)
            {
                if (_LevelTexture == null)
                {
                    return false;
                }

                var resources = WaterResources.Instance.Compute;
                // The baked level goes through the shared level texture shader with a fixed blend
                // setting and the Catmull-Rom keyword turned off, keeping the default target
                // property name.
                properties = new PropertyWrapperCompute(buffer, resources._LevelTexture, 0);
                properties.SetInteger(Crest.ShaderIDs.s_Blend, 3);
                properties.SetTexture(Crest.ShaderIDs.s_Texture, _LevelTexture);
                var keyword = WaterResources.Instance.Keywords.LevelTextureCatmullRom;
                properties.SetKeyword(ref keyword, false);
                return true;
            }
            else
            {
                // Real-time level injection reads ground height and the processed height in
                // _Height0, and Draw adds the padding width as the margin.
                properties = new PropertyWrapperCompute(buffer, _ComputeShader, _KernelInjectLevel);
                target = ShaderIDs.s_LevelTarget;
                properties.SetTexture(ShaderIDs.s_GroundHeightSource, _GroundHeight);
                properties.SetTexture(ShaderIDs.s_HeightSource, _Height0);
                return true;
            }
        }

        /// <summary>
        /// Does not run the simulation itself; it reads the velocity textures as Execute last left
        /// them. Baked flow goes through the shared flow shader with negative values enabled so
        /// both flow directions survive.
        /// </summary>
        bool DrawFlow(Lod lod, CommandBuffer buffer, ref int target, out PropertyWrapperCompute properties)
        {
            properties = default;

            if (!_InjectFlow)
            {
                return false;
            }

            if (_Mode == ShallowWaterSimulationMode.Baked)
            {
                if (_FlowTexture == null)
                {
                    return false;
                }

                var resources = WaterResources.Instance.Compute;
                properties = new PropertyWrapperCompute(buffer, resources._FlowTexture, 0);
                properties.SetTexture(Crest.ShaderIDs.s_Texture, _FlowTexture);
                properties.SetBoolean(Crest.ShaderIDs.s_NegativeValues, true);
                return true;
            }
            else
            {
                properties = new PropertyWrapperCompute(buffer, _ComputeShader, _KernelInjectFlow);
                target = ShaderIDs.s_FlowTarget;
                properties.SetTexture(ShaderIDs.s_VelocityXSource, _VelocityX);
                properties.SetTexture(ShaderIDs.s_VelocityYSource, _VelocityY);
                properties.SetFloat(ShaderIDs.s_InjectionStrength, _FlowStrength);
                return true;
            }
        }

        /// <summary>
        /// Does not run the simulation itself. Baked foam goes through the shared foam shader with
        /// a fixed blend setting. Real-time foam reads the raw height in _Height1 along with the
        /// velocities and scales by the foam strength.
        /// </summary>
        bool DrawFoam(Lod lod, CommandBuffer buffer, ref int target, out PropertyWrapperCompute properties)
        {
            properties = default;

            if (!_InjectFoam)
            {
                return false;
            }

            if (_Mode == ShallowWaterSimulationMode.Baked)
            {
                if (_FoamTexture == null)
                {
                    return false;
                }

                var resources = WaterResources.Instance.Compute;
                properties = new PropertyWrapperCompute(buffer, resources._FoamTexture, 0);
                properties.SetTexture(Crest.ShaderIDs.s_Texture, _FoamTexture);
                properties.SetInteger(Crest.ShaderIDs.s_Blend, 1);
                return true;
            }
            else
            {
                properties = new PropertyWrapperCompute(buffer, _ComputeShader, _KernelInjectFoam);
                target = ShaderIDs.s_FoamTarget;
                properties.SetTexture(ShaderIDs.s_GroundHeightSource, _GroundHeight);
                properties.SetTexture(ShaderIDs.s_HeightSource, _Height1);
                properties.SetTexture(ShaderIDs.s_VelocityXSource, _VelocityX);
                properties.SetTexture(ShaderIDs.s_VelocityYSource, _VelocityY);
                properties.SetFloat(ShaderIDs.s_InjectionStrength, _FoamStrength);
                return true;
            }
        }

        /// <summary>
        /// Because the setter assigns the field before this runs, the switch reads the new preset.
        /// Shoreline selects waves injection and real-time mode; Stream selects level injection and
        /// leaves the mode alone; any other value changes nothing. LOD list membership follows only
        /// after ResetSimulation or re-enabling.
        /// </summary>
        void SetPreset(ShallowWaterSimulationPreset previous, ShallowWaterSimulationPreset current)
        {
            if (previous == current)
            {
                return;
            }

            switch (_Preset)
            {
                case ShallowWaterSimulationPreset.Shoreline:
                    _InjectShape = ShallowWaterSimulationInjection.Waves;
                    _Mode = ShallowWaterSimulationMode.RealTime;
                    break;
                case ShallowWaterSimulationPreset.Stream:
                    _InjectShape = ShallowWaterSimulationInjection.Level;
                    break;
            }
        }
    }
}
