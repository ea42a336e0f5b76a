using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Threading;

namespace CameraCompanion.Configuration.Private
{
    /// <summary>
    /// Holds one AsyncLock per key. Locks are created on first use and never removed, so the
    /// dictionary grows with every distinct key.
    /// </summary>
    internal class ConfigurationLocker<T>
        : IConfigurationLocker<T>
    {
        private readonly ConcurrentDictionary<T, AsyncLock> operationLocks = new ConcurrentDictionary<T, AsyncLock>();

        public async Task<System.IDisposable> LockAsync(IEnumerable<T> keys)
        {
            // All keys are requested at once, and the result completes only when every lock is
            // held. The requests of one call are queued together, so two callers that share keys
            // in a different order queue in the same order on each of them and cannot wait on
            // each other.
            Task<System.IDisposable>[] lockRequests;
            lock (operationLocks)
            {
                lockRequests = keys.Select(key => operationLocks.GetOrAdd(key, _ => new AsyncLock()))
                                   .Select(asyncLock => asyncLock.LockAsync()).ToArray();
            }

            return new ConfigurationLockReleaser(await Task.WhenAll(lockRequests));
        }

        public async Task<System.IDisposable> LockAsync(T key)
        {
            return await LockAsync(new[] { key });
        }

        private class ConfigurationLockReleaser : System.IDisposable
        {
            private readonly IEnumerable<System.IDisposable> activeLocks;

            public ConfigurationLockReleaser(IEnumerable<System.IDisposable> activeLocks)
            {
                this.activeLocks = activeLocks;
            }

            public void Dispose()
            {
                // Disposing releases every lock taken by this call.
                foreach (var l in activeLocks)
                {
                    l.Dispose();
                }
            }
        }
    }
}
