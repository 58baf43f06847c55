/*
 * Enums that select how a shallow water simulation is fed, how it runs and which preset it starts
 * from.
 */
using UnityEngine;

namespace ValbeBex.Crest.ShallowWater
{
    public enum ShallowWaterSimulationInjection
    {
        /// <summary>
        /// Values are distinct bits, so they can be combined.
        /// </summary>
        Waves = 1 << 0,
        Level = 1 << 1,
    }

    public enum ShallowWaterSimulationMode
    {
        [InspectorName("Real-Time")]
        RealTime,
        Baked,
    }

    public enum ShallowWaterSimulationPreset
    {
        None,
        Shoreline,
        Stream
    }
}
