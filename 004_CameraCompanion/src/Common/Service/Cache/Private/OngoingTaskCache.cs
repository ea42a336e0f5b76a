/*
 * Shares work per key: while a key's task is still running, each caller gets that same task. Once
 * the task completes, its entry is dropped, so the next call starts new work.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;

namespace CameraCompanion.Common.Service.Cache.Private
{
    internal class OngoingTaskCache<TKey> : ISimpleTaskCache<TKey>
        where TKey : class
    {
        private readonly object statusLock = new object();
        private readonly IDictionary<TKey, Task> cachedTasks = new Dictionary<TKey, Task>();

        public Task RunAsync(TKey key, Func<Task> taskProvider)
        {
            Parameter.RequiresNotNull(key);
            Parameter.RequiresNotNull(taskProvider);

            lock (statusLock)
            {
                ClearCompletedTasks();

                // The provider runs while the lock is held, so its synchronous part finishes
                // before any other caller can look up the key.
                return cachedTasks.TryGetValue(key, out var task)
                    && !task.IsCompleted
                    ? task
                    : cachedTasks[key] = taskProvider.Invoke();
            }
        }

        private void ClearCompletedTasks()
            => cachedTasks.Where(p => p.Value.IsCompleted).ToList().ForEach(kvp => cachedTasks.Remove(kvp));
    }
}
