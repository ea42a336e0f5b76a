/*
 * Tracks devices being added so that a caller can wait until they are removed again. A
 * subscription made in the constructor keeps one TaskCompletionSource per serial number. Each one
 * is created on Adding, then completed and dropped on Removed, with all changes made under a
 * shared lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using CameraCompanion.Devices.CollectionChanges;

namespace CameraCompanion.LogIn.Private
{
    [SingleInstance]
    internal class LogOutCompletionService : ILogOutCompletionService
    {
        public LogOutCompletionService(IDeviceCollectionChangeNotifier deviceCollectionChangeNotifier)
        {
            deviceCollectionChangeNotifier.DeviceCollectionChanges.Subscribe(HandleDeviceCollectionChanges);
        }

        private readonly Dictionary<string, TaskCompletionSource<bool>> sourcesPerDevice =
            new Dictionary<string, TaskCompletionSource<bool>>();

        private readonly object locker = new object();


        public Task WaitForSignOutAsync()
        {
            IList<Task<bool>> list;
            lock (locker)
            {
                // The snapshot is taken under the lock. Devices added after this call are not
                // waited for, and with no tracked devices Task.WhenAll over the empty list
                // completes at once.
                list = sourcesPerDevice.Values.Select(tcs => tcs.Task).ToList();
            }

            return Task.WhenAll(list);
        }

        private void HandleDeviceCollectionChanges(DeviceCollectionChangeNotification notification)
        {
            lock (locker)
            {
                switch (notification.Action)
                {
                    case DeviceCollectionChangeAction.Adding:
                        // A second Adding for a serial number that is already tracked fails this
                        // assertion.
                        Asserter.Requires(!sourcesPerDevice.ContainsKey(notification.SerialNumber));
                        sourcesPerDevice[notification.SerialNumber] = new TaskCompletionSource<bool>();
                        break;
                    case DeviceCollectionChangeAction.Removed:
                        // Removed requires an earlier Adding for the same serial number, because
                        // the indexer throws KeyNotFoundException otherwise. The source is
                        // completed before being dropped so that snapshots taken earlier still
                        // finish. Any other action is ignored.
                        sourcesPerDevice[notification.SerialNumber].SetResult(true);
                        sourcesPerDevice.Remove(notification.SerialNumber);
                        break;
                }
            }
        }
    }
}
