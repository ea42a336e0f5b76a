/*
 * Exposes door event changes as an observable stream of notifications.
 */
using System;

namespace CameraCompanion.Metadata.DoorEvent
{
    public interface IDoorEventStateChangedNotifier
    {
        IObservable<DoorEventNotification> DoorEventChanged { get; }
    }
}
