/*
 * Draws a debug sphere at this component's transform, using a shallow water simulation's data,
 * once per water late update. The material is created in Initialize and destroyed in OnDisable. If
 * no simulation is assigned, one is looked up from the transform's XZ footprint each frame.
 */
using UnityEngine;

namespace ValbeBex.Crest.ShallowWater
{
    using static Internal.Extensions;

    /// <summary>
    /// Visualizes shallow water collisions.
    /// </summary>
    [AddComponentMenu("Crest/Debug/Crest 5 Shallow Water Visualizer")]
    sealed class ShallowWaterVisualizer : Internal.ManagedBehaviour<WaterRenderer>
    {
        static class ShaderIDs
        {
            public static readonly int s_RenderFinalHeight = Shader.PropertyToID("_Crest_RenderFinalHeight");
        }

        /// <summary>
        /// Serialized but hidden, and not read by this class's code.
        /// </summary>
        [SerializeField, HideInInspector]
        int _Version = 0;

        [SerializeField]
        bool _RenderFinalHeight = true;

        [SerializeField]
        ShallowWaterSimulation _ShallowWaterSimulation;

        Material _Material;

        private protected override void Initialize()
        {
            base.Initialize();

            _Material = new(Utility.ScriptableSingleton<WaterResources>.Instance.Shaders._ShallowWaterSimulationVisualizer);
        }

        private protected override void OnDisable()
        {
            base.OnDisable();

            Helpers.Destroy(_Material);
        }

        private protected override System.Action<WaterRenderer> OnLateUpdateMethod => OnLateUpdate;

        void OnLateUpdate(WaterRenderer water)
        {
            var simulation = _ShallowWaterSimulation;

            // The lookup rectangle is centred on the transform. For example, position XZ (10,20)
            // and scale XZ (4,6) give corner (8,17) and size (4,6).
            if (simulation == null)
            {
                // Use default simulation.
                simulation = ShallowWaterSimulation.Get(new(transform.position.XZ() - transform.lossyScale.XZ() * 0.5f, transform.lossyScale.XZ()));

                if (simulation == null)
                {
                    // Nothing is drawn this frame when no simulation matches.
                    return;
                }
            }

            // Uniforms are refreshed every frame so the material follows the simulation's current
            // state before drawing.
            simulation.SetUniforms(_Material);
            _Material.SetBoolean(ShaderIDs.s_RenderFinalHeight, _RenderFinalHeight);

            var rp = new RenderParams(_Material);
            // The transform matrix scales the sphere to the same footprint used for the lookup.
            Graphics.RenderMesh(ref rp, Helpers.SphereMesh, 0, transform.localToWorldMatrix);
        }
    }
}
