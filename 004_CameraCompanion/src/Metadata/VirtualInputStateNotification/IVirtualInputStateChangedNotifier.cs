/*
 * Exposes virtual input changes as an observable stream of notifications.
 */
using System;

namespace CameraCompanion.Metadata.VirtualInputStateNotification
{
    public interface IVirtualInputStateChangedNotifier
    {
        IObservable<VirtualInputNotification> VirtualInputChanged { get; }
    }
}
