/*
 * Publishes camera and device collection changes on two Rx subjects and derives device events from
 * camera events. Several cameras can share one serial number, so the class keeps per-serial counts
 * of adding and added cameras. Device Adding or Added is raised only when a count goes from 0 to
 * 1, and Removing only when the adding count returns to 0. Removed is raised for a serial whose
 * adding count is 0, and its counters are then dropped. Counter changes run under one lock, but
 * OnNext is called outside it.
 */
namespace CameraCompanion.Devices.CollectionChanges.Private
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Subjects;

    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;
    using Axis.Core.Logging;

    using CameraCompanion.Cameras;
    using CameraCompanion.Cameras.CollectionChanges;

    using Log = Axis.Core.Logging.Log;

    [SingleInstance]
    internal class DeviceCollectionChangeMediator
        : ICameraCollectionChangeNotifier, IDeviceCollectionChangeNotifier, ICameraCollectionChangePublisher, IDeviceCollectionChangePublisher, IDisposable
    {
        /// <summary>
        /// Keyed by serial number. GetCounter creates an entry on first lookup, and only
        /// NotifyRemovedDevice deletes entries.
        /// </summary>
        private readonly IDictionary<string, CameraCounter> currentCameraDevicesInSite = new Dictionary<string, CameraCounter>();
        private readonly object syncLock = new object();

        private readonly Subject<DeviceCollectionChangeNotification> deviceChangedsubject =
            new Subject<DeviceCollectionChangeNotification>();

        private readonly Subject<CameraCollectionChangeNotification> cameraCollectionChangedSubject =
            new Subject<CameraCollectionChangeNotification>();

        public IObservable<CameraCollectionChangeNotification> CameraCollectionChanges => this.cameraCollectionChangedSubject;

        public IObservable<DeviceCollectionChangeNotification> DeviceCollectionChanges => this.deviceChangedsubject;

        /// <summary>
        /// Publishes straight to the device stream and bypasses the counters, so every direct call
        /// emits an event. A null, empty or whitespace serial fails the check first.
        /// </summary>
        public void Notify(string serialNumber, DeviceCollectionChangeAction action)
        {
            serialNumber.RequiresNotNullOrWhiteSpace(nameof(serialNumber));
            Log.Info($"Notifying device collection change {action} -> {serialNumber}");
            this.deviceChangedsubject.OnNext(new DeviceCollectionChangeNotification(action, serialNumber));
        }

        public void NotifyAdding(IEnumerable<Camera> cameras)
        {
            cameras.RequiresNotNull(nameof(cameras));

            // The camera Adding event goes out before any device Adding event, and NotifyAdded
            // keeps the same order.
            this.NotifyCameraCollectionChange(CameraCollectionChangeAction.Adding, cameras);
            this.NotifyAddingDevice(cameras);
        }

        public void NotifyAdded(IEnumerable<Camera> cameras)
        {
            cameras.RequiresNotNull(nameof(cameras));

            this.NotifyCameraCollectionChange(CameraCollectionChangeAction.Added, cameras);
            this.NotifyAddedDevice(cameras);
        }

        public void NotifyRemoving(IEnumerable<Camera> cameras)
        {
            cameras.RequiresNotNull(nameof(cameras));

            // The order is reversed for removal: device Removing is published before camera
            // Removing.
            this.NotifyRemovingDevice(cameras);
            this.NotifyCameraCollectionChange(CameraCollectionChangeAction.Removing, cameras);
        }

        public void NotifyRemoved(IEnumerable<Camera> cameras)
        {
            cameras.RequiresNotNull(nameof(cameras));

            this.NotifyCameraCollectionChange(CameraCollectionChangeAction.Removed, cameras);
            this.NotifyRemovedDevice(cameras);
        }

        public void NotifyUpdated(IEnumerable<Camera> cameras)
        {
            cameras.RequiresNotNull(nameof(cameras));
            // Updated and Reordered reach only the camera stream and leave the device counters
            // untouched.
            this.NotifyCameraCollectionChange(CameraCollectionChangeAction.Updated, cameras);
        }

        public void NotifyReordered(IEnumerable<Camera> cameras)
        {
            cameras.RequiresNotNull(nameof(cameras));
            this.NotifyCameraCollectionChange(CameraCollectionChangeAction.Reordered, cameras);
        }

        public void Dispose()
        {
            // Once the subjects are disposed, a later OnNext on them throws
            // ObjectDisposedException.
            this.deviceChangedsubject.Dispose();
            this.cameraCollectionChangedSubject.Dispose();
        }

        private void NotifyCameraCollectionChange(CameraCollectionChangeAction action, IEnumerable<Camera> cameras)
        {
            // The cameras sequence is enumerated here, again for OnNext and again in the device
            // loop, so a lazy sequence is evaluated several times.
            Log.Info($"Notifying camera collection change {string.Join(@", ", cameras)} -> {action}");
            this.cameraCollectionChangedSubject.OnNext(new CameraCollectionChangeNotification(action, cameras));
        }

        private void NotifyAddingDevice(IEnumerable<Camera> cameras)
        {
            // Each camera bumps its serial's counter separately. If two cameras with serial S
            // arrive in one call, the count goes to 1 and Adding is published, then to 2 with no
            // second event.
            foreach (var device in cameras.Select(g => g.SerialNumber))
            {
                var isNotifyingAddingRequired = false;
                lock (this.syncLock)
                {
                    var counter = this.GetCounter(device);
                    var changedValue = ++counter.AddingCounter;
                    isNotifyingAddingRequired = changedValue == 1;
                }

                // The notification is sent after the lock is released, so subscribers do not run
                // while the lock is held.
                if (isNotifyingAddingRequired)
                {
                    this.Notify(device, DeviceCollectionChangeAction.Adding);
                }
            }
        }

        private void NotifyAddedDevice(IEnumerable<Camera> cameras)
        {
            foreach (var device in cameras.Select(g => g.SerialNumber))
            {
                var isNotifyingAddedRequired = false;
                lock (this.syncLock)
                {
                    var counter = this.GetCounter(device);
                    var changedValue = ++counter.AddedCounter;
                    isNotifyingAddedRequired = changedValue == 1;
                }

                if (isNotifyingAddedRequired)
                {
                    this.Notify(device, DeviceCollectionChangeAction.Added);
                }
            }
        }

        private void NotifyRemovingDevice(IEnumerable<Camera> cameras)
        {
            foreach (var device in cameras.Select(g => g.SerialNumber))
            {
                var isNotifyingRemovingRequired = false;
                lock (this.syncLock)
                {
                    var counter = this.GetCounter(device);
                    // Each removing camera decrements both counts. If serial S has counts 2/2,
                    // removing one camera leaves 1/1 with no event, and removing the second leaves
                    // 0/0 and raises Removing.
                    --counter.AddedCounter;
                    var changedValue = --counter.AddingCounter;

                    // For a serial that was never added, GetCounter creates a fresh 0/0 entry, and
                    // the decrements take it to -1, which fails these checks.
                    Asserter.Requires(counter.AddedCounter >= 0);
                    Asserter.Requires(counter.AddingCounter >= 0);

                    isNotifyingRemovingRequired = changedValue == 0;
                }

                if (isNotifyingRemovingRequired)
                {
                    this.Notify(device, DeviceCollectionChangeAction.Removing);
                }
            }
        }

        private void NotifyRemovedDevice(IEnumerable<Camera> cameras)
        {
            foreach (var device in cameras.Select(g => g.SerialNumber))
            {
                var isNotifyingRemovedRequired = false;
                lock (this.syncLock)
                {
                    if (this.HasCounter(device))
                    {
                        // An unknown serial raises nothing. A known serial is dropped and reported
                        // only when no adding cameras remain, so its entry survives while other
                        // cameras still share it.
                        isNotifyingRemovedRequired = this.GetCounter(device).AddingCounter == 0;
                        if (isNotifyingRemovedRequired)
                        {
                            this.currentCameraDevicesInSite.Remove(device);
                        }
                    }
                }

                if (isNotifyingRemovedRequired)
                {
                    this.Notify(device, DeviceCollectionChangeAction.Removed);
                }
            }
        }

        private bool HasCounter(string serial)
        {
            // A C# lock is re-entrant on the same thread, so calls made from inside the callers'
            // lock blocks do not block.
            lock (this.syncLock)
            {
                return this.currentCameraDevicesInSite.TryGetValue(serial, out var counter);
            }
        }

        private CameraCounter GetCounter(string serial)
        {
            lock (this.syncLock)
            {
                if (this.currentCameraDevicesInSite.TryGetValue(serial, out var counter))
                {
                    return counter;
                }

                counter = new CameraCounter();
                this.currentCameraDevicesInSite[serial] = counter;
                return counter;
            }
        }
        /// <summary>
        /// A mutable reference type, so increments made through the reference that GetCounter
        /// returns update the stored entry.
        /// </summary>
        private class CameraCounter
        {
            public int AddingCounter { get; set; }
            public int AddedCounter { get; set; }
        }
    }
}
