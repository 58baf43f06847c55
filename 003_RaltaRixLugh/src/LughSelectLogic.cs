/*
 * Turns accumulated navigation input into discrete Navigate calls with key-repeat timing. During a
 * frame, callers add button, axis or raw motion into currentMotion. They then call
 * ProcessNavMotion, and finally EndOfFrame, which moves the motion into previousMotion and counts
 * down the repeat timer in unscaled time. ForceSelection ensures something is selected, focused
 * and targeted. It then blocks navigation until the timer runs out.
 */
using System;
using RaltaRix;
using UnityEngine;

namespace RaltaRix.Lugh;

/// <summary>
///     Stores intermediary data created when processing nav events.
/// </summary>
public class NavStateStore
{
    public Vector2 currentMotion;
    public Vector2 previousMotion;
    /// <summary>
    /// While set, navigation is suppressed; it clears once repeatTimer reaches zero.
    /// </summary>
    public bool locked;
    /// <summary>
    /// Seconds left before motion may trigger another step; never goes below zero.
    /// </summary>
    public float repeatTimer;

    public bool isMoving => !Mathf.Approximately(currentMotion.sqrMagnitude, 0f);

    public bool wasMoving => !Mathf.Approximately(previousMotion.sqrMagnitude, 0f);
}

public class LughSelectLogic
{
    public float axisDeadZone = 0.6f;
    public float axisRepeatDelay = 0.5f;
    /// <summary>
    /// Steps per second while held: 10 gives one step every 0.1 s after the first delay.
    /// </summary>
    public float axisRepeatFrequency = 10f;
    private readonly NavStateStore navState = new();
    public ILughInputModule module;

    public bool hasMotion => navState.currentMotion.sqrMagnitude > 0f;

    /// <returns>
    ///     If a new selection was made this frame.
    /// </returns>
    public bool ForceSelection(ILughEventSystem system)
    {
        // Nothing to do when the selection already has focus.
        if (system.selection != null && system.selection == system.focus) { return false; }
        if (system.selection == null)
        {
            // Falls back to the first selectable available to the actor, which may be none.
            system.Select(module, LughNavUtility.FindFirstAvailable(system.actor)?.gameObject);
        }
        system.Focus(module, system.selection);
        system.Target(module, system.selection);
        navState.locked = true;
        navState.repeatTimer = axisRepeatDelay;
        return true;
    }

    public Vector2 Saturate(Vector2 rawMotion)
    {
        var saturated = rawMotion;
        saturated.x = MathfX.Remap01(Mathf.Abs(saturated.x), axisDeadZone, 1f, true) * Mathf.Sign(saturated.x);
        saturated.y = MathfX.Remap01(Mathf.Abs(saturated.y), axisDeadZone, 1f, true) * Mathf.Sign(saturated.y);
        // Any nonzero component is snapped to ±1, so the result is a digital direction.
        saturated.x = saturated.x == 0f ? 0f : Mathf.Sign(saturated.x);
        saturated.y = saturated.y == 0f ? 0f : Mathf.Sign(saturated.y);
        return saturated;
    }

    public void AccumulateNavButton(bool state, Vector2 filter)
    {
        // A held button adds its direction; a released one adds nothing.
        navState.currentMotion += state ? filter : Vector2.zero;
    }

    public void AccumulateNavAxis(float axis, Vector2 filter)
    {
        navState.currentMotion += axis * filter;
    }

    public void AccumulateNavMotion(Vector2 motion)
    {
        navState.currentMotion += motion;
    }

    public void EndOfFrame()
    {
        navState.previousMotion = navState.currentMotion;
        navState.currentMotion = Vector2.zero;
        if (!(navState.repeatTimer > 0f)) { return; }
        navState.repeatTimer = Mathf.Max(0f, navState.repeatTimer - Time.unscaledDeltaTime);
    }

    public void ProcessNavMotion(ILughEventSystem system)
    {
        var state = navState;
        // Once the timer has reached zero the lock drops and stays dropped.
        state.locked &= state.repeatTimer > 0f;
        if (state.locked || !state.isMoving) { return; }
        // A fresh press resets the timer so the first step fires at once.
        if (!state.wasMoving) { state.repeatTimer = 0f; }
        // Motion in the same general direction waits for the timer; reversing (negative dot
        // product) steps immediately.
        if (Vector2.Dot(state.currentMotion, state.previousMotion) >= 0f && state.repeatTimer > 0f) { return; }
        // The first step waits axisRepeatDelay (0.5 s) before repeating; later steps come every
        // 1/axisRepeatFrequency (0.1 s).
        state.repeatTimer = state.wasMoving ? 1f / axisRepeatFrequency : axisRepeatDelay;
        var direction = ComputeNavDir(state.currentMotion);
        if (direction != LughNavDirection.NONE) { system.Navigate(module, direction); }
    }

    /// <summary>
    /// The dominant axis wins, and ties go vertical, e.g. (1,1) gives UP.
    /// </summary>
    private static LughNavDirection ComputeNavDir(Vector2 motion)
    {
        return !Mathf.Approximately(motion.sqrMagnitude, 0f)
            ? Mathf.Abs(motion.x) > Mathf.Abs(motion.y)
                ? motion.x > 0f ? LughNavDirection.RIGHT : LughNavDirection.LEFT
                : motion.y > 0f
                    ? LughNavDirection.UP
                    : LughNavDirection.DOWN
            : LughNavDirection.NONE;
    }

    public static Vector2 DirToFilter(LughNavDirection direction)
    {
        // The inverse of ComputeNavDir; an undefined enum value throws.
        return direction switch
        {
            LughNavDirection.UP => Vector2.up,
            LughNavDirection.DOWN => Vector2.down,
            LughNavDirection.LEFT => Vector2.left,
            LughNavDirection.RIGHT => Vector2.right,
            LughNavDirection.NONE => Vector2.zero,
            _ => throw new ArgumentOutOfRangeException(nameof(direction), direction, null)
        };
    }
}
