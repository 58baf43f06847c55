/*
 * Checks the frame-driven async helpers: delayed actions, a coroutine awaited through a host
 * component, logging of exceptions from fire-and-forget awaitables, realtime waits, and the CTS
 * token builders tied to the application and to a component's lifetime. EngineHost frames, with an
 * optional delta time, drive each step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using RaltaRix;
using UnityEngine;
using Xunit;

public class AsyncTests : EngineTest
{
    class Host : MonoBehaviour { }

    /// <summary>
    /// The coroutine records each resume point so the test can see when each yield ends.
    /// </summary>
    static IEnumerator Steps(List<string> seen)
    {
        seen.Add("start");
        yield return null;
        seen.Add("after a frame");
        yield return new WaitForSeconds(0.1f);
        seen.Add("after 0.1 s");
    }

    static async Awaitable Fail()
    {
        await Awaitable.NextFrameAsync();
        throw new InvalidOperationException("boom");
    }

    [Fact]
    public void DelayedActionsAndAwaitedCoroutines()
    {
        var seen = new List<string>();
        // With delay 2 the actions run in order after two frames. With delay 0 they run at once
        // within the call, and the null entry is skipped.
        AwaitableX.RunDelayed(2, () => seen.Add("a"), () => seen.Add("b")).Forget();
        AwaitableX.RunDelayed(0, () => seen.Add("now"), null, () => seen.Add("now 2")).Forget();
        Assert.Equal(new[] { "now", "now 2" }, seen);
        EngineHost.Frame();
        Assert.Equal(2, seen.Count);
        EngineHost.Frame();
        Assert.Equal(new[] { "now", "now 2", "a", "b" }, seen);

        seen.Clear();
        var host = new GameObject("Host").AddComponent<Host>();
        var done = false;
        async Awaitable Run()
        {
            // The coroutine's first step runs at once inside Run, before any frame.
            await host.StartCoroutineAsync(Steps(seen));
            done = true;
        }
        Run().Forget();
        Assert.Equal(new[] { "start" }, seen);
        EngineHost.Frame(0.05f);
        Assert.Equal(new[] { "start", "after a frame" }, seen);
        // The 0.1-second wait starts on the 0.05-second frame. Two more such frames do not finish
        // it, two further frames do, and only then does the await return.
        EngineHost.Frames(2, 0.05f);
        Assert.False(done);
        EngineHost.Frames(2, 0.05f);
        Assert.Equal("after 0.1 s", seen[^1]);
        Assert.True(done);

        exceptionsExpected = true;
        // The exception from a forgotten awaitable shows up in the log a frame later rather than
        // being thrown here.
        Fail().Forget();
        EngineHost.Frame();
        Assert.Contains(log, l => l.StartsWith("Exception: System.InvalidOperationException: boom"));
    }

    [Fact]
    public void RealtimeWaitsAndCancellationTokens()
    {
        var finished = false;
        async Awaitable Wait(CancellationToken token)
        {
            await AwaitableX.WaitForRealtimeSecondsAsync(0.1f, token);
            finished = true;
        }
        // At 0.03 seconds per frame, three frames (0.09) fall short of 0.1 and the fourth (0.12)
        // completes the wait.
        Wait(default).Forget();
        EngineHost.Frames(3, 0.03f);
        Assert.False(finished);
        EngineHost.Frames(1, 0.03f);
        Assert.True(finished);

        finished = false;
        var token = CTS.SrcApp(out var handle);
        Wait(token).Forget();
        // Cancelling the handle stops the wait, and the cancellation writes nothing to the log.
        handle.Cancel();
        EngineHost.Frames(10, 0.03f);
        Assert.False(finished);
        Assert.Empty(log);

        var host = new GameObject("Host").AddComponent<Host>();
        // Destroying the host cancels the tokens bound to it, with or without a handle.
        var both = CTS.MonoApp(host);
        var withHandle = CTS.SrcMonoApp(out var own, host);
        Assert.False(both.IsCancellationRequested);
        UnityEngine.Object.DestroyImmediate(host.gameObject);
        Assert.True(both.IsCancellationRequested);
        Assert.True(withHandle.IsCancellationRequested);

        var app = CTS.App();
        // Quitting cancels the application token, and a default CTS yields CancellationToken.None.
        Application.Quit();
        Assert.True(app.IsCancellationRequested);
        Assert.Equal(CancellationToken.None, default(CTS).Token);
    }
}
