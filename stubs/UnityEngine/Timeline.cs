// Stand-in for Unity's timeline player (PlayableDirector), splines (SplineContainer) and profiler markers: they
// hold the state the code sets and reads. The director's time advances while it plays; a spline is a polyline
// through its knots.
using System;
using System.Collections.Generic;
using Unity.Mathematics;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public class PlayableAsset : ScriptableObject
    {
        public double duration = 1.0;
    }

    public class PlayableDirector : Behaviour
    {
        private PlayableGraph graph = PlayableGraph.Create();
        public PlayState state { get; private set; }
        public double time { get; set; }
        public PlayableAsset playableAsset { get; set; }
        public double duration => playableAsset != null ? playableAsset.duration : 0;
        public PlayableGraph playableGraph => graph;
        public event Action<PlayableDirector> played, stopped, paused;

        /// The time the last Evaluate showed.
        public double evaluatedTime { get; private set; } = -1;

        public void Play()
        {
            state = PlayState.Playing;
            graph.playing = true;
            played?.Invoke(this);
        }

        public void Stop()
        {
            var wasPlaying = state == PlayState.Playing;
            state = PlayState.Paused;
            graph.playing = false;
            if (wasPlaying) stopped?.Invoke(this);
        }

        /// <summary>
        /// Evaluate only copies time into evaluatedTime here, whereas Unity's Evaluate runs the
        /// timeline graph at the current time and applies its tracks.
        /// </summary>
        public void Evaluate() => evaluatedTime = time;

        private void Update()
        {
            if (state != PlayState.Playing) return;
            time += Time.deltaTime;
            evaluatedTime = time;
            if (time >= duration)
            {
                time = duration;
                Stop();
            }
        }
    }

    public partial struct PlayableGraph
    {
        internal bool playing;
        public bool IsPlaying() => playing;
    }
}

namespace UnityEngine.Splines
{
    public class SplineContainer : MonoBehaviour
    {
        public List<float3> knots = new();

        public float CalculateLength()
        {
            float length = 0;
            for (var i = 1; i < knots.Count; i++) length += Distance(knots[i - 1], knots[i]);
            return length;
        }

        private static float Distance(float3 a, float3 b)
        {
            var d = b - a;
            return Mathf.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        /// The point at t (0..1) of the length along the polyline.
        public float3 EvaluatePosition(float t)
        {
            if (knots.Count == 0) return float3.zero;
            var target = Mathf.Clamp01(t) * CalculateLength();
            for (var i = 1; i < knots.Count; i++)
            {
                var segment = Distance(knots[i - 1], knots[i]);
                if (target <= segment && segment > 0) return knots[i - 1] + (knots[i] - knots[i - 1]) * (target / segment);
                target -= segment;
            }
            return knots[^1];
        }
    }
}

namespace Unity.Profiling
{
    public readonly struct ProfilerMarker
    {
        public ProfilerMarker(string name) => this.name = name;
        public string name { get; }
        /// <summary>
        /// Auto returns a default scope whose Dispose does nothing, so no sample is recorded,
        /// whereas in Unity Auto begins a profiler sample that disposing the scope ends.
        /// </summary>
        public AutoScope Auto() => default;

        public readonly struct AutoScope : IDisposable
        {
            public void Dispose() { }
        }
    }
}
