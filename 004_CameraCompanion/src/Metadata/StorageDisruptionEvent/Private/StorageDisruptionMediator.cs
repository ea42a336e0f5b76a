/*
 * Relays storage disruption changes to subscribers: each valid call to
 * NotifyStorageDisruptionStateChanged publishes a StorageDisruptionNotification on
 * StorageDisruptionEventChanged, with no replay for late subscribers.
 */
namespace CameraCompanion.Metadata.StorageDisruptionEvent.Private
{
    using System;
    using System.Reactive.Subjects;
    using Axis.Core.Contracts;
    using Axis.Core.DependencyInjection;
    using Devices.Storage;

    [SingleInstance]
    internal class StorageDisruptionMediator : IStorageDisruptionReciever,
                                               IStorageDisruptionChangedNotifier
    {
        private readonly Subject<StorageDisruptionNotification> subject =
            new Subject<StorageDisruptionNotification>();

        public IObservable<StorageDisruptionNotification> StorageDisruptionEventChanged => this.subject;

        public void NotifyStorageDisruptionStateChanged(
            string serialNumber,
            StorageState storageState,
            string diskId)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            // The disk id is checked here because the notification's own constructor checks only
            // the serial number, so without this check a blank id would reach subscribers.
            Parameter.RequiresNotNullOrWhiteSpace(diskId);
            this.subject.OnNext(new StorageDisruptionNotification(serialNumber, storageState, diskId));
        }
    }
}
