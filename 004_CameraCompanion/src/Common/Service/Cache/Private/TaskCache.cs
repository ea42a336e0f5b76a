/*
 * Shares the tasks that produce values per key, so repeated requests reuse one task and, once it
 * finishes, its result until a time-to-live passes. Each RunAsync overload has its own dictionary
 * and lock, so the same key used with and without a parameter maps to two separate entries. Each
 * call first purges entries whose task has completed and whose age has reached the time-to-live;
 * running tasks stay however old they are. With forceNewTask, an entry is replaced whatever its
 * state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.Logging;

namespace CameraCompanion.Common.Service.Cache.Private
{
    internal class TaskCache<TKey, TValue> : ITaskCache<TKey, TValue>
        where TKey : class
    {
        private readonly ITimeSource timeSource;
        /// <summary>
        /// With the default zero time-to-live, a completed task counts as expired at the next call,
        /// so in practice only running tasks are shared.
        /// </summary>
        private readonly TimeSpan taskTimeToLive = TimeSpan.Zero;
        private readonly IDictionary<TKey, CachedValue> cachedTasks = new Dictionary<TKey, CachedValue>();
        private readonly object cachedTasksLock = new object();
        private readonly IDictionary<TKey, CachedValue> cachedParamTasks = new Dictionary<TKey, CachedValue>();
        private readonly object cachedParamTasksLock = new object();

        public TaskCache(ITimeSource timeSource)
        {
            this.timeSource = timeSource;
        }

        public TaskCache(ITimeSource timeSource, TimeSpan taskTimeToLive)
        {
            this.timeSource = timeSource;
            this.taskTimeToLive = taskTimeToLive;
        }

        public Task<TValue> RunAsync(TKey key, Func<Task<TValue>> taskProvider, bool forceNewTask = false)
        {
            Parameter.RequiresNotNull(key);
            Parameter.RequiresNotNull(taskProvider);

            lock (cachedTasksLock)
            {
                ClearExpiredTasks(cachedTasks);

                // A forced call starts new work even if a task is still running; the earlier task
                // keeps running but is no longer handed out.
                if (forceNewTask)
                {
                    Log.Trace($"TaskCache: Remove value and return new task for key {key}.");

                    // This clears the entry for the key in this overload's dictionary, under
                    // cachedTasksLock.
                    cachedTasks.Remove(key);

                    // The creation time is read after the provider returns, so the time-to-live
                    // counts from when the task was handed back.
                    cachedTasks[key] = new CachedValue(taskProvider.Invoke(), timeSource.GetUtcTime());
                    return cachedTasks[key].Task;
                }

                // Faulted and cancelled tasks count as completed, so they too are returned from
                // the cache until they expire.
                if (cachedTasks.TryGetValue(key, out var cachedTask))
                {
                    Log.Trace($"TaskCache: Returned task for key {key} that was already in the cache.");
                    return cachedTask.Task;
                }

                Log.Trace($"TaskCache: Created new task for key {key}.");
                cachedTasks[key] = new CachedValue(taskProvider.Invoke(), timeSource.GetUtcTime());
                return cachedTasks[key].Task;
            }
        }

        public Task<TValue> RunAsync<TParam>(TKey key, TParam param, Func<TParam, Task<TValue>> taskProvider, bool forceNewTask = false) where TParam : class
        {
            Parameter.RequiresNotNull(key);
            Parameter.RequiresNotNull(param);
            Parameter.RequiresNotNull(taskProvider);

            lock (cachedParamTasksLock)
            {
                ClearExpiredTasks(cachedParamTasks);

                if (forceNewTask)
                {
                    Log.Trace($"TaskCache: Remove value and return new task for key {key}.");

                    cachedParamTasks.Remove(key);

                    cachedParamTasks[key] = new CachedValue(taskProvider.Invoke(param), timeSource.GetUtcTime());
                    return cachedParamTasks[key].Task;
                }

                if (cachedParamTasks.TryGetValue(key, out var cachedTask))
                {
                    Log.Trace($"TaskCache: Returned task for key {key} that was already in the cache.");
                    return cachedTask.Task;
                }

                Log.Trace($"TaskCache: Created new task for key {key}.");
                cachedParamTasks[key] = new CachedValue(taskProvider.Invoke(param), timeSource.GetUtcTime());
                return cachedParamTasks[key].Task;
            }
        }

        private void ClearExpiredTasks(IDictionary<TKey, CachedValue> cache) => cache
            .Where(
                (kvp) =>
                {
                    var task = kvp.Value.Task;
                    var created = kvp.Value.Created;
                    // With a five-minute time-to-live, a task created at minute 0 and finished at
                    // minute 1 is still returned at minute 3, and is purged by the first call from
                    // minute 5 on.
                    var isExpired = timeSource.GetUtcTime() - created >= taskTimeToLive;
                    if (task.IsCompleted && isExpired)
                    {
                        Log.Trace($"TaskCache: Task {kvp.Key} is completed and expired, clearing task.");
                    }

                    return task.IsCompleted && isExpired;
                })
            .ToList()
            .ForEach(kvp => cache.Remove(kvp));

        /// <summary>
        /// Pairs a task with the time it was cached; ClearExpiredTasks uses that time to work out
        /// the entry's age.
        /// </summary>
        private class CachedValue
        {
            public CachedValue(Task<TValue> task, DateTime created)
            {
                Parameter.RequiresNotNull(task);

                Task = task;
                Created = created;
            }

            public Task<TValue> Task { get; }

            public DateTime Created { get; }
        }
    }
}
