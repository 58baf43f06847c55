// Stand-in for the Crest water system's renderer, written from the shallow-water add-on's calls: each frame it
// runs the late-update callbacks, the shape updates, then draws every LOD's inputs in queue order into a recorded
// command buffer. Nothing is rendered.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using ValbeBex.Crest.Internal;

namespace ValbeBex.Crest
{
    public class WaterRenderer : MonoBehaviour
    {
        public static WaterRenderer Instance { get; private set; }

        [SerializeField] Transform _Viewpoint;

        /// The camera or transform the water is built around; the water's own transform when none is set.
        public Transform Viewpoint { get => _Viewpoint != null ? _Viewpoint : transform; set => _Viewpoint = value; }
        public float DeltaTime => Time.deltaTime;

        public AnimatedWavesLod AnimatedWavesLod { get; private set; }
        public LevelLod LevelLod { get; private set; }
        public FlowLod FlowLod { get; private set; }
        public FoamLod FoamLod { get; private set; }
        public IEnumerable<Lod> Lods => new Lod[] { AnimatedWavesLod, LevelLod, FlowLod, FoamLod };

        /// What this frame asked of the GPU.
        public CommandBuffer Buffer { get; } = new() { name = "Crest.LodData" };

        /// The largest displacements reported this frame.
        public float MaximumHorizontalDisplacement { get; private set; }
        public float MaximumVerticalDisplacement { get; private set; }
        public float MaximumVerticalDisplacementFromWaves { get; private set; }

        void Awake()
        {
            AnimatedWavesLod = new AnimatedWavesLod(this);
            LevelLod = new LevelLod(this);
            FlowLod = new FlowLod(this);
            FoamLod = new FoamLod(this);
        }

        void OnEnable() => Instance = this;

        void OnDisable()
        {
            if (Instance == this) Instance = null;
        }

        public void ReportMaximumDisplacement(float horizontal, float vertical, float verticalFromWaves)
        {
            MaximumHorizontalDisplacement = Mathf.Max(MaximumHorizontalDisplacement, horizontal);
            MaximumVerticalDisplacement = Mathf.Max(MaximumVerticalDisplacement, vertical);
            MaximumVerticalDisplacementFromWaves = Mathf.Max(MaximumVerticalDisplacementFromWaves, verticalFromWaves);
        }

        void LateUpdate()
        {
            Buffer.Clear();
            MaximumHorizontalDisplacement = MaximumVerticalDisplacement = MaximumVerticalDisplacementFromWaves = 0f;

            ManagedBehaviour<WaterRenderer>.RunLateUpdate(this);

            foreach (var updatable in AnimatedWavesLod.s_ShapeUpdatables.ToList())
                updatable.UpdateShape(this, Buffer);

            foreach (var lod in Lods)
                if (lod.Enabled) lod.BuildCommandBuffer(Buffer);
        }
    }
}
