/*
 * Connects Unity's Awaitable with fire-and-forget calls, frame-counted delays, coroutines and
 * unscaled-time waits. Forget reads an awaitable's outcome without awaiting it, either at once or
 * through a completion callback, so exceptions reach the Unity log instead of vanishing.
 * RunDelayed and WaitForRealtimeSecondsAsync advance by awaiting per-frame awaitables in a loop.
 * StartCoroutineAsync ties a coroutine to an AwaitableCompletionSource so async code can await it.
 */
using System;
using System.Collections;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RaltaRix
{
    public static class AwaitableX
    {
        /// <summary>
        /// If the awaitable has already finished, its result is read here, synchronously; otherwise
        /// a continuation reads it later. Either way, OperationCanceledException is swallowed and
        /// any other exception goes to Debug.LogException.
        /// </summary>
        public static void Forget(this Awaitable awaitable)
        {
            var awaiter = awaitable.GetAwaiter();
            if (awaiter.IsCompleted)
            {
                try
                {
                    awaiter.GetResult();
                }
                catch (OperationCanceledException) { } // 正常なキャンセル
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            else
            {
                awaiter.OnCompleted(() =>
                {
                    try
                    {
                        awaiter.GetResult();
                    }
                    catch (OperationCanceledException) { }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                });
            }
        }

        /// <summary>
        /// Uses the same completed-or-continuation split as the non-generic overload. The result
        /// value is discarded, and every exception thrown by GetResult is logged.
        /// </summary>
        public static void Forget<TResult>(this Awaitable<TResult> awaitable)
        {
            var awaiter = awaitable.GetAwaiter();
            if (awaiter.IsCompleted)
            {
                try
                {
                    awaiter.GetResult();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            else
            {
                awaiter.OnCompleted(() =>
                {
                    try
                    {
                        awaiter.GetResult();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                });
            }
        }


        /// <summary>
        /// Waits the given number of frames, then invokes the non-null actions in order, 01 through
        /// 05. With frames 0 or less the loop is skipped, so the actions run synchronously inside
        /// the call before it returns.
        /// </summary>
        public static async Awaitable RunDelayed(
            int frames,
            Action action01,
            Action action02 = null,
            Action action03 = null,
            Action action04 = null,
            Action action05 = null
        )
        {
            for (int i = 0; i < frames; ++i)
            {
                await Awaitable.NextFrameAsync();
            }
            action01?.Invoke();
            action02?.Invoke();
            action03?.Invoke();
            action04?.Invoke();
            action05?.Invoke();
        }

        public static async Awaitable RunDelayed(int frames, params Action[] steps)
        {
            for (int i = 0; i < frames; ++i)
            {
                await Awaitable.NextFrameAsync();
            }

            // Null entries are skipped, and the rest run in array order once the frame wait is
            // over.
            foreach (var step in steps)
            {
                step?.Invoke();
            }
        }


        public static async Awaitable StartCoroutineAsync(this MonoBehaviour mb, IEnumerator coroutine)
        {
            var tcs = new AwaitableCompletionSource<bool>();

            // The wrapper runs as a coroutine on mb. If mb's coroutines are stopped before the
            // inner one ends, tcs is never set and the await below does not complete.
            mb.StartCoroutine(AsyncWrapper(mb, coroutine, tcs));

            await tcs.Awaitable;
        }

        static IEnumerator AsyncWrapper(MonoBehaviour mb, IEnumerator coroutine, AwaitableCompletionSource<bool> tcs)
        {
            // Yielding the started Coroutine suspends the wrapper until the inner coroutine
            // finishes, and only then is the completion source resolved.
            yield return mb.StartCoroutine(coroutine);
            tcs.SetResult(true);
        }

        /// <summary>
        /// Unityのゲーム一時停止中などに使える実時間待機
        /// Time.timeScale の影響を受けない
        /// </summary>
        public static async Awaitable WaitForRealtimeSecondsAsync(
            float seconds,
            CancellationToken cancellationToken = default
        )
        {
            var startTime = Time.realtimeSinceStartup;

            // The condition is checked once per frame, at end of frame, so the real wait can run
            // up to a frame past seconds. A cancelled token makes EndOfFrameAsync end the wait
            // with an exception.
            while (Time.realtimeSinceStartup <= startTime + seconds)
            {
                await Awaitable.EndOfFrameAsync(cancellationToken);
            }
        }
    }
}
