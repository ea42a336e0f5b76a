using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.Threading;

namespace CameraCompanion.Devices.Private
{
    internal class DeviceSerialLocker : IDeviceSerialLocker
    {
        /// <summary>
        /// Serials map to locks case-insensitively, so "abc" and "ABC" share one AsyncLock. Entries
        /// are never removed.
        /// </summary>
        private readonly ConcurrentDictionary<string, AsyncLock> operationLocks
            = new ConcurrentDictionary<string, AsyncLock>(new DeviceSerialComparer());

        /// <summary>
        /// Each serial is locked once, whatever its letter case, one after another in a fixed order,
        /// so two callers with overlapping serials cannot each hold part and wait for the rest; the
        /// releaser is returned only after every one is held. An empty sequence yields a releaser
        /// that releases nothing.
        /// </summary>
        public async Task<IDisposable> LockAsync(IEnumerable<string> serialNumbers)
        {
            var activeLocks = new List<IDisposable>();
            foreach (var serial in serialNumbers.Select(s => s?.ToUpperInvariant()).Distinct().OrderBy(s => s, StringComparer.Ordinal))
            {
                activeLocks.Add(await operationLocks.GetOrAdd(serial, _ => new AsyncLock()).LockAsync(CancellationToken.None));
            }

            return new DeviceSerialLockReleaser(activeLocks);
        }

        public async Task<IDisposable> LockAsync(string serialNumber)
        {
            return await LockAsync(new[] { serialNumber });
        }

        private class DeviceSerialLockReleaser : IDisposable
        {
            private readonly IEnumerable<IDisposable> activeLocks;

            public DeviceSerialLockReleaser(IEnumerable<IDisposable> activeLocks)
            {
                this.activeLocks = activeLocks;
            }

            /// <summary>
            /// Releases every held lock; the caller must dispose exactly once to let waiters on
            /// these serials proceed.
            /// </summary>
            public void Dispose()
            {
                foreach (var releaser in activeLocks)
                {
                    releaser.Dispose();
                }
            }
        }

        private class DeviceSerialComparer : EqualityComparer<string>
        {
            /// <summary>
            /// Uppercase-invariant comparison; two nulls compare equal, and null hashes to 0 to
            /// stay consistent with that.
            /// </summary>
            public override bool Equals(string x, string y) =>
                (x?.ToUpperInvariant() == y?.ToUpperInvariant());

            public override int GetHashCode(string obj)
            {
                if (obj == null)
                {
                    return 0;
                }

                return obj.ToUpperInvariant().GetHashCode();
            }
        }
    }
}
