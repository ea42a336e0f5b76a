/*
 * Lets several devices' configuration runs wait for each other. One instance is shared by the
 * listed devices. Each RunAsync call checks off the calling device's serial and returns one common
 * task, which completes with true once every listed serial has checked in.
 */
namespace CameraCompanion.Configuration.Operations
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using Axis.Core.Contracts;
    using Axis.Core.Logging;
    using Axis.Core.Threading;

    using CameraCompanion.Devices;

    public class SynchronizeOperation : ISynchronizeOperation
    {
        private readonly List<string> serialNumbers;

        private readonly ILog log = Log.Create();

        private readonly object syncContext = new object();

        private readonly TaskCompletionSource<bool> taskCompletionSource = new EventBasedAsyncTask<bool>();

        public SynchronizeOperation(IEnumerable<string> serialNumbers)
        {
            Parameter.RequiresNotNull(serialNumbers, nameof(serialNumbers));
            Parameter.Requires(serialNumbers.All(s => !string.IsNullOrWhiteSpace(s)), nameof(serialNumbers));
            // Duplicates are dropped so one call per device is enough; with serials A, A and B the
            // list becomes [A, B].
            this.serialNumbers = serialNumbers.Distinct().ToList();
        }

        public string Description => Properties.Resources.ConfigurationProgress_WaitForDevices;

        public Task RunAsync(Device subject)
        {
            lock (this.syncContext)
            {
                // A serial that is not in the list, or has already been removed, leaves the count
                // unchanged. Example: with [A, B], A's call leaves one device waiting and gets
                // back a pending task; B's call empties the list and completes the task that A is
                // also awaiting.
                this.serialNumbers.Remove(subject.SerialNumber);
                this.log.Debug($"Synchronized {subject}. Waiting for {this.serialNumbers.Count} more devices.");

                if (!this.serialNumbers.Any())
                {
                    this.log.Debug($"Synchronization done.");
                    this.taskCompletionSource.TrySetResult(true);
                }
            }

            return this.taskCompletionSource.Task;
        }
    }
}
