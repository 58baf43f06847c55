using System;
using UnityEngine;

namespace RaltaRix
{
    /// <summary>
    /// <para>Counts up to a given interval, and returns true when it gets there. Allows you to poll an interval without writing code.</para>
    /// <para>Example: if you assign an interval of 10, and looping to false, this timer will count for 10 seconds and return true from Advance() once it gets there.</para>
    /// </summary>
    [Serializable]
    public class LoopTimer
    {
        // The amount of seconds the timer should count until it ticks.
        public float interval = 1;

        // The timer automatically restarts after it elapses.
        public bool looping = true;
        
        // The timer starts automatically when the game starts
        public bool autoStart = true;

        /// <summary>
        /// Read at the first Advance together with autoStart; setting it before then starts the
        /// timer even when autoStart is false.
        /// </summary>
        public bool running;

        /// <summary>
        /// Not serialized, so each deserialized copy runs Initialize again on its first Advance.
        /// </summary>
        [NonSerialized] bool initialized;

        [UnityEngine.SerializeField, HideInInspector]
        float runtime;


        /// <summary>
        /// Interval of 0 makes normalized divide by zero and gives NaN or infinity.
        /// </summary>
        public float leftover { get { return interval - runtime; } }
        public float consumed { get { return runtime; } }
        public bool elapsed { get; private set; }
        public float normalized { get { return runtime / interval; } }


        public LoopTimer() { }
        public LoopTimer(float interval, bool looping = false, bool autoStart = false)
        {
            this.interval = interval;
            this.looping = looping;
            this.autoStart = autoStart;
        }

        public void Restart() { Reset(); running = true; }
        /// <summary>
        /// Reset comes first, so the new interval counts from zero.
        /// </summary>
        public void Restart(float interval) { Reset(); this.interval = interval; running = true; }
        public void Restart(float interval, bool looping) { Reset(); this.interval = interval; this.looping = looping; running = true; }
        public void Play() { running = true; }
        public void Reset() { runtime = 0; }
        public void Pause() { running = false; }
        public void Stop() { Reset(); running = false; }

        public bool Advance() { return Advance(Time.deltaTime); }
        public bool Advance(float deltaTime)
        {
            // Initialize clears runtime, so progress saved in the serialized runtime is discarded
            // on the first Advance.
            if (!initialized)
                Initialize();

            if (!running)
            {
                // While paused, this still reports true when a non-looping run has already
                // finished.
                elapsed = runtime >= interval;
                return elapsed;
            }

            runtime += deltaTime;

            if (runtime < interval)
            {
                elapsed = false;
                return false;
            }

            // A looping timer drops the overshoot, e.g. interval 1 with runtime 1.3 restarts at 0,
            // not 0.3; a one-shot holds at interval.
            runtime = looping ? 0 : interval;
            elapsed = true;
            // A non-looping timer stops itself after elapsing once.
            running = looping;
            return true;
        }

        private void Initialize()
        {
            initialized = true;
            runtime = 0;
            running = running || autoStart;
        }
    }
}
