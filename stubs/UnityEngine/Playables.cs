// Stand-in for UnityEngine.Playables: a graph of playables with input ports and weights (nothing is played).
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    public interface IPlayable
    {
        PlayableHandle GetHandle();
    }

    /// A node of a graph; default(PlayableHandle) is the null handle.
    public readonly struct PlayableHandle : System.IEquatable<PlayableHandle>
    {
        internal readonly Node node;
        internal PlayableHandle(Node node) => this.node = node;
        public bool IsValid() => node != null && !node.destroyed;
        public bool Equals(PlayableHandle other) => node == other.node;
        public override bool Equals(object o) => o is PlayableHandle h && Equals(h);
        public override int GetHashCode() => node?.GetHashCode() ?? 0;
        public static PlayableHandle Null => default;
    }

    internal sealed class Node
    {
        internal readonly List<(Node input, float weight)> inputs = new();
        internal readonly List<Node> outputs = new();
        internal bool destroyed;
    }

    public struct Playable : IPlayable, System.IEquatable<Playable>
    {
        private readonly PlayableHandle handle;
        internal Playable(PlayableHandle handle) => this.handle = handle;
        public static Playable Null => default;
        public PlayableHandle GetHandle() => handle;
        public static Playable Create(PlayableGraph graph, int inputCount = 0)
        {
            var node = new Node();
            for (var i = 0; i < inputCount; i++) node.inputs.Add((null, 0f));
            graph.nodes.Add(node);
            return new Playable(new PlayableHandle(node));
        }
        public bool Equals(Playable other) => handle.Equals(other.handle);
        public override bool Equals(object o) => o is Playable p && Equals(p);
        public override int GetHashCode() => handle.GetHashCode();
    }

    public partial struct PlayableGraph
    {
        internal List<Node> nodes;
        /// <summary>
        /// The name argument is ignored and not stored, while Unity gives the graph that name.
        /// </summary>
        public static PlayableGraph Create(string name = null) => new() { nodes = new List<Node>() };
        public void Destroy() { foreach (var n in nodes) n.destroyed = true; }
    }

    public static class PlayableExtensions
    {
        private static Node N<U>(U p) where U : struct, IPlayable => p.GetHandle().node;

        public static bool IsValid<U>(this U playable) where U : struct, IPlayable => playable.GetHandle().IsValid();
        public static int GetInputCount<U>(this U playable) where U : struct, IPlayable => N(playable).inputs.Count;
        public static void SetInputCount<U>(this U playable, int value) where U : struct, IPlayable
        {
            var inputs = N(playable).inputs;
            while (inputs.Count > value)
            {
                inputs[^1].input?.outputs.Remove(N(playable));
                inputs.RemoveAt(inputs.Count - 1);
            }
            while (inputs.Count < value) inputs.Add((null, 0f));
        }
        public static Playable GetInput<U>(this U playable, int inputPort) where U : struct, IPlayable
        {
            var input = N(playable).inputs[inputPort].input;
            return input == null ? Playable.Null : new Playable(new PlayableHandle(input));
        }
        public static float GetInputWeight<U>(this U playable, int inputIndex) where U : struct, IPlayable => N(playable).inputs[inputIndex].weight;
        public static void SetInputWeight<U>(this U playable, int inputIndex, float weight) where U : struct, IPlayable
            => N(playable).inputs[inputIndex] = (N(playable).inputs[inputIndex].input, weight);
        /// <summary>
        /// sourceOutputIndex is never used, and a source may feed any number of inputs, while Unity
        /// connects through that numbered output port of the source.
        /// </summary>
        public static void ConnectInput<U, V>(this U playable, int inputIndex, V sourcePlayable, int sourceOutputIndex) where U : struct, IPlayable where V : struct, IPlayable
            => playable.ConnectInput(inputIndex, sourcePlayable, sourceOutputIndex, 0f);
        public static void ConnectInput<U, V>(this U playable, int inputIndex, V sourcePlayable, int sourceOutputIndex, float weight) where U : struct, IPlayable where V : struct, IPlayable
        {
            var inputs = N(playable).inputs;
            while (inputs.Count <= inputIndex) inputs.Add((null, 0f));
            if (inputs[inputIndex].input != null) throw new System.InvalidOperationException("Cannot connect: the input port is already connected.");
            inputs[inputIndex] = (N(sourcePlayable), weight);
            N(sourcePlayable).outputs.Add(N(playable));
        }
        public static void DisconnectInput<U>(this U playable, int inputPort) where U : struct, IPlayable
        {
            var inputs = N(playable).inputs;
            inputs[inputPort].input?.outputs.Remove(N(playable));
            inputs[inputPort] = (null, 0f);
        }
        public static void Destroy<U>(this U playable) where U : struct, IPlayable => N(playable).destroyed = true;
    }
}
