/*
 * Exposes call state changes as an observable stream of notifications.
 */
using System;

namespace CameraCompanion.Metadata.CallStateNotification
{
    public interface ICallStateChangedNotifier
    {
        IObservable<CallStateChangedNotification> CallStateChanged { get; }
    }
}
