/*
 * Covers Lugh event routing. LughEventDispatcher.LineDispatch climbs from an object through its
 * parents to an enabled handler that returns true. DeltaDispatch sends an exit event from the old
 * object and an enter event from the new one, measured against their common ancestor.
 * LughSystem.Broadcast delivers to subscribers in subscription order until one calls ConsumeEvent,
 * and returns whether the event was consumed.
 */
using System.Collections.Generic;
using System.Linq;
using RaltaRix.Lugh;
using UnityEngine;
using Xunit;

public class DispatchTests : LughTest
{
    struct Ping { public int n; }
    struct Pong { }

    /// <summary>
    /// Records each Ping number, can consume the event, and runs `during` partway through handling
    /// so nested dispatch can be tried.
    /// </summary>
    class Listener : MonoBehaviour, ILughEventHandler<Ping>
    {
        public List<int> got = new();
        public bool consume;
        public System.Action during;
        public bool Handle(Ping ping)
        {
            got.Add(ping.n);
            if (consume) LughSystem.ConsumeEvent();
            during?.Invoke();
            return true;
        }
        /// <summary>
        /// Exposes the component's enabled flag to the handler interface.
        /// </summary>
        bool ILughEventHandler<Ping>.enabled => enabled;
    }

    GameObject Node(string name, GameObject parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform);
        return go;
    }

    [Fact]
    public void LineDispatchClimbsToTheFirstObjectThatHandles()
    {
        var root = Node("Root");
        var mid = Node("Mid", root);
        var leaf = Node("Leaf", mid);
        var atRoot = root.AddComponent<Recorder<LughTriggerEvent>>();
        var atMid = mid.AddComponent<Recorder<LughTriggerEvent>>();
        // Mid returns false, so the event carries on to root, and LineDispatch still returns true
        // because root handled it.
        atMid.result = false;

        Assert.True(LughEventDispatcher.LineDispatch(leaf, new LughTriggerEvent { action = "go" }));
        Assert.Single(atMid.events);
        Assert.Single(atRoot.events);

        // Once mid returns true the climb stops there, and root's count stays at 1.
        atMid.result = true;
        LughEventDispatcher.LineDispatch(leaf, new LughTriggerEvent());
        Assert.Single(atRoot.events);

        atMid.enabled = false;
        // GetHandler skips the disabled mid and reports root, while GetComponentInParent with
        // includeInactive still finds mid.
        Assert.Equal(root, LughEventDispatcher.GetHandler<LughTriggerEvent>(leaf));
        Assert.Equal(leaf.GetComponentInParent<Recorder<LughTriggerEvent>>(true), atMid);

        atMid.enabled = true;
        atMid.result = false;
        // A dispatch on an unrelated object during mid's handling must not cut short the outer
        // climb, so root gets its second event.
        atMid.onHandle = e => LughEventDispatcher.LineDispatch(Node("Other"), new LughTriggerEvent());
        LughEventDispatcher.LineDispatch(leaf, new LughTriggerEvent());
        Assert.Equal(2, atRoot.events.Count);
    }

    [Fact]
    public void DeltaDispatchExitsAndEntersBelowTheCommonAncestor()
    {
        var a = Node("A");
        var b = Node("B", a);
        var c = Node("C", b);
        var d = Node("D", b);
        var e = Node("E", d);
        var seen = new List<string>();
        foreach (var go in new[] { a, b, c, d, e })
        {
            var recorder = go.AddComponent<Recorder<LughHighlightEvent>>();
            recorder.result = false;
            recorder.onHandle = h => seen.Add($"{go.name}:{h.state}");
        }

        // C and E share B as common ancestor, so C gets the exit and E then D get the enter, while
        // B and A see nothing.
        LughEventDispatcher.DeltaDispatch(c, e, new LughHighlightEvent { state = false }, new LughHighlightEvent { state = true });
        Assert.Equal(new[] { "C:False", "E:True", "D:True" }, seen);

        seen.Clear();
        e.GetComponent<Recorder<LughHighlightEvent>>().result = true;
        LughEventDispatcher.DeltaDispatch(c, e, new LughHighlightEvent { state = false }, new LughHighlightEvent { state = true });
        // With E handling the enter, the expected order runs the exit on past the ancestor, to B
        // and then A, after the enter.
        Assert.Equal(new[] { "C:False", "E:True", "B:False", "A:False" }, seen);
    }

    [Fact]
    public void BroadcastStopsAtTheSubscriberThatConsumes()
    {
        var first = Node("First").AddComponent<Listener>();
        var second = Node("Second").AddComponent<Listener>();
        LughSystem.Subscribe<Ping>(first);
        LughSystem.Subscribe<Ping>(second);

        // No subscriber consumes the first ping, so Broadcast returns false and both listeners see
        // it. Once first consumes, second never sees ping 2.
        Assert.False(LughSystem.Broadcast(new Ping { n = 1 }));
        first.consume = true;
        Assert.True(LughSystem.Broadcast(new Ping { n = 2 }));
        Assert.Equal(new[] { 1, 2 }, first.got);
        Assert.Equal(new[] { 1 }, second.got);

        // After UnsubscribeAll, only second receives ping 3.
        LughSystem.UnsubscribeAll(first);
        LughSystem.Broadcast(new Ping { n = 3 });
        Assert.Equal(new[] { 1, 3 }, second.got);
    }

    [Fact]
    public void ANestedBroadcastKeepsTheOuterEventConsumed()
    {
        var first = Node("First").AddComponent<Listener>();
        var second = Node("Second").AddComponent<Listener>();
        LughSystem.Subscribe<Ping>(first);
        LughSystem.Subscribe<Ping>(second);
        first.consume = true;
        // A broadcast nested inside the handler, after the consume, must leave the outer ping
        // consumed so second gets nothing.
        first.during = () => LughSystem.Broadcast(new Pong());

        Assert.True(LughSystem.Broadcast(new Ping { n = 1 }));
        Assert.Empty(second.got);
    }
}
