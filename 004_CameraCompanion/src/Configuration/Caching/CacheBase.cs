/*
 * Caches one asynchronously delivered value per key. Each key maps to a TaskCompletionSource, so
 * readers get a task that stays pending until a value is published. A separate dictionary keeps
 * the last published value so it can be restored later. The usual cycle is InitializeCachedValue
 * or InvalidateCachedValue to open a pending entry, readers awaiting GetCachedValueAsync, then
 * UpdateCachedValue or SetLastCachedValueOrDefault to complete it. A single lock guards both
 * dictionaries, and results are set outside it where possible.
 */
using Axis.Core.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Core.Contracts;

namespace CameraCompanion.Configuration.Caching
{
    public abstract class CacheBase<TKey, TValue> : ICache<TKey>
    {
        /// <summary>
        /// Guards both dictionaries. The lock is re-entrant for the same thread, so a method
        /// holding it can call InvalidateCachedValue.
        /// </summary>
        private readonly object statusLock = new object();
        /// <summary>
        /// A pending source means the value is being refreshed, and a completed one holds the
        /// current value. An entry is replaced, never reset, because a completed
        /// TaskCompletionSource cannot be completed again.
        /// </summary>
        private readonly IDictionary<TKey, TaskCompletionSource<TValue>> cachedValues =
            new Dictionary<TKey, TaskCompletionSource<TValue>>();
        /// <summary>
        /// Holds the last value passed to UpdateCachedValue. It survives invalidation so
        /// SetLastCachedValueOrDefault can republish it.
        /// </summary>
        private readonly IDictionary<TKey, TValue> lastCachedValues =
            new Dictionary<TKey, TValue>();

        protected abstract TValue GetDefaultValue();

        public void RemoveCachedValue(TKey key)
        {
            lock (statusLock)
            {
                cachedValues.Remove(key);
                lastCachedValues.Remove(key);
            }
        }

        /// <summary>
        /// Ends a pending refresh with the previous value, or with GetDefaultValue when nothing was
        /// ever published. Readers are released either way.
        /// </summary>
        public void SetLastCachedValueOrDefault(TKey key)
        {
            TaskCompletionSource<TValue> cachedStatus;
            TValue cachedValue;

            lock (statusLock)
            {
                // Guarantees an entry exists. A completed entry is swapped for a pending one, so
                // the indexer on the next line cannot miss and the result set below reaches a
                // fresh task.
                InvalidateCachedValue(key);

                cachedStatus = cachedValues[key];

                if (!lastCachedValues.TryGetValue(key, out cachedValue))
                {
                    cachedValue = GetDefaultValue();
                }
            }

            // The result is set after the lock is released, so continuations that run inline on
            // this thread do not execute while the lock is held.
            cachedStatus.TrySetResult(cachedValue);
        }

        public void InitializeCachedValue(TKey key)
        {
            lock (statusLock)
            {
                if (!cachedValues.ContainsKey(key))
                {
                    cachedValues[key] = new TaskCompletionSource<TValue>();
                }
            }
        }

        /// <summary>
        /// Leaves a pending entry as it is, so existing awaiters keep waiting on the same task. A
        /// missing or completed entry gets a new pending source.
        /// </summary>
        public void InvalidateCachedValue(TKey key)
        {
            lock (statusLock)
            {
                TaskCompletionSource<TValue> cachedValue;
                if (!this.cachedValues.TryGetValue(key, out cachedValue))
                {
                    this.cachedValues[key] = new TaskCompletionSource<TValue>();
                }
                else if (cachedValue.Task.IsCompleted)
                {
                    this.cachedValues[key] = new TaskCompletionSource<TValue>();
                }
            }
        }

        /// <summary>
        /// An uninitialized key yields a completed default task without adding an entry. A known
        /// key yields its current task, which may still be pending.
        /// </summary>
        protected Task<TValue> GetCachedValueAsync(TKey key)
        {
            TaskCompletionSource<TValue> taskCompletionSource;
            lock (statusLock)
            {
                if (this.cachedValues.TryGetValue(key, out taskCompletionSource) == false)
                {
                    Log.Info($"Attempted to get value from uninitialized cache with key {key}.");
                    return Task.FromResult(this.GetDefaultValue());
                }
            }
            return taskCompletionSource.Task;
        }

        /// <summary>
        /// Records newValue as the last value, then completes the entry for key. The key must
        /// already have been initialized or invalidated.
        /// </summary>
        protected void UpdateCachedValue(TKey key, TValue newValue)
        {
            TaskCompletionSource<TValue> taskCompletionSource;
            lock (statusLock)
            {
                AssertCacheContainsKey(key);
                lastCachedValues[key] = newValue;
                taskCompletionSource = this.cachedValues[key];
            }

            // TrySetResult fails when the entry was already completed. For example, an update for
            // a key whose value is already published replaces it with a new completed source that
            // holds newValue.
            if (taskCompletionSource.TrySetResult(newValue) == false)
            {
                TaskCompletionSource<TValue> completedSource = new TaskCompletionSource<TValue>();
                completedSource.SetResult(newValue);
                lock (statusLock)
                {
                    // Re-checks under the lock. If another thread has installed a pending source
                    // in the meantime, that source is kept and completed below, so its awaiters
                    // receive newValue.
                    if (!this.cachedValues.TryGetValue(key, out taskCompletionSource) || taskCompletionSource.Task.IsCompleted)
                    {
                        this.cachedValues[key] = completedSource;
                        taskCompletionSource = completedSource;
                    }
                }
                taskCompletionSource.TrySetResult(newValue);
            }
        }

        /// <summary>
        /// Checks through Asserter.Requires the precondition of UpdateCachedValue that key already
        /// has an entry.
        /// </summary>
        private void AssertCacheContainsKey(TKey key)
        {
            Asserter.Requires(this.cachedValues.ContainsKey(key));
        }
    }
}
