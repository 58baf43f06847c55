// Stand-in for Unity's runtime services: Time, Application, Debug, Resources, coroutines and yield instructions,
// Awaitable with its async method builder. The host (EngineHost) advances time and resumes what waits on frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // This follows the frame steps the host passes in, not the wall clock as in Unity, so
            // it stays still between calls to Advance.
            realtimeSinceStartup += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            deltaTime = time = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public static class Application
    {
        private static CancellationTokenSource exitSource = new();
        /// <summary>
        /// Fixed at true, while Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        /// <summary>
        /// The setter lets the host choose the folder, while in Unity dataPath is read-only.
        /// </summary>
        public static string dataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Assets").Replace('\\', '/');
        public static CancellationToken exitCancellationToken => exitSource.Token;
        public static event Action<string, string, LogType> logMessageReceived;
        public static event Action<bool> focusChanged;
        private static bool focused = true;

        private static bool focusEventPending;

        /// Host: the window gains or loses focus; focusChanged is raised at the start of the next frame, as the
        /// player does.
        public static bool isFocused
        {
            get => focused;
            set
            {
                if (focused == value) return;
                focused = value;
                focusEventPending = !focusEventPending;
            }
        }

        internal static void DeliverFocusEvent()
        {
            if (!focusEventPending) return;
            focusEventPending = false;
            focusChanged?.Invoke(focused);
        }

        internal static void Log(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        /// Cancels exitCancellationToken, as quitting the player does.
        public static void Quit() => exitSource.Cancel();

        internal static void Reset()
        {
            focused = true;
            focusEventPending = false;
            exitSource.Cancel();
            exitSource = new CancellationTokenSource();
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        private static void Write(LogType type, string message)
        {
            Console.WriteLine(type == LogType.Log ? message : $"[{type}] {message}");
            // logMessageReceived always gets an empty stack trace here, where Unity passes the
            // trace of the logging call.
            Application.Log(message, "", type);
        }

        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null");
        /// <summary>
        /// The context object is ignored, while Unity links the message to it in the console.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null");
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null");
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.ToString());
        public static void LogException(Exception exception, Object context) => LogException(exception);
    }

    public static class Resources
    {
        /// <summary>
        /// Assets come only from the host's EngineHost.resources table, not from Resources folders
        /// as in Unity, and a path missing there gives null.
        /// </summary>
        public static Object Load(string path) => path != null && EngineHost.resources.TryGetValue(path, out var asset) && asset != null ? asset : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    // ----- Coroutines

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new();
        internal bool done;
        private object waitingOn;
        private float resumeAt;
        private int resumeFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        /// Resumes the routine if what it waits on is over; runs it up to its next yield.
        internal void Tick()
        {
            if (done || Time.frameCount < resumeFrame) return;
            if (waitingOn is WaitForSeconds && Time.time < resumeAt) return;
            if (waitingOn is Coroutine inner && !inner.done) return;
            while (stack.Count > 0)
            {
                bool more;
                try
                {
                    more = stack.Peek().MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    stack.Clear();
                }
                if (done) return;
                if (!more)
                {
                    if (stack.Count > 0) stack.Pop();
                    continue;
                }
                var current = stack.Peek().Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = current;
                resumeFrame = Time.frameCount + 1;
                if (current is WaitForSeconds wait) resumeAt = Time.time + wait.seconds;
                if (current is Coroutine c && c.done) continue;
                return;
            }
            EngineHost.StopCoroutine(this);
        }
    }

    // ----- Awaitable

    [AsyncMethodBuilder(typeof(AwaitableAsyncMethodBuilder))]
    public class Awaitable
    {
        private bool completed;
        private Exception error;
        private Action continuation;
        internal IAsyncStateMachine stateMachine;

        public bool IsCompleted => completed;

        internal void Complete(Exception e = null)
        {
            if (completed) return;
            completed = true;
            error = e;
            var c = continuation;
            continuation = null;
            c?.Invoke();
        }

        /// Completes with an OperationCanceledException.
        public void Cancel() => Complete(new OperationCanceledException());

        private static Awaitable Waiting(CancellationToken cancellationToken, bool endOfFrame)
        {
            var awaitable = new Awaitable();
            if (cancellationToken.IsCancellationRequested)
            {
                awaitable.Cancel();
                return awaitable;
            }
            var registration = cancellationToken.Register(awaitable.Cancel);
            void Resume()
            {
                registration.Dispose();
                awaitable.Complete();
            }
            if (endOfFrame) EngineHost.endOfFrame += Resume;
            else EngineHost.nextFrame += Resume;
            return awaitable;
        }

        public static Awaitable NextFrameAsync(CancellationToken cancellationToken = default) => Waiting(cancellationToken, false);
        public static Awaitable EndOfFrameAsync(CancellationToken cancellationToken = default) => Waiting(cancellationToken, true);

        public Awaiter GetAwaiter() => new(this);

        public readonly struct Awaiter : INotifyCompletion
        {
            private readonly Awaitable awaitable;
            internal Awaiter(Awaitable awaitable) => this.awaitable = awaitable;
            public bool IsCompleted => awaitable.completed;
            public void GetResult()
            {
                if (awaitable.error != null) ExceptionDispatchInfo.Throw(awaitable.error);
            }
            public void OnCompleted(Action continuation)
            {
                if (awaitable.completed) continuation();
                else awaitable.continuation += continuation;
            }
        }
    }

    [AsyncMethodBuilder(typeof(AwaitableAsyncMethodBuilder<>))]
    public class Awaitable<T>
    {
        internal readonly Awaitable inner = new();
        internal T result;

        public Awaiter GetAwaiter() => new(this);

        public readonly struct Awaiter : INotifyCompletion
        {
            private readonly Awaitable<T> awaitable;
            internal Awaiter(Awaitable<T> awaitable) => this.awaitable = awaitable;
            public bool IsCompleted => awaitable.inner.IsCompleted;
            public T GetResult()
            {
                awaitable.inner.GetAwaiter().GetResult();
                return awaitable.result;
            }
            public void OnCompleted(Action continuation) => awaitable.inner.GetAwaiter().OnCompleted(continuation);
        }
    }

    public class AwaitableCompletionSource<T>
    {
        public Awaitable<T> Awaitable { get; } = new();

        public void SetResult(in T value)
        {
            Awaitable.result = value;
            Awaitable.inner.Complete();
        }

        public void SetException(Exception exception) => Awaitable.inner.Complete(exception);
    }

    public struct AwaitableAsyncMethodBuilder
    {
        private Awaitable task;
        public static AwaitableAsyncMethodBuilder Create() => new() { task = new Awaitable() };
        public Awaitable Task => task;
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }
        public void SetResult() => task.Complete();
        public void SetException(Exception exception) => task.Complete(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            task.stateMachine ??= stateMachine;
            awaiter.OnCompleted(task.stateMachine.MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            => AwaitOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AwaitableAsyncMethodBuilder<T>
    {
        private Awaitable<T> task;
        public static AwaitableAsyncMethodBuilder<T> Create() => new() { task = new Awaitable<T>() };
        public Awaitable<T> Task => task;
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => stateMachine.MoveNext();
        public void SetStateMachine(IAsyncStateMachine stateMachine) { }

        public void SetResult(T result)
        {
            task.result = result;
            task.inner.Complete();
        }

        public void SetException(Exception exception) => task.inner.Complete(exception);

        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine
        {
            task.inner.stateMachine ??= stateMachine;
            awaiter.OnCompleted(task.inner.stateMachine.MoveNext);
        }

        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine
            => AwaitOnCompleted(ref awaiter, ref stateMachine);
    }
}
