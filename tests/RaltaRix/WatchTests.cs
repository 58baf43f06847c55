/*
 * Exercises change detection, guard flags and run-once helpers on local variables passed by
 * reference, checking both the returned flags and what each call writes back.
 */
using RaltaRix;
using Xunit;

public class WatchTests : EngineTest
{
    [Fact]
    public void WatchersGuardsAndLazyAssignment()
    {
        var value = 3;
        // An equal value reports no change; a different one is stored, so value reads 4
        // afterwards.
        Assert.False(Watcher.HasChanged(ref value, 3));
        Assert.True(Watcher.HasChanged(ref value, 4));
        Assert.Equal(4, value);
        string text = null;
        Assert.False(Watcher.HasChanged(ref text, () => null));
        Assert.True(Watcher.HasChanged(ref text, () => "x"));

        var source = 0;
        var watcher = new StateWatcher<int>(() => source);
        Assert.False(watcher.Check());
        source = 2;
        Assert.True(watcher.Check());
        Assert.Equal((2, 0), (watcher.current, watcher.previous));

        var flag = false;
        // The first call on a lowered flag returns false but raises it, so the next call reports
        // busy and logs the message with an Error prefix.
        Assert.False(Guard.IsRaised(ref flag));
        Assert.True(Guard.IsRaised(ref flag, "busy"));
        Assert.Equal(new[] { "Error: busy" }, log);
        Guard.Release(out flag);
        Assert.False(Guard.IsRaised(ref flag));

        var initialized = false;
        var runs = 0;
        // The initialized flag lets only the first of these two calls run its callback, so runs
        // ends at 1.
        Assert.Equal(5, UDP.Get(() => 5, ref initialized, () => runs++));
        UDP.Get(() => 5, ref initialized, () => runs++);
        Assert.Equal(1, runs);
        var marker = false;
        Assert.True(UDP.RunOnce(ref marker));
        Assert.False(UDP.RunOnce(ref marker));
        UDP.RunOnce(ref marker, () => runs++);
        Assert.Equal(1, runs);
        var number = 1f;
        UDP.Set(ref number, 1f, () => runs++);
        // Exactly one of these two calls runs its callback, taking runs from 1 to 2.
        UDP.Set(ref number, float.NaN, () => runs++);
        Assert.Equal(2, runs);
        var word = "a";
        Assert.False(UDP.Set(ref word, "a"));
        Assert.True(UDP.Set(ref word, "b"));
    }
}
