/*
 * Exposes storage disruption changes as an observable stream of notifications.
 */
using System;

namespace CameraCompanion.Metadata.StorageDisruptionEvent
{
    internal interface IStorageDisruptionChangedNotifier
    {
        IObservable<StorageDisruptionNotification> StorageDisruptionEventChanged { get; }
    }
}
