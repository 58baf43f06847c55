// Stand-in for the Rewired input asset, written from the project's calls: its players, whose buttons and axes the
// host sets as a device would. A button pressed or released between frames reads as down or up during the next
// frame only.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static PlayerManager players { get; } = new();

        public sealed class PlayerManager
        {
            public List<Player> Players { get; } = new();
            public int playerCount => Players.Count;
        }
    }

    public sealed class Player
    {
        private readonly Dictionary<string, (bool held, int downFrame, int upFrame)> buttons = new();
        private readonly Dictionary<string, float> axes = new();

        /// Host: presses or releases an action's button.
        public void SetButton(string actionName, bool held)
        {
            buttons.TryGetValue(actionName, out var b);
            if (b.held == held) return;
            buttons[actionName] = held ? (true, Time.frameCount + 1, b.upFrame) : (false, b.downFrame, Time.frameCount + 1);
        }

        /// Host: sets an action's axis value.
        public void SetAxis(string actionName, float value) => axes[actionName] = value;

        public float GetAxis(string actionName) => axes.TryGetValue(actionName, out var v) ? v : 0f;
        public bool GetButton(string actionName) => buttons.TryGetValue(actionName, out var b) && b.held;
        public bool GetButtonDown(string actionName) => buttons.TryGetValue(actionName, out var b) && b.downFrame == Time.frameCount;
        public bool GetButtonUp(string actionName) => buttons.TryGetValue(actionName, out var b) && b.upFrame == Time.frameCount;
    }
}
