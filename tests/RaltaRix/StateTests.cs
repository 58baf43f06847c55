/*
 * Covers serialisable proxies, MultiLock handles, LoopTimer ticking, MessageBus subscriptions and
 * the per-subscriber MessageQueue. A proxy holds either a Unity asset or a plain object behind one
 * interface, and once the asset is destroyed it reads null. MultiLock stays locked while any valid
 * handle is active. Each fact builds its own lock, bus or queue, so nothing carries over between
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaltaRix;
using RaltaRix.Messaging;
using UnityEngine;
using Xunit;

public class StateTests : EngineTest
{
    public interface IShape { string Name { get; } }
    public class Circle : IShape { public string Name => "circle"; }
    public class ShapeAsset : ScriptableObject, IShape { public string Name => name; }
    /// <summary>
    /// The proxy is serializable so the holder's fields can store it, and ShapeProxy.IList is its
    /// list form.
    /// </summary>
    [Serializable] public sealed class ShapeProxy : IProxy<IShape, ShapeProxy> { }
    public class ShapeHolder : MonoBehaviour
    {
        public ShapeProxy.IList shapes;
        public ShapeProxy single;
    }

    [Fact]
    public void ProxiesHoldAssetsAndPlainObjects()
    {
        var holder = new GameObject("Holder").AddComponent<ShapeHolder>();
        var asset = ScriptableObject.CreateInstance<ShapeAsset>();
        asset.name = "square";
        var circle = new Circle();

        holder.shapes.Add(asset);
        holder.shapes.Insert(0, circle);
        Assert.Equal(new[] { "circle", "square" }, holder.shapes.Select(s => s.Name));
        Assert.Equal(1, holder.shapes.IndexOf(asset));
        var copy = new IShape[3];
        // Copying starts at index 1, so three slots are needed, and a two-slot array throws
        // ArgumentException.
        holder.shapes.CopyTo(copy, 1);
        Assert.Same(asset, copy[2]);
        Assert.Throws<ArgumentException>(() => holder.shapes.CopyTo(new IShape[2], 1));

        var changes = 0;
        holder.single.Set(asset, () => changes++);
        // Setting the same value again does not call the change callback.
        holder.single.Set(asset, () => changes++);
        Assert.Equal(1, changes);
        UnityEngine.Object.DestroyImmediate(asset);
        Assert.Null(holder.single.value);
        // After DestroyImmediate, both the single proxy and the list entry read as null.
        Assert.Null(holder.shapes[1]);
        Assert.True(holder.shapes.Remove(circle));
        // Only the entry for the destroyed asset remains.
        Assert.Single(holder.shapes);

        var replaced = new List<(IShape, IShape)>();
        UDP.Set(holder.single, circle, (was, now) => replaced.Add((was, now)));
        // The previous value reads as null because the asset is gone.
        Assert.Equal((null, circle), replaced.Single());
    }

    [Fact]
    public void MultiLockStaysLockedWhileAnyHandleIsActive()
    {
        var states = new List<bool>();
        var locks = new MultiLock(states.Add);
        var a = locks.GetLock();
        var b = locks.GetLock(true);
        a.active = true;
        b.active = false;
        Assert.True(locks.locked);
        a.Release();
        // The lock converts to bool as its locked state.
        Assert.False(locks);
        Assert.False(a.isValid);
        // A released handle is invalid, so activating it has no effect.
        a.active = true;
        Assert.False(locks.locked);
        // The callback fires only when the locked state changes: once for lock and once for
        // release, despite the extra handle changes.
        Assert.Equal(new[] { true, false }, states);
        Assert.Equal(b, locks.Reacquire(b));
        // A valid handle comes back as it is, while a released one is replaced by a handle with a
        // fresh identifier.
        Assert.NotEqual(a.identifier, locks.Reacquire(a).identifier);
        var named = locks.GetLock("menu", true);
        // A named handle can be looked up by its name.
        Assert.Equal(named, locks["menu"]);
        locks.ForceRelease();
        Assert.False(locks.locked);
        // ForceRelease unlocks without invalidating the handles.
        Assert.True(named.isValid);
    }

    [Fact]
    public void ReacquireTakesNoHandleOfAnotherLock()
    {
        var first = new MultiLock();
        var second = new MultiLock();
        var foreign = second.GetLock();

        // A handle from another lock is replaced by a new handle of this lock, and the other lock
        // stays unaffected.
        var handle = first.Reacquire(foreign);
        handle.active = true;

        Assert.True(first.locked);
        Assert.False(second.locked);
    }

    [Fact]
    public void AReleasedNameGivesANewHandle()
    {
        var locks = new MultiLock();
        locks.GetLock("menu").Release();

        // Releasing the name frees it, so asking again returns a new valid handle.
        var again = locks.GetLock("menu", true);

        Assert.True(again.isValid);
        Assert.True(locks.locked);
    }

    [Fact]
    public void LoopTimersElapseLoopAndHold()
    {
        var looping = new LoopTimer { interval = 1 };
        Assert.False(looping.Advance(0.6f));
        // 0.6 + 0.6 = 1.2 passes the interval of 1, and the elapse resets consumed to 0 instead of
        // carrying 0.2.
        Assert.True(looping.Advance(0.6f));
        Assert.Equal(0f, looping.consumed);
        Assert.True(looping.Advance(1f));

        var once = new LoopTimer(1, false, false);
        // The timer was created not playing, so advancing does nothing until Play.
        Assert.False(once.Advance(5));
        once.Play();
        Assert.True(once.Advance(2));
        // A non-looping timer stops after it elapses but keeps reporting that it has elapsed.
        Assert.False(once.running);
        Assert.True(once.Advance(0));
        once.Restart(2);
        Assert.False(once.Advance(1));
        // After Restart(2), one second gives 0.5, so the span is now 2.
        Assert.Equal(0.5f, once.normalized);
        EngineHost.Frame(1.5f);
        // Without an argument the frame's delta is used: 1 + 1.5 = 2.5 reaches 2.
        Assert.True(once.Advance());
    }

    struct Ping { public int n; }
    class Handler : IMessageHandler<Ping> { public List<int> got = new(); public void Handle(Ping m) => got.Add(m.n); }

    [Fact]
    public void MessageBusPushesAndQueuesMessages()
    {
        var bus = new MessageBus();
        var handler = new Handler();
        var seen = new List<int>();
        var push = bus.Subscribe(handler);
        // Subscribing the same handler twice returns null.
        Assert.Null(bus.Subscribe(handler));
        IPushHandle late = null;
        Action<Ping> processor = m =>
        {
            seen.Add(m.n);
            // The late subscriber is added while message 1 is being delivered. It first hears
            // message 2, which is why only -2 appears.
            late ??= bus.Subscribe<Ping>(x => seen.Add(-x.n));
        };
        var delegateHandle = bus.Subscribe(processor);
        var pull = bus.Subscribe<Ping>();

        bus.Publish(new Ping { n = 1 });
        bus.Publish(new Ping { n = 2 });
        Assert.Equal(new[] { 1, 2 }, handler.got);
        Assert.Equal(new[] { 1, 2, -2 }, seen);
        // Pull returns queued messages oldest first.
        Assert.True(pull.Pull(out var first) && first.n == 1);
        // Purge empties the queue.
        pull.Purge();
        Assert.False(pull.Pull(out _));

        push.Release();
        delegateHandle.Release();
        late.Release();
        pull.Release();
        bus.Publish(new Ping { n = 3 });
        Assert.Equal(2, handler.got.Count);
        Assert.Equal(3, seen.Count);
        // A released pull handle reports no messages.
        Assert.False(pull.Pull(out _));

        bus.Subscribe(handler);
        // Reset drops every subscription, so message 4 reaches nobody.
        bus.Reset();
        bus.Publish(new Ping { n = 4 });
        Assert.Equal(2, handler.got.Count);
    }

    [Fact]
    public void MessageQueueFiltersPerSubscriber()
    {
        var queue = new MessageQueue<string>();
        var all = new object();
        var shouts = new object();
        queue.Subscribe(all, m => true);
        queue.Subscribe(shouts, m => m.content.EndsWith("!"));

        // Publish returns how many subscribers accepted: both take "hi!", and only the catch-all
        // takes "hi".
        Assert.Equal(2, queue.Publish(new GenericMessage<string>(this, "hi!", 3)));
        Assert.Equal(1, queue.Publish(new GenericMessage<string>(this, "hi")));
        Assert.Equal(new[] { "hi!", "hi" }, queue.RetrieveMessages(all).Select(m => m.content));
        // The Replace inserts a space before the separator, and the third constructor argument
        // appears after "on".
        Assert.Equal("hi! | Sent by StateTests on 3", queue.RetrieveMessage(shouts).ToString().Replace("|", " |"));
        Assert.Null(queue.RetrieveMessage(shouts));
        // Subscribing all again does not add a subscriber; two remain.
        queue.Subscribe(all, m => false);
        Assert.Equal(new[] { "all : 0 messages", "shouts : 0 messages" }.Length, queue.Stats().Count());
        Assert.True(queue.Unsubscribe(all));
        // An unknown subscriber gets null, or an exception when the second argument is true.
        Assert.Null(queue.RetrieveMessage(all));
        Assert.Throws<Exception>(() => queue.RetrieveMessage(all, true));
        // A message needs a non-null sender.
        Assert.Throws<ArgumentNullException>(() => new GenericMessage<string>(null, "x"));
    }
}
