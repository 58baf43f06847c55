/*
 * Checks the playable input helpers on a four-input mixer whose inputs carry weights 0.1 to 0.4.
 */
using RaltaRix;
using UnityEngine.Playables;
using Xunit;

public class PlayableTests
{
    struct ClipPlayable : IPlayable
    {
        public Playable playable;
        public PlayableHandle GetHandle() => playable.GetHandle();
    }

    [Fact]
    public void InputsAreFoundDisconnectedAndPurged()
    {
        var graph = PlayableGraph.Create();
        var mixer = Playable.Create(graph, 4);
        var clips = new Playable[4];
        for (var i = 0; i < 4; i++)
        {
            clips[i] = Playable.Create(graph);
            mixer.ConnectInput(i, clips[i], 0, 0.1f * (i + 1));
        }

        Assert.Equal(2, mixer.InputPortOf(clips[2]));
        // Any IPlayable is matched through its handle.
        Assert.Equal(1, mixer.InputPortOf(new ClipPlayable { playable = clips[1] }));
        Assert.True(mixer.DisconnectInput(clips[2]));
        Assert.Equal(-1, mixer.InputPortOf(clips[2]));
        Assert.False(mixer.DisconnectInput(clips[2]));
        mixer.ConnectInput(2, clips[2], 0, 0.3f);

        // The inputs weighted 0.1 and 0.2 go, and the rest shift down to ports 0 and 1 with their
        // weights.
        mixer.PurgeInputs((input, weight) => weight < 0.25f);
        Assert.Equal(2, mixer.GetInputCount());
        Assert.Equal(0, mixer.InputPortOf(clips[2]));
        Assert.Equal(1, mixer.InputPortOf(clips[3]));
        Assert.Equal(0.4f, mixer.GetInputWeight(1));
        // Purged inputs are destroyed, not only disconnected.
        Assert.False(clips[0].IsValid());

        mixer.PurgeInputs();
        Assert.Equal(0, mixer.GetInputCount());
        Assert.False(clips[3].IsValid());
        // Purging every input leaves the mixer itself valid.
        Assert.True(mixer.IsValid());
    }
}
